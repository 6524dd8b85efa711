// Stand-in for Unity's BaseInputModule (see README): processed by its EventSystem every frame.
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();

        public abstract void Process();
    }
}
