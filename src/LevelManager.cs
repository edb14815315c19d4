/*
 * Builds a level's objects over several frames from a LevelData, reusing pooled GameObjects.
 * LoadLevel resets counters and sets loading; each Update spawns up to speed items from the
 * geometry list, then the checkpoint list, then the single level end, stepping through LoadState
 * in that order. When the spawned count reaches the total it clears loading and raises
 * onLevelLoaded. SpawnObject takes a matching inactive object from the pool, or instantiates one
 * from the manifest, applies the spawn point's transform and component settings and marks it
 * spawned; the despawn methods return objects to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loading phases in the order Update walks them; DONE is reached only after the level end spawns.
/// </summary>
public enum LoadState
{
    GEOMETRY,
    CHECKPOINTS,
    END,
    DONE
}

public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;

    /// <summary>
    /// objectPool holds inactive objects ready for reuse and objects holds spawned ones; ObjectInfo
    /// entries move between the two.
    /// </summary>
    [Header("Pools")]
    public List<ObjectInfo> objectPool;
    public List<ObjectInfo> objects;
    /// <summary>
    /// Filled during the CHECKPOINTS phase and cleared by LoadLevel.
    /// </summary>
    public List<Checkpoint> checkpoints;

    /// <summary>
    /// Items spawned per frame in the geometry and checkpoint phases; it must be positive for those
    /// phases to advance.
    /// </summary>
    [Header("Config")]
    public int speed = 1;

    public LoadState state{ get; private set; }
    public bool loading { get; private set; }

    // Manifest containing all objects in game.
    private ObjectManifest objectTypes;

    private LevelData levelData;
    /// <summary>
    /// stateOffset counts the items of finished phases, so currentCount - stateOffset is the index
    /// within the current list.
    /// </summary>
    private int stateOffset;
    private int currentCount;
    private int totalCount;

    /// <summary>
    /// Starts as an empty delegate so it can be invoked with no subscribers.
    /// </summary>
    public OnLevelLoaded onLevelLoaded = delegate { };

    public delegate void OnLevelLoaded();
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
        objectPool = new List<ObjectInfo>();
        objects = new List<ObjectInfo>();
        checkpoints = new List<Checkpoint>();

        // Loading manifest of objects.
        objectTypes = Resources.Load<ObjectManifest>("Manifests/Game/LevelManifest");

        loading = false;

        stateOffset = 0;
        currentCount = 0;
        totalCount = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (!loading)
            return;

        if (state == LoadState.GEOMETRY)
        {
            // With 5 geometry items, 2 checkpoints and speed 2, frames spawn geometry 0-1, 2-3,
            // then 4 and switch with offset 5; the next frame spawns both checkpoints, the next
            // the end, reaching the total of 8.
            int i = currentCount - stateOffset;
            int max = Mathf.Min(i + speed, levelData.geometryInfo.Count);
            for(; i < max; i++)
            {
                SpawnObject(levelData.geometryInfo[i]);
                currentCount++;
            }

            // An empty list moves on at once, since max is then 0.
            if (i >= levelData.geometryInfo.Count)
            {
                state = LoadState.CHECKPOINTS;
                stateOffset += levelData.geometryInfo.Count;
            }
        }
        else if (state == LoadState.CHECKPOINTS)
        {
            int i = currentCount - stateOffset;
            int max = Mathf.Min(i + speed, levelData.checkpointInfo.Count);
            for (; i < max; i++)
            {
                checkpoints.Add( SpawnObject(levelData.checkpointInfo[i]).GetComponent<Checkpoint>() );
                currentCount++;
            }

            if (i >= levelData.checkpointInfo.Count)
            {
                state = LoadState.END;
                stateOffset += levelData.checkpointInfo.Count;
            }
        }
        else if (state == LoadState.END)
        {
            SpawnObject(levelData.levelEnd);
            currentCount++;

            state = LoadState.DONE;
            stateOffset++;
        }

        // Checked on every loading frame, so onLevelLoaded fires in the same frame the level end
        // spawns.
        if (currentCount >= totalCount)
        {
            loading = false;
            onLevelLoaded();
        }
    }

    public void LoadLevel(LevelData data)
    {
        levelData = data;
        // A null level leaves loading off and the counters unchanged.
        if (levelData == null)
            return;

        state = LoadState.GEOMETRY;
        loading = true;

        stateOffset = 0;
        currentCount = 0;
        totalCount = GetTotalCount();

        checkpoints.Clear();
    }

    public float GetProgress()
    {
        // Before any level is loaded totalCount is 0, which makes this float division NaN.
        return (float)currentCount / totalCount;
    }

    private int GetTotalCount()
    {
        int sum = 0;
        if (levelData != null)
        {
            sum += levelData.geometryInfo.Count;
            sum += levelData.checkpointInfo.Count;
            // The extra 1 is the level end object.
            sum += 1;
        }
        return sum;
    }

    // POOL FUNCTIONS.

    /// <summary>
    /// Spawn an object using spawn point information.
    /// </summary>
    /// <param name="spawnInfo"></param>
    /// <returns></returns>
    public GameObject SpawnObject(SpawnPoint spawnInfo)
    {
        for (int i = 0; i < objectPool.Count; i++)
        {
            // Only the pool of inactive objects is searched, so an object already placed in the
            // level is never reused.
            if (objectPool[i].type == spawnInfo.GetSpawnType())
            {
                // Apply transform information.
                GameObject obj = objectPool[i].obj;
                obj.transform.position = spawnInfo.GetSpawnPoint();
                obj.transform.rotation = Quaternion.Euler(spawnInfo.GetInfo("rx"), spawnInfo.GetInfo("ry"), spawnInfo.GetInfo("rz"));

                Vector3 scale = new Vector3(spawnInfo.GetInfo("sx"), spawnInfo.GetInfo("sy"), spawnInfo.GetInfo("sz"));
                // Zero or negative x and y scales become 1, so an absent scale entry still gives a
                // visible object; z is used as given.
                scale.Set( 
                    scale.x <= 0.0f ? 1.0f : scale.x,
                    scale.y <= 0.0f ? 1.0f : scale.y,
                    scale.z);

                obj.transform.localScale = scale;

                // Sprite Renderer Size specific apply.
                SpriteRenderer rend = obj.GetComponent<SpriteRenderer>();
                if( rend != null )
                    rend.size = new Vector2(spawnInfo.GetInfo("sr_w"), spawnInfo.GetInfo("sr_h"));

                // Moving Platform specific apply.
                MovingPlatform mp = obj.GetComponent<MovingPlatform>();
                if (mp != null)
                {
                    mp.activeDelay = spawnInfo.GetInfo("mp_d");
                    mp.speed.Set(spawnInfo.GetInfo("mp_sx"), spawnInfo.GetInfo("mp_sy"));
                    mp.range = spawnInfo.GetInfo("mp_r");
                    mp.looping = spawnInfo.GetInfo("mp_l") > 0;
                }

                // Setting object active.
                obj.SetActive(true);
                var info = objectPool[i];
                // Moving it to objects lets DespawnObject and DespawnAll return it later.
                objectPool.Remove(info);
                objects.Add(info);

                return obj;
            }
        }

        // If we had not found any object in pool, try to create one.
        if (CreateObject(spawnInfo.GetSpawnType()))
            return SpawnObject(spawnInfo);

        // Reached when the type is absent from the manifest; otherwise the recursive call finds
        // the newly pooled object.
        return null;
    }

    /// <summary>
    /// Despawn object.
    /// </summary>
    /// <param name="info"></param>
    public void DespawnObject(ObjectInfo info)
    {
        // Objects not currently spawned are ignored, which keeps duplicates out of the pool.
        if (objects.Contains(info))
        {
            info.obj.SetActive(false);
            objects.Remove(info);
            objectPool.Add(info);
        }
    }

    /// <summary>
    /// Despawn all.
    /// </summary>
    public void DespawnAll()
    {
        foreach (ObjectInfo obj in objects)
        {
            obj.obj.SetActive(false);
            objectPool.Add(obj);
        }
        // Cleared after the loop because the foreach cannot remove from the list it walks.
        objects.Clear();
    }

    /// <summary>
    /// Reset all checkpoints.
    /// </summary>
    public void ResetCheckpoints()
    {
        for(int i = 0; i < checkpoints.Count; i++)
        {
            checkpoints[i].Reset();
        }
    }

    /// <summary>
    /// Create an object with specified type and adds it into the pool.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private bool CreateObject(string type)
    {
        for (int i = 0; i < objectTypes.objects.Count; i++)
        {
            // Manifest names are lowercased before comparing, so only lower-case spawn types can
            // match.
            if (objectTypes.objects[i].name.ToLower() == type)
            {
                // New objects are parented under this manager and wait inactive in the pool.
                GameObject obj = Instantiate<GameObject>(objectTypes.objects[i], this.transform);
                obj.SetActive(false);
                objectPool.Add(new ObjectInfo(obj, objectTypes.objects[i].name.ToLower()));
                return true;
            }
        }
        return false;
    }
}
