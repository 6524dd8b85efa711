// Stand-in for Unity's renderers, sprites, cameras and canvases (see README). Nothing is drawn;
// the properties keep what the scripts set (SpriteRenderer.sortingOrder is a game rule input).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        /// <summary>
        /// Unity makes sprites through Sprite.Create and offers no public constructor; these two
        /// exist only in this stub.
        /// </summary>
        public Sprite() { }

        public Sprite(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        // Sorting layers get ids in the order their names are first used; "Default" is 0.
        private static readonly List<string> s_SortingLayers = new List<string> { "Default" };

        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_SortingOrder;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public string sortingLayerName
        {
            get { return SortingLayerName(m_SortingLayerID); }
            set { m_SortingLayerID = SortingLayerID(value); }
        }

        /// <summary>
        /// Any new name gets the next free id here, whereas Unity only knows the sorting layers
        /// defined in the project settings.
        /// </summary>
        internal static int SortingLayerID(string layerName)
        {
            int id = s_SortingLayers.IndexOf(layerName);
            if (id < 0)
            {
                s_SortingLayers.Add(layerName);
                id = s_SortingLayers.Count - 1;
            }
            return id;
        }

        internal static string SortingLayerName(int id)
        {
            return id >= 0 && id < s_SortingLayers.Count ? s_SortingLayers[id] : "";
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active scene object named "Main Camera" (Unity looks for the MainCamera tag).</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in PlayerLoop.SceneObjectsInOrder())
                {
                    if (go.name != "Main Camera" || !go.activeInHierarchy)
                        continue;
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                        return camera;
                }
                return null;
            }
        }
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] private Camera m_Camera;
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_SortingOrder;

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public string sortingLayerName
        {
            get { return Renderer.SortingLayerName(m_SortingLayerID); }
            set { m_SortingLayerID = Renderer.SortingLayerID(value); }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    /// <summary>
    /// Only the body type is kept; unlike Unity, nothing is simulated, so no body ever moves or
    /// collides.
    /// </summary>
    public sealed class Rigidbody2D : Component
    {
        [SerializeField] private RigidbodyType2D m_BodyType;

        public RigidbodyType2D bodyType
        {
            get { return m_BodyType; }
            set { m_BodyType = value; }
        }
    }
}
