// The scene "TestScene", built in code as the scene file would hold it.
namespace Host
{
    public static class TestScene
    {
        public static void Build()
        {
        }
    }
}
