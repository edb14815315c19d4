/*
 * A settings popup whose two buttons switch sound effects and music on or off, showing an off
 * sprite whenever a volume is zero. Each time the popup is enabled, it waits until both buttons
 * have their Image before redrawing them.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsUI : PopupUI {

    // Appearance
    [Header("Appearance")]
    public Sprite effectOff;
    public Sprite musicOff;

    // Elements
    [Header("Buttons")]
    public ButtonUI effectButton;
    public ButtonUI musicButton;

    void Start() {
        effectButton.onFinish += ToggleEffects;
        musicButton.onFinish += ToggleMusic;
    }

    bool waiting = false;

    protected override void OnEnable() {
        base.OnEnable();
        waiting = true;
    }

    protected override void Update() {
        base.Update();
        // Waits to load elements first
        if(waiting && effectButton.img != null && musicButton.img != null) {
            waiting = false;
            RefreshButtons();
        }
    }

    // Upodates the buttons based on current volumes
    private void RefreshButtons () {
        if(SoundManager.instance.effectVolume > 0) {
            effectButton.img.sprite = effectButton.baseSprite;
        } else {
            effectButton.img.sprite = effectOff;
        }
        if(SoundManager.instance.musicVolume > 0) {
            musicButton.img.sprite = musicButton.baseSprite;
        } else {
            musicButton.img.sprite = musicOff;
        }
    }

    // Toggle
    public void ToggleEffects () {
        // Any positive volume becomes 0 and zero becomes 1. For example, 0.4 switches off, and the
        // next toggle restores full volume rather than 0.4.
        SoundManager.instance.SetEffectVolume(SoundManager.instance.effectVolume > 0 ? 0 : 1);
        RefreshButtons();
    }

    // Toggle
    public void ToggleMusic () {
        SoundManager.instance.SetMusicVolume(SoundManager.instance.musicVolume > 0 ? 0 : 1);
        RefreshButtons();
    }

}
