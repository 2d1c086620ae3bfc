using UnityEngine;

/// <summary>
/// Gesture and camera state shared across frames. camera_pos_lerp is the committed zoom, from 0
/// (far view) up to camera_lerp_max. temp_touch_dis below 0 means no pinch baseline exists yet.
/// temp_delta_time below 0 means no fling is pending.
/// </summary>
public class HandParam
{
    //Camera,近景,远景的角度
    public Vector3 camera_far_pos;
    public Vector3 camera_near_pos;
    public Vector3 camera_far_angle;
    public Vector3 camera_near_angle;

    /// <summary>
    /// Together with camera_lerp_max, this sets where zooming begins for different screen sizes.
    /// </summary>
    public float diagonal;//手机对角线（毫米单位）
    public float camera_lerp_max;//相机开始拉近的位置
    public float camera_pos_lerp;//当前所在的比例

    public float temp_touch_dis;//双指
    public float temp_camera_pos_lerp;//相机拉近锚点位置
    public float temp_axisX, temp_axisY;//经纬度
    public float temp_delta_time;//时间差
    public float temp_drag;//阻尼
    public Vector2 temp_relative_pos;//当前位置锚点

    /// <summary>
    /// Compared with the release position and time to tell a tap from a drag.
    /// </summary>
    public Vector3 temp_mousedown_pos;//记录鼠标按下的位置用来判断是单击还是拖动
    public float temp_mousedown_time;//记录按下去的时间
    public int temp_mouse_state;//用来  标识  是拖动地球还是地球上的物体
}
