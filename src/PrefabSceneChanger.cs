/*
 * Swaps which prefab-backed "scene" is instantiated under a Canvas, keyed by an enum. Select(int)
 * destroys the first holder flagged IsSelect, then instantiates the target's prefab under Canvas
 * and flags it. Select(TKind) maps the enum to the first holder with that Kind. Canvas must be
 * assigned before Init or any Select.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabSceneChanger<TKind> where TKind : Enum
{
    [Serializable]
    public class PrefabSceneHolder
    {
        public GameObject Prefab;
        public TKind Kind;
        private GameObject scenePanel;
        [HideInInspector]
        public bool IsSelect = false;
        
        public void Instantiate(Canvas canvas)
        {
            scenePanel = GameObject.Instantiate(Prefab, canvas.transform);
        }

        public void Destroy()
        {
            // The instance must carry a component retrievable as Singleton<GameLoop>; its Destroy
            // clears that static instance and destroys the object.
            if (scenePanel)
                scenePanel.GetComponent<Singleton<GameLoop>>().Destroy();
        }
        
    }


    [SerializeField]
    List<PrefabSceneHolder> scenes;
    Canvas canvas;

    public List<PrefabSceneHolder> Scenes
    {
        set { scenes = value; }
        get { return scenes; }
    }
    
    public Canvas Canvas
    {
        get { return canvas; }
        set { canvas = value; }
    }

    public void Init()
    {
        // An empty list leaves nothing instantiated.
        if (Scenes.Count < 1)
            return;
        Select(0);
    }
    
    //--------------------------

    public void Select(int index)
    {
        // At most one holder is flagged at a time, so the search stops at the first. Selecting the
        // current index destroys it and creates a fresh copy.
        for (int i = 0; i < Scenes.Count; i++)
        {
            if (Scenes[i].IsSelect)
            {
                //現在の状態のオブジェクトを破壊
                Scenes[i].IsSelect = false;
                Scenes[i].Destroy();
                break;
            }
        }

        //インスタンス化して選択
        Scenes[index].Instantiate(Canvas);
        Scenes[index].IsSelect = true;
    }
    
    
    public void Select(TKind kind)
    {
        for (int i = 0; i < Scenes.Count; i++)
        {
            // If no holder matches the kind, nothing changes and the current scene stays.
            if (Scenes[i].Kind.CompareTo(kind) == 0)
            {
                Select(i);
                return;
            }
        }

    }

    
}
