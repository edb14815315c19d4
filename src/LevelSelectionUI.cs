using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out one button per level, copied from a template, each time the selection is shown.
/// </summary>
public class LevelSelectionUI : MonoBehaviour {

    // Singleton pattern
    public static LevelSelectionUI instance;

    // Buttons
    [Header("Buttons")]
    public LevelButtonUI buttonTemplate;
    public float spacing = 150;

    // Copies of the template, kept for the next show
    private List<LevelButtonUI> buttons = new List<LevelButtonUI>();

    void Awake() {
        if(instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
        }
    }

    // Refreshes the buttons every time the selection is shown
    void OnEnable() {
        int count = GameManager.instance.GetLevelCount();
        for(int i = 0; i < count; i++) {
            if(i >= buttons.Count) {
                GameObject copy = Instantiate(buttonTemplate.gameObject, buttonTemplate.transform.parent);
                copy.name = "level_" + (i + 1);
                copy.transform.localPosition = buttonTemplate.transform.localPosition + new Vector3(i * spacing, 0, 0);
                // Active before use, so its Awake has set img for Lock
                copy.SetActive(true);
                buttons.Add(copy.GetComponent<LevelButtonUI>());
            }
            buttons[i].SetLevel(i);
            buttons[i].Lock(GameManager.instance.isLockedLevel(i));
            buttons[i].SetStarCount(GameManager.instance.GetStarCount(i));
        }
        // Only the copies are shown
        buttonTemplate.gameObject.SetActive(false);
    }

    public void SelectLevel(int i) {
        GameManager.instance.TryLoadLevel(i);
    }

}
