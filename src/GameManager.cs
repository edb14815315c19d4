/*
 * Persistent singleton that drives the game's level flow across the main menu and game scenes.
 * TryLoadLevel records a pending level index and, when outside the game scene, loads that scene
 * asynchronously. Update then sees the game scene is active and calls LoadLevel, which clears
 * spawned objects and starts LevelManager's frame-by-frame build. When LevelManager raises
 * onLevelLoaded, StartLevel and the HUD run and time resumes. Pause, resume, restart and end calls
 * toggle Time.timeScale and the playing flag, while TryExitGame saves player data and returns to
 * the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first GameManager to wake and kept across scene loads.
    /// </summary>
    public static GameManager instance;

    [Header("Debugging")]
    public bool debugging;
    /// <summary>
    /// The level Start opens directly when debugging is set; debugging also blocks TryExitGame and
    /// the save in ScoreManager.ConcludeScore.
    /// </summary>
    public int levelIndex;
    public bool playing { get; private set; }
    /// <summary>
    /// -1 means no level, which isInLevel, GetCurrentBackground and HasNextLevel all rely on.
    /// </summary>
    public int currentLevel { get; private set; }

    /// <summary>
    /// Filled in Start from every LevelData asset under Resources/Levels; a level's index is its
    /// position in this array.
    /// </summary>
    private LevelData[] levels;
    /// <summary>
    /// These two hold a requested load until Update sees the game scene active; loadingLevel is -1
    /// when nothing is pending.
    /// </summary>
    private bool isLoadingLevel;
    private int loadingLevel;

    [Header("Config")]
    public Vector2 playerStart = new Vector2(0, 2);
    public string defaultBackground = "beach";

    [Header("Sounds")]
    public string levelStartSound = "level_start";
    public string levelEndSound = "level_end";

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Keeps this object alive across scene loads; a copy in a later-loaded scene takes the
            // else branch and destroys its own GameObject.
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        levels = Resources.LoadAll<LevelData>("Levels");

        // Starting at -1 lets Update on the main menu fill currentLevel from player data once that
        // data exists.
        currentLevel = -1;
        playing = false;
        isLoadingLevel = false;
        loadingLevel = -1;

        if (!debugging)
        {
            // No scene load is in progress here, so the menu loading bar is shown full.
            MainMenuManager.instance.UpdateLoadingScreen(1.0f);
            SoundManager.instance.PlayMenuMusic();
        }
        else
        {
            // Handlers are attached here because InitGame runs only when LoadLevelScene has been
            // started.
            TryLoadLevel(levelIndex);

            LevelManager.instance.onLevelLoaded += StartLevel;
            LevelManager.instance.onLevelLoaded += UIManager.instance.ShowHUD;
        }
    }

    // Update is called once per frame
    void Update()
    {
        string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        if (sceneName == "game")
        {
            // Clearing the flag after LoadLevel keeps the level from being rebuilt on every frame.
            if (isLoadingLevel)
            {
                LoadLevel(loadingLevel);
                isLoadingLevel = false;
            }
        }
        else if (sceneName == "mainmenu")
        {
            // Player data may not exist when Start runs, so currentLevel is filled on the first
            // menu frame where HasPlayer is true; after that the -1 check stops further reads.
            if (currentLevel < 0 && PlayerDataManager.instance.HasPlayer())
                currentLevel = PlayerDataManager.instance.GetCurrentLevel();
        }
    }

    void OnApplicationPause()
    {
        // SaveData writes nothing until player data has been loaded once.
        PlayerDataManager.instance.SaveData();
    }

    public void TryLoadLevel(int i)
    {
        // Out-of-range indices are ignored and leave any pending load untouched.
        if (GetLevelData(i) == null)
            return;

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "game")
        {
            MainMenuManager.instance.ShowLoadingScreen();
            StartCoroutine(LoadLevelScene());
        }

        // The actual load is deferred to Update; playing is cleared now so gameplay stops before
        // the level is rebuilt.
        playing = false;
        isLoadingLevel = true;
        loadingLevel = i;
    }

    IEnumerator LoadLevelScene()
    {
        var sceneload = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("game");

        // Subscribed before the first yield, so InitGame runs when the scene finishes loading.
        sceneload.completed += InitGame;

        while (!sceneload.isDone)
        {
            // Scene loading fills at most the first half of the bar, e.g. a progress of 0.9 shows
            // 0.45.
            MainMenuManager.instance.UpdateLoadingScreen(sceneload.progress / 2.0f);
            yield return null;
        }
    }

    void InitGame(UnityEngine.AsyncOperation sceneload)
    {
        // Subscribes to the LevelManager of the freshly loaded scene, so a finished level build
        // triggers StartLevel and the HUD.
        LevelManager.instance.onLevelLoaded += StartLevel;
        LevelManager.instance.onLevelLoaded += UIManager.instance.ShowHUD;

        BackgroundManager.instance.ResetBackground();
    }

    void LoadLevel(int i)
    {
        // Both spawn systems are cleared even if the index turns out invalid.
        FactoryManager.instance.DespawnAll();
        SpawnManager.instance.DespawnAll();

        LevelData data = GetLevelData(i);

        if (data != null)
        {
            LevelManager.instance.DespawnAll();

            BackgroundManager.instance.SpawnBackground(data.backgroundType);
            LevelManager.instance.LoadLevel(data);
            SpawnManager.instance.LoadLevel(data);

            // Time stays frozen behind the loading screen until LevelManager finishes and
            // StartLevel resumes play.
            PauseGame();
            UIManager.instance.ShowLoadingScreen();
            currentLevel = loadingLevel;
            loadingLevel = -1;
        }
    }

    public bool isInLevel()
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "game" && currentLevel >= 0;
    }

    /// <summary>
    /// Return level data for a index.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    private LevelData GetLevelData(int i)
    {
        // Any index outside 0 to levels.Length - 1, including -1, yields null, which callers turn
        // into defaults.
        if (i < 0 || i >= levels.Length)
            return null;
        return levels[i];
    }

    /// <summary>
    /// Return background information of current level.
    /// </summary>
    /// <returns></returns>
    public string GetCurrentBackground()
    {
        return GetBackground(currentLevel);
    }

    /// <summary>
    /// Return background information of chosen level.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public string GetBackground(int i)
    {
        LevelData data = GetLevelData(i);
        // Invalid indices, such as currentLevel -1 on the menu, fall back to defaultBackground.
        return data != null ? data.backgroundType : this.defaultBackground;
    }

    /// <summary>
    /// Return star count obtained on chosen level.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public int GetStarCount(int i)
    {
        LevelData data = GetLevelData(i);
        // Stars come from the stored score for the level; an invalid index gives 0.
        return data != null ? data.GetStarCount(PlayerDataManager.instance.GetScore(i)) : 0;
    }

    /// <summary>
    /// Return star count given chosen level and a score.
    /// </summary>
    /// <param name="i"></param>
    /// <param name="score"></param>
    /// <returns></returns>
    public int GetStarCount(int i, int score)
    {
        LevelData data = GetLevelData(i);
        return data != null ? data.GetStarCount(score) : 0;
    }

    /// <summary>
    /// Return star thresholds given level index and a score.
    /// </summary>
    /// <param name="i"></param>
    /// <param name="score"></param>
    /// <returns></returns>
    public int[] GetStarThresholds(int i, int score)
    {
        LevelData data = GetLevelData(i);
        // An invalid index yields three -1 thresholds.
        return data != null ? data.GetStarThresholds(score) : new int[] { -1, -1, -1 };
    }

    /// <summary>
    /// Pseudo check function to lock level in menu, unlock levels after another level has been cleared.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public bool isLockedLevel(int i)
    {
        // Level 0 is open whenever it exists; a higher level stays locked while the stored score
        // for the previous level is negative, e.g. level 3 opens once GetScore(2) is 0 or more.
        return GetLevelData(i) == null || (i >= 1 && PlayerDataManager.instance.GetScore(i - 1) < 0);
    }

    /// <summary>
    /// Return number of level that the game have.
    /// </summary>
    /// <returns></returns>
    public int GetLevelCount()
    {
        return levels.Length;
    }

    /// <summary>
    /// Check if we have a next level after the current one.
    /// </summary>
    /// <returns></returns>
    public bool HasNextLevel()
    {
        // With currentLevel at -1 this reports whether level 0 exists.
        return GetLevelData(currentLevel + 1) != null;
    }

    /// <summary>
    /// Main function call for when we press the exit button.
    /// </summary>
    public void TryExitGame()
    {
        // Data is saved before the scene switch begins.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "mainmenu" && !debugging)
        {
            PlayerDataManager.instance.SaveData();
            StartCoroutine(LoadMainMenu());
        }
    }

    IEnumerator LoadMainMenu()
    {
        var sceneload = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("mainmenu");

        sceneload.completed += ExitGame;

        while (!sceneload.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Pause the action in game, can be resumed later.
    /// </summary>
    void PauseGame()
    {
        // Zero timeScale halts scaled time and zero fixedDeltaTime stops fixed-step updates;
        // ResumeGame and ExitGame restore 1 and 0.02.
        Time.timeScale = 0.0f;
        Time.fixedDeltaTime = 0.0f;
        playing = false;

        SoundManager.instance.StopMusic();
    }

    /// <summary>
    /// Resume the action in game.
    /// </summary>
    void ResumeGame()
    {
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = 0.02f;
        playing = true;

        SoundManager.instance.PlayGameMusic();
    }
    
    
    /// <summary>
    /// Function that returns the game to its standby state, when we're on the main menu.
    /// </summary>
    void ExitGame(UnityEngine.AsyncOperation sceneload)
    {
        // Resets currentLevel from saved progress so the level selection reflects the player's
        // data.
        currentLevel = PlayerDataManager.instance.GetCurrentLevel();
        BackgroundManager.instance.ResetBackground();

        MainMenuManager.instance.mainPanel.defaultTab = "level";
        MainMenuManager.instance.GoToLevelSelection();

        AdManager.instance.DestroyBanner();

        // TryExitGame can be reached from the pause screen, so frozen time is undone here before
        // the menu runs.
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = 0.02f;

        SoundManager.instance.PlayMenuMusic();
    }


    // LEVEL TICK FUNCTIONS
    
    /// <summary>
    /// Prepare all systems for the start of a level.
    /// </summary>
    public void StartLevel()
    {
        Player.instance.SetSkin(
            SkinManager.instance.GetPlayerSkin(
                PlayerDataManager.instance.GetEquippedSkin("player")
                )
            );

        // Saving the start point and then restoring it puts the player at playerStart and makes
        // that the state RestartLevel returns to.
        Player.instance.SaveState(playerStart, 0, null);
        Player.instance.RestoreState();
        Player.instance.SetMount(null);
        Player.instance.ResetLives();
        LevelManager.instance.ResetCheckpoints();

        FactoryManager.instance.DespawnAll();
        SpawnManager.instance.DespawnAll();
        // Spawns are cleared first, then reset relative to the player's x, so nothing from a
        // previous attempt stays active.
        SpawnManager.instance.ResetAll(playerStart.x);
        UIManager.instance.ResetAdStatus();

        UIManager.instance.ShowHUD();

        ResumeGame();
    }

    /// <summary>
    /// Open the pause screen and pause the game.
    /// </summary>
    public void PauseLevel()
    {
        PauseGame();
        UIManager.instance.ShowPauseScreen(false);
    }

    /// <summary>
    /// Close the pause screen and resume the game.
    /// </summary>
    public void ResumeLevel()
    {
        UIManager.instance.ShowHUD();
        ResumeGame();
    }

    /// <summary>
    /// Open the stop screen after the player loses.
    /// </summary>
    public void StopLevel()
    {
        // Unlike PauseLevel, time and music keep running; only playing is cleared.
        UIManager.instance.ShowPauseScreen(true);
        playing = false;
    }

    /// <summary>
    /// Restart level.
    /// </summary>
    public void RestartLevel()
    {
        // Returns the player to the last saved state, then rebuilds spawns around that position's
        // x.
        Player.instance.RestoreState();
        FactoryManager.instance.DespawnAll();
        SpawnManager.instance.DespawnAll();
        SpawnManager.instance.ResetAll(Player.instance.transform.position.x);

        UIManager.instance.ShowHUD();

        ResumeGame();
    }

    /// <summary>
    /// Open the completion screen and show player scores.
    /// </summary>
    public void EndLevel()
    {
        UIManager.instance.ShowEndLevelScreen();
        // ConcludeScore awards coins, records and saves the score, so it must run while
        // currentLevel still names the finished level.
        ScoreManager.instance.ConcludeScore();

        // Played at the camera position using the UI volume.
        SoundManager.instance.PlaySound(levelEndSound, Camera.main.transform.position, SoundManager.instance.GetUIVolume());
    }
}
