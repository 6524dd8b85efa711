// The dungeon map on the text screen (see README for the glyphs): walls and floor, each visible actor,
// box, stairs, switch, trap, statue and item on its cell, then what the status panel shows as images.
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
    public static class MapView
    {
        /// <summary>The visible floor as text, or null in a scene without a map.</summary>
        public static string Draw()
        {
            GameObject grid = GameObject.Find("Grid");
            AutoTilemap map = grid != null ? grid.GetComponent<AutoTilemap>() : null;
            if (map == null || map.Width == 0)
                return null;

            char[,] cells = new char[map.Height, map.Width];
            for (int r = 0; r < map.Height; r++)
                for (int x = 0; x < map.Width; x++)
                    cells[r, x] = map.CheckWall(new Vector3Int(x, -r, 0)) ? '#' : '.';
            // What is drawn on top comes last: higher sorting orders, then the player.
            foreach (Actor actor in UnityPlayer.SceneObjects.Select(o => o.GetComponent<Actor>())
                .Where(a => a != null && a.gameObject.activeInHierarchy && a.IsVisible)
                .OrderBy(a => a.SortingOrder()).ThenBy(a => a is PlayCharacter))
            {
                int x = actor.GridPosition.x, r = -actor.GridPosition.y;
                if (x >= 0 && x < map.Width && r >= 0 && r < map.Height)
                    cells[r, x] = Glyph(actor);
            }

            StringBuilder text = new StringBuilder();
            for (int r = 0; r < map.Height; r++)
            {
                for (int x = 0; x < map.Width; x++)
                    text.Append(cells[r, x]);
                text.Append('\n');
            }
            Player player = GameObject.Find("Player")?.GetComponent<Player>();
            if (player != null && player.Unit != null)
            {
                // The weapon and item slots are icons on the status panel; ">" marks the selected slot.
                text.Append("ぶき: ").Append(Name(player.Unit.Inventory[0])).Append("  アイテム:");
                for (int i = 0; i < 3; i++)
                    text.Append(player.IsSelectedItem && player.Unit.SelectItemIndex == i ? " >" : "  ").Append(Name(player.Unit.Inventory[i + 1]));
                text.Append('\n');
            }
            return text.ToString();
        }

        static char Glyph(Actor actor)
        {
            switch (actor)
            {
                case PlayCharacter _: return '@';
                case Enemy enemy: return enemy.IsBoss() ? 'B' : 'E';
                case TreasureBox box: return box.IsOpen ? 't' : 'T';
                case Stairs _: return '>';
                case Switch sw: return sw.IsState ? 'S' : 's';
                case Trap _: return '^';
                case Statue _: return '&';
                case DropItem _: return '!';
                case Bullet _: return '*';
                default: return 'A'; // the support character, or the sandbox's actor
            }
        }

        static string Name(Game.Data.Item item)
        {
            return item != null ? item.BaseParameter.Name : "-";
        }
    }
}
