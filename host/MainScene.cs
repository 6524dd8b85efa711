// The scene "MainScene", built in code as the scene file would hold it.
namespace Host
{
    public static class MainScene
    {
        public static void Build()
        {
        }
    }
}
