// Stand-in for Unity's GridLayout and Grid (see README): rectangular cells only.
namespace UnityEngine
{
    public abstract class GridLayout : Behaviour
    {
        public Vector3 cellSize => LayoutCellSize;

        internal abstract Vector3 LayoutCellSize { get; }

        /// <summary>The world position of the cell's centre: this object's position + (cell + 0.5) * cellSize in x and y.</summary>
        public Vector3 GetCellCenterWorld(Vector3Int position)
        {
            Vector3 size = cellSize;
            return transform.position + new Vector3((position.x + 0.5f) * size.x, (position.y + 0.5f) * size.y, position.z * size.z);
        }
    }

    public sealed class Grid : GridLayout
    {
        [SerializeField] private Vector3 m_CellSize = new Vector3(1f, 1f, 0f);

        public new Vector3 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        internal override Vector3 LayoutCellSize => m_CellSize;
    }
}
