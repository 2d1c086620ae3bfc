/*
 * Loads UI assets from Resources folders by building paths from a group name and an item name.
 * Sprites come from sprite atlases under "ugui/", which are cached per name. Textures, audio clips
 * and prefabs are loaded on every call from under "prefab/" or "sound/".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResAb
{
    /// <summary>
    /// Atlas cache keyed by the name passed to LoadSprite; an entry can hold null when a load found
    /// nothing, and the next call for that name then loads again.
    /// </summary>
    private static Dictionary<string, UnityEngine.U2D.SpriteAtlas> mAtlas = new Dictionary<string, UnityEngine.U2D.SpriteAtlas>();

    private static Font g_font;
    public static Font gFont
    {
        get
        {
            if(null == g_font)
            {
                g_font = Resources.Load<Font>("prefab_font/ariblk");
            }
            return g_font;
        }
    }

    public static Sprite LoadSprite(string abName, string spriteName)
    {
        if(!mAtlas.ContainsKey(abName))
        {
            var atlas = UnityEngine.Resources.Load<UnityEngine.U2D.SpriteAtlas>("ugui/" + abName);
            mAtlas.Add(abName, atlas);
        }
        else if(null == mAtlas[abName])
        {
            var atlas = UnityEngine.Resources.Load<UnityEngine.U2D.SpriteAtlas>("ugui/" + abName);
            mAtlas[abName] =atlas;
        }

        return mAtlas[abName].GetSprite(spriteName);
    }

    public static Texture LoadTexture(string abName, string texName)
    {
        return UnityEngine.Resources.Load<Texture>("prefab/" + abName + "/" + texName);
    }

    public static AudioClip LoadClip(string abName, string clipName)
    {
        return UnityEngine.Resources.Load<AudioClip>("sound/" + abName + "/" + clipName);
    }

    public static GameObject LoadPrefab(string abName, string prefabName)
    {
        // Each call returns a new instance of the loaded prefab.
        return GameObject.Instantiate(Resources.Load<GameObject>("prefab/" + abName + "/" + prefabName));
    }

    public static GameObject LoadPrefab(string abName, string prefabName, Transform _parent, Vector3 pos)
    {
        GameObject _tar = LoadPrefab(abName, prefabName);
        // Hands the instance to UguiMaker.InitGameObj with the parent, the prefab name, the
        // position and a unit scale.
        UguiMaker.InitGameObj(_tar, _parent, prefabName, pos, Vector3.one);
        return _tar;
    }
}
