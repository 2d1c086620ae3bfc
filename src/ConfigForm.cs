/*
 * Loads country records from a '&'-separated text resource on first access and caches them in two
 * lookups, one by name and one by map color, plus a fixed list of names for the UI. gCountryByName
 * builds both dictionaries together. Each row passes through GetPropertyObjects, which turns text
 * columns into typed values before config_country is constructed. gCountryColor2Name reads
 * gCountryByName only to trigger that load. The caches are never cleared, so the resource is read
 * once per run.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ConfigForm
{
    /// <summary>
    /// Filled together with country_color2name by the gCountryByName getter; null means not loaded
    /// yet.
    /// </summary>
    private static Dictionary<string/*国家名*/, config_country> country;
    private static Dictionary<string/*颜色*/, string/*国家名*/> country_color2name;
    private static List<string> country_ui_list;

    /// <summary>
    /// Converts each text column using the type name at the same index; a type name other than int,
    /// float, bool or string leaves that slot null. For types "int&amp;string" and row "3&amp;abc"
    /// the result is {3, "abc"}. Bad numbers or bools make Parse throw.
    /// </summary>
    private static object[] GetPropertyObjects(string[] property_data, string[] property_types)
    {
        int index;
        // Sized by the type count, so a row with fewer columns leaves the trailing slots null.
        object[] datas = new object[property_types.Length];

        for (index = 0; index < property_data.Length; index++)
        {
            switch (property_types[index])
            {
                case "int":
                    datas[index] = int.Parse(property_data[index]);
                    break;
                case "float":
                    datas[index] = float.Parse(property_data[index]);
                    break;
                case "bool":
                    datas[index] = bool.Parse(property_data[index]);
                    break;
                case "string":
                    datas[index] = property_data[index];
                    break;
            }
        }
        return datas;
    }

    public static Dictionary<string, config_country> gCountryByName
    {
        get
        {
            if (country == null)
            {
                country = new Dictionary<string, config_country>();
                country_color2name = new Dictionary<string, string>();
                // Row 1 holds the column type names and data starts at row 2; row 0 is not read.
                string[] all_data = ((TextAsset)Resources.Load("config/config_country", typeof(TextAsset))).text.Split('\n');
                string[] property_types = all_data[1].Split('&');
                config_country cc;
                for (int index = 2; index < all_data.Length; index++)
                {
                    // Skips blank rows, such as the empty string after a trailing newline.
                    if (string.IsNullOrEmpty(all_data[index])) continue;
                    // Splits the row on '&', so column positions must match the type row.
                    cc = new config_country(GetPropertyObjects(all_data[index].Split('&'), property_types));
                    // Dictionary.Add throws if two rows share a name or a map color, aborting the
                    // load.
                    country.Add(cc.country_name_ch, cc);
                    country_color2name.Add(cc.map_color, cc.country_name_ch);
                }
            }
            return country;
        }
    }
    public static Dictionary<string, string> gCountryColor2Name
    {
        get
        {
            // Reading gCountryByName fills country_color2name as a side effect; the Count is only
            // logged.
            if (country_color2name == null) Debug.Log(gCountryByName.Count);
            return country_color2name;
        }
    }

    public static List<string> gUICountryList
    {
        get
        {
            // Built once in this fixed order, and the same list instance is returned to every
            // caller, so changes made by one caller are seen by all.
            if (country_ui_list == null)
            {
                List<string> list = new List<string>();
                list.Add("中国");
                list.Add("越南");
                list.Add("泰国");
                list.Add("日本");
                list.Add("柬埔寨");
                list.Add("马来西亚");
                list.Add("新加坡");
                list.Add("缅甸");
                list.Add("韩国");
                list.Add("加拿大");
                list.Add("美国");
                list.Add("墨西哥");
                list.Add("古巴");
                list.Add("牙买加");
                list.Add("巴哈马");
                list.Add("洪都拉斯");
                list.Add("巴拿马");
                list.Add("巴西");
                list.Add("阿根廷");
                list.Add("智利");
                list.Add("委内瑞拉");
                list.Add("秘鲁");
                list.Add("厄瓜多尔");
                list.Add("哥伦比亚");
                list.Add("玻利维亚");
                list.Add("荷兰");
                list.Add("比利时");
                list.Add("法国");
                list.Add("西班牙");
                list.Add("葡萄牙");
                list.Add("英格兰");
                list.Add("苏格兰");
                list.Add("爱尔兰");
                list.Add("波兰");
                list.Add("斯洛伐克");
                list.Add("匈牙利");
                list.Add("奥地利");
                list.Add("捷克");
                list.Add("德国");
                list.Add("瑞士");
                list.Add("意大利");
                list.Add("俄罗斯");
                list.Add("挪威");
                list.Add("瑞典");
                list.Add("芬兰");
                list.Add("希腊");
                list.Add("北马其顿");
                list.Add("罗马尼亚");
                list.Add("丹麦");
                list.Add("埃及");
                list.Add("摩洛哥");
                list.Add("埃塞俄比亚");
                list.Add("肯尼亚");
                list.Add("南非");
                list.Add("马达加斯加");
                list.Add("莫桑比克");
                list.Add("突尼斯");
                list.Add("土耳其");
                list.Add("以色列");
                list.Add("约旦");
                list.Add("伊拉克");
                list.Add("伊朗");
                list.Add("沙特阿拉伯");
                list.Add("阿拉伯联合酋长国");
                list.Add("也门");
                list.Add("印度");
                list.Add("不丹");
                list.Add("尼泊尔");
                list.Add("巴基斯坦");
                list.Add("阿富汗");
                list.Add("哈萨克斯坦");
                list.Add("孟加拉国");
                list.Add("斯里兰卡");
                list.Add("印度尼西亚");
                list.Add("澳大利亚");
                list.Add("巴布亚新几内亚");
                list.Add("菲律宾");
                list.Add("斐济");
                list.Add("北马里亚纳");
                list.Add("帕劳");
                list.Add("新西兰");
                country_ui_list = list;
            }
            return country_ui_list;
        }
    }
}
