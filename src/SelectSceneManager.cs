/*
 * Names the screens PrefabSceneManager switches between for the menu, shop, encyclopedia and
 * config; Start only runs the base Start.
 */
using UnityEngine;

public class SelectSceneManager : PrefabSceneManager<SelectSceneManager.SelectScenesKind>
{
     public enum SelectScenesKind{
        Select,
        Shop,
        Encyclopedpedia,
        Config,
    }

    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
