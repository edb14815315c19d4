/*
 * Keeps the player's PlayerData in memory across scenes and persists it with BinaryFormatter to a
 * file in Application.persistentDataPath. Start loads that file, or in debugging creates fresh
 * data without loading; RepairData replaces missing or unreadable data with a new PlayerData and
 * refreshes the main menu stats. SaveData writes only after a load has completed once, so
 * debugging sessions never overwrite the file. The remaining public methods forward coins, scores,
 * skins and reward timing to PlayerData, converting scores and stars into coins at fixed rates.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class PlayerDataManager : MonoBehaviour
{
    public static PlayerDataManager instance;

    private static string databaseUrl = string.Empty;

    private PlayerData playerData;

    private string localUserID;
    /// <summary>
    /// Set after a local load; SaveDataLocal writes nothing until then.
    /// </summary>
    private bool loadedOnce;
    private bool loading;
    private bool loadingLocal;
    private float loadingTimer;

    [Header("Config")]
    public float timeout = 5.0f;
    /// <summary>
    /// Conversion rates used by the coin helpers below.
    /// </summary>
    private int pointsPerCoin = 500;
    private int coinsPerStar = 10;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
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
        // In debugging only in-memory data is created and loadedOnce stays false, so SaveData
        // never writes.
        if( !GameManager.instance.debugging )
            LoadData(false);
        else
            CreatePlayer();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void LoadData(bool localId = false)
    {
        LoadDataLocal();
    }

    public void LoadDataLocal()
    {
        string path = Application.persistentDataPath + "/localplayer.dat";
        Debug.Log("ISLAND: LOADING PLAYER DATA FROM LOCAL FILE: [PATH: " + path + " ]");

        if (File.Exists(path))
        {
            Debug.Log("ISLAND: SAVE FILE FOUND, DESERIALIZING...");
            // Opened read-only and closed after the deserialize attempt, whether or not a
            // SerializationException occurred.
            FileStream file = File.Open(path, FileMode.Open, FileAccess.Read);
            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                playerData = (PlayerData)bf.Deserialize(file);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                // An unreadable save leaves playerData null, so RepairData starts new data.
            }
            file.Close();
        }

        // Runs even when no file exists, so playerData is non-null after this call.
        RepairData();
        loadedOnce = true;
    }

    void RepairData()
    {
        if( playerData == null)
        {
            Debug.Log("ISLAND: PLAYER DATA LOADED INCORRECTLY, CREATING NEW PLAYER DATA");
            CreatePlayer();
        }

        // Requires the main menu's manager to exist when data is loaded.
        MainMenuManager.instance.UpdatePlayerStats();
    }

    public void SaveData()
    {
        SaveDataLocal();
    }

    public void SaveDataLocal()
    {
        if (!loadedOnce)
            return;

        string path = Application.persistentDataPath + "/localplayer.dat";
        Debug.Log("ISLAND: SAVING PLAYER DATA LOCALLY: [PATH: " + path + " ]");

        // Saving before any data exists writes a fresh PlayerData.
        if (playerData == null)
            CreatePlayer();

        // File.Create replaces any previous save.
        FileStream file = File.Create(path);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(file, playerData);
        file.Close();
    }

    void CreatePlayer()
    {
        playerData = new PlayerData();
    }

    void CreateLocalPlayer()
    {
        // Two random file names with dots removed give a 22-character base; Random.Range(1,
        // length) then picks 1 to length - 1 rounds of swapping one random character for another,
        // and local_ is prefixed.
        string localID = Path.GetRandomFileName() + Path.GetRandomFileName();
        localID = localID.Replace(".", string.Empty);

        int rand = Random.Range(1, localID.Length);
        for (int i = 0; i < rand; i++)
            localID = localID.Replace(Utilities.GetRandomChar(), Utilities.GetRandomChar());
        localID = "local_" + localID;

        File.WriteAllText(Application.persistentDataPath + "/localplayer.dat", localID);
    }

    string GetLocalUserID()
    {
        if (File.Exists(Application.persistentDataPath + "/localplayer.dat"))
            return File.ReadAllText(Application.persistentDataPath + "/localplayer.dat");
        // Returns NOT_CREATED when the file is missing.
        return "NOT_CREATED";
    }

    public bool HasPlayer()
    {
        // The forwarders below dereference playerData, so callers such as GameManager.Update check
        // this first.
        return playerData != null;
    }

    /// <summary>
    /// Adds received amount of coins.
    /// </summary>
    /// <param name="amount"></param>
    public void AddCoins(int amount)
    {
        playerData.AddCoins(amount);
    }

    /// <summary>
    /// Add coins by processing the score.
    /// </summary>
    /// <param name="score"></param>
    public void AddCoinsByScore(int score)
    {
        // score / pointsPerCoin is integer division, so 1250 points give 2 coins and 499 give 0;
        // FloorToInt receives an already-truncated value.
        playerData.AddCoins(Mathf.FloorToInt(score / pointsPerCoin));
    }

    /// <summary>
    /// Add coins by processing a star count.
    /// </summary>
    /// <param name="count"></param>
    public void AddCoinsByStar(int count)
    {
        // Each star is worth coinsPerStar coins, e.g. 2 stars give 20.
        playerData.AddCoins(count * coinsPerStar);
    }

    /// <summary>
    /// Removes received amount of coins.
    /// </summary>
    /// <param name="amount"></param>
    public void RemoveCoins(int amount)
    {
        playerData.RemoveCoins(amount);
    }

    /// <summary>
    /// Return amount of coins.
    /// </summary>
    /// <returns></returns>
    public int GetCoins()
    {
        return playerData.GetCoins();
    }

    /// <summary>
    /// Return coins earned given a score.
    /// </summary>
    /// <param name="score"></param>
    /// <returns></returns>
    public int GetCoinsByScore(int score)
    {
        // Same formula as AddCoinsByScore, so the amount shown matches the amount awarded.
        return Mathf.FloorToInt(score / pointsPerCoin);
    }

    /// <summary>
    /// Return coins earned given a star count.
    /// </summary>
    /// <returns></returns>
    public int GetCoinsByStar(int count)
    {
        return count * coinsPerStar;
    }

    /// <summary>
    /// Return the amount of points required for every coin earned.
    /// </summary>
    /// <returns></returns>
    public int GetPointsPerCoin()
    {
        return pointsPerCoin;
    }

    /// <summary>
    /// Register a score on a level.
    /// </summary>
    /// <param name="level"></param>
    /// <param name="score"></param>
    public void RegisterScore(int level, int score)
    {
        playerData.RegisterScore(level, score);
    }

    /// <summary>
    /// Return the score of chosen level.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public int GetScore(int i)
    {
        return playerData.GetScore(i);
    }

    /// <summary>
    /// Return the total sum of scores up to this moment.
    /// </summary>
    /// <returns></returns>
    public int GetTotalScore()
    {
        return playerData.GetTotalScore();
    }

    /// <summary>
    /// Get current level.
    /// </summary>
    /// <returns></returns>
    public int GetCurrentLevel()
    {
        return playerData.GetCurrentLevel();
    }

    /// <summary>
    /// Add a new skin to the skin list.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="category"></param>
    public void AddSkin(string name, string category)
    {
        playerData.AddSkin(name, category);
    }

    /// <summary>
    /// Return wether or not we have a skin in our inventory.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool HasSkin(string name)
    {
        return playerData.HasSkin(name);
    }

    /// <summary>
    /// Equip chosen skin.
    /// </summary>
    /// <param name="name"></param>
    public void EquipSkin(string name)
    {
        playerData.EquipSkin(name);
    }

    /// <summary>
    /// Get the name of the equipped skin in the chosen category.
    /// </summary>
    /// <param name="category"></param>
    /// <returns></returns>
    public string GetEquippedSkin(string category)
    {
        return playerData.GetEquippedSkin(category);
    }

    /// <summary>
    /// Return wether or not we have this skin equipped.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool isWearingSkin(string name)
    {
        return playerData.isWearingSkin(name);
    }

    /// <summary>
    /// Return wether or not we have the daily reward ready to use.
    /// </summary>
    /// <returns></returns>
    public bool GetRewardStatus()
    {
        return playerData.GetRewardStatus();
    }

    /// <summary>
    /// Return remaining time in seconds until next reward is ready.
    /// </summary>
    /// <returns></returns>
    public int GetRemainingRewardTime()
    {
        return playerData.GetRemainingRewardTime();
    }

    /// <summary>
    /// Update the reward timer.
    /// </summary>
    public void UpdateRewardTime()
    {
        playerData.UpdateRewardTime();
    }
}
