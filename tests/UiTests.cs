/*
 * Checks the country list, the header flag, the airplane trip and the debug panel by driving
 * UIControl.gInstance through GlobeHost commands and direct calls. The helpers read the list from
 * the live row objects rather than from data, sorting the active rows by their on-screen height
 * because recycled rows do not keep list order among the children. Scroll offsets throughout
 * assume rows 96 units tall, with a content offset of (index − 3) × 96 putting that entry fourth
 * from the top.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests : GlobeTest
{
    /// <summary>
    /// Both lookups run again on every access, so they follow whatever the UI holds at that moment.
    /// </summary>
    private static Image Updown { get { return UIControl.gInstance.transform.Find("countryList/updown").GetComponent<Image>(); } }
    private static Image HeaderFlag { get { return UIControl.gInstance.transform.Find("countryList/selectCountry/Mask/flag").GetComponent<Image>(); } }

    /// <summary>The shown list rows, top to bottom.</summary>
    private static List<Transform> ShownRows()
    {
        Transform content = UIControl.gInstance.countryContext;
        // Only active item(Clone) children count, and a higher anchored y means higher on screen,
        // so descending order lists the rows top to bottom.
        return Enumerable.Range(0, content.childCount).Select(content.GetChild)
            .Where(r => r.name == "item(Clone)" && r.gameObject.activeSelf)
            .OrderByDescending(r => ((RectTransform)r).anchoredPosition.y).ToList();
    }

    private static string RowText(Transform row) { return row.Find("Text").GetComponent<Text>().text; }

    private static Transform HighlightedRow()
    {
        // Single also asserts that exactly one shown row has an active select child; it throws on
        // zero or on several.
        return ShownRows().Single(r => r.Find("select") is Transform s && s.gameObject.activeSelf);
    }

    [Fact]
    public void ListOpensAtTheSelectionAndClosesByItsButtonOrTheMask()
    {
        GlobeHost.Run("fly 泰国");
        GlobeHost.Run("wait 1");
        GlobeHost.Run("list");
        Assert.True(UIControl.gInstance.countryScrollView.activeSelf && UIControl.gInstance.hideMask.gameObject.activeSelf);
        Assert.Equal("ic-sq(Clone)", Updown.sprite.name);
        // Thailand's list index is 2 here, so the content opens at (2 − 3) × 96 = −96.
        Assert.Equal((2 - 3) * 96f, UIControl.gInstance.countryContext.anchoredPosition.y);

        string angles = Angles;
        // While the list is open, a drag and a tap change neither the angles nor the selection.
        GlobeHost.Run("drag 960 300 960 700");
        GlobeHost.Run("tap 10 10");
        Assert.Equal(angles, Angles);
        Assert.Equal("泰国", EarthControl.gInstance.CurrentCountry);

        GlobeHost.Run("list");
        Assert.False(UIControl.gInstance.countryScrollView.activeSelf || UIControl.gInstance.hideMask.gameObject.activeSelf);
        Assert.Equal("ic-xl(Clone)", Updown.sprite.name);
        GlobeHost.Run("list");
        // The mask closes the list as fully as the list button does.
        GlobeHost.Run("mask");
        Assert.False(UIControl.gInstance.countryScrollView.activeSelf || UIControl.gInstance.hideMask.gameObject.activeSelf);
    }

    [Fact]
    public void ScrollingRecyclesTwelveRowsInListOrder()
    {
        GlobeHost.Run("list");
        List<Transform> rows = ShownRows();
        Assert.Contains(">China<", RowText(rows[0]));
        Assert.Same(rows[0], HighlightedRow());

        List<string> list = ConfigForm.gUICountryList;
        // The first offset lands mid-list and the second scrolls near the end, (Count − 4) × 96.
        foreach (float y in new[] { 1000f, (list.Count - 4) * 96f })
        {
            GlobeHost.Scroll(y);
            GlobeHost.Wait(0.2f);
            rows = ShownRows();
            // The top row's list index is found from its rich text, and each following row must be
            // the next entry, with its English and Chinese names and a flag sprite named from the
            // English name without spaces, in lower case.
            int first = list.FindIndex(c => RowText(rows[0]).Contains(">" + c + "<"));
            for (int i = 0; i < rows.Count; i++)
            {
                config_country row = ConfigForm.gCountryByName[list[first + i]];
                Assert.Contains(">" + row.country_name_en + "</size>\n<size=28>" + row.country_name_ch + "<", RowText(rows[i]));
                Assert.Equal("flag_" + row.country_name_en.Replace(" ", "").ToLower() + "(Clone)", rows[i].Find("Image").GetComponent<Image>().sprite.name);
            }
        }
        // At the bottom, the last row holds the final list entry and fewer than 12 rows are shown.
        Assert.Contains(">" + list[list.Count - 1] + "<", RowText(rows[rows.Count - 1]));
        Assert.True(rows.Count < 12);
    }

    [Fact]
    public void RowFliesToItsCountry()
    {
        GlobeHost.Run("list");
        GlobeHost.Run("row 泰国");
        Assert.Equal("header=Thailand / 泰国", Header);
        Assert.Contains("AudioSource.PlayOneShot(泰国, 1)", log.ToString());
        Assert.Contains(">泰国<", RowText(HighlightedRow()));
        // A second flight is refused while this one is still running.
        Assert.False(EarthControl.gInstance.Fly("日本"));
        GlobeHost.Run("wait 2");
        // The flight's end pose comes from lerp_axisx_axisy: field 0 gives the zoom and fields 1
        // and 2 give the angles.
        string[] lerp = ConfigForm.gCountryByName["泰国"].lerp_axisx_axisy.Split(',');
        Assert.Equal(AnglesOf(lerp[1], lerp[2]), Angles);
        Assert.Equal(CameraZAt(float.Parse(lerp[0])), CameraPosition.z, 3);
        Assert.Equal("泰国", EarthControl.gInstance.CurrentCountry);
        Assert.Equal(MaskColorOf("泰国"), EarthMaterial.GetColor("_MaskColor"));

        Assert.False(EarthControl.gInstance.Fly("不存在"));
        Assert.Contains("没有找到国家不存在", log.ToString());
        GlobeHost.Run("plane");
        // While the airplane trip runs, Fly refuses a country.
        Assert.False(EarthControl.gInstance.Fly("日本"));
    }

    [Fact]
    public void AirplaneFliesToTheAppsCountryAndReportsBack()
    {
        // The host command sets the app's country, which the airplane button then flies to after
        // asking the app through ToAndroidIos_GoWhichCountry.
        GlobeHost.Run("host 巴西");
        GlobeHost.Run("plane");
        Assert.Contains("ToAndroidIos_GoWhichCountry()", log.ToString());
        Assert.Equal("header=Brazil / 巴西", Header);
        Assert.Contains("AudioSource.PlayOneShot(ui飞机, 1)", log.ToString());
        Assert.False(UIControl.gInstance.airPlaneButton.gameObject.activeSelf);
        Image plane = UIControl.gInstance.transform.Find("airPlaneAnimation").GetComponent<Image>();
        Assert.Equal("fly_r1(Clone)", plane.sprite.name);
        // During the trip, the country list will not open.
        UIControl.gInstance.OnClkCountryList();
        Assert.False(UIControl.gInstance.countryScrollView.activeSelf);

        // At 1.5 s the animation is on fly_2 and shrunk below half size, and completion has not
        // been reported; by 2.1 s the app has been told and the button is back.
        GlobeHost.Wait(1.5f);
        Assert.Equal("fly_2(Clone)", plane.sprite.name);
        Assert.True(plane.transform.localScale.x < 0.5f);
        Assert.DoesNotContain("GoCountryComplete(巴西)", log.ToString());
        GlobeHost.Wait(0.6f);
        Assert.Contains("app: GoCountryComplete(巴西)", log.ToString());
        Assert.True(UIControl.gInstance.airPlaneButton.gameObject.activeSelf);
        Assert.False(plane.gameObject.activeSelf);
        string[] go = ConfigForm.gCountryByName["巴西"].go_fly_axisx_axisy.Split(',');
        // The end pose uses go_fly_axisx_axisy fields 0 and 1 for the angles, and the camera z
        // equals CameraZAt(0.4).
        Assert.Equal(AnglesOf(go[0], go[1]), Angles);
        Assert.Equal(CameraZAt(0.4f), CameraPosition.z, 3);
    }

    [Fact]
    public void DebugPanelKeepsTheLastFortyEntries()
    {
        for (int i = 0; i < 50; i++) UIControl.gInstance.Debuger("m" + i);
        string text = UIControl.gInstance.transform.Find("Text").GetComponent<Text>().text;
        // Each entry ends in a newline, so the pieces after Split, minus the empty last one, count
        // the lines: here 40.
        Assert.Equal(40, text.Split('\n').Length - 1);
        Assert.EndsWith("\nm49\n", text);
        Assert.DoesNotContain("m29\n", text);
    }

    [Fact]
    public void HeaderAndRowLayoutRules()
    {
        var cases = new[]
        {
            ("中国", "img_china(Clone)", new Vector2(100, 60), new Vector2(0, 0)),
            ("美国", "flag_unitedstates(Clone)", new Vector2(250, 150), new Vector2(50, 0)),
            ("斯里兰卡", "flag_srilanka(Clone)", new Vector2(250, 150), new Vector2(-50, 0)),
            ("日本", "flag_japan(Clone)", new Vector2(250, 150), new Vector2(0, 0)),
        };
        foreach (var (country, sprite, size, pos) in cases)
        {
            UIControl.gInstance.ShowCountryFlag(country);
            Assert.Equal(sprite, HeaderFlag.sprite.name);
            Assert.Equal(size.ToString(), HeaderFlag.rectTransform.sizeDelta.ToString());
            Assert.Equal(pos.ToString(), HeaderFlag.rectTransform.anchoredPosition.ToString());
        }

        UIControl.gInstance.ShowCountryFlag("北马里亚纳");
        Assert.StartsWith("<size=14>Northern Mariana Islands</size>", UIControl.gInstance.transform.Find("countryList/Text").GetComponent<Text>().text);
        // An unknown country only logs an error and leaves the header on the previous country.
        UIControl.gInstance.ShowCountryFlag("不存在");
        Assert.Contains("错误：配置表没有国家不存在", log.ToString());
        Assert.Equal("header=Northern Mariana Islands / 北马里亚纳", Header);

        GlobeHost.Run("list");
        // The same long name is set at size 23 in a list row, while the United Arab Emirates row
        // uses size 26.
        Assert.StartsWith("<size=23>Northern Mariana Islands</size>\n<size=28>", RowText(ScrollTo("北马里亚纳")));
        Assert.StartsWith("<size=26>United Arab Emirates</size>", RowText(ScrollTo("阿拉伯联合酋长国")));
    }

    private static Transform ScrollTo(string country)
    {
        // Offsetting by (index − 3) rows puts the country fourth from the top; for example, index
        // 10 scrolls to 672 with entry 7 at the top, and the 0.2 s wait lets the rows refill
        // before they are read.
        GlobeHost.Scroll((ConfigForm.gUICountryList.IndexOf(country) - 3) * 96f);
        GlobeHost.Wait(0.2f);
        return ShownRows().Single(r => RowText(r).Contains(">" + country + "<"));
    }
}
