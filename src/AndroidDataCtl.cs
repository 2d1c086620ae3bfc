/*
 * Calls static Java methods of the app's classes, either discarding their result or returning it
 * as T.
 */
using UnityEngine;

public class AndroidDataCtl
{
    //安卓端的包名
    private const string gPackage = "com.example.globe.";

    //调用 Android 类的静态方法
    public static void DoFromArr(string className, string methodName, params object[] args)
    {
        // The package prefix ends in a dot, so className "Earth" resolves to
        // com.example.globe.Earth.
        new AndroidJavaClass(gPackage + className).CallStatic(methodName, args);
    }

    //调用 Android 类的静态方法，取回返回值
    public static T GetFromArr<T>(string className, string methodName, params object[] args)
    {
        return new AndroidJavaClass(gPackage + className).CallStatic<T>(methodName, args);
    }
}
