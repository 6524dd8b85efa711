/*
 * Keeps a serializable list of views paired with a kind value, and treats a view whose GameObject
 * is active as the selected one. Init and Select are empty hooks for subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ContentsChanger<TView,TKind>
    where TView : Contents
    where TKind : Enum
{
    [SerializeField] protected List<ContentHolder> contents;
    public List<ContentHolder> Contents { get => contents; set => contents = value; }

    public virtual void Init()
    {
    }
    /// <summary>
    /// Returns the first index whose view is active, or -1 when none is.
    /// </summary>
    public int GetActiveContentIndex()
    { 
        for (int i = 0; i < Contents.Count; i++)
        {
            if (Contents[i].IsSelect)
            {
                return i;
            }
        }
        return -1;
    }
    public ContentHolder GetActiveContent()
    {
        return Contents.Find(x => x.IsSelect);
    }

    public virtual void Select(int index)
    {
    }
    [Serializable]
    public class ContentHolder
    {
        public TView View;
        public TKind Kind;
        /// <summary>
        /// Reads activeSelf but writes through the virtual Contents.SetActive, so a subclass can
        /// change how a page is shown.
        /// </summary>
        public bool IsSelect
        {
            get => View.gameObject.activeSelf;
            set => View.SetActive(value);
        }
    }
}
