// Stand-in for Unity's UnityEngine.Object (see README): names, Unity's "fake null", Destroy at the end
// of the frame, DontDestroyOnLoad and Instantiate (a copy made as Unity serializes fields).
namespace UnityEngine
{
    public class Object
    {
        private string m_Name = "";

        // Set when the engine has really destroyed the object; it then compares equal to null.
        internal bool m_Destroyed;

        /// <summary>
        /// Reading the name of a destroyed object still gives the stored name in this stub, while
        /// Unity throws a MissingReferenceException.
        /// </summary>
        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        internal bool IsAlive => !m_Destroyed;

        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !x;
            bool yNull = !y;
            if (xNull && yNull)
                return true;
            if (xNull || yNull)
                return false;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
                return false;
            return this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// Only the immediate form exists here; Unity also has Destroy(obj, t), which waits t
        /// seconds first.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj)
                return;
            PlayerLoop.ScheduleDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component c)
                go = c.gameObject;
            if (go == null)
                return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_DontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }
    }
}
