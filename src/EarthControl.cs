/*
 * Drives an interactive globe. It nests the Earth under two pivots: the outer one pitches about X
 * and the inner one yaws about Y. Each frame, one-finger drags rotate the pivots and keep spinning
 * with decay after release, two-finger pinches move a zoom factor between a far and a near camera
 * pose, and taps pick a country either by raycast or by reading one pixel colour from an
 * off-screen render. Coroutines tween the pivots and zoom to per-country or default poses through
 * the shared mHandParam, so later gestures continue from where a tween ended. While lockUpdate is
 * set, gesture and tap handling pause; Awake must run before Start, which ends by snapping to the
 * default pose.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DigitalRuby.Tween;
using UnityEngine.Sprites;


public class EarthControl : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static EarthControl gInstance;
    /// <summary>
    /// Outer pivot; only its X euler angle is written, so it tilts everything below it.
    /// </summary>
    private Transform mAxisX;
    /// <summary>
    /// Inner pivot under mAxisX; only its Y euler angle is written, so it spins the Earth about the
    /// already-tilted axis.
    /// </summary>
    private Transform mAxisY;
    /// <summary>
    /// Shared state for the pinch zoom, drag fling, tap timing and tracked pivot angles. Input
    /// handling and every tween coroutine read and write it.
    /// </summary>
    private HandParam mHandParam;
    public Earth mEarth;
    private RenderTexture mCameraRender;
    /// <summary>
    /// Child camera of the main camera that renders into a screen-sized texture; SelectCountry
    /// reads one pixel from that texture.
    /// </summary>
    private Camera mRenderCamera;
    /// <summary>
    /// One-pixel texture used for colour picking; the previous one is destroyed before each new
    /// pick.
    /// </summary>
    private Texture2D myTexture2D;
    /// <summary>
    /// When true, Update still refreshes Earth rotation and the selected flag but skips gestures,
    /// fling and taps.
    /// </summary>
    public bool lockUpdate;
    #region ScreenHand

    private int touchCount
    {
        get
        {
            return Input.touchCount;
        }
    }
    /// <summary>
    /// Valid only while two touches are down; UpdateScreenHand reads it only when touchCount is 2.
    /// </summary>
    private float disTouch
    {
        get
        {
            return Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
        }
    }
    private Touch getTouch0
    {
        get
        {
            return Input.GetTouch(0);
        }
    }
    #endregion

    #region Awake Update

    private void Awake()
    {
        gInstance = this;
        mHandParam = new HandParam();
        // Zoom 0 maps to the far pose and zoom 1 to the near pose. camera_lerp_max caps pinch and
        // per-country zoom at 0.85, so the exact near pose is not reached by those paths.
        mHandParam.camera_far_pos = new Vector3(0, 0, -6.23f);
        mHandParam.camera_near_pos = new Vector3(0, 0.35f, -1.143f);
        mHandParam.camera_lerp_max = 0.85f;
        mHandParam.camera_far_angle = Vector3.zero;
        mHandParam.camera_near_angle = new Vector3(-36.8f, 0, 0);
        // Pixel distances are divided by the screen diagonal, so a gesture covering the same
        // fraction of the screen has the same effect at any resolution.
        mHandParam.diagonal = Mathf.Sqrt(Common.ScreenWidth * Common.ScreenWidth + Common.ScreenHeight * Common.ScreenHeight);
        mHandParam.camera_pos_lerp = 0;
        // A negative value means no pinch is in progress; the first two-finger frame replaces it
        // with the starting finger distance.
        mHandParam.temp_touch_dis = -1;
        mHandParam.temp_camera_pos_lerp = 0;
    }
    
    private void Start()
    {
        // The mask scale is blended by aspect ratio. InverseLerp clamps, so 4:3 or narrower gives
        // (0.32, 0.55) and 1300:600 or wider gives (0.51, 0.51); 16:9 (1.778) gives t = 0.533, so
        // roughly (0.421, 0.529).
        transform.Find("Main Camera/back_mask").transform.localScale
            = Vector3.Lerp(new Vector3(0.32f, 0.55f, 1), new Vector3(0.51f, 0.51f, 1), Mathf.InverseLerp(4f / 3f, 1300f / 600f, 1f * Common.ScreenWidth / Common.ScreenHeight));
        // The hierarchy is this object, then mAxisX, then mAxisY, then mEarth, so pitch is applied
        // outside yaw.
        mAxisX = new GameObject().transform;
        mAxisX.name = "mAxisX";
        mAxisX.transform.SetParent(transform);
        mAxisX.transform.localScale = Vector3.one;
        mAxisX.transform.localEulerAngles = Vector3.zero;
        mAxisY = new GameObject().transform;
        mAxisY.name = "mAxisY";
        mAxisY.transform.SetParent(mAxisX);
        mAxisY.transform.localScale = Vector3.one;
        mAxisY.transform.localEulerAngles = Vector3.zero;
        
        mEarth = new GameObject().AddComponent<Earth>();
        mEarth.name = "mEarth";
        mEarth.transform.SetParent(mAxisY);
        mEarth.transform.localScale = Vector3.one;
        mEarth.transform.localEulerAngles = Vector3.zero;
        // Init runs after the Earth is parented and reset, so it starts under the identity pivots.
        mEarth.Init();

        Camera.main.transform.position = mHandParam.camera_far_pos;
        Camera.main.transform.localEulerAngles = Vector3.zero;
        mRenderCamera = Camera.main.transform.Find("CameraRender").GetComponent<Camera>();
        // The target has the same size as the screen, so a mouse position in pixels addresses the
        // same texel in SelectCountry.
        mRenderCamera.targetTexture = new RenderTexture(Common.ScreenWidth, Common.ScreenHeight, 16);

        // Snaps to the default angles with zoom 0 and selects the default country; lockUpdate
        // stays set until it finishes.
        StartCoroutine(TReset(false));
    }
    
    private void Update()
    {
        // Earth rotation is refreshed every third frame only.
        if(Time.frameCount % 3 == 0)
        {
            mEarth.FlushRotation();
        }
        // Refreshed every frame for any non-empty selection, even while input is locked.
        if(!string.IsNullOrEmpty(CurrentCountry))
        {
            mEarth.FlushSelectFlag(CurrentCountry);
        }
        // Returning here also halts any fling in progress, because the fling is advanced inside
        // UpdateScreenHand.
        if (lockUpdate || UIControl.gInstance.IsTop())
        {
            return;
        }
        
        // Gestures run before tap handling, so a one-finger move in this frame still sees the
        // press position and time recorded by an earlier frame.
        UpdateScreenHand();
        UpdateSelectCountry();
    }
    #endregion

    #region  ScreenHand
    /// <summary>
    /// ScreenHand
    /// </summary>
    private float GetAxisXMax(float lerp)
    {
        // Upper pitch limit grows with zoom on a sine ease. Lerp 0 gives 60, lerp 0.5 gives
        // sin(π/4) = 0.707, so 102.4, and the 0.85 cap gives about 118.3.
        return Mathf.Lerp(60, 120, Mathf.Sin(Mathf.PI / 2 * lerp));
    }
    private float GetAxisXMin(float lerp)
    {
        // The lower pitch limit is -60 at every zoom level.
        return -60;
    }
    /// <summary>
    /// Handles pinch zoom, one-finger rotation and the post-release fling in that order. Zoom is
    /// relative to the gesture: the committed camera_pos_lerp stays fixed while fingers move, and
    /// only the working temp_camera_pos_lerp changes until the pinch ends.
    /// </summary>
    private void UpdateScreenHand()
    {
        if(2 == touchCount)
        {
            // Example: on 1920×1080 the diagonal is about 2203, so spreading the fingers 734 px
            // from the starting distance adds 734/2203 × 1.5 ≈ 0.5 to the zoom, before the clamp
            // to 0..0.85.
            float dis = disTouch;
            if(0 > mHandParam.temp_touch_dis)
            {
                mHandParam.temp_touch_dis = dis;
                mHandParam.temp_relative_pos = Vector2.zero;
                // Starting a pinch cancels any running fling.
                mHandParam.temp_delta_time = -1;
            }
            else
            {
                //根据两个手指移动的距离，计算地球的远近
                mHandParam.temp_camera_pos_lerp = Mathf.Clamp(mHandParam.camera_pos_lerp
                    + ((dis - mHandParam.temp_touch_dis) / mHandParam.diagonal) * 1.5f
                    , 0, mHandParam.camera_lerp_max);
                UpdateCamera(mHandParam.temp_camera_pos_lerp);

                //根据地球的远近计算经纬度的范围
                var min = GetAxisXMin(mHandParam.temp_camera_pos_lerp);
                var max = GetAxisXMax(mHandParam.temp_camera_pos_lerp);
                // Zooming out lowers the upper pitch limit, so the current pitch is pulled back
                // inside it. For example, pitch 110 at zoom 0.85 becomes 60 if the pinch returns
                // to zoom 0.
                if (mHandParam.temp_axisX > max)
                {
                    mHandParam.temp_axisX = max;
                    mAxisX.localEulerAngles = new Vector3(mHandParam.temp_axisX, 0, 0);
                }
                else if (mHandParam.temp_axisX < min)
                {
                    mHandParam.temp_axisX = min;
                    mAxisX.localEulerAngles = new Vector3(mHandParam.temp_axisX, 0, 0);

                }
                // Flag scale uses the same sine ease as the camera position, so flags grow as the
                // camera approaches.
                float lerp = Mathf.Sin(Mathf.PI / 2 * mHandParam.temp_camera_pos_lerp);
                mEarth.FlushFlagScale(lerp);
            }
        }
        else
        {
            // On any frame without exactly two touches, the working zoom is committed and the
            // pinch baseline is cleared. A new pinch therefore starts from the zoom where the last
            // one ended.
            mHandParam.camera_pos_lerp = mHandParam.temp_camera_pos_lerp;
            mHandParam.temp_touch_dis = -1;
        }
        if(1 == touchCount)
        {
            Touch touch = getTouch0;
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    {
                        // Touching down stops any fling.
                        mHandParam.temp_delta_time = -1;
                        break;
                    }
                case TouchPhase.Moved:
                    {
                        // Compares Input.mousePosition with the press position and time recorded
                        // by UpdateSelectCountry. Moves under 5 px within 0.5 s of the press are
                        // treated as a possible tap and do not rotate.
                        float dis = Vector3.Distance(mHandParam.temp_mousedown_pos, Input.mousePosition);
                        float delay = Time.timeSinceLevelLoad - mHandParam.temp_mousedown_time;
                        // A positive touch.deltaTime is required because RotatingEarth divides by
                        // it.
                        if(!(5 > dis && 0.5f > delay) && 0 < touch.deltaTime)
                        {
                            //屏幕做用力
                            Vector2 relative_pos = touch.deltaPosition / mHandParam.diagonal * 2202;
                            if (60 < relative_pos.magnitude)
                            {
                                float multiply = 60 / relative_pos.magnitude;
                                relative_pos.x *= multiply;
                                relative_pos.y *= multiply;
                            }

                            RotatingEarth(relative_pos, touch.deltaTime);
                            mHandParam.temp_relative_pos = relative_pos;
                            mHandParam.temp_delta_time = touch.deltaTime;
                            // The last delta and time are kept for the fling. The first fling step
                            // removes up to 1.5 from the magnitude.
                            mHandParam.temp_drag = 1.5f;
                        }
                        break;
                    }
            }
            
        }

        // This is the fling after release. The first step takes 1.5 off the magnitude, or all of it
        // when it is smaller, so a slow fling never reverses. After that the drag is 2% of what
        // remains, so the speed decays by 2% per frame until the magnitude is approximately zero.
        if(0 == touchCount && 0.0f <= mHandParam.temp_delta_time)
        {
            // The fling reuses the last drag's deltaTime, so each frame applies the stored delta
            // at the pace of that final drag frame.
            RotatingEarth(mHandParam.temp_relative_pos, mHandParam.temp_delta_time);

            // Computed before the zero check. Unity's normalized returns zero for a zero vector,
            // so no NaN enters the sum.
            Vector2 drag = (Vector2.zero - mHandParam.temp_relative_pos).normalized * Mathf.Min(mHandParam.temp_drag, mHandParam.temp_relative_pos.magnitude);
            if(Mathf.Approximately(0, mHandParam.temp_relative_pos.magnitude))
            {
                mHandParam.temp_relative_pos = Vector2.zero;
                mHandParam.temp_delta_time = -1;
                return;
            }
            mHandParam.temp_relative_pos += drag;
            mHandParam.temp_drag = mHandParam.temp_relative_pos.magnitude * 0.02f;
        }
    }
    /// <summary>
    /// The zoom factor is eased two ways. Position uses sin(πx/2), which moves fast early, and tilt
    /// uses 1 − cos(πx/2), which moves late. At lerp 0.5 the position is 70.7% of the way in while
    /// the tilt is 29.3%, about -10.8°.
    /// </summary>
    private void UpdateCamera(float lerp)
    {
        Camera.main.transform.localPosition = Vector3.Lerp(mHandParam.camera_far_pos, mHandParam.camera_near_pos, Mathf.Sin(Mathf.PI / 2 * lerp));
        Camera.main.transform.localEulerAngles = Vector3.Lerp(mHandParam.camera_far_angle, mHandParam.camera_near_angle, Mathf.Sin(Mathf.PI / 2 * lerp - Mathf.PI / 2) + 1);
        // All four values passed to SetLight vary linearly with the unclamped zoom factor, not
        // with the eased curves.
        mEarth.SetLight(
            Mathf.Lerp(0.46f, 0.06f, lerp),
             Mathf.Lerp(0.19f, 0.10f, lerp),
              Mathf.Lerp(2.69f, 0.35f, lerp),
               Mathf.Lerp(6.06f, 1.88f, lerp)
            );
    }
    /// <summary>
    /// Converts a screen delta and its frame time into pivot angles; pitch is clamped and yaw is
    /// not. It uses the committed camera_pos_lerp, so during a pinch the rotation speed follows the
    /// zoom from before the pinch.
    /// </summary>
    private void RotatingEarth(Vector2 deltaPos, float deltaTime)
    {
        // Guards the divisions below against a zero frame time; a zero delta would change nothing
        // anyway.
        if(Mathf.Approximately(0, deltaTime) || Mathf.Approximately(0, deltaPos.magnitude))
        {
            return;
        }
        float coefficient_x = Mathf.Lerp(300, 1000, mHandParam.camera_pos_lerp);
        float min = GetAxisXMin(mHandParam.camera_pos_lerp);
        float max = GetAxisXMax(mHandParam.camera_pos_lerp);
        // Speed divided by a zoom-dependent factor: 30 px over 1/60 s is 1800 px/s, which gives 6°
        // of pitch per frame at zoom 0 (÷300) and 1.8° at zoom 1 (÷1000).
        mHandParam.temp_axisX = Mathf.Clamp(mHandParam.temp_axisX + deltaPos.y / deltaTime / coefficient_x, min, max);
        mAxisX.localEulerAngles = new Vector3(mHandParam.temp_axisX, 0, 0);

        // This gives 1 − cos(π·zoom/2), so the yaw divisor stays near 500 until the camera is
        // close and then rises toward 2200.
        float coefficient_y = Mathf.Sin(Mathf.PI / 2 * mHandParam.camera_pos_lerp - Mathf.PI / 2) + 1;
        coefficient_y = Mathf.Lerp(500, 2200, coefficient_y);
        // The sign is negative, so dragging right lowers yaw. The tracked yaw accumulates without
        // wrapping.
        mHandParam.temp_axisY = mHandParam.temp_axisY + deltaPos.x / deltaTime / -coefficient_y;
        mAxisY.localEulerAngles = new Vector3(0, mHandParam.temp_axisY, 0);
    }
    #endregion

    #region 选择国家

    string _currentcountry = string.Empty;
    /// <summary>
    /// Setting a different country resets the previous one's flag first. When the stored value is
    /// empty, the new one is simply stored, and setting the same name does nothing.
    /// </summary>
    public string CurrentCountry
    {
        get
        {
            return _currentcountry;
        }
        set
        {
            if(string.IsNullOrEmpty(_currentcountry))
            {
                _currentcountry = value;
                return;
            }
                
            if (!_currentcountry.Equals(value))
            {
                mEarth.ResetFlag(_currentcountry);
                _currentcountry = value;
            }
        }
    }
    /// <summary>
    /// Runs only with exactly one touch and reads mouse button edges. temp_mouse_state 0 is the
    /// normal state; 1 follows a tap on empty space that cleared the selection.
    /// </summary>
    private void UpdateSelectCountry()
    {
        if (1 != touchCount)
        {
            return;
        }
        
        if (Input.GetMouseButtonDown(0))
        {
            // In state 1, a press more than 0.2 s after the previous press drops back to state 0.
            // Only a quick second press leads to the reset below.
            if(mHandParam.temp_mouse_state == 1 && 0.2f < Time.timeSinceLevelLoad - mHandParam.temp_mousedown_time)
            {
                mHandParam.temp_mouse_state = 0;
            }
            mHandParam.temp_mousedown_pos = Input.mousePosition;
            mHandParam.temp_mousedown_time = Time.timeSinceLevelLoad;
            Debug.Log("Input.mousePosition = " + Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            float dis = Vector3.Distance(mHandParam.temp_mousedown_pos, Input.mousePosition);
            float delay = Time.timeSinceLevelLoad - mHandParam.temp_mousedown_time;
            
            // A tap moves under 5 px and lasts under 0.5 s.
            bool isclick = 5 > dis && 0.5f > delay;
            Debug.Log("dis = " + dis + ", delay = " + delay);
            switch (mHandParam.temp_mouse_state)
            {
                case 0:
                    {
                        //空白
                        if (isclick && !SelectCountry())
                        {
                            mHandParam.temp_mouse_state = 1;
                            CurrentCountry = string.Empty;
                            mEarth.MaskCountry(string.Empty);
                            UIControl.gInstance.HideCountryFlag();
                        }
                        
                        break;
                    }
                case 1:
                    {
                        //有选中
                        mHandParam.temp_mouse_state = 0;
                        // In state 1, a second tap smoothly resets the view wherever it lands. A
                        // drag release only returns the state to 0.
                        if(isclick)
                        {
                            StartCoroutine(TReset(true));
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Picks a country under the pointer. A raycast hit on a sprite collider names the country by
    /// the parent object's name, which must be a key of gCountryByName. Otherwise the colour of the
    /// pixel under the pointer is looked up, and on success the selection, mask and UI flag are
    /// updated.
    /// </summary>
    private bool SelectCountry()
    {
        //方法1.像素点检测
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        string selectcountry = string.Empty;
        string mapColor = string.Empty;
        if (Physics.Raycast(ray, out hit))
        {
            SpriteRenderer spriteRender = hit.collider.gameObject.GetComponent<SpriteRenderer>();
            if (null != spriteRender)
            {
                selectcountry = hit.collider.gameObject.transform.parent.gameObject.name;
                mapColor = ConfigForm.gCountryByName[selectcountry].map_color;
            }
        }

        if(string.IsNullOrEmpty(selectcountry))
        {
            if(null != myTexture2D)
            {
                Destroy(myTexture2D);
            }

            // ReadPixels copies from the active render target. Screen and texture share a
            // bottom-left origin and the same size, so the mouse pixel is read directly.
            RenderTexture.active = mRenderCamera.targetTexture;
            //物理屏幕转界面x,y
            int x = (int)Input.mousePosition.x;
            int y = (int)Input.mousePosition.y;
            myTexture2D = new Texture2D(1, 1);
            myTexture2D.ReadPixels(new Rect(x, y, 1, 1), 0, 0);
            myTexture2D.Apply();
            //读取该像素点的rgb值
            var color = myTexture2D.GetPixel(0, 0);
            // Each channel is rounded to a multiple of 60, so nearby shades map to one key. For
            // example, r = 0.9 gives 229.5/60 = 3.825, which rounds to 4 and yields 240; 0.5 gives
            // 127.5/60 = 2.125, which yields 120.
            int rr = 60 * Mathf.RoundToInt(color.r * 255 / 60);
            int rg = 60 * Mathf.RoundToInt(color.g * 255 / 60);
            int rb = 60 * Mathf.RoundToInt(color.b * 255 / 60);
            // The key has the form "240,120,0", matching gCountryColor2Name entries; an unknown
            // colour selects nothing.
            mapColor = rr + "," + rg + "," + rb;
            if(ConfigForm.gCountryColor2Name.ContainsKey(mapColor))
            {
                selectcountry = ConfigForm.gCountryColor2Name[mapColor];
                SoundManager.Get().PlayShort("country_name", selectcountry, 1);
                Debug.LogError("通过颜色选择：\nselectCountry = " + selectcountry + " color = " + (color * 255));
            }
        }
        else
        {
            SoundManager.Get().PlayShort("country_name", selectcountry, 1);
        }

        if (!string.IsNullOrEmpty(selectcountry))
        {
            CurrentCountry = selectcountry;
            mEarth.MaskCountry(selectcountry);
            UIControl.gInstance.ShowCountryFlag(selectcountry);
            return true;
        }
        
        return false;
    }
    #endregion

    #region 调整国家
    /// <summary>
    /// Tweens the pivots and zoom to the country's configured pose. lerp_axisx_axisy holds
    /// "zoom,pitch,yaw" separated by commas, and the country must be a key of gCountryByName.
    /// </summary>
    private IEnumerator TFly(string country)
    {
        lockUpdate = true;
        config_country config = ConfigForm.gCountryByName[country];
        mEarth.MaskCountry(country);
        CurrentCountry = country;
        string[] lerp_axisx_axisy = config.lerp_axisx_axisy.Split(',');
        Vector3 endAngleX = new Vector3(float.Parse(lerp_axisx_axisy[1]), 0, 0);
        Vector3 endAngleY = new Vector3(0, float.Parse(lerp_axisx_axisy[2]), 0);

        Vector3 angleX0 = new Vector3(mHandParam.temp_axisX, 0, 0);
        // DeltaAngle gives the shortest signed difference, so the tween turns the short way. Yaw
        // read from the transform lies in 0..360: from 350 to a target of 20 the step is +30, so
        // the tween ends at 380.
        Vector3 angleX1 = angleX0 + new Vector3(Mathf.DeltaAngle(angleX0.x, endAngleX.x), 0, 0);
        Vector3 angleY0 = mAxisY.transform.localEulerAngles;
        Vector3 angleY1 = angleY0 + new Vector3(0, Mathf.DeltaAngle(angleY0.y, endAngleY.y), 0);
        float beginLerp = mHandParam.camera_pos_lerp;
        // The configured zoom is capped at 0.85, like pinch zoom.
        float endLerp = Mathf.Min(mHandParam.camera_lerp_max, float.Parse(lerp_axisx_axisy[0]));

        float f1 = Mathf.Abs(angleX0.x - angleX1.x) / 25;
        float f2 = Mathf.Abs(angleY0.y - angleY1.y) / 25;
        float f3 = Mathf.Abs(endLerp - mHandParam.camera_pos_lerp);
        // Duration is the largest of 25° per second on either axis and one zoom unit per second,
        // capped at 1.5 s. A 30° yaw gives 1.2 s and a 60° yaw is capped to 1.5 s.
        float time = Mathf.Min(1.5f, Mathf.Max(f1, f2, f3));
        // When nothing needs to move, the tween and wait are skipped and only the final state
        // below is applied.
        if(!Mathf.Approximately(0f, time))
        {
            // Each eased step writes the pivots, camera and flags and mirrors them into
            // mHandParam, clearing any fling, so touch handling resumes from the exact tweened
            // pose.
            TweenFactory.Tween("TFly", 0, 1, time, TweenScaleFunctions.QuadraticEaseOut, (t) =>
            {
                var tAngleX0 = Vector3.Lerp(angleX0, angleX1, t.CurrentProgress);
                var tAngleY0 = Vector3.Lerp(angleY0, angleY1, t.CurrentProgress);
                mAxisX.transform.localEulerAngles = tAngleX0;
                mAxisY.transform.localEulerAngles = tAngleY0;

                var lerp = Mathf.Lerp(beginLerp, endLerp, t.CurrentProgress);
                UpdateCamera(lerp);
                float val = Mathf.Sin(Mathf.PI / 2 * lerp);
                mEarth.FlushFlagScale(val);

                mHandParam.camera_pos_lerp = lerp;
                mHandParam.temp_camera_pos_lerp = lerp;
                mHandParam.temp_delta_time = -1;
                mHandParam.temp_drag = 0;
                mHandParam.temp_relative_pos = Vector2.zero;
                mHandParam.temp_axisX = tAngleX0.x;
                mHandParam.temp_axisY = tAngleY0.y;
                lockUpdate = true;
            }, (tt) =>
            {
                // On completion the pivots get the configured angles themselves, replacing
                // unwrapped values such as 380.
                mAxisX.transform.localEulerAngles = endAngleX;
                mAxisY.transform.localEulerAngles = endAngleY;
            });

            // Waits the tween's duration rather than its completion callback; the block below then
            // applies the end state again.
            yield return new WaitForSeconds(time);
        }

        mHandParam.camera_pos_lerp = endLerp;
        mHandParam.temp_camera_pos_lerp = endLerp;
        mHandParam.temp_delta_time = -1;
        mHandParam.temp_drag = 0;
        mHandParam.temp_relative_pos = Vector2.zero;
        mHandParam.temp_axisX = endAngleX.x;
        mHandParam.temp_axisY = endAngleY.y;
        UpdateCamera(endLerp);
        mEarth.FlushFlagScale(Mathf.Sin(Mathf.PI / 2 * endLerp));
        lockUpdate = false;
    }
    /// <summary>
    /// Returns false without starting anything while input is locked or the country is not
    /// configured.
    /// </summary>
    public bool Fly(string country)
    {
        if(lockUpdate)
        {
            return false;
        }
        if(!ConfigForm.gCountryByName.ContainsKey(country))
        {
            Debug.LogError("没有找到国家" + country);
            return false;
        }
        StartCoroutine(TFly(country));
        return true;
    }
    #endregion

    #region 重置
    /// <summary>
    /// Returns to a fixed default pose with zoom 0 and selects a fixed default country. With
    /// isSmooth false the pivots snap and the camera is left as positioned earlier.
    /// </summary>
    private IEnumerator TReset(bool isSmooth)
    {
        lockUpdate = true;
        Vector3 endAngleX = new Vector3(-27.194f, 0, 0);
        Vector3 endAngleY = new Vector3(0, -13.906f, 0);

        if (isSmooth)
        {
            Vector3 angleX0 = new Vector3(mHandParam.temp_axisX, 0, 0);
            Vector3 angleX1 = angleX0 + new Vector3(Mathf.DeltaAngle(angleX0.x, endAngleX.x), 0, 0);
            Vector3 angleY0 = mAxisY.transform.localEulerAngles;
            Vector3 angleY1 = angleY0 + new Vector3(0, Mathf.DeltaAngle(angleY0.y, endAngleY.y), 0);

            // The smooth reset is faster than a country flight: 180° per second, plus one second
            // per unit of current zoom, with no cap. A 90° turn at zoom 0.85 takes 0.85 s.
            float f1 = Mathf.Abs(angleX0.x - angleX1.x) / 180;
            float f2 = Mathf.Abs(angleY0.y - angleY1.y) / 180;
            float f3 = Mathf.Abs(mHandParam.camera_pos_lerp);
            float time = Mathf.Max(f1, f2, f3);
            var beginLerp = mHandParam.camera_pos_lerp;
            Debug.LogError(f1 + ", " + f2 + ", " + time);
            if(!Mathf.Approximately(0, time))
            {
                TweenFactory.Tween("TReset", 0, 1, time, TweenScaleFunctions.QuadraticEaseOut, (t) =>
                {
                    var tAngleX0 = Vector3.Lerp(angleX0, angleX1, t.CurrentProgress);
                    var tAngleY0 = Vector3.Lerp(angleY0, angleY1, t.CurrentProgress);
                    mAxisX.transform.localEulerAngles = tAngleX0;
                    mAxisY.transform.localEulerAngles = tAngleY0;

                    var lerp = Mathf.Lerp(beginLerp, 0, t.CurrentProgress);
                    UpdateCamera(lerp);
                    float val = Mathf.Sin(Mathf.PI / 2 * lerp);
                    mEarth.FlushFlagScale(val);

                    mHandParam.camera_pos_lerp = lerp;
                    mHandParam.temp_camera_pos_lerp = lerp;
                    mHandParam.temp_delta_time = -1;
                    mHandParam.temp_drag = 0;
                    mHandParam.temp_relative_pos = Vector2.zero;
                    mHandParam.temp_axisX = tAngleX0.x;
                    mHandParam.temp_axisY = tAngleY0.y;
                }, (tt) =>
                {
                    mAxisX.transform.localEulerAngles = endAngleX;
                    mAxisY.transform.localEulerAngles = endAngleY;

                });

                yield return new WaitForSeconds(time);
            }
        }
        else
        {
            mAxisX.transform.localEulerAngles = endAngleX;
            mAxisY.transform.localEulerAngles = endAngleY;
        }

        mHandParam.camera_pos_lerp = 0;
        mHandParam.temp_camera_pos_lerp = 0;
        mHandParam.temp_delta_time = -1;
        mHandParam.temp_drag = 0;
        mHandParam.temp_relative_pos = Vector2.zero;
        mHandParam.temp_axisX = endAngleX.x;
        mHandParam.temp_axisY = endAngleY.y;
        mEarth.FlushFlagScale(0);
        lockUpdate = false;
        // The mask is set before the selection changes; the setter then resets the flag of any
        // previously selected country.
        mEarth.MaskCountry("中国");
        CurrentCountry = "中国";
        UIControl.gInstance.ShowCountryFlag("中国");
    }
    #endregion

    #region 去按钮的按钮
    /// <summary>
    /// Unlike Fly, this neither checks nor sets lockUpdate.
    /// </summary>
    public void FlyToGoButtonCountry(string targetCountry)
    {
        StartCoroutine(TFlyToGoButtonCountry(targetCountry));
    }
    /// <summary>
    /// Flies to the country's go_fly_axisx_axisy pose ("pitch,yaw") at a fixed zoom of 0.4. The
    /// duration follows the TFly rule but is capped at 1.0 s.
    /// </summary>
    private IEnumerator TFlyToGoButtonCountry(string targetCountry)
    {
        config_country config = ConfigForm.gCountryByName[targetCountry];
        mEarth.MaskCountry(targetCountry);
        CurrentCountry = targetCountry;
        string[] go_fly_axisx_axisy = config.go_fly_axisx_axisy.Split(',');
        Vector3 endAngleX = new Vector3(float.Parse(go_fly_axisx_axisy[0]), 0, 0);
        Vector3 endAngleY = new Vector3(0, float.Parse(go_fly_axisx_axisy[1]), 0);

        Vector3 angleX0 = new Vector3(mHandParam.temp_axisX, 0, 0);
        Vector3 angleX1 = angleX0 + new Vector3(Mathf.DeltaAngle(angleX0.x, endAngleX.x), 0, 0);
        Vector3 angleY0 = mAxisY.transform.localEulerAngles;
        Vector3 angleY1 = angleY0 + new Vector3(0, Mathf.DeltaAngle(angleY0.y, endAngleY.y), 0);
        float beginLerp = mHandParam.camera_pos_lerp;
        float endLerp = 0.4f;

        float f1 = Mathf.Abs(angleX0.x - angleX1.x) / 25;
        float f2 = Mathf.Abs(angleY0.y - angleY1.y) / 25;
        float f3 = Mathf.Abs(endLerp - mHandParam.camera_pos_lerp);
        float time = Mathf.Min(1.0f, Mathf.Max(f1, f2, f3));
        if (!Mathf.Approximately(0f, time))
        {
            TweenFactory.Tween("TFlyToGoButtonCountry", 0, 1, time, TweenScaleFunctions.QuadraticEaseOut, (t) =>
            {
                var tAngleX0 = Vector3.Lerp(angleX0, angleX1, t.CurrentProgress);
                var tAngleY0 = Vector3.Lerp(angleY0, angleY1, t.CurrentProgress);
                mAxisX.transform.localEulerAngles = tAngleX0;
                mAxisY.transform.localEulerAngles = tAngleY0;

                var lerp = Mathf.Lerp(beginLerp, endLerp, t.CurrentProgress);
                UpdateCamera(lerp);
                float val = Mathf.Sin(Mathf.PI / 2 * lerp);
                mEarth.FlushFlagScale(val);

                mHandParam.camera_pos_lerp = lerp;
                mHandParam.temp_camera_pos_lerp = lerp;
                mHandParam.temp_delta_time = -1;
                mHandParam.temp_drag = 0;
                mHandParam.temp_relative_pos = Vector2.zero;
                mHandParam.temp_axisX = tAngleX0.x;
                mHandParam.temp_axisY = tAngleY0.y;
            }, (tt) =>
            {
                mAxisX.transform.localEulerAngles = endAngleX;
                mAxisY.transform.localEulerAngles = endAngleY;
            });

            yield return new WaitForSeconds(time);
        }

        mHandParam.camera_pos_lerp = endLerp;
        mHandParam.temp_camera_pos_lerp = endLerp;
        mHandParam.temp_delta_time = -1;
        mHandParam.temp_drag = 0;
        mHandParam.temp_relative_pos = Vector2.zero;
        mHandParam.temp_axisX = endAngleX.x;
        mHandParam.temp_axisY = endAngleY.y;
        UpdateCamera(endLerp);
        mEarth.FlushFlagScale(Mathf.Sin(Mathf.PI / 2 * endLerp));
    }
    #endregion

    #region 安卓交互



    /// <summary>
    /// Ignores empty names and the already-selected country. Otherwise it stops every coroutine on
    /// this component and drops the keyed tweens, leaving values where they are, so a new flight
    /// can interrupt any running one.
    /// </summary>
    public bool Android2Unity_Fly(string country)
    {
        if(string.IsNullOrEmpty(country))
        {
            return false;
        }
        if(!string.IsNullOrEmpty(CurrentCountry) && CurrentCountry.Equals(country))
        {
            return false;
        }
        
        // A stopped coroutine skips its closing writes, including clearing lockUpdate; the new
        // coroutine sets and clears the lock itself.
        StopAllCoroutines();
        TweenFactory.RemoveTweenKey("TFly", TweenStopBehavior.DoNotModify);
        TweenFactory.RemoveTweenKey("TReset", TweenStopBehavior.DoNotModify);
        TweenFactory.RemoveTweenKey("TFlyToGoButtonCountry", TweenStopBehavior.DoNotModify);
        // The tween started by TAndroid2Unity_Fly runs under the TFlyToGoButtonCountry key, which
        // the line above already removes.
        TweenFactory.RemoveTweenKey("TAndroid2Unity_Fly", TweenStopBehavior.DoNotModify);
        StartCoroutine(TAndroid2Unity_Fly(country));
        return true;
    }
    /// <summary>
    /// Flies to the country's reset_axisx_axisy pose ("pitch,yaw") at zoom 0 with input locked. The
    /// duration follows the TFly rule but is capped at 0.7 s.
    /// </summary>
    private IEnumerator TAndroid2Unity_Fly(string country)
    {
        lockUpdate = true;
        config_country config = ConfigForm.gCountryByName[country];
        mEarth.MaskCountry(country);
        CurrentCountry = country;

        string[] reset_axisx_axisy = config.reset_axisx_axisy.Split(',');
        Vector3 endAngleX = new Vector3(float.Parse(reset_axisx_axisy[0]), 0, 0);
        Vector3 endAngleY = new Vector3(0, float.Parse(reset_axisx_axisy[1]), 0);
        Vector3 angleX0 = new Vector3(mHandParam.temp_axisX, 0, 0);
        Vector3 angleX1 = angleX0 + new Vector3(Mathf.DeltaAngle(angleX0.x, endAngleX.x), 0, 0);
        Vector3 angleY0 = mAxisY.transform.localEulerAngles;
        Vector3 angleY1 = angleY0 + new Vector3(0, Mathf.DeltaAngle(angleY0.y, endAngleY.y), 0);
        float beginLerp = mHandParam.camera_pos_lerp;
        float endLerp = 0f;

        float f1 = Mathf.Abs(angleX0.x - angleX1.x) / 25;
        float f2 = Mathf.Abs(angleY0.y - angleY1.y) / 25;
        float f3 = Mathf.Abs(endLerp - mHandParam.camera_pos_lerp);
        float time = Mathf.Min(0.7f, Mathf.Max(f1, f2, f3));
        Debug.LogError(f1 + ", " + f2 + ", " + time);

        if (!Mathf.Approximately(0f, time))
        {
            TweenFactory.Tween("TFlyToGoButtonCountry", 0, 1, time, TweenScaleFunctions.QuadraticEaseOut, (t) =>
            {
                var tAngleX0 = Vector3.Lerp(angleX0, angleX1, t.CurrentProgress);
                var tAngleY0 = Vector3.Lerp(angleY0, angleY1, t.CurrentProgress);
                mAxisX.transform.localEulerAngles = tAngleX0;
                mAxisY.transform.localEulerAngles = tAngleY0;

                var lerp = Mathf.Lerp(beginLerp, endLerp, t.CurrentProgress);
                UpdateCamera(lerp);
                float val = Mathf.Sin(Mathf.PI / 2 * lerp);
                mEarth.FlushFlagScale(val);

                mHandParam.camera_pos_lerp = lerp;
                mHandParam.temp_camera_pos_lerp = lerp;
                mHandParam.temp_delta_time = -1;
                mHandParam.temp_drag = 0;
                mHandParam.temp_relative_pos = Vector2.zero;
                mHandParam.temp_axisX = tAngleX0.x;
                mHandParam.temp_axisY = tAngleY0.y;
            }, (tt) =>
            {
                mAxisX.transform.localEulerAngles = endAngleX;
                mAxisY.transform.localEulerAngles = endAngleY;
            });

            yield return new WaitForSeconds(time);
        }

        mHandParam.camera_pos_lerp = endLerp;
        mHandParam.temp_camera_pos_lerp = endLerp;
        mHandParam.temp_delta_time = -1;
        mHandParam.temp_drag = 0;
        mHandParam.temp_relative_pos = Vector2.zero;
        mHandParam.temp_axisX = endAngleX.x;
        mHandParam.temp_axisY = endAngleY.y;
        UpdateCamera(endLerp);
        mEarth.FlushFlagScale(Mathf.Sin(Mathf.PI / 2 * endLerp));
        lockUpdate = false;
    }

    #endregion

    #region 锁定输入
    /// <summary>
    /// External lock and unlock for the same flag the tween coroutines set.
    /// </summary>
    public void UpdateLock()
    {
        lockUpdate = true;
    }
    public void UpdateUnLock()
    {
        lockUpdate = false;
    }
    #endregion

    #region 以防后面有用

    /// <summary>
    /// Returns true only on the frame a press or touch begins over an EventSystem UI object, using
    /// the first touch's finger id; on every other frame it returns false.
    /// </summary>
    public bool IsOnUI()
    {
        bool selectType = false;
        //Mouse Down
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                selectType = true;
            }
            else
            {
                selectType = false;
            }
        }

        Debug.Log("在ui上 = " + selectType);
        return selectType;
    }
    #endregion
    /// <summary>
    /// Returns the current pitch and yaw as "x,y" with two decimals, after passing each through
    /// Common.ParseCenter0.
    /// </summary>
    public string Debuger()
    {
        return Common.ParseCenter0(mAxisX.transform.localEulerAngles.x).ToString("f2") 
            + "," + Common.ParseCenter0(mAxisY.transform.localEulerAngles.y).ToString("f2");
    }
}
