/*
 * Runs the game's screens. Start wires the control and menu buttons to Player, GameManager and
 * AdManager. The show methods switch panels and popups for the HUD, pause, end and loading
 * screens. Update animates the end-screen count-down, which turns points into flying coins and
 * pops stars, and animates the life lost on a death. Outside debugging it also refreshes a banner
 * ad on a timer and listens for a watched video to offer a respawn.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    // Singleton

    public static UIManager instance;

    // Cached References

    [Header("Panels and Roots")]
    public TabPanelUI mainPanel;
    public PopupRootUI mainRoot;

    [Header("HUD")]
    public Text scoreTextHUD;
    public Image[] livesHUD;

    [Header("Pause Screen")]
    public Text scoreText;
    public PopElementUI[] livesPause;

    [Header("End Screen")]
    public ProjectileElementUI coinProjectilePrefab;
    public Text coinText;
    public RectTransform coinIcon;
    public PopElementUI[] stars;

    [Header("Loading Screen")]
    public Image progressBar;

    [Header("Buttons")]
    public ButtonUI quitButton;
    public ButtonUI pauseButton;
    public ButtonUI resumeButton;
    public ButtonUI respawnButton;
    public ButtonUI watchAdButton;
    public ButtonUI restartButton;
    public ButtonUI nextButton;
    public ButtonUI settingsButton;
    public ButtonUI quitOverlay;

    [Header("Controls")]
    public ButtonUI leftButton;
    public ButtonUI rightButton;
    public ButtonUI jumpButton;
    public ButtonUI fireButton;

    // Data

    private bool adWatched;

    // Configs

    [Header("Config")]
    public float concludingScoreRate = 400f;
    public float concludingDelay = 1.5f;
    public float lifePopDelay = 1.2f;

    // Sounds

    [Header("Sounds")]
    public string pointTickSound = "point_tick";
    public float pointTickCooldown = 0.05f;
    
    public string coinSound = "coin";
    public float coinSoundCooldown = 0.1f;

    // Data

    private bool concluding;
    private float concludingTimer;

    private int coinCount;
    
    /// <summary>
    /// scorePool counts down from the final score, while both buildups grow by the same amount: one
    /// is compared with star thresholds, the other is spent in coin-sized chunks.
    /// </summary>
    private float scorePool;
    private float scoreBuildupStar;
    private float scoreBuildupCoin;

    private int pointThreshold;
    /// <summary>
    /// Stars already held for this level; only stars above this count award extra coins.
    /// </summary>
    private int previousStarCount;
    private int[] starThresholds;

    /// <summary>
    /// Set by StartLifePop; Update waits lifePopDelay seconds, then calls PopIn on
    /// livesPause[lifePopTarget].
    /// </summary>
    private bool lifePopping;
    private float lifePopTimer;
    private int lifePopTarget;

    // Ad Configs

    [Header("Ad Configs")]
    public float bannerRefreshTime = 30f;
    /// <summary>
    /// Start sets this to bannerRefreshTime, so the first banner shows on the first Update outside
    /// debugging.
    /// </summary>
    private float bannerTimer;

    // Unity Events

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        adWatched = false;
        bannerTimer = bannerRefreshTime;

        // Controls

        leftButton.onTick += delegate {
            Player.instance.Move(true);
        };

        rightButton.onTick += delegate {
            Player.instance.Move(false);
        };

        jumpButton.onTick += delegate {
            Player.instance.Jump();
        };

        fireButton.onTick += delegate {
            Player.instance.StartFire();
        };

        // Screens

        quitButton.onFinish += GameManager.instance.TryExitGame;
        pauseButton.onFinish += GameManager.instance.PauseLevel;
        resumeButton.onFinish += GameManager.instance.ResumeLevel;
        respawnButton.onFinish += GameManager.instance.RestartLevel;
        watchAdButton.onFinish += TriggerAd;
        restartButton.onFinish += GameManager.instance.StartLevel;
        nextButton.onFinish += delegate {
            GameManager.instance.TryLoadLevel(GameManager.instance.currentLevel + 1);
        };
        settingsButton.onFinish += ShowSettings;

        quitOverlay.onFinish += HideSettings;

        // Ad Loader

        if (!GameManager.instance.debugging)
        {
            AdManager.instance.adWatched += AdWatched;
        }
    }

    private void OnDisable() {
        if (!GameManager.instance.debugging)
        {
            AdManager.instance.adWatched -= AdWatched;
        }
    }

    private void Update()
    {
        // Runtime Screens

        if (mainPanel.currentTab == "hud")
        {
            fireButton.gameObject.SetActive(Player.instance.HasWeapon());
            scoreTextHUD.text = ScoreManager.instance.currentScore.ToString();
        }
        else if (mainPanel.currentTab == "load")
        {
            // The bar covers the upper half, so progress 0.4 gives 0.5 + 0.2 = 0.7.
            progressBar.fillAmount = 0.5f + LevelManager.instance.GetProgress() / 2f;
        }
        else if (concluding)
        {
            // The initial delay and the counting both use unscaled time, so they advance even when
            // Time.timeScale is zero.
            if (concludingTimer >= concludingDelay)
            {
                // At the default 400 points per second, a frame of about 0.0167 s moves about 6.7
                // points out of the pool and into both buildups.
                float pointBuildup = Time.unscaledDeltaTime * concludingScoreRate;
                scorePool -= pointBuildup;
                scoreBuildupStar += pointBuildup;
                scoreBuildupCoin += pointBuildup;

                SoundManager.instance.PlaySound(pointTickSound, Camera.main.transform.position, SoundManager.instance.GetUIVolume(), pointTickCooldown);

                // Star Popping
                for (int i = starThresholds.Length - 1; i >= 0; i--)
                {
                    if (Mathf.FloorToInt(scoreBuildupStar) >= starThresholds[i])
                    {
                        PopStar(i);
                        break;
                    }
                }

                // Coin Popping
                if (scoreBuildupStar <= starThresholds[2])
                {
                    if (scoreBuildupCoin >= pointThreshold)
                    {
                        CreateCoinProjectile(scoreText.rectTransform);
                        scoreBuildupCoin -= pointThreshold;
                    }
                }
                else if (scoreBuildupCoin >= pointThreshold / 2)
                {
                    CreateCoinProjectile(scoreText.rectTransform);
                    scoreBuildupCoin -= pointThreshold / 2;
                }

                // Score Text Updating
                scoreText.text = Mathf.Max(Mathf.FloorToInt(scorePool), 0).ToString();

                if (scorePool < 0)
                {
                    concluding = false;
                }
            }
            else
            {
                concludingTimer += Time.unscaledDeltaTime;
            }
        }
        else if (lifePopping)
        {
            lifePopTimer += Time.unscaledDeltaTime;
            if (lifePopTimer >= lifePopDelay)
            {
                livesPause[lifePopTarget].PopIn();
                lifePopping = false;
            }
        }

        // Banner Ad

        if (!GameManager.instance.debugging)
        {
            bannerTimer += Time.unscaledDeltaTime;

            // Subtracting instead of zeroing keeps the refresh period from drifting by each
            // frame's overshoot.
            if (bannerTimer >= bannerRefreshTime)
            {
                AdManager.instance.ShowBanner();

                bannerTimer -= bannerRefreshTime;
            }
        }
    }

    // Ad

    private void TriggerAd()
    {
        AdManager.instance.ShowVideo();
    }

    /// <summary>
    /// Swaps the ad button for respawn; with adWatched set, the next death screen neither offers
    /// the ad nor shows an extra life slot.
    /// </summary>
    public void AdWatched()
    {
        adWatched = true;
        watchAdButton.gameObject.SetActive(false);
        respawnButton.gameObject.SetActive(true);
    }

    public void ResetAdStatus()
    {
        adWatched = false;
    }

    // HUD

    public void UpdateLivesHUD()
    {
        // Image i is shown only when i is below the life count, e.g. 2 lives show images 0 and 1.
        int currentLives = Player.instance.GetCurrentLives();

        for (int i = 0; i < livesHUD.Length; i++)
        {
            if (i < currentLives)
            {
                livesHUD[i].gameObject.SetActive(true);
            }
            else
            {
                livesHUD[i].gameObject.SetActive(false);
            }
        }
    }

    public void ShowHUD()
    {
        UpdateLivesHUD();
        mainRoot.HideAll();
        mainPanel.SwitchTo("hud");
    }

    // Ending Conclusion Sequences

    private void StartConcluding()
    {
        // Starts from the saved coin total; each arriving coin adds one to it in
        // IncreaseCoinCount.
        coinCount = PlayerDataManager.instance.GetCoins();
        
        scorePool = ScoreManager.instance.currentScore;
        scoreBuildupStar = 0f;
        scoreBuildupCoin = 0f;

        pointThreshold = PlayerDataManager.instance.GetPointsPerCoin();
        previousStarCount = GameManager.instance.GetStarCount(GameManager.instance.currentLevel);
        // Fetched with the final score; Update reads index 2 as the third star.
        starThresholds = GameManager.instance.GetStarThresholds(GameManager.instance.currentLevel, ScoreManager.instance.currentScore);

        HideStars();

        concludingTimer = 0f;
        concluding = true;
    }

    private void IncreaseCoinCount()
    {
        coinCount++;
        coinText.text = coinCount.ToString();

        SoundManager.instance.PlaySound(coinSound, Camera.main.transform.position, SoundManager.instance.GetUIVolume(), coinSoundCooldown);
    }

    private void CreateCoinProjectile(RectTransform origin, int count = 1, bool randomized = false)
    {
        for (int i = 0; i < count; i++)
        {
            // Coins are parented to coinIcon and fly to its position, with i × 0.1 as FlyTo's
            // second argument: 0, 0.1 and 0.2 for three coins.
            ProjectileElementUI projectile = Instantiate(coinProjectilePrefab.gameObject, coinIcon).GetComponent<ProjectileElementUI>();
            
            if (randomized)
            {
                // Randomized coins start at a random point within the origin's sizeDelta around
                // its position.
                float halfX = origin.sizeDelta.x / 2f;
                float halfY = origin.sizeDelta.y / 2f;
                projectile.transform.position = new Vector2(origin.position.x + Random.Range(-halfX, halfX), origin.position.y + Random.Range(-halfY, halfY));
            }
            else
            {
                projectile.transform.position = origin.position;
            }
            
            projectile.onArrival += IncreaseCoinCount;
            projectile.FlyTo(coinIcon.position, i * 0.1f);
        }
    }

    private void PopStar(int i)
    {
        // Out-of-range indices and stars already popping or popped are ignored, so Update can call
        // this every frame.
        if (i < 0 || i >= stars.Length || stars[i].poppingOut || stars[i].poppedOut)
        {
            return;
        }

        stars[i].PopOut();

        // Additional Coin Awards
        if (i + 1 > previousStarCount)
        {
            // Index i is star i + 1, so coins come only for stars past previousStarCount: with 1
            // star held, indices 1 and 2 award coins and index 0 does not.
            CreateCoinProjectile(stars[i].transform.parent as RectTransform, PlayerDataManager.instance.GetCoinsByStar(1), true);
        }
    }

    private void HideStars()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].ZeroSize();
        }
    }

    public void ShowEndLevelScreen()
    {
        mainRoot.ShowPopup("buttons");
        mainRoot.ShowPopup("end");
        mainRoot.ShowPopup("score");
        mainRoot.ShowPopup("stars");

        mainPanel.SwitchTo("pause");

        scoreText.text = ScoreManager.instance.currentScore.ToString();
        coinText.text = PlayerDataManager.instance.GetCoins().ToString();

        resumeButton.gameObject.SetActive(false);
        respawnButton.gameObject.SetActive(false);
        watchAdButton.gameObject.SetActive(false);
        restartButton.gameObject.SetActive(true);
        nextButton.gameObject.SetActive(GameManager.instance.HasNextLevel());

        StartConcluding();
    }

    // Pause Menu

    private void StartLifePop()
    {
        lifePopTimer = 0f;
        // Targets the slot just past the remaining lives, which ShowPauseScreen keeps visible
        // after a death.
        lifePopTarget = Player.instance.GetCurrentLives();
        lifePopping = true;

        if (GameManager.instance.debugging)
        {
            Player.instance.ResetLives();
        }
    }

    public void ShowPauseScreen(bool death = false)
    {
        mainRoot.ShowPopup("buttons");
        mainRoot.ShowPopup("score");
        mainRoot.ShowPopup("pause");
        mainRoot.ShowPopup("lives");

        mainPanel.SwitchTo("pause");

        scoreText.text = ScoreManager.instance.currentScore.ToString();

        int livesLeft = Player.instance.GetCurrentLives();
        // After a death with no ad watched, one extra slot shows the life just lost, e.g. 2 lives
        // left shows 3 slots.
        int delta = (death && !adWatched) ? 1 : 0;
        int totalLives = livesLeft + delta;

        for (int i = 0; i < livesPause.Length; i++)
        {
            if (i < totalLives)
            {
                livesPause[i].ResetSize();
            }
            else
            {
                livesPause[i].ZeroSize();
            }
        }

        resumeButton.gameObject.SetActive(false);
        respawnButton.gameObject.SetActive(false);
        watchAdButton.gameObject.SetActive(false);
        restartButton.gameObject.SetActive(false);
        nextButton.gameObject.SetActive(false);
        
        // A pause offers resume and restart. After a death it offers respawn when totalLives - 1
        // is positive, e.g. 1 life left and no ad gives 2 - 1 = 1; otherwise it offers the ad if
        // none was watched outside debugging, and otherwise restart.
        if (!death)
        {
            resumeButton.gameObject.SetActive(true);
            restartButton.gameObject.SetActive(true);
        }
        else if (totalLives - 1 > 0)
        {
            respawnButton.gameObject.SetActive(true);
        }
        else if (!adWatched && !GameManager.instance.debugging)
        {
            watchAdButton.gameObject.SetActive(true);
        }
        else
        {
            restartButton.gameObject.SetActive(true);
        }


        if (death && !adWatched)
        {
            StartLifePop();
        }
    }

    // Settins

    public void ShowSettings()
    {
        // The overlay is shown before the settings popup and hidden after it; quitOverlay's
        // onFinish calls HideSettings.
        mainRoot.ShowPopup("overlay");
        mainRoot.ShowPopup("settings");
    }
    
    public void HideSettings()
    {
        mainRoot.HidePopup("settings");
        mainRoot.HidePopup("overlay");
    }

    // Loading Screen

    public void ShowLoadingScreen()
    {
        mainRoot.HideAll();
        mainPanel.SwitchTo("load");
    }
}
