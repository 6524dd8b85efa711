/*
 * Drives a Fade component on a bare image through the frame player and checks its flags, its alpha
 * and its active state. FadeOut shows the object and raises alpha from zero to the image's
 * starting alpha over the given time. FadeIn lowers alpha and hides the object at the end. A zero
 * time jumps straight to the end state.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FadeTests
{
    /// <summary>
    /// Colour and active state are set before Fade is added. The test can then expect the full
    /// starting colour back after a fade out, and IsActive to follow the initial activeSelf.
    /// </summary>
    private static Fade MakeFade(bool active)
    {
        var obj = new GameObject("Fade");
        var image = obj.AddComponent<Image>();
        image.color = new Color(0.2f, 0.4f, 0.6f, 1f);
        obj.SetActive(active);
        return obj.AddComponent<Fade>();
    }

    [Fact]
    public void FadeOutCoversAndFadeInUncoversOverTime()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            var fade = MakeFade(false);
            var image = fade.GetComponent<Image>();
            Assert.False(fade.IsActive);

            // Uncovering a hidden image ends at once.
            fade.FadeIn(0);
            Assert.False(fade.IsActive || fade.IsAnimation || fade.gameObject.activeSelf);

            fade.FadeOut(0.5f);
            Assert.True(fade.IsActive && fade.IsAnimation && fade.gameObject.activeSelf);
            Assert.Equal(0f, image.color.a);
            UnityPlayer.Run(0.25f);
            Assert.True(fade.IsAnimation);
            // Halfway through a 0.5 s fade out, alpha is about 0.5; the range allows for the size
            // of frame steps.
            Assert.InRange(image.color.a, 0.4f, 0.6f);
            Assert.True(UnityPlayer.RunUntil(() => !fade.IsAnimation, 0.3f));
            Assert.Equal((0.2f, 0.4f, 0.6f, 1f), (image.color.r, image.color.g, image.color.b, image.color.a));
            Assert.True(fade.IsActive);

            fade.FadeIn(0.5f);
            Assert.False(fade.IsActive);
            Assert.True(fade.IsAnimation && fade.gameObject.activeSelf);
            Assert.True(UnityPlayer.RunUntil(() => !fade.IsAnimation, 0.6f));
            Assert.Equal(0f, image.color.a);
            Assert.False(fade.gameObject.activeSelf);

            // A zero time covers at once, and again stays covered.
            fade.FadeOut(0);
            fade.FadeOut(0);
            Assert.True(fade.IsActive && !fade.IsAnimation);
            Assert.Equal(1f, image.color.a);
        }
    }

    [Fact]
    public void AnImageShownAtStartUpIsActive()
    {
        UnityPlayer.Reset();
        using (new TempDataPath())
        {
            var fade = MakeFade(true);
            Assert.True(fade.IsActive);
            Assert.False(fade.IsAnimation);
        }
    }
}
