using System.Collections.Generic;
using UnityEngine;

public class SpawnManager : MonoBehaviour
{
    public static SpawnManager instance;

    [Header("Pools")]
    public List<Creature> enemyPool;
    public List<Creature> enemies;
    public List<Collectible> collectiblePool;
    public List<Collectible> collectibles;

    // The trigger box ends at the spawn point and reaches back toward the player, so the player
    // walking right enters it while the spawn point is still some way ahead.
    [Header("Config")]
    public Vector2 triggerSize = new Vector2(16, 40);
    public Vector2 triggerOffset = new Vector2(-8, 0);

    // Manifests of all enemies and collectibles.
    private ObjectManifest enemyTypes;
    private ObjectManifest collectibleTypes;

    // One state per spawn point of the level, by index.
    private LevelData levelData;
    private SpawnState[] enemyStates;
    private SpawnState[] collectibleStates;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        enemyPool = new List<Creature>();
        enemies = new List<Creature>();
        collectiblePool = new List<Collectible>();
        collectibles = new List<Collectible>();

        enemyTypes = Resources.Load<ObjectManifest>("Manifests/Game/EnemyManifest");
        collectibleTypes = Resources.Load<ObjectManifest>("Manifests/Game/CollectibleManifest");
    }

    // Update is called once per frame
    void Update()
    {
        if (!GameManager.instance.playing)
            return;

        Vector2 position = Player.instance.transform.position;

        // Each spawn fires once, when the player enters its trigger box.
        for (int i = 0; i < enemyStates.Length; i++)
        {
            if (enemyStates[i].isValid(position))
            {
                enemyStates[i].Trigger();
                SpawnEnemy(levelData.enemyInfo[i].GetSpawnType(), levelData.enemyInfo[i].GetSpawnPoint());
            }
        }

        for (int i = 0; i < collectibleStates.Length; i++)
        {
            if (collectibleStates[i].isValid(position))
            {
                collectibleStates[i].Trigger();
                SpawnCollectible(levelData.collectibleInfo[i].GetSpawnType(), levelData.collectibleInfo[i].GetSpawnPoint());
            }
        }
    }

    public void LoadLevel(LevelData data)
    {
        levelData = data;

        enemyStates = new SpawnState[data.enemyInfo.Count];
        for (int i = 0; i < enemyStates.Length; i++)
        {
            enemyStates[i] = new SpawnState(data.enemyInfo[i].GetSpawnPoint(), triggerSize, triggerOffset);
        }

        collectibleStates = new SpawnState[data.collectibleInfo.Count];
        for (int i = 0; i < collectibleStates.Length; i++)
        {
            collectibleStates[i] = new SpawnState(data.collectibleInfo[i].GetSpawnPoint(), triggerSize, triggerOffset);
        }
    }

    /// <summary>
    /// Re-arm the spawns whose trigger box reaches x or beyond; those behind x stay spent, so a
    /// respawn brings back nothing behind the player.
    /// </summary>
    /// <param name="x"></param>
    public void ResetAll(float x)
    {
        ResetStates(enemyStates, x);
        ResetStates(collectibleStates, x);
    }

    void ResetStates(SpawnState[] states, float x)
    {
        for (int i = 0; i < states.Length; i++)
        {
            if (states[i].triggerBox.xMax >= x)
                states[i].Reset();
            else
                states[i].Trigger();
        }
    }

    // POOL FUNCTIONS.

    Creature SpawnEnemy(string type, Vector2 position)
    {
        return Spawn(enemyPool, enemies, enemyTypes, (enemy) => enemy.type, type, position);
    }

    public Collectible SpawnCollectible(string type, Vector2 position)
    {
        return Spawn(collectiblePool, collectibles, collectibleTypes, (collectible) => collectible.type, type, position);
    }

    /// <summary>
    /// Take a pooled object of a type to the position, making one more from the manifest if the
    /// pool has none.
    /// </summary>
    T Spawn<T>(List<T> pool, List<T> active, ObjectManifest manifest, System.Func<T, string> typeOf, string type, Vector2 position) where T : Component
    {
        for (int i = 0; i < pool.Count; i++)
        {
            if (typeOf(pool[i]) == type)
            {
                // The position is set before enabling, as OnEnable reads it.
                T obj = pool[i];
                obj.transform.position = position;
                obj.gameObject.SetActive(true);
                pool.Remove(obj);
                active.Add(obj);
                return obj;
            }
        }

        // If we had not found any object in pool, try to create one.
        if (Create(pool, manifest, typeOf, type))
            return Spawn(pool, active, manifest, typeOf, type, position);

        return null;
    }

    public void Despawn(Collectible collectible)
    {
        if (collectibles.Contains(collectible))
        {
            collectible.gameObject.SetActive(false);
            collectibles.Remove(collectible);
            collectiblePool.Add(collectible);
        }
    }

    /// <summary>
    /// Every active enemy and collectible goes back to its pool; enemies only leave play this way.
    /// </summary>
    public void DespawnAll()
    {
        ReturnAll(enemyPool, enemies);
        ReturnAll(collectiblePool, collectibles);
    }

    void ReturnAll<T>(List<T> pool, List<T> active) where T : Component
    {
        foreach (T obj in active)
        {
            obj.gameObject.SetActive(false);
            pool.Add(obj);
        }
        active.Clear();
    }

    bool Create<T>(List<T> pool, ObjectManifest manifest, System.Func<T, string> typeOf, string type) where T : Component
    {
        for (int i = 0; i < manifest.objects.Count; i++)
        {
            T prefab = manifest.objects[i].GetComponent<T>();
            if (prefab != null && typeOf(prefab) == type)
            {
                GameObject obj = Instantiate(manifest.objects[i], transform);
                obj.SetActive(false);
                pool.Add(obj.GetComponent<T>());
                return true;
            }
        }
        return false;
    }
}
