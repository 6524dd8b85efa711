// Stand-in for the Input System's UI input module (see README). Processed by its EventSystem every
// frame, it turns UI/Navigate, UI/Submit and UI/Cancel into Move (first at once, then after 0.5 s
// every 0.1 s while held), Submit and Cancel events for the selected object. Nothing reaches an
// object under a CanvasGroup that is not interactable, nor a Selectable that is not interactable.
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        [SerializeField] private InputActionAsset m_ActionsAsset;
        [SerializeField] private float m_MoveRepeatDelay = 0.5f;
        [SerializeField] private float m_MoveRepeatRate = 0.1f;

        private InputActionReference m_MoveAction;
        private InputActionReference m_SubmitAction;
        private InputActionReference m_CancelAction;
        private InputActionReference m_LeftClickAction;
        private InputActionAsset m_AssignedFrom;

        private int m_ConsecutiveMoveCount;
        private MoveDirection m_LastMoveDirection = MoveDirection.None;
        private float m_LastMoveTime;

        /// <summary>The asset the UI actions come from; the project-wide actions unless set.</summary>
        public InputActionAsset actionsAsset
        {
            get { return m_ActionsAsset != null ? m_ActionsAsset : InputSystem.actions; }
            set { m_ActionsAsset = value; }
        }

        public InputActionReference move { get { AssignDefaultActions(); return m_MoveAction; } set { m_MoveAction = value; } }

        public InputActionReference submit { get { AssignDefaultActions(); return m_SubmitAction; } set { m_SubmitAction = value; } }

        public InputActionReference cancel { get { AssignDefaultActions(); return m_CancelAction; } set { m_CancelAction = value; } }

        public InputActionReference leftClick { get { AssignDefaultActions(); return m_LeftClickAction; } set { m_LeftClickAction = value; } }

        public float moveRepeatDelay { get { return m_MoveRepeatDelay; } set { m_MoveRepeatDelay = value; } }

        public float moveRepeatRate { get { return m_MoveRepeatRate; } set { m_MoveRepeatRate = value; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            AssignDefaultActions();
        }

        // Points the references at the UI map of the actions asset (again when the asset changes), and
        // enables those actions.
        private void AssignDefaultActions()
        {
            // Only Navigate, Submit, Cancel and Click are looked up in this stub; Unity's module
            // also assigns Point, ScrollWheel, MiddleClick, RightClick and tracked-device actions.
            InputActionAsset asset = actionsAsset;
            if (asset == null || ReferenceEquals(asset, m_AssignedFrom))
                return;
            m_AssignedFrom = asset;
            m_MoveAction = Reference(asset, "UI/Navigate");
            m_SubmitAction = Reference(asset, "UI/Submit");
            m_CancelAction = Reference(asset, "UI/Cancel");
            m_LeftClickAction = Reference(asset, "UI/Click");
        }

        private static InputActionReference Reference(InputActionAsset asset, string actionPath)
        {
            InputAction action = asset.FindAction(actionPath);
            if (action == null)
                return null;
            action.Enable();
            return InputActionReference.Create(action);
        }

        private static InputAction Action(InputActionReference reference)
        {
            return reference != null ? reference.action : null;
        }

        /// <summary>
        /// Only navigation, submit and cancel are handled here; the pointer, scroll and
        /// tracked-device input that Unity's module processes is not.
        /// </summary>
        public override void Process()
        {
            AssignDefaultActions();
            EventSystem system = eventSystem;
            if (system == null || !system.sendNavigationEvents)
                return;

            bool usedSelectionChange = false;
            InputAction moveAction = Action(m_MoveAction);
            Vector2 moveVector = moveAction != null ? moveAction.ReadValue<Vector2>() : Vector2.zero;
            MoveDirection moveDirection = MoveDirection.None;
            if (moveVector.x != 0f || moveVector.y != 0f)
            {
                if (System.Math.Abs(moveVector.x) > System.Math.Abs(moveVector.y))
                    moveDirection = moveVector.x > 0f ? MoveDirection.Right : MoveDirection.Left;
                else
                    moveDirection = moveVector.y > 0f ? MoveDirection.Up : MoveDirection.Down;
            }
            if (moveDirection != m_LastMoveDirection)
                m_ConsecutiveMoveCount = 0;
            if (moveDirection != MoveDirection.None)
            {
                float time = Time.unscaledTime;
                bool allow = true;
                if (m_ConsecutiveMoveCount != 0)
                {
                    if (m_ConsecutiveMoveCount > 1)
                        allow = time > m_LastMoveTime + m_MoveRepeatRate;
                    else
                        allow = time > m_LastMoveTime + m_MoveRepeatDelay;
                }
                if (allow)
                {
                    AxisEventData data = new AxisEventData(system);
                    data.moveVector = moveVector;
                    data.moveDir = moveDirection;
                    GameObject selected = system.currentSelectedGameObject;
                    // Unity's module executes the move on the selected object without this check;
                    // this stub drops the move for any object that AcceptsInput rejects.
                    if (AcceptsInput(selected))
                        ExecuteEvents.Execute(selected, data, ExecuteEvents.moveHandler);
                    usedSelectionChange = data.used;
                    ++m_ConsecutiveMoveCount;
                    m_LastMoveTime = time;
                    m_LastMoveDirection = moveDirection;
                }
            }
            else
                m_ConsecutiveMoveCount = 0;

            if (!usedSelectionChange && system.currentSelectedGameObject != null)
            {
                BaseEventData data = new BaseEventData(system);
                InputAction cancelAction = Action(m_CancelAction);
                InputAction submitAction = Action(m_SubmitAction);
                if (cancelAction != null && cancelAction.WasPressedThisFrame() && AcceptsInput(system.currentSelectedGameObject))
                    ExecuteEvents.Execute(system.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
                if (!data.used && submitAction != null && submitAction.WasPressedThisFrame() && AcceptsInput(system.currentSelectedGameObject))
                    ExecuteEvents.Execute(system.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
            }
        }

        /// <summary>False for no object, for one under a CanvasGroup that is not interactable, and for a
        /// Selectable that is not interactable.</summary>
        internal static bool AcceptsInput(GameObject go)
        {
            if (go == null || !Selectable.GroupsAllowInteraction(go))
                return false;
            Selectable selectable = go.GetComponent<Selectable>();
            return selectable == null || selectable.IsInteractable();
        }

        /// <summary>Whether a pointer reaches the object: it accepts input and no CanvasGroup above it
        /// stops raycasts.</summary>
        internal static bool AcceptsPointer(GameObject go)
        {
            // Every ancestor's CanvasGroup is checked here; Unity's raycast stops climbing at a
            // group with ignoreParentGroups set, and this loop does not read that flag.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.blocksRaycasts)
                        return false;
                }
            }
            return AcceptsInput(go);
        }
    }
}
