/*
 * Drives the globe through GlobeHost commands and checks its one-line state, its log and the earth
 * material after each step. The tests cover the home view built at start, flying to a country,
 * unloading and rebuilding, quitting, and the debug keys. GlobeTest starts a fresh globe and
 * captures the console before each test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartAndMessageTests : GlobeTest
{
    [Fact]
    public void StartBuildsTheGlobeOnTheHomeView()
    {
        // One flag per row of the 81-country table.
        Assert.Equal(81, EarthControl.gInstance.mEarth.transform.Find("mFlag").childCount);
        Transform content = UIControl.gInstance.countryContext;
        // Counts only rows instantiated from the list prefab, which carry the "(Clone)" suffix.
        Assert.Equal(12, Enumerable.Range(0, content.childCount).Count(i => content.GetChild(i).name == "item(Clone)"));
        // The home view is China, with the camera at z -6.23, the far end of the zoom range.
        Assert.Equal("country=中国 | header=China / 中国 | flag=img_china(Clone) | angles=-27.19,-13.91 | camera=(0.00, 0.00, -6.23) | list=closed",
            GlobeHost.State());
        Assert.Equal(MaskColorOf("中国"), EarthMaterial.GetColor("_MaskColor"));
    }

    [Fact]
    public void FlyMessageTurnsToTheCountryAndClosesTheList()
    {
        // Opening the list first lets the check show that a fly message closes it.
        GlobeHost.Run("list");
        GlobeHost.Run("fly 日本");
        // Gives the turn time to finish before the angles are read.
        GlobeHost.Run("wait 1");
        string[] reset = ConfigForm.gCountryByName["日本"].reset_axisx_axisy.Split(',');
        Assert.Equal(AnglesOf(reset[0], reset[1]), Angles);
        Assert.Equal("country=日本 | header=Japan / 日本 | flag=flag_japan(Clone) | angles=" + Angles + " | camera=(0.00, 0.00, -6.23) | list=closed",
            GlobeHost.State());
        Assert.Equal(MaskColorOf("日本"), EarthMaterial.GetColor("_MaskColor"));

        string state = GlobeHost.State();
        // Both a repeat of the current country and a bare "fly" must log the already-current
        // message and change nothing.
        foreach (string again in new[] { "fly 日本", "fly" })
        {
            // Clearing the log limits Contains to this round's output.
            log.GetStringBuilder().Clear();
            GlobeHost.Run(again);
            GlobeHost.Run("wait 1");
            Assert.Contains("已经是当前国家了不需要转换", log.ToString());
            Assert.Equal(state, GlobeHost.State());
        }
    }

    [Fact]
    public void UnloadDestroysTheGlobeAndLoadOrFocusBuildsItAgain()
    {
        GlobeHost.Run("fly 日本");
        foreach (string rebuild in new[] { "load", "focus" })
        {
            GlobeHost.Run("unload");
            Assert.Equal("globe: none", GlobeHost.State());
            GlobeHost.Run(rebuild);
            Assert.StartsWith("country=中国 | header=China / 中国 | flag=img_china(Clone) | angles=-27.19,-13.91", GlobeHost.State());
        }
    }

    [Fact]
    public void QuitEndsTheHost()
    {
        // Run returns true while the host goes on and false once it quits.
        Assert.True(GlobeHost.Run("wait 0.1"));
        Assert.False(GlobeHost.Run("quit"));
        Assert.True(EngineLoop.quitRequested);
    }

    [Fact]
    public void DebugKeysStepFlyAndUnload()
    {
        // The first G asks for China, which is already current; the second logs the angles and
        // starts a flight that ends on Japan.
        GlobeHost.Run("key G");
        Assert.Contains("ToUnity_FlyToCountry(中国)", log.ToString());
        Assert.Contains("已经是当前国家了不需要转换", log.ToString());
        GlobeHost.Run("key G");
        Assert.Contains("-27.19,-13.91\n", log.ToString());
        GlobeHost.Run("wait 1");
        Assert.Equal("日本", EarthControl.gInstance.CurrentCountry);

        log.GetStringBuilder().Clear();
        GlobeHost.Run("key F");
        // Takes the country name that F asked for from the log line, since the test doesn't know
        // it in advance.
        string asked = log.ToString().Split("ToUnity_FlyToCountry(")[1].Split(')')[0];
        Assert.Contains(asked, ConfigForm.gUICountryList);

        GlobeHost.Run("key D");
        Assert.Equal("globe: none", GlobeHost.State());
    }
}
