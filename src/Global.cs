/*
 * Acts as the bridge between the native Android/iOS host and the Unity earth scene. Awake
 * publishes the component through a static field and initialises Common, and Start and each focus
 * gain then create the earth prefab if none is held. The public ToUnity_ methods each take one
 * string so the host can start flights, unload the scene or quit. Flights are handed to
 * EarthControl and UIControl, and the ToAndroidIos_ methods call back into Android through
 * AndroidDataCtl. Key presses in Update trigger flights and unloading for testing.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class Global : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can use it only after this component has awoken.
    /// </summary>
    public static Global gInstance;
    public GameObject scene;
    /// <summary>
    /// Counts G presses; taken modulo the country list length, it picks the next test country.
    /// </summary>
    private int debugIndex = 0;

    /// <summary>
    /// After the first G press, each G press adds one EarthControl debug line, and the whole text
    /// is logged each time.
    /// </summary>
    string debugStr = "";
    string[] countrys = {
        "中国",
        "日本",
        "柬埔寨",
        "马来西亚",
        "韩国",
        "加拿大",
        "越南",
        "泰国",
        "新加坡",
        "美国",
        "牙买加",
        "洪都拉斯",
        "缅甸",
        "墨西哥",
        "巴哈马",
        "巴拿马",
        "巴西",
        "智利",
        "古巴",
        "阿根廷",
        "委内瑞拉",
        "秘鲁",
        "荷兰",
        "西班牙",
        "厄瓜多尔",
        "玻利维亚",
        "比利时",
        "葡萄牙",
        "英格兰",
        "爱尔兰",
        "哥伦比亚",
        "法国",
        "苏格兰",
        "波兰",
        "匈牙利",
        "俄罗斯",
        "斯洛伐克",
        "德国",
        "挪威",
        "希腊",
        "埃及",
        "摩洛哥",
        "奥地利",
        "瑞典",
        "北马其顿",
        "罗马尼亚",
        "埃塞俄比亚",
        "马达加斯加",
        "捷克",
        "瑞士",
        "芬兰",
        "丹麦",
        "肯尼亚",
        "南非",
        "意大利",
        "莫桑比克",
        "突尼斯",
        "土耳其",
        "约旦",
        "阿拉伯联合酋长国",
        "以色列",
        "伊拉克",
        "也门",
        "印度",
        "阿富汗",
        "哈萨克斯坦",
        "伊朗",
        "沙特阿拉伯",
        "不丹",
        "尼泊尔",
        "孟加拉国",
        "斯里兰卡",
        "巴基斯坦",
        "印度尼西亚",
        "澳大利亚",
        "巴布亚新几内亚",
        "菲律宾",
        "斐济",
        "北马里亚纳",
        "帕劳",
        "新西兰"
  };

    //unity调用android/ios 飞到指定国家完成
    [DllImport("__Internal")]
    internal static extern void FlyCountryComplete(string countryName);

    //unity调用android/ios 自动转动到指定国家完成
    [DllImport("__Internal")]
    internal static extern void GoCountryComplete(string countryName);

    //android调用 Unity 返回, IOS调用 unity获取用户正在看那个国家
    [DllImport("__Internal")]
    internal static extern string GoWhichCountry();

    void Awake()
    {
        gInstance = this;
        Common.Init();
    }

    void Start()
    {
        ToUnity_LoadScene("");
        Debug.Log("Common.ScreenWidth = " + Common.ScreenWidth);
        Debug.Log("Common.ScreenHeight = " + Common.ScreenHeight);
    }

    /// <summary>
    /// The first G press flies to the first entry. Each later press logs the collected debug text
    /// and then flies to the next entry, starting over after the last one.
    /// </summary>
    void Update()
    {
        //调试用
        if (Input.GetKeyDown(KeyCode.G))
        {
            if (debugIndex != 0)
            {
                debugStr += EarthControl.gInstance.Debuger() + "\n";
                Debug.LogError(debugStr);
            }
            ToUnity_FlyToCountry(countrys[debugIndex % countrys.Length]);
            debugIndex++;
        }
        //调试用
        if (Input.GetKeyDown(KeyCode.D))
        {
            ToUnity_UnloadResources(string.Empty);
        }
        //调试用
        if (Input.GetKeyDown(KeyCode.F))
        {
            // Random.Range with int arguments leaves out the upper bound, so the index stays
            // inside the list.
            ToUnity_FlyToCountry(ConfigForm.gUICountryList[UnityEngine.Random.Range(0, ConfigForm.gUICountryList.Count)]);
        }
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Creates the earth again only when no scene is held, such as after
        // ToUnity_UnloadResources destroyed it; otherwise the guard in ToUnity_LoadScene does
        // nothing.
        if (hasFocus)
        {
            ToUnity_LoadScene("");
        }
    }
    #region Android调用 -> Unity

    //从某个场景转换到去地球场景
    public void ToUnity_LoadScene(string unUse)
    {
        // Unity's overloaded null check also counts a destroyed object as null, so a scene removed
        // by unloading passes this guard and is created again.
        if (null != scene) return;
        scene = ResAb.LoadPrefab("prefab_earth", "Scene");
        // Places the new scene at the world origin with unit scale and no rotation.
        scene.transform.localScale = Vector3.one;
        scene.transform.position = Vector3.zero;
        scene.transform.eulerAngles = Vector3.zero;
    }

    //去A国
    public void ToUnity_FlyToCountry(string countryName)
    {
        // The flag is shown and the selection panel closed only when EarthControl accepts the
        // flight. A false result is logged as the country already being current.
        Debug.LogError("ToUnity_FlyToCountry(" + countryName + ")");

        //执行飞机
        if (EarthControl.gInstance.Android2Unity_Fly(countryName))
        {
            //显示当前国家
            UIControl.gInstance.ShowCountryFlag(countryName);

            //关闭UI
            UIControl.gInstance.CloseCountrySelectPlane();
        }
        else Debug.Log("已经是当前国家了不需要转换,EarthControl.gInstance.CurrentCountry = " + EarthControl.gInstance.CurrentCountry);
    }

    //释放所有资源
    public void ToUnity_UnloadResources(string unUse)
    {
        Debug.Log("ToUnity_UnloadResources() 删除场景释放资源");
        // Destroying the scene first drops its references, so UnloadUnusedAssets can free the
        // assets it used, and GC.Collect then forces a managed collection.
        if (null != scene) Object.Destroy(scene.gameObject);

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    //关闭应用
    public void ToUnity_ApplicationQuit(string unUse)
    {
        Application.Quit();
    }

    #endregion

    #region Unity调用Android/IOS
    // 调用 Android
    public void ToAndroidIos_GoCountryComplete(string countryName)
    {
        Debug.LogError("ToAndroidIos_GoCountryComplete(string countryName)");
        Debug.LogError("Unity 调用 安卓：com.example.globe.Earth => GoCountryComplete()");
        AndroidDataCtl.DoFromArr("Earth", "GoCountryComplete", countryName);
    }

    // 调用 Android，返回一个国家中文名字
    public string ToAndroidIos_GoWhichCountry()
    {
        Debug.LogError("ToAndroidIos_GoWhichCountry()");
        Debug.LogError("Unity 调用 安卓：com.example.globe.Earth => GoWhichCountry(),返回string的国家中文名字");
        // Returns the string produced by GoWhichCountry on the Android "Earth" target, which the
        // log text describes as a Chinese country name.
        return AndroidDataCtl.GetFromArr<string>("Earth", "GoWhichCountry");
    }
    #endregion
}
