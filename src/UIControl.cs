/*
 * Drives the country picker UI over the globe. It runs a scroll list of country rows that reuses a
 * pool of twelve row objects, a header that shows the chosen country's flag and names, and an
 * airplane button that flies to a country chosen by Global. Start builds the pool from a template
 * row, Update recycles rows as the content scrolls, and row clicks and the airplane button hand
 * the country to EarthControl. A lockUI flag set during the flight keeps the list from toggling
 * until the tween completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.Tween;
using System;

public class PathTool
{
    /// <summary>
    /// jar: URL to the assets folder inside the package file at Application.dataPath, the form
    /// Android uses for streaming assets.
    /// </summary>
    public static readonly string gStreamingAssets = "jar:file://" + Application.dataPath + "!/assets/";
}

public class UIControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so rows and other scripts can reach this component; it holds the last instance
    /// that woke.
    /// </summary>
    public static UIControl gInstance;    
    public GameObject countryScrollView;
    public RectTransform countryContext;
    public Button hideMask;
    public Button airPlaneButton;
    private GameObject countryFlag;
    private Image airPlaneAnimation;
    /// <summary>
    /// Row pool kept in display order: index 0 is the topmost row and the last index the bottom
    /// one, and Update rotates entries between the ends.
    /// </summary>
    List<CountryScrollItem> countryScrollItem = new List<CountryScrollItem>();
    Vector3 airPlaneBeginPos = Vector3.zero;

    /// <summary>
    /// One list row: its RectTransform, flag image and label, plus the country key it shows, which
    /// is empty while the row is hidden.
    /// </summary>
    private class CountryScrollItem
    {
        /// <summary>
        /// Single highlight image shared by all rows; it is moved under whichever row is selected.
        /// </summary>
        public static Image select;
        /// <summary>
        /// Row pitch in pixels, used for content size, row placement and the recycling thresholds.
        /// </summary>
        public static int height = 96;
        public RectTransform rtran;
        public Image flag; 
        public Text textName;
        public string countryName;
        /// <summary>
        /// Fills the row from ConfigForm data for the given key and shows or hides the shared
        /// highlight; an empty key writes no text or flag.
        /// </summary>
        public void UpdateData(string countryName)
        {
            this.countryName = countryName;
            if (!string.IsNullOrEmpty(countryName))
            {
                int fontSize = 36;
                // The English name shrinks 1.7 points per character beyond 14, floored at 23: 20
                // characters gives 36 - (int)10.2 = 26, and 30 characters would give 9, raised to
                // 23.
                if (ConfigForm.gCountryByName[countryName].country_name_en.Length > 14)
                {
                    fontSize = fontSize - (int)(1.7f * (ConfigForm.gCountryByName[countryName].country_name_en.Length - 14));
                }
                fontSize = Mathf.Max(23, fontSize);
                string text1 = "<size=" + fontSize + ">" + ConfigForm.gCountryByName[countryName].country_name_en + "</size>\n";

                int fontSize2 = 28;
                // The key's own text shrinks 3 points per character beyond 9, with no floor: 11
                // characters gives 22.
                if(countryName.Length > 9)
                {
                    fontSize2 = fontSize2 - 3 * (countryName.Length - 9);
                }
                string text2 = "<size="+ fontSize2 + ">" + countryName + "</size>";
                textName.text = text1 + text2;

                // The sprite name is "flag_" plus the English name with spaces removed, in lower
                // case, looked up in the sprite_public atlas.
                string flagSpriteName = ("flag_" + ConfigForm.gCountryByName[countryName].country_name_en).Replace(" ", "").ToLower();
                flag.sprite = ResAb.LoadSprite("sprite_public", flagSpriteName);
                flag.SetNativeSize();
                // Scales the native size so the height becomes 63 with the aspect ratio kept; a
                // 42-high sprite gets scale 1.5.
                float scale = 63f / flag.rectTransform.sizeDelta.y;
                flag.rectTransform.sizeDelta = new Vector2(flag.rectTransform.sizeDelta.x * scale, flag.rectTransform.sizeDelta.y * scale);
            }

            // Recycled rows must re-check selection, since the highlight follows the row object,
            // not the country.
            if (!string.IsNullOrEmpty(countryName) && EarthControl.gInstance.CurrentCountry.Equals(countryName))
            {
                ForceSelect();
            }
            else
            {
                // Hides the highlight only when it sits under this row, so a row scrolled in with
                // another country stops showing it.
                if (null != select && select.transform.parent == rtran)
                select.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Creates the shared highlight on first use, otherwise reactivates it, then reparents it
        /// as this row's first child so it draws behind the row's other children, centred.
        /// </summary>
        public void ForceSelect()
        {
            if(null == select)
            {
                select = UguiMaker.newImage("select", rtran, "sprite_public", "bg-gjlb-sel", true);
            }
            else
            {
                select.gameObject.SetActive(true);
                select.transform.SetParent(rtran);
            }
            select.transform.SetParent(rtran);
            select.transform.SetAsFirstSibling();
            select.rectTransform.anchoredPosition = new Vector2(0, 0);
            
            Debug.LogError("ForceSelect " + countryName);
        }

        /// <summary>
        /// Row click: updates the header, flies the globe to the country, plays its name sound and
        /// highlights this row.
        /// </summary>
        public void OnClk()
        {
            Debug.Log(countryName);
            UIControl.gInstance.ShowCountryFlag(countryName);
            EarthControl.gInstance.Fly(countryName);
            SoundManager.Get().PlayShort("country_name", countryName, 1);

            ForceSelect();
        }
    }

    private void Awake()
    {
        gInstance = this;
    }
    private void Start()
    {
        // Content height covers the whole country list (count × 96) so the scroll range is right
        // though only twelve rows exist; 454 is the width.
        countryContext.sizeDelta = new Vector2(454, ConfigForm.gUICountryList.Count * CountryScrollItem.height);

        GameObject sampleObj = countryScrollView.transform.Find("Viewport/Content/item").gameObject;
        for (int i = 0; ; i++)
        {
            GameObject obj = UnityEngine.Object.Instantiate(sampleObj);
            CountryScrollItem item = new CountryScrollItem();
            item.rtran = obj.GetComponent<RectTransform>();
            item.textName = obj.transform.Find("Text").GetComponent<Text>();
            item.flag = obj.transform.Find("Image").GetComponent<Image>();
            obj.transform.Find("btn").GetComponent<Button>().onClick.AddListener(item.OnClk);
            item.UpdateData(ConfigForm.gUICountryList[i]);
            

            obj.transform.SetParent(sampleObj.transform.parent);
            obj.transform.localScale = Vector3.one;
            obj.gameObject.SetActive(true);

            // The first row sits at the content origin and each next one 96 lower, so row i starts
            // at y = -96 × i.
            if (countryScrollItem.Count == 0)
            {
                item.rtran.anchoredPosition3D = new Vector3(0, 0, 0);
            }
            else
            {
                item.rtran.anchoredPosition3D = countryScrollItem[countryScrollItem.Count - 1].rtran.anchoredPosition3D + new Vector3(0, -CountryScrollItem.height, 0);
            }
            countryScrollItem.Add(item);
            // A pool of twelve is also assumed by Update, which reads countryScrollItem[11].
            if(12 <= countryScrollItem.Count)
            {
                break;
            }
        }

        airPlaneBeginPos = airPlaneButton.image.rectTransform.anchoredPosition3D;
    }

    /// <summary>
    /// While the list is visible, content y plus a row's y gives the row's offset from the viewport
    /// top; rows beyond a margin move to the other end and take the neighbouring country's data.
    /// </summary>
    private void Update()
    {
        if(countryScrollView.activeSelf)
        {
            for (int i = 0; i < 12; i++)
            {
                CountryScrollItem item = countryScrollItem[0];
                // Top row above 2 × 96 + 5 = 197: it moves 96 below the bottom row and shows the
                // country after the bottom row's, repeated up to twelve times per frame for fast
                // scrolls.
                if (countryContext.anchoredPosition.y + item.rtran.anchoredPosition.y > CountryScrollItem.height * 2 + 5)
                {
                    item.rtran.anchoredPosition = countryScrollItem[countryScrollItem.Count - 1].rtran.anchoredPosition + new Vector2(0, -CountryScrollItem.height);

                    // A blank bottom row means the list end is already shown; 99999 fails the
                    // count check, so the moved row is blanked and hidden.
                    int index = 99999;
                    if (!string.IsNullOrEmpty(countryScrollItem[countryScrollItem.Count - 1].countryName))
                    {
                        index = ConfigForm.gUICountryList.IndexOf(countryScrollItem[countryScrollItem.Count - 1].countryName);
                    }
                    if (ConfigForm.gUICountryList.Count > index + 1)
                    {
                        item.rtran.gameObject.SetActive(true);
                        item.UpdateData(ConfigForm.gUICountryList[index + 1]);
                    }
                    else
                    {
                        item.UpdateData(string.Empty);
                        item.rtran.gameObject.SetActive(false);
                    }
                    // Remove then Add keeps the pool in display order after the move.
                    countryScrollItem.Remove(item);
                    countryScrollItem.Add(item);
                }
                else
                {
                    break;
                }
            }

            for (int i = 0; i < 12; i++)
            {
                CountryScrollItem item = countryScrollItem[11];
                // Bottom row below -(96 × 10 + 5) = -965: it moves 96 above the top row and shows
                // the country before the top row's; -99999 likewise blanks it at the list start.
                if (countryContext.anchoredPosition.y + item.rtran.anchoredPosition.y < -CountryScrollItem.height * 10 - 5)
                {
                    item.rtran.anchoredPosition = countryScrollItem[0].rtran.anchoredPosition + new Vector2(0, CountryScrollItem.height);

                    int index = -99999;
                    if (!string.IsNullOrEmpty(countryScrollItem[0].countryName))
                    {
                        index = ConfigForm.gUICountryList.IndexOf(countryScrollItem[0].countryName);
                    }
                    if (0 <= index - 1)
                    {
                        item.rtran.gameObject.SetActive(true);
                        item.UpdateData(ConfigForm.gUICountryList[index - 1]);
                    }
                    else
                    {
                        item.UpdateData(string.Empty);
                        item.rtran.gameObject.SetActive(false);
                    }
                    countryScrollItem.Remove(item);
                    countryScrollItem.Insert(0, item);
                
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Shows the country's flag and English and Chinese names in the header; a key missing from
    /// ConfigForm is logged and the header is left as it was.
    /// </summary>
    public void ShowCountryFlag(string country)
    {
        if(!ConfigForm.gCountryByName.ContainsKey(country))
        {
            Debug.LogError("错误：配置表没有国家" + country);
            return;
        }

        Image flag = transform.Find("countryList/selectCountry/Mask/flag").GetComponent<Image>();
        config_country config;
        // The first group of keys shows an "img_" sprite at native size, centred; the second a
        // flag scaled to height 150 with its left edge at x = -75; the rest a flag scaled to
        // height 150 with a fixed x per listed key, else 0.
        switch(country)
        {
            case "中国":
            case "丹麦":
            case "芬兰":
            case "尼泊尔":
            case "挪威":
            case "瑞典":
                {
                    string flagSpriteName = ("img_" + ConfigForm.gCountryByName[country].country_name_en).Replace(" ", "").ToLower();
                    flag.sprite = ResAb.LoadSprite("sprite_public", flagSpriteName);
                    flag.SetNativeSize();
                    flag.rectTransform.anchoredPosition = new Vector2(0, 0);
                    break;
                }
            case "马来西亚":
            case "新加坡":
            case "美国":
            case "古巴":
            case "巴哈马":
            case "智利":
            case "西班牙":
            case "葡萄牙":
            case "斯洛伐克":
            case "希腊":
            case "莫桑比克":
            case "土耳其":
            case "瑞士":
            case "阿拉伯联合酋长国":
                {
                    string flagSpriteName = ("flag_" + ConfigForm.gCountryByName[country].country_name_en).Replace(" ", "").ToLower();
                    flag.sprite = ResAb.LoadSprite("sprite_public", flagSpriteName);
                    flag.SetNativeSize();
                    float scale = 150f/flag.rectTransform.sizeDelta.y;
                    flag.rectTransform.sizeDelta = new Vector2(flag.rectTransform.sizeDelta.x * scale, flag.rectTransform.sizeDelta.y * scale);
                    // Centre x = -75 + width / 2 puts the left edge at -75: a 300-wide scaled flag
                    // gets x = 75.
                    flag.rectTransform.anchoredPosition = new Vector2(-75 + flag.rectTransform.sizeDelta.x *0.5f, 0);

                    break;
                }
            default:
                 {
                    string flagSpriteName = ("flag_" + ConfigForm.gCountryByName[country].country_name_en).Replace(" ", "").ToLower();
                    flag.sprite = ResAb.LoadSprite("sprite_public", flagSpriteName);
                    flag.SetNativeSize();
                    float scale = 150f/flag.rectTransform.sizeDelta.y;
                    flag.rectTransform.sizeDelta = new Vector2(flag.rectTransform.sizeDelta.x * scale, flag.rectTransform.sizeDelta.y * scale);
                    switch(country)
                    {
                        case "斯里兰卡":flag.rectTransform.anchoredPosition = new Vector2(-50f, 0); break;
                        case "巴基斯坦":flag.rectTransform.anchoredPosition = new Vector2(-29f, 0); break;
                        case "澳大利亚":flag.rectTransform.anchoredPosition = new Vector2(76, 0); break;
                        case "帕劳":flag.rectTransform.anchoredPosition = new Vector2(15, 0); break;
                        default:flag.rectTransform.anchoredPosition = new Vector2(0, 0); break;
                    }
                    break;
                }
        }


        Text text = transform.Find("countryList/Text").GetComponent<Text>();
        config = ConfigForm.gCountryByName[country];
        string label = "";
        // English names longer than 11 characters lose 2 points per extra character from size 40,
        // so 15 characters gives 32; the second line is the Chinese name at size 30.
        if(config.country_name_en.Length>11)
        {
            label = "<size="+ (40 - (config.country_name_en.Length-11)*2)+">" + config.country_name_en + "</size>\n";
        }
        else
        {
            label = "<size=40>" + config.country_name_en + "</size>\n";
        }
        label += "<size=30>" + config.country_name_ch + "</size>";
        text.text = label;
    }
    /// <summary>
    /// Restores the header to the default icon, centred, and the list heading text, destroying
    /// countryFlag if set.
    /// </summary>
    public void HideCountryFlag()
    {
        if(null != countryFlag)
        {
            GameObject.Destroy(countryFlag.gameObject);
        }

        Image flag = transform.Find("countryList/selectCountry/Mask/flag").GetComponent<Image>();
        flag.sprite = ResAb.LoadSprite("sprite_public", "ic-dq");
        flag.SetNativeSize();
        flag.rectTransform.anchoredPosition = new Vector2(0, 0);

        Text text = transform.Find("countryList/Text").GetComponent<Text>();
        text.text = "国家列表";
    }

    public void OnClkCountryList()
    {
        // Ignored while the airplane flight runs.
        if (lockUI)
            return;
        // Toggles the list and the click-catching mask together and swaps the arrow icon to match.
        bool active = !countryScrollView.gameObject.activeSelf;
        countryScrollView.gameObject.SetActive(active);
        hideMask.gameObject.SetActive(active);
        Image updown = transform.Find("countryList/updown").GetComponent<Image>();
        updown.sprite = ResAb.LoadSprite("sprite_public", countryScrollView.gameObject.activeSelf ? "ic-sq" : "ic-xl");

        updown.SetNativeSize();
        //设置列表位置
        if (active)
        {
            if (!string.IsNullOrEmpty(EarthControl.gInstance.CurrentCountry))
            {
                int index = ConfigForm.gUICountryList.IndexOf(EarthControl.gInstance.CurrentCountry);
                // Scrolls so the current country sits three rows below the top: index 10 gives y =
                // 7 × 96 = 672. Rows are not refilled here; Update recycles them on later frames.
                countryContext.anchoredPosition = new Vector2(countryContext.anchoredPosition.x, (index - 3)* CountryScrollItem.height);

                // Refreshes any pooled row already showing the current country so it gets the
                // highlight.
                for (int i = 0; i < countryScrollItem.Count; i++)
                {
                    if (countryScrollItem[i].countryName.Equals(EarthControl.gInstance.CurrentCountry))
                    {
                        countryScrollItem[i].UpdateData(EarthControl.gInstance.CurrentCountry);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Closes the list, unlike the toggle, and resets the arrow to the closed icon.
    /// </summary>
    public void CloseCountrySelectPlane()
    {
        countryScrollView.gameObject.SetActive(false);
        hideMask.gameObject.SetActive(false);
        Image updown = transform.Find("countryList/updown").GetComponent<Image>();
        updown.sprite = ResAb.LoadSprite("sprite_public", "ic-xl");
        updown.SetNativeSize();
    }

    public bool IsTop()
    {
        return countryScrollView.gameObject.activeSelf;
    }

    /// <summary>
    /// Set for the length of the airplane flight; blocks OnClkCountryList.
    /// </summary>
    bool lockUI = false;
    /// <summary>
    /// Asks Global for the destination, shows it in the header and starts the globe flight, then
    /// hides the button and animates a plane image while the UI stays locked until the tween
    /// completes.
    /// </summary>
    public void OnClkAirPlane()
    {
        lockUI = true;
        EarthControl.gInstance.UpdateLock();

        string targetCountry = Global.gInstance.ToAndroidIos_GoWhichCountry();
        ShowCountryFlag(targetCountry);
        EarthControl.gInstance.FlyToGoButtonCountry(targetCountry);

        Debug.LogError("targetCountry = " + targetCountry);
        SoundManager.Get().PlayShort("country_name", "ui飞机", 1);
        airPlaneButton.gameObject.SetActive(false);
        if (null == airPlaneAnimation)
        {
            
            airPlaneAnimation = UguiMaker.newImage("airPlaneAnimation", transform, "sprite_public", "fly_r1", true);
        }
        else
        {
            airPlaneAnimation.gameObject.SetActive(true);
            airPlaneAnimation.sprite = ResAb.LoadSprite("sprite_public", "fly_r1");
            airPlaneAnimation.SetNativeSize();
        }

        // The button's world position is converted into this transform's local space so the plane
        // starts over the button; z is zeroed for the flat layout.
        Vector3 begPos = transform.worldToLocalMatrix.MultiplyPoint(airPlaneButton.transform.position);
        Vector3 endPos_0 = new Vector3(0, -80 , 0);
        Vector3 endPos_1 = new Vector3(0, -50 ,0);
        begPos.z = 0;

        // Two-second tween from 0 to 1 under the key "airPlane"; the first callback moves the
        // plane by CurrentProgress, the second runs at completion.
        TweenFactory.Tween("airPlane", 0, 1, 2, TweenScaleFunctions.SineEaseOut,
            (t) =>
            {
                float change = 0.8f;
                // First 80% of progress: x moves linearly to 0 while y follows sin(π/2·s − π/2) +
                // 1 = 1 − cos(π/2·s), easing in; at s = 0.5 y has covered about 29% of the way to
                // -80.
                if(t.CurrentProgress<change)
                {
                    float sinInput = t.CurrentProgress / change;
                    airPlaneAnimation.rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(begPos.x, endPos_0.x, sinInput),
                                                                                    Mathf.Lerp(begPos.y, endPos_0.y,
                                                                                    Mathf.Sin(Mathf.PI*0.5f*(sinInput)- Mathf.PI* 0.5f)+1f));
                }
                else
                {
                    // Last 20%: the sprite switches once to fly_2, the name check keeping it from
                    // reloading each frame, and the plane drifts from y -80 to -50.
                    float lerpValue = (t.CurrentProgress - change) / (1 - change);
                    if (!airPlaneAnimation.sprite.name.Contains("_2"))
                    {
                        airPlaneAnimation.sprite = ResAb.LoadSprite("sprite_public", "fly_2");
                        airPlaneAnimation.SetNativeSize();
                    }
                    airPlaneAnimation.rectTransform.anchoredPosition = Vector3.Lerp(endPos_0, endPos_1, lerpValue);
                }
                // Shrinks from full size to 0.2 across the whole tween.
                airPlaneAnimation.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.2f, t.CurrentProgress);
            },
            (t) =>
            {
                // Unlocks the UI and globe, reports arrival to Global, restores the button and
                // hides the plane.
                lockUI = false;
                EarthControl.gInstance.UpdateUnLock();
                Global.gInstance.ToAndroidIos_GoCountryComplete(targetCountry);
                airPlaneButton.gameObject.SetActive(true);
                airPlaneAnimation.gameObject.SetActive(false);
            });
    }

    /// <summary>
    /// Closes the list through the toggle, so it also respects lockUI.
    /// </summary>
    public void OnClkHideMask()
    {
        if (countryScrollView.gameObject.activeSelf)
            OnClkCountryList();
    }

    /// <summary>
    /// Appends the message as a new line to the Text child, keeping at most the last 40 pieces of
    /// its newline-split text.
    /// </summary>
    public void Debuger(string msg)
    {
        Text t = transform.Find("Text").GetComponent<Text>();
        string[] src = t.text.Split('\n');
        List<string> lines = new List<string>();
        lines.AddRange(src);
        lines.Add(msg);
        while (40 < lines.Count)
        {
            lines.RemoveAt(0);
        }

        string joined = "";
        for (int i = 0; i < lines.Count;i++)
        {
            joined += lines[i] + "\n";
        }
        t.text = joined;
    }
}
