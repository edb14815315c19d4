/*
 * Runs the main menu as a single instance. Start hooks each button's onFinish to an action: play
 * and back switch mainPanel between the "level" and "main" tabs. Shop and settings show the
 * "overlay" popup and then their own, and quitOverlay hides all three. PlayerDataManager supplies
 * the coin and score texts, either here at Start or later through UpdatePlayerStats.
 * ShowLoadingScreen closes every popup before switching to the "load" tab, whose bar
 * UpdateLoadingScreen fills.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the main menu: its tabs and popups, the player's stats and the loading bar.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
    // Singleton

    public static MainMenuManager instance;

    // Cached References

    [Header("Panels and Roots")]
    public TabPanelUI mainPanel;
    public PopupRootUI mainRoot;

    [Header("Stats")]
    public Text coinText;
    public RectTransform coinIcon;
    public Text scoreText;

    [Header("Loading Screen")]
    public Image progressBar;

    [Header("Buttons")]
    public ButtonUI playButton;
    public ButtonUI backButton;
    public ButtonUI shopButton;
    public ButtonUI settingsButton;
    public ButtonUI quitOverlay;

    // Unity Events

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A second copy removes its whole GameObject, so instance keeps pointing at the first
            // manager.
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // Screens

        playButton.onFinish += GoToLevelSelection;
        backButton.onFinish += delegate {
            mainPanel.SwitchTo("main");
        };
        shopButton.onFinish += ShowShop;
        settingsButton.onFinish += ShowSettings;

        // One tap on this button closes the shop or settings popup, whichever is shown, together
        // with the overlay.
        quitOverlay.onFinish += HidePopups;

        // Stats

        // Before the player data is loaded, PlayerDataManager shows the stats itself once it has
        // them.
        if (PlayerDataManager.instance.HasPlayer())
        {
            UpdatePlayerStats();
        }
    }

    // Stats

    public void UpdatePlayerStats()
    {
        coinText.text = PlayerDataManager.instance.GetCoins().ToString();
        scoreText.text = PlayerDataManager.instance.GetTotalScore().ToString();
    }

    // Popups

    public void ShowShop()
    {
        mainRoot.ShowPopup("overlay");
        mainRoot.ShowPopup("shop");
    }

    public void ShowSettings()
    {
        mainRoot.ShowPopup("overlay");
        mainRoot.ShowPopup("settings");
    }

    public void HidePopups()
    {
        // Both popups are hidden since the caller does not say which one is open; the overlay goes
        // last.
        mainRoot.HidePopup("shop");
        mainRoot.HidePopup("settings");
        mainRoot.HidePopup("overlay");
    }

    // Level Selection

    public void GoToLevelSelection()
    {
        mainPanel.SwitchTo("level");
    }

    // Loading Screen

    public void UpdateLoadingScreen(float progress)
    {
        // Image clamps fillAmount to 0..1, so 0.5 fills half the bar.
        progressBar.fillAmount = progress;
    }

    public void ShowLoadingScreen()
    {
        // Popups are closed first so none stays over the loading tab.
        mainRoot.HideAll();
        mainPanel.SwitchTo("load");
    }
}
