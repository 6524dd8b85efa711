// Stand-in for Unity's Tilemaps (see README): tiles are plain assets kept per cell; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public Sprite sprite;
    }

    /// <summary>A tilemap on a child of a Grid object; its cells have the Grid's cell size.</summary>
    public sealed class Tilemap : GridLayout
    {
        private readonly Dictionary<Vector3Int, TileBase> m_Tiles = new Dictionary<Vector3Int, TileBase>();

        public GridLayout layoutGrid => GetComponentInParent<Grid>(true);

        internal override Vector3 LayoutCellSize => layoutGrid != null ? layoutGrid.cellSize : new Vector3(1f, 1f, 0f);

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
                m_Tiles.Remove(position);
            else
                m_Tiles[position] = tile;
        }

        public TileBase GetTile(Vector3Int position)
        {
            return m_Tiles.TryGetValue(position, out TileBase tile) ? tile : null;
        }

        public bool HasTile(Vector3Int position)
        {
            return m_Tiles.ContainsKey(position);
        }

        public void ClearAllTiles()
        {
            m_Tiles.Clear();
        }
    }
}
