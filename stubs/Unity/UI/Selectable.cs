// Stand-in for Unity's Selectable (see README): interactable state (its own and its CanvasGroups')
// and navigation on Move events. Automatic, Vertical and Horizontal navigation look among the
// active, interactable Selectables that are siblings of this one: by position when they are laid
// out, else by sibling order (then Automatic means a vertical list: up = previous sibling).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private bool m_Interactable = true;

        public Navigation navigation
        {
            get { return m_Navigation; }
            set { m_Navigation = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                    return;
                m_Interactable = value;
                // As in Unity, a selected Selectable that stops being interactable loses the selection.
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable && GroupsAllowInteraction(gameObject);
        }

        /// <summary>False when a CanvasGroup on the object or a parent is not interactable.</summary>
        internal static bool GroupsAllowInteraction(GameObject go)
        {
            // Unity stops climbing at a CanvasGroup with ignoreParentGroups set, and caches the
            // result when groups change; this loop checks every parent up to the root on each
            // call.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                        return false;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
                return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public Selectable FindSelectableOnLeft()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
                return m_Navigation.selectOnLeft;
            if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0)
                return FindSelectable(new Vector3(-1f, 0f, 0f));
            return null;
        }

        public Selectable FindSelectableOnRight()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
                return m_Navigation.selectOnRight;
            if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0)
                return FindSelectable(new Vector3(1f, 0f, 0f));
            return null;
        }

        public Selectable FindSelectableOnUp()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
                return m_Navigation.selectOnUp;
            if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0)
                return FindSelectable(new Vector3(0f, 1f, 0f));
            return null;
        }

        public Selectable FindSelectableOnDown()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
                return m_Navigation.selectOnDown;
            if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0)
                return FindSelectable(new Vector3(0f, -1f, 0f));
            return null;
        }

        /// <summary>
        /// Unity scores every active Selectable in the scene from the edge of this one's rect,
        /// turned by its rotation; this stub looks only at siblings and measures between transform
        /// positions.
        /// </summary>
        private Selectable FindSelectable(Vector3 dir)
        {
            Transform parent = transform.parent;
            if (parent == null)
                return null;
            Vector3 pos = transform.position;
            bool laidOut = false;
            foreach (Transform t in parent)
            {
                Selectable sel = Candidate(t);
                if (sel != null && sel.transform.position != pos)
                    laidOut = true;
            }
            if (laidOut)
            {
                // Unity's score: the nearest Selectable in that direction, favouring straight lines.
                Selectable best = null;
                float bestScore = 0f;
                foreach (Transform t in parent)
                {
                    Selectable sel = Candidate(t);
                    if (sel == null)
                        continue;
                    Vector3 d = sel.transform.position - pos;
                    float dot = dir.x * d.x + dir.y * d.y;
                    if (dot <= 0f)
                        continue;
                    float score = dot / (d.x * d.x + d.y * d.y);
                    if (score > bestScore)
                    {
                        bestScore = score;
                        best = sel;
                    }
                }
                return best;
            }
            // The sibling-order walk is this stub's own: without layout, left and right find
            // something only in Horizontal mode, and up or left goes to earlier siblings, so from
            // index 2 Up tries 1, then 0.
            if (dir.x != 0f && m_Navigation.mode != Navigation.Mode.Horizontal)
                return null;
            int step = dir.y > 0f || dir.x < 0f ? -1 : 1;
            for (int i = transform.GetSiblingIndex() + step; i >= 0 && i < parent.childCount; i += step)
            {
                Selectable sel = Candidate(parent.GetChild(i));
                if (sel != null)
                    return sel;
            }
            return null;
        }

        private Selectable Candidate(Transform t)
        {
            Selectable sel = t.GetComponent<Selectable>();
            if (sel == null || sel == this || !sel.IsActive() || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
                return null;
            return sel;
        }

        private void Navigate(AxisEventData eventData, Selectable sel)
        {
            if (sel != null && sel.IsActive())
                eventData.selectedObject = sel.gameObject;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right:
                    Navigate(eventData, FindSelectableOnRight());
                    break;
                case MoveDirection.Up:
                    Navigate(eventData, FindSelectableOnUp());
                    break;
                case MoveDirection.Left:
                    Navigate(eventData, FindSelectableOnLeft());
                    break;
                case MoveDirection.Down:
                    Navigate(eventData, FindSelectableOnDown());
                    break;
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        /// <summary>
        /// Unity switches to its selected visual state here; this stub keeps none.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }
    }
}
