/*
 * Builds a globe, a star-dust particle object and one clickable flag per configured country under
 * this object, then lets callers tint and mask the globe material and scale, turn and highlight
 * the flags. Init must run first, because it fills mFlagCountry and caches mMatDiqiu, which the
 * other public methods read. Every flag is keyed by the same key as ConfigForm.gCountryByName, so
 * the flag lookups and MaskCountry all take that key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Earth : MonoBehaviour
{
    public SphereCollider mCollider;
    private Transform mDiqiu;
    private Transform mFlag;
    private Material mMatDiqiu;
    /// <summary>
    /// Filled only by Init, one entry per gCountryByName key; the flag methods look flags up here.
    /// </summary>
    private Dictionary<string, FlagData> mFlagCountry = new Dictionary<string, FlagData>();

    private class FlagData
    {
        public string country;
        public Transform flagTran;
        public Transform flagSprite;
        /// <summary>
        /// Base local position parsed from flag_pos; FlushFlagScale offsets each flag outward along
        /// this vector's direction.
        /// </summary>
        public Vector3 nearPos = Vector3.zero;
    }

    public void Init()
    {
        #region 加载地球

        mDiqiu = ResAb.LoadPrefab("prefab_earth", "prefab_earth", transform, Vector3.zero).transform;
        mDiqiu.name = "mDiqiu";
        mDiqiu.localEulerAngles = new Vector3(-88f, 21f, -82f);
        mCollider = gameObject.AddComponent<SphereCollider>();
        mCollider.radius = 1;
        mCollider.isTrigger = true;

        #endregion

        #region 加载星尘

        GameObject starPar = ResAb.LoadPrefab("prefab_earth", "space_particle");
        starPar.transform.SetParent(this.transform);
        starPar.transform.localScale = Vector3.one;
        starPar.transform.localPosition = Vector3.zero;

        #endregion

        #region 加载国旗

        mFlag = new GameObject().transform;
        mFlag.name = "mFlag";
        mFlag.SetParent(transform);
        mFlag.transform.localScale = Vector3.one;
        // Renderer.materials returns this renderer's own material instances, so SetLight and
        // MaskCountry change only this globe.
        mMatDiqiu = mDiqiu.Find("Sphere01").GetComponent<MeshRenderer>().materials[0];
        Material mFlagMat = UnityEngine.Resources.Load<Material>("MatCountryFlag");
        foreach (KeyValuePair<string, config_country> kv in ConfigForm.gCountryByName)
        {
            // flag_pos needs at least three comma-separated numbers; float.Parse follows the
            // current culture and throws on malformed text.
            string[] v3s = kv.Value.flag_pos.Split(',');
            Vector3 flagPos = new Vector3(float.Parse(v3s[0]), float.Parse(v3s[1]), float.Parse(v3s[2]));
            FlagData data = new FlagData();
            data.country = kv.Key;
            data.flagTran = new GameObject(kv.Key).transform;
            data.flagSprite = new GameObject("flagSprite").transform;
            data.nearPos = flagPos;
            // Dictionary.Add throws on a key that is already present, so a second Init call fails
            // here.
            mFlagCountry.Add(kv.Key, data);
            data.flagTran.name = kv.Key;
            data.flagTran.transform.SetParent(mFlag);
            // Uses 0.06, the same scale FlushFlagScale gives at lerp 0; the -1 on x flips the flag
            // horizontally.
            data.flagTran.transform.localScale = new Vector3(-1, 1, 1) * 0.06f;
            data.flagTran.transform.localPosition = flagPos;
            data.flagSprite.transform.SetParent(data.flagTran);
            data.flagSprite.transform.localScale = Vector3.one;
            data.flagSprite.transform.localPosition = Vector3.zero;
            SpriteRenderer flagRenderer = data.flagSprite.gameObject.AddComponent<SpriteRenderer>();
            // The sprite name is built from the English name with spaces removed, so "United
            // States" becomes "flag_unitedstates".
            string flagSpName = "flag_" +
                                ConfigForm.gCountryByName[kv.Key].country_name_en.Replace(" ", "").ToLower();
            flagRenderer.sprite = ResAb.LoadSprite("sprite_public", flagSpName);
            flagRenderer.material = mFlagMat;
            BoxCollider flagCollider = data.flagSprite.gameObject.AddComponent<BoxCollider>();
            // The collider matches the sprite's drawn size with a 0.1 depth, so raycasts can hit
            // each flag.
            flagCollider.size = new Vector3(flagRenderer.size.x, flagRenderer.size.y, 0.1f);
            flagCollider.center = Vector3.zero;
        }
        #endregion
    }

    private GameObject CreateStar(GameObject star, Vector3 pos)
    {
        star.transform.SetParent(transform);
        // Random.Range with ints excludes the upper bound, so the scale falls between 1/29 and
        // 1/15.
        star.transform.localScale = Vector3.one * 1f / UnityEngine.Random.Range(15, 30);
        star.transform.localPosition = pos;
        // Turns the star's forward axis toward pos, so it faces outward from this object's centre.
        star.transform.rotation *= Quaternion.FromToRotation(Vector3.forward, pos);
        return star;
    }

    //设置贴图与遮罩
    public void MaskCountry(string countryNameCh)
    {
        if (string.IsNullOrEmpty(countryNameCh))
        {
            // A transparent mask colour hides the mask; the previous mask texture stays assigned.
            mMatDiqiu.SetColor("_MaskColor", new Color(0, 0, 0, 0));
            return;
        }
        // A non-empty name missing from gCountryByName throws KeyNotFoundException.
        string maskImg = ConfigForm.gCountryByName[countryNameCh].mask_map;
        string[] colorParam = ConfigForm.gCountryByName[countryNameCh].mask_color.Split(',');
        // mask_color holds red, green and blue as 0–1 floats; alpha defaults to 1.
        Color maskColor = new Color(float.Parse(colorParam[0]), float.Parse(colorParam[1]), float.Parse(colorParam[2]));
        Texture maskTex = ResAb.LoadTexture("prefab_earth", maskImg);
        mMatDiqiu.SetTexture("_MaskTex", maskTex);
        mMatDiqiu.SetColor("_MaskColor", maskColor);
    }

    public void SetLight(float rimStrength, float size, float lightPow, float strength)
    {
        mMatDiqiu.SetFloat("_RimStrength", rimStrength);
        mMatDiqiu.SetFloat("_Size", size);
        mMatDiqiu.SetFloat("_OutLightPow", lightPow);
        mMatDiqiu.SetFloat("_OutLightStrength", strength);
    }

    //根据拉近的值调整国旗大小
    public void FlushFlagScale(float lerp)
    {
        // For example, lerp 0.5 gives scale 0.0375 and a 0.015 outward offset. Mathf.Lerp clamps
        // the scale to lerp 0–1, but posLerp is not clamped, so lerp above 1 gives a negative
        // offset.
        Vector3 nearScale = Mathf.Lerp(0.06f, 0.015f, lerp) * new Vector3(-1, 1, 1);
        float posLerp = 0.03f * (1 - lerp);
        foreach (KeyValuePair<string, FlagData> kv in mFlagCountry)
        {
            kv.Value.flagTran.localPosition = kv.Value.nearPos + kv.Value.nearPos.normalized * posLerp;
            kv.Value.flagTran.localScale = nearScale;
        }
    }

    public void FlushRotation()
    {
        foreach (KeyValuePair<string, FlagData> kv in mFlagCountry)
        {
            // Passing the flag's world position as the up hint tilts each flag's up along the line
            // from the world origin to the flag.
            kv.Value.flagTran.LookAt(Camera.main.transform, kv.Value.flagTran.position);
        }
    }

    public void FlushSelectFlag(string country)
    {
        if (!mFlagCountry.ContainsKey(country))
        {
            return;
        }
        FlagData selectFlag = mFlagCountry[country];
        // Gives a pulse between 1.2 and 1.4, about 1.26 s per cycle, using real time so timeScale
        // has no effect; it must be called every frame to animate.
        float scale = 1.3f + 0.1f * Mathf.Sin(Time.realtimeSinceStartup * 5);
        selectFlag.flagSprite.localScale = Vector3.one * scale;
        selectFlag.flagSprite.localPosition = new Vector3(0, 0.4f, 0);
    }

    public void ResetFlag(string country)
    {
        if (!mFlagCountry.ContainsKey(country))
        {
            return;
        }
        FlagData selectFlag = mFlagCountry[country];
        // Reverses the scale and the 0.4 lift that FlushSelectFlag applies.
        selectFlag.flagSprite.localScale = Vector3.one;
        selectFlag.flagSprite.localPosition = Vector3.zero;
    }

    public Transform GetFlagTran(string country)
    {
        if (mFlagCountry.ContainsKey(country))
        {
            return mFlagCountry[country].flagTran;
        }

        // Unknown keys log an error and return null, so callers must check for null.
        Debug.LogError("没有找到国旗");
        return null;
    }
}
