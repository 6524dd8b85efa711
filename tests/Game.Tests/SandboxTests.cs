/*
 * Boots the test scene and waits for GameTest to reach its Main phase. It then taps arrow keys,
 * checks the actor's grid cell after each tap, and finally checks the world position of the actor
 * and the camera.
 */
using UnityEngine;
using Xunit;

public class SandboxTests
{
    // The sandbox actor starts on (3,-3) and moves one cell per key press; the camera follows it.
    [Fact]
    public void TheActorMovesOneCellPerKeyPress()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            Host.Program.Boot("TestScene");
            Actor actor = GameObject.Find("Actor").GetComponent<Actor>();
            Assert.True(UnityPlayer.RunUntil(() => ((GameTest)GameTest.Instance)._phase == GameTest.Phase.Main, 3f));
            Assert.Equal(new Vector3Int(3, -3, 0), actor.GridPosition);

            foreach (var (key, cell) in new[] { ("rightArrow", new Vector3Int(4, -3, 0)), ("rightArrow", new Vector3Int(5, -3, 0)), ("downArrow", new Vector3Int(5, -4, 0)) })
            {
                UnityPlayer.Tap(key);
                // Half a second per tap lets each one-cell move finish before the cell is checked.
                UnityPlayer.Run(0.5f);
                Assert.Equal(cell, actor.GridPosition);
            }
            Assert.Equal(new Vector3(88f, -56f, 0f), actor.transform.position);
            Assert.Equal((88f, -56f), (Camera.main.transform.position.x, Camera.main.transform.position.y));
            Assert.Empty(UnityPlayer.Errors);
        }
    }
}
