/*
 * Drives the globe through scripted gestures and raw touch frames, then reads back pitch, yaw,
 * camera pose, selection, header and material values to check the input rules. Script commands go
 * through GlobeHost.Run, and the Frame and Finger helpers feed hand-built touches one engine frame
 * at a time when a test needs exact control over phases. Each test starts from the state GlobeTest
 * sets up, so the starting angles "-27.19,-13.91" and camera z -6.23 are what the assertions
 * measure change against.
 */
using System;
using UnityEngine;
using Xunit;

public class TouchTests : GlobeTest
{
    /// <summary>
    /// Touches are set before the frame runs, so EngineLoop sees them during that one frame of
    /// GlobeHost.FrameTime.
    /// </summary>
    private static void Frame(params Touch[] touches)
    {
        EngineLoop.SetTouches(touches);
        EngineLoop.Frame(GlobeHost.FrameTime);
    }

    /// <summary>
    /// Every finger sits on the row y = 540, so only its x and phase vary between frames.
    /// </summary>
    private static Touch Finger(int id, float x, TouchPhase phase)
    {
        return new Touch { fingerId = id, position = new Vector2(x, 540), deltaTime = GlobeHost.FrameTime, phase = phase };
    }

    [Fact]
    public void DragTurnsTheGlobeWithinThePitchRangeAndTheFlingDies()
    {
        GlobeHost.Run("drag 960 300 960 700");
        // The pitch has already moved away from its starting value as soon as the drag ends.
        Assert.True(Pitch > -27.19f);
        GlobeHost.Run("wait 2");
        // After the motion settles, a large downward drag stops at 60 and a large upward one stops
        // at -60.
        Assert.Equal(60f, Pitch);
        GlobeHost.Run("drag 960 1000 960 100");
        GlobeHost.Run("wait 2");
        Assert.Equal(-60f, Pitch);

        float yaw = Yaw;
        GlobeHost.Run("drag 600 540 1200 540");
        Assert.NotEqual(yaw, Yaw);
        yaw = Yaw;
        // Yaw keeps changing after the drag ends, so the drag leaves a fling behind it.
        GlobeHost.Run("wait 0.5");
        Assert.NotEqual(yaw, Yaw);
        // After ten seconds, the fling has died down to less than 0.015 of yaw change over the
        // next two seconds.
        GlobeHost.Run("wait 10");
        yaw = Yaw;
        GlobeHost.Run("wait 2");
        Assert.True(Math.Abs(yaw - Yaw) < 0.015f);

        // A slow drag's fling stops; it never turns the globe back the other way.
        GlobeHost.Run("drag 600 540 610 540");
        yaw = Yaw;
        GlobeHost.Run("wait 2");
        Assert.True(Yaw <= yaw);
    }

    [Fact]
    public void PinchZoomsBetweenTheFarAndTheNearestView()
    {
        float flagScale = EarthControl.gInstance.mEarth.GetFlagTran("中国").localScale.y;
        GlobeHost.Run("pinch 200 900");
        // The first pinch moves the camera forward from z -6.23, raises it and gives it a nonzero
        // tilt, shrinks the flag, and puts the rim strength strictly between 0.06 and 0.46.
        Assert.True(CameraPosition.z > -6.23f && CameraPosition.y > 0);
        Assert.NotEqual(0f, Camera.main.transform.localEulerAngles.x);
        Assert.True(EarthControl.gInstance.mEarth.GetFlagTran("中国").localScale.y < flagScale);
        float rim = EarthMaterial.GetFloat("_RimStrength");
        Assert.True(rim < 0.46f && rim > 0.06f);

        // Two pinches of this size reach the zoom limit, so the camera z equals CameraZAt(0.85);
        // two reverse pinches return it exactly to the starting pose.
        GlobeHost.Run("pinch 100 1900");
        GlobeHost.Run("pinch 100 1900");
        Assert.Equal(CameraZAt(0.85f), CameraPosition.z, 3);

        GlobeHost.Run("pinch 1900 100");
        GlobeHost.Run("pinch 1900 100");
        Assert.Equal("(0.00, 0.00, -6.23)", CameraPosition.ToString());
    }

    [Fact]
    public void TappingAFlagPicksItsCountry()
    {
        GlobeHost.Run("fly 日本");
        GlobeHost.Run("wait 1");
        // The corner tap clears the selection, and the half-second wait keeps the next tap from
        // counting as a double tap.
        GlobeHost.Run("tap 10 10");
        Assert.Equal("", EarthControl.gInstance.CurrentCountry);
        GlobeHost.Run("wait 0.5");
        // Clearing the log means the sound check below sees only what this tap played.
        log.GetStringBuilder().Clear();
        GlobeHost.Run("tap 960 540");
        Assert.Equal("日本", EarthControl.gInstance.CurrentCountry);
        Assert.Equal("header=Japan / 日本", Header);
        Assert.Equal(MaskColorOf("日本"), EarthMaterial.GetColor("_MaskColor"));
        Assert.Contains("AudioSource.PlayOneShot(日本, 1)", log.ToString());
    }

    [Fact]
    public void TappingEmptySpaceClearsAndAQuickDoubleTapGoesHome()
    {
        GlobeHost.Run("drag 960 300 960 700");
        GlobeHost.Run("wait 2");
        // Tapping empty space shows the list header, the ic-dq flag icon and a fully transparent
        // mask colour.
        GlobeHost.Run("tap 10 10");
        Assert.Equal("header=国家列表", Header);
        Assert.Contains("flag=ic-dq(Clone)", GlobeHost.State());
        Assert.Equal(0f, EarthMaterial.GetColor("_MaskColor").a);

        // The second tap comes right after the first, so it is a double tap; 0.1 s later the globe
        // is still moving, and after 1 s it is at the start angles with China selected.
        GlobeHost.Run("tap 10 10");
        GlobeHost.Run("wait 0.1");
        Assert.NotEqual("-27.19,-13.91", Angles);
        GlobeHost.Run("wait 1");
        Assert.Equal("-27.19,-13.91", Angles);
        Assert.Equal("header=China / 中国", Header);
    }

    [Fact]
    public void TappingWhereNoFlagIsPicksByTheRenderedColour()
    {
        var shaded = new Texture2D(1, 1);
        shaded.SetPixel(0, 0, new Color(0.02f, 0f, 0.45f));
        // The pixel is written into the target texture of the CameraRender child camera, which the
        // tap then samples because no flag is under it.
        Graphics.Blit(shaded, Camera.main.transform.Find("CameraRender").GetComponent<Camera>().targetTexture);
        GlobeHost.Run("tap 100 100");
        Assert.Equal(ConfigForm.gCountryColor2Name["0,0,120"], EarthControl.gInstance.CurrentCountry);
    }

    [Fact]
    public void IsOnUISaysWhetherATouchBeganOverTheUI()
    {
        // Pointer 0 is marked as over the UI before the touch begins.
        EngineLoop.pointersOverUI.Add(0);
        Frame(Finger(0, 960, TouchPhase.Began));
        Assert.True(EarthControl.gInstance.IsOnUI());
        // The Ended frame closes the first touch so that the next Began is a new touch.
        Frame(Finger(0, 960, TouchPhase.Ended));
        EngineLoop.pointersOverUI.Clear();
        Frame(Finger(0, 960, TouchPhase.Began));
        Assert.False(EarthControl.gInstance.IsOnUI());
    }

    [Fact]
    public void TapAndGestureRules()
    {
        // A movement under 5 px and 0.5 s is a tap: it clears on empty space and does not turn.
        GlobeHost.Run("drag 100 100 103 100");
        Assert.Equal("-27.19,-13.91", Angles);
        Assert.Equal("header=国家列表", Header);

        // A second tap later than 0.2 s is a fresh tap, not the double tap that goes home.
        GlobeHost.Run("drag 960 300 960 700");
        GlobeHost.Run("wait 2");
        GlobeHost.Run("tap 10 10");
        GlobeHost.Run("wait 0.5");
        GlobeHost.Run("tap 10 10");
        GlobeHost.Run("wait 1");
        Assert.Equal(60f, Pitch);

        // A pinch's first frame only records its baseline: fingers that stay apart do not zoom.
        Frame(Finger(0, 100, TouchPhase.Began), Finger(1, 1800, TouchPhase.Began));
        // Both fingers keep the same spacing as their baseline, so z must still be -6.23.
        Frame(Finger(0, 100, TouchPhase.Moved), Finger(1, 1800, TouchPhase.Moved));
        Frame(Finger(0, 100, TouchPhase.Ended), Finger(1, 1800, TouchPhase.Ended));
        Assert.Equal(-6.23f, CameraPosition.z, 4);

        // Zooming out lowers the pitch ceiling and pulls the pitch back into range.
        GlobeHost.Run("pinch 100 1900");
        GlobeHost.Run("pinch 100 1900");
        GlobeHost.Run("drag 960 300 960 700");
        GlobeHost.Run("wait 2");
        // At the zoom limit, the same drag can no longer reach 60.
        Assert.NotEqual(60f, Pitch);
        GlobeHost.Run("pinch 1900 100");
        GlobeHost.Run("pinch 1900 100");
        Assert.Equal(60f, Pitch);
    }
}
