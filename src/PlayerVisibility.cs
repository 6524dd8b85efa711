/*
 * Wraps the ScreenEffects component used for the player's view. Construction adds an image, names
 * the canvas "Visibility" and applies Clear. Clear runs FadeIn on Images[0] with zero duration,
 * and Blackout gives that image a fixed tint and runs FadeOut over 1.0, so Images[0] must exist
 * once Init has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerVisibility
{
    const string CANVAS_NAME = "Visibility";
    const byte COLOR_R = 229;
    const byte COLOR_G = 242;
    const byte COLOR_B = 204;
    const byte COLOR_A = 255;

    private ScreenEffects screenEffects; // スクリーンエフェクターマネージャー

    public ScreenEffects ScreenEffects
    {
        set { screenEffects = value; }
        get { return screenEffects; }
    }
    public PlayerVisibility(ScreenEffects screenEffects)
    {
        this.screenEffects = screenEffects;
        Init();
    }

    public void Init()
    {
        screenEffects.AddImage();
        screenEffects.SettingCanvas(CANVAS_NAME);
        Clear();
    }

    // 全快
    public void Clear()
    {
        screenEffects.FadeIn(0.0f, screenEffects.Images[0]);
    }
    // 視界不良
    public void Blackout()
    {
        screenEffects.Images[0].color = new Color32(COLOR_R, COLOR_G, COLOR_B, COLOR_A);
        screenEffects.FadeOut(1.0f, screenEffects.Images[0]);
    }
}
