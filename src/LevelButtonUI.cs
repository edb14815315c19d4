using UnityEngine;
using UnityEngine.UI;

public class LevelButtonUI : ButtonUI {

    // The level of this button relatedt to the GameData
    public int currentLevel {
        get; 
        private set;
    }

    // Status
    [Header("Status")]
    public bool locked = false;
    public Sprite lockedSprite;

    // Level status
    [Header("Level Status")]
    public Text levelText;
    public GameObject starDock;
    public Image[] stars;

    protected override void Awake() {
        base.Awake();
        // Stays -1 until SetLevel is called, so a click before that selects level -1.
        currentLevel = -1;
        // Show the current level on the UI level selector
        onFinish += () => { 
            LevelSelectionUI.instance.SelectLevel(currentLevel);
        };
    }

    // Assigns a level to this level button
    public void SetLevel (int level) {
        currentLevel = level;
        // Levels are zero-based internally and shown one-based: level 0 reads "1".
        levelText.text = (currentLevel+1).ToString();
    }

    // Merged methods from Level states
    public void Lock (bool lockLevel) {
        if(lockLevel) {
            // Only the sprite is swapped; unlocking calls RestoreAppearance to put the base sprite
            // and color back.
            img.sprite = lockedSprite;
            starDock.SetActive(false);
            isDisabled = true;
        } else {
            RestoreAppearance();
            starDock.SetActive(true);
            isDisabled = false;
        }
        locked = lockLevel;
    }

    public void SetStarCount(int n) {
        // Out-of-range counts are ignored and leave the stars as they were; 0 hides them all.
        if(n < 0 || n > stars.Length) {
            return;
        }
        for(int i = 0; i < stars.Length; i++) {
            if(i < n) {
                stars[i].gameObject.SetActive(true);
            } else {
                stars[i].gameObject.SetActive(false);
            }
        }
    }
}
