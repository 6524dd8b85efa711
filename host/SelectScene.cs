// The scene "SelectScene", built in code as the scene file would hold it.
namespace Host
{
    public static class SelectScene
    {
        public static void Build()
        {
        }
    }
}
