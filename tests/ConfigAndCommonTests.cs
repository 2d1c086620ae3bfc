/*
 * Checks the static country tables built by ConfigForm, the angle-wrapping helpers in Common, and
 * the design width that Common.Init derives from the screen size.
 */
using UnityEngine;
using Xunit;

public class ConfigAndCommonTests
{
    [Fact]
    public void CountryTableHoldsEveryListedCountryAndMapsColoursBack()
    {
        Assert.Equal(81, ConfigForm.gUICountryList.Count);
        Assert.Equal(81, ConfigForm.gCountryByName.Count);
        foreach (string country in ConfigForm.gUICountryList)
        {
            config_country row = ConfigForm.gCountryByName[country];
            Assert.Equal(country, row.country_name_ch);
            Assert.Equal(country, ConfigForm.gCountryColor2Name[row.map_color]);
        }
        // Black is not a key in the colour table, so a map pixel of that colour maps to no
        // country.
        Assert.False(ConfigForm.gCountryColor2Name.ContainsKey("0,0,0"));
    }

    [Fact]
    public void AngleHelpersWrapOnlyWhatTheySay()
    {
        // Parse180 wraps only z, so 190 becomes -170, and x and y keep values far outside that
        // range.
        Assert.Equal(new Vector3(400, -400, -170), Common.Parse180(new Vector3(400, -400, 190)));
        Assert.Equal(180f, Common.Parse180(new Vector3(0, 0, 540)).z);
        Assert.Equal(-180f, Common.Parse180(new Vector3(0, 0, -180)).z);
        Assert.Equal(new Vector3(-1, 720, 350), Common.Parse360(new Vector3(-1, 720, -10)));
        Assert.Equal(360f, Common.Parse360(new Vector3(0, 0, 360)).z);
        Assert.Equal(0f, Common.Parse360(new Vector3(0, 0, 0)).z);
        Assert.Equal(-90f, Common.ParseCenter0(270));
        Assert.Equal(170f, Common.ParseCenter0(-190));
        // Both 180 and -180 are kept as they are, so the expected range is closed at both ends.
        Assert.Equal(180f, Common.ParseCenter0(180));
    }

    [Fact]
    public void InitScalesTheDesignWidthToTheScreen()
    {
        // Resetting before and after keeps the screen size and globals from leaking into other
        // tests, which run one at a time.
        EngineLoop.Reset();
        Screen.width = 1280;
        Screen.height = 720;
        Common.Init();
        // At a 1280 by 720 screen, the expected gWidth is 1920.
        Assert.Equal(1920, Common.gWidth);
        EngineLoop.Reset();
    }
}
