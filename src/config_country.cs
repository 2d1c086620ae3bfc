/*
 * Holds one country's configuration row as strings filled positionally from an object array; Earth
 * splits flag_pos and mask_color on commas and parses them itself.
 */
using UnityEngine;

public class config_country : Object
{
    public string map_color;

    public string country_name_ch;

    public string country_name_en;

    public string lerp_axisx_axisy;

    public string flag_pos;

    public string mask_map;

    public string mask_color;

    public string go_fly_axisx_axisy;

    public string reset_axisx_axisy;
    
    /// <summary>
    /// p needs at least nine entries in this exact order; a non-string entry throws an
    /// InvalidCastException.
    /// </summary>
    public config_country(object[] p)
    {
        this.map_color = (string)p[0];
        this.country_name_ch = (string)p[1];
        this.country_name_en = (string)p[2];
        this.lerp_axisx_axisy = (string)p[3];
        this.flag_pos = (string)p[4];
        this.mask_map = (string)p[5];
        this.mask_color = (string)p[6];
        this.go_fly_axisx_axisy = (string)p[7];
        this.reset_axisx_axisy = (string)p[8];
    }
}
