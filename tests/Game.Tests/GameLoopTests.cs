/*
 * Checks GameLoop's start-up order and its per-frame loop using a subclass that counts Init calls
 * and records the frame of each MainCoroutine pass. Run builds a small scene holding the sound
 * manager, camera and transition canvas with its Fade that the loop uses, then runs it for half a
 * second. The second test writes config.json first and checks that Init applied it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class GameLoopTests
{
    private class CountingLoop : GameLoop
    {
        public bool yieldOnce;
        public int initCount;
        /// <summary>
        /// Stays -1 if Init never runs; Init copies the pass count, so 0 means no pass came before
        /// it.
        /// </summary>
        public int passesAtInit = -1;
        public List<int> passFrames = new List<int>();

        public override void Init()
        {
            base.Init();
            initCount++;
            passesAtInit = passFrames.Count;
        }

        protected override IEnumerator MainCoroutine()
        {
            passFrames.Add(Time.frameCount);
            if (yieldOnce)
                yield return null;
        }
    }

    /// <summary>
    /// Registers and starts the scene, then runs it for 0.5 s. It returns the loop that the scene
    /// callback assigned while building the scene.
    /// </summary>
    private static CountingLoop Run(bool yieldOnce)
    {
        CountingLoop loop = null;
        UnityPlayer.RegisterScene("GameLoopTest", () =>
        {
            var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
            sound.BgmAudioSource = sound.gameObject.AddComponent<AudioSource>();
            sound.MeAudioSource = sound.gameObject.AddComponent<AudioSource>();
            sound.SEAudioSources = new List<AudioSource> { sound.gameObject.AddComponent<AudioSource>() };
            new GameObject("Main Camera").AddComponent<Camera>();
            var transition = new GameObject("TransitionCanvas");
            var image = new GameObject("Fade");
            image.transform.SetParent(transition.transform);
            var effects = transition.AddComponent<TransitionEffects>();
            effects.Canvas = transition.AddComponent<Canvas>();
            effects.Image = image.AddComponent<Image>();
            image.AddComponent<Fade>();
            loop = new GameObject("GameLoop").AddComponent<CountingLoop>();
            loop.yieldOnce = yieldOnce;
        });
        UnityPlayer.Start("GameLoopTest");
        UnityPlayer.Run(0.5f);
        return loop;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void InitRunsOnceBeforeThePassesWhichRunOneAFrame(bool yieldOnce)
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            var loop = Run(yieldOnce);
            Assert.Equal(1, loop.initCount);
            Assert.Equal(0, loop.passesAtInit);
            // A pass that ends without yielding is not run again in its frame, and one that yields
            // once is followed by the next pass in the frame it ends.
            Assert.True(loop.passFrames.Count >= 29);
            // Each pass must come exactly one frame after the one before, so no frame is skipped
            // or run twice.
            for (int i = 1; i < loop.passFrames.Count; i++)
                Assert.Equal(loop.passFrames[i - 1] + 1, loop.passFrames[i]);
            Assert.Empty(UnityPlayer.Errors);
        }
    }

    [Fact]
    public void InitLoadsTheSettingsTheConfigScreenSaved()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            // config.json as GameConfig.SaveConfigData writes it: the mute flags merged with the binding overrides.
            var saved = new InputSystem_Actions().asset;
            saved.FindAction("UI/Submit").ApplyBindingOverride("<Keyboard>/z");
            JsonUtility.Save(JsonUtility.ToMerge("{\"BGM\":true,\"SE\":false}", saved.SaveBindingOverridesAsJson()), "config.json");
            // A fresh actions asset carries no override, so the z binding asserted below can only
            // come from Init reading config.json.
            InputSystem.actions = new InputSystem_Actions().asset;

            Run(false);
            // BGM true and SE false in the saved JSON come back as the two mute flags.
            Assert.True(SoundManager.Instance.IsBgmMuted);
            Assert.False(SoundManager.Instance.IsSEMuted);
            Assert.Equal("<Keyboard>/z", InputSystem.actions.FindAction("UI/Submit").bindings[0].overridePath);
            Assert.Empty(UnityPlayer.Errors);
        }
    }
}
