/*
 * Instantiates trails and mounts from resource manifests by lowercased prefab name. It recycles
 * projectiles through two lists: projectilePool holds inactive ones and projectiles holds those in
 * play. SpawnProjectile takes a matching pooled projectile, or clones a prototype from
 * projectileTypes into the pool and retries. Despawn and DespawnAll deactivate projectiles and
 * move them back to the pool. The manifests and both lists are set up in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class FactoryManager : MonoBehaviour
{
    public static FactoryManager instance;

    [Header("Projectiles")]
    public List<Projectile> projectilePool;
    public List<Projectile> projectiles;
    /// <summary>
    /// Prototypes that CreateProjectile copies, matched by Projectile.type rather than by name.
    /// </summary>
    public HashSet<Projectile> projectileTypes;

    private ObjectManifest trailTypes;
    private ObjectManifest mountTypes;

    [Header("Pool Info")]
    public int baseProjectilePoolCount = 2;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        projectileTypes = new HashSet<Projectile>();
    }

    void Start()
    {
        mountTypes = Resources.Load<ObjectManifest>("Manifests/Game/MountManifest");
        trailTypes = Resources.Load<ObjectManifest>("Manifests/Cosmetics/TrailManifest");

        projectilePool = new List<Projectile>();
        projectiles = new List<Projectile>();
    }

    public Trail SpawnTrail(string type)
    {
        for(int i = 0; i < trailTypes.objects.Count; i ++)
        {
            // Only the prefab name is lowercased, so type must already be lowercase to match. The
            // first match is cloned as a child of this object.
            if(trailTypes.objects[i].name.ToLower() == type)
            {
                Trail trail = Instantiate(trailTypes.objects[i], transform).GetComponent<Trail>();
                return trail;
            }
        }

        return null;
    }

    public Mount SpawnMount(string type, Vector2 position)
    {
        for(int i = 0; i < mountTypes.objects.Count; i ++)
        {
            if(mountTypes.objects[i].name.ToLower() == type)
            {
                Mount mount = Instantiate(mountTypes.objects[i], transform).GetComponent<Mount>();
                mount.transform.position = position;
                return mount;
            }
        }

        return null;
    }


    // projectiles

    public Projectile SpawnProjectile(string type, Vector2 position)
    {
        for(int i = 0; i < projectilePool.Count; i ++)
        {
            if(projectilePool[i].type == type)
            {
                Projectile projectile = projectilePool[i];
                projectile.transform.position = position;
                projectile.gameObject.SetActive(true);
                projectilePool.Remove(projectile);
                projectiles.Add(projectile);
                return projectile;
            }
        }

        // CreateProjectile adds inactive clones to the pool, so the recursive call then finds one.
        // If no prototype has this type, the result is null.
        if(CreateProjectile(type))
            return SpawnProjectile(type, position);

        return null;
    }

    public void Despawn(Projectile projectile)
    {
        projectile.gameObject.SetActive(false);
        projectiles.Remove(projectile);
        projectilePool.Add(projectile);
    }

    /// <summary>
    /// Every in-play projectile is deactivated and pooled, and the list is cleared only after the
    /// loop, because changing a List during foreach throws.
    /// </summary>
    public void DespawnAll()
    {
        foreach(Projectile bullet in projectiles)
        {
            bullet.gameObject.SetActive(false);
            projectilePool.Add(bullet);
        }

        projectiles.Clear();
    }

    /// <summary>
    /// Clones count copies of the first prototype whose type matches, and destroys any clone
    /// lacking a Projectile component. Returns true if at least one clone reached the pool. For
    /// example, count 3 with all clones valid pools 3 and returns true; count 0 or no match returns
    /// false.
    /// </summary>
    bool CreateProjectile(string type, int count = 1)
    {
        if(count <= 0)
            return false;

        foreach(Projectile bullet in projectileTypes)
        {
            if(bullet.type == type)
            {
                int actualCount = 0;

                for(int i = 0; i < count; i ++)
                {
                    GameObject go = Instantiate(bullet.gameObject, transform);
                    Projectile pr = go.GetComponent<Projectile>();

                    if(pr != null)
                    {
                        go.SetActive(false);
                        projectilePool.Add(pr);
                        actualCount ++;
                    }
                    else
                    {
                        Destroy(go);
                    }
                }

                if(actualCount > 0)
                    return true;

                break;
            }
        }

        return false;
    }
}
