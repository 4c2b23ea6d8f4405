/*
 * StatusBar stores an on/off flag in local-only storage, reports it as always on when
 * GameCamera.IsIPhoneX is true, and passes changes to AndroidHelper. It also sizes and places a
 * status-bar sprite from the screen's physical height. TallScreenOffset moves its object up from
 * originalY by an offset scaled by camera size, and recalculates on enable and when orientation or
 * screen size changes.
 */
using UnityEngine;

public class StatusBar
{
    public static bool isAlwaysOn
    {
        get
        {
            return GameCamera.IsIPhoneX();
        }
    }

    public static bool GetState()
    {
        if (isAlwaysOn) return true;
        // The flag is reset right after the read, so other VoRemember calls keep their usual
        // saving.
        VoRemember.onlyLocalSave = true;
        bool state = VoRemember.Bool("StatusState");
        VoRemember.onlyLocalSave = false;
        return state;
    }

    public static void SetState(bool state)
    {
        VoRemember.onlyLocalSave = true;
        VoRemember.Bool("StatusState", state);
        VoRemember.onlyLocalSave = false;
        AndroidHelper.SetStatusBarState(state);
    }

    public static void PositionSprite(GameObject sprite)
    {
        float height = 1.1f;

        // An unknown dpi reports zero, so this guard avoids dividing by it and keeps the height at
        // 1.1.
        if (Screen.dpi != 0)
        {
            // Pixels divided by dots per inch gives the height in inches.
            float physicalScreenHeight = Screen.height / Screen.dpi;

            float low_resolution = VoHelp.Delerp(3.55f, 7.876923f, physicalScreenHeight);

            // Mathf.Lerp clamps its factor, so the height stays between 1.1 and 0.55.
            height = Mathf.Lerp(1.1f, 0.55f, VoHelp.Smooth(low_resolution, 1));
        }

        sprite.transform.localScale = new Vector3(20, height, 1);

        sprite.transform.localPosition = Vector3.up * GameCamera.GetHeight() * 0.5f - Vector3.forward * 350.0f;
    }

}

public class TallScreenOffset : MonoBehaviour
{
    public float originalY;
    public float iphoneXOffset;
    public float offsetY = 50;

    float offset = 0;

    private Transform trans;

    private ScreenOrientation orientation;
    private int saveWidth;
    private int saveHeight;

    void Start()
    {
        if (Application.isPlaying)
        {
            Calculate();
        }
    }

    void Update()
    {
        // The saved values only change when Calculate gets past its Camera.main check, so it
        // retries every frame until a camera exists.
        if (orientation != GameCamera.GetOrientation() || saveHeight != Screen.height || saveWidth != Screen.width)
        {
            Calculate();
        }
    }

    public void Calculate(bool returnToOrigin = false)
    {
        if (trans == null)
            trans = transform;

        if (Camera.main == null) return;

        float tallness = GetTallness();

        // With offsetY 50 and tallness 0.5 this gives 25; returnToOrigin drops only this part, and
        // iphoneXOffset is still added.
        offset = returnToOrigin ? 0 : offsetY * tallness;

        if (GameCamera.IsIPhoneX()) offset += iphoneXOffset;
        if (name == "MidGameTopBar") Debug.Log(name + ": Calc " + returnToOrigin + " ~ " + offset);
        trans.localPosition = new Vector3(trans.localPosition.x, originalY + offset, trans.localPosition.z);

        orientation = GameCamera.GetOrientation();
        saveWidth = Screen.width;
        saveHeight = Screen.height;
    }

    public float GetOffset()
    {
        return this.offset;
    }

    void OnDisable()
    {
    }

    void OnEnable()
    {
        Calculate();
    }

    public static float GetTallness(bool clamped = true)
    {
        float tallness = VoHelp.Delerp(480, 569, Camera.main.orthographicSize);
        return clamped ? Mathf.Clamp01(tallness) : tallness;
    }
}
