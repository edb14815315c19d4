/*
 * A single shared instance loads the player and mount skin manifests from Resources and finds
 * skins by name, returning a new default SkinData when no name matches.
 */
using UnityEngine;

public class SkinManager : MonoBehaviour
{
    public static SkinManager instance;
    private SkinManifest playerSkins;
    private SkinManifest mountSkins;

    private void Awake()
    {
        // The first instance becomes the shared one, and any later copy destroys its own
        // GameObject.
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
        // Lookups depend on Start having run, because the manifests are only loaded here.
        playerSkins = Resources.Load<SkinManifest>("Manifests/Cosmetics/PlayerSkinManifest");
        mountSkins = Resources.Load<SkinManifest>("Manifests/Cosmetics/MountSkinManifest");
    }

    public SkinData GetPlayerSkin(string name)
    {
        foreach (SkinData skin in playerSkins.skins)
        {
            if (skin.name == name)
            {
                return skin;
            }
        }

        return new SkinData();
    }

    public SkinData GetMountSkin(string name)
    {
        foreach (SkinData skin in mountSkins.skins)
        {
            if (skin.name == name)
            {
                return skin;
            }
        }

        return new SkinData();
    }
}
