using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the globe as the example does, in a fresh world, with its log captured.</summary>
public abstract class GlobeTest : IDisposable
{
    private readonly TextWriter console = Console.Out;
    protected readonly StringWriter log = new StringWriter();

    protected GlobeTest()
    {
        Console.SetOut(log);
        GlobeHost.Start();
    }

    public void Dispose() { Console.SetOut(console); }

    protected static string Angles { get { return EarthControl.gInstance.Debuger(); } }
    protected static float Pitch { get { return float.Parse(Angles.Split(',')[0], CultureInfo.InvariantCulture); } }
    protected static float Yaw { get { return float.Parse(Angles.Split(',')[1], CultureInfo.InvariantCulture); } }
    protected static Material EarthMaterial
    {
        get { return EarthControl.gInstance.mEarth.transform.Find("mDiqiu/Sphere01").GetComponent<MeshRenderer>().materials[0]; }
    }
    protected static Color MaskColorOf(string country)
    {
        string[] c = ConfigForm.gCountryByName[country].mask_color.Split(',');
        return new Color(float.Parse(c[0]), float.Parse(c[1]), float.Parse(c[2]));
    }
    protected static string Header { get { return GlobeHost.State().Split(" | ")[1]; } }
    protected static Vector3 CameraPosition { get { return Camera.main.transform.position; } }
    /// <summary>The camera's z at a zoom: far -6.23 to near -1.143, eased out as UpdateCamera does.</summary>
    protected static float CameraZAt(float zoom) { return -6.23f + (6.23f - 1.143f) * Mathf.Sin(Mathf.PI / 2 * zoom); }
    /// <summary>Debuger's text for a table row's pitch and yaw fields.</summary>
    protected static string AnglesOf(string pitch, string yaw) { return float.Parse(pitch).ToString("f2") + "," + float.Parse(yaw).ToString("f2"); }
}
