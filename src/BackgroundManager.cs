/*
 * Keeps one background active and parks the rest, inactive, in a pool matched by type string.
 * UpdateBackground and ResetBackground forward to the active one, if there is one.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundManager : MonoBehaviour
{
    public static BackgroundManager instance;

    public Background currentBackground;
    public List<Background> backgroundPool;

    /// <summary>
    /// Loaded in Start; CreateBackground searches it by each prefab's Background type.
    /// </summary>
    private ObjectManifest backgroundTypes;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        backgroundTypes = Resources.Load<ObjectManifest>("Manifests/Game/BackgroundManifest");
    }

    public void UpdateBackground(Vector2 anchor)
    {
        if(currentBackground != null)
            currentBackground.UpdateBackground(anchor);
    }

    public void ResetBackground()
    {
        if(currentBackground != null)
            currentBackground.Reset();
    }

    public void SpawnBackground(string type)
    {
        // Requesting the type already shown does nothing, not even a reset.
        if(currentBackground != null && currentBackground.type == type)
            return;

        for(int i = 0; i < backgroundPool.Count; i ++)
        {
            if(backgroundPool[i].type == type)
            {
                // Runs only once a pooled match is found, so an unknown type leaves the current
                // background showing.
                Despawn(currentBackground);

                Background background = backgroundPool[i];
                background.gameObject.SetActive(true);
                backgroundPool.Remove(background);

                currentBackground = background;
                currentBackground.Reset();
                return;
            }
        }

        // Nothing pooled matched, so a clone is made from the manifest and pooled inactive, and
        // the retry finds it. For example, switching to an unpooled type creates it, then the
        // retry parks the old background and activates the new one. With no manifest match,
        // nothing changes.
        if(CreateBackground(type))
            SpawnBackground(type);
    }

    public void Despawn(Background bg)
    {
        if(bg != null)
        {
            bg.gameObject.SetActive(false);
            backgroundPool.Add(bg);
            currentBackground = null;
        }
    }

    bool CreateBackground(string type)
    {
        for(int i = 0; i < backgroundTypes.objects.Count; i ++)
        {
            Background background = backgroundTypes.objects[i].GetComponent<Background>();
            if(background != null && background.type == type)
            {
                GameObject go = Instantiate(backgroundTypes.objects[i], transform);
                go.SetActive(false);
                backgroundPool.Add(go.GetComponent<Background>());
                return true;
            }
        }

        return false;
    }
}
