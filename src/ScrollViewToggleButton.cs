using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollViewToggleButton : MonoBehaviour
{
    [SerializeField] private ScrollRect scrollRect;

    public ScrollRect ScrollRect { get => scrollRect; set => scrollRect = value; }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PointerClickEvent(BaseEventData baseEventData)
    {
        ScrollRectUtility.ScrollToCell(scrollRect, this.gameObject);
    }

    public void MoveEvent(BaseEventData baseEventData)
    {
        // Compares the event's GameObject with this component, which are never equal, so the
        // scroll always runs.
        if (baseEventData.selectedObject != this)
        {
            ScrollRectUtility.ScrollToCell(scrollRect, baseEventData.selectedObject);
        }
    }
}
