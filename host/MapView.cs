// The dungeon map on the text screen (see README for the glyphs).
namespace Host
{
    public static class MapView
    {
        /// <summary>The visible floor as text, or null outside the dungeon.</summary>
        public static string Draw()
        {
            return null;
        }
    }
}
