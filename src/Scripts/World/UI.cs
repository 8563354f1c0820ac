/*
 * Holds the session state on the persistent object. Start registers for KBEngine events, and
 * OnDestroy removes them. When the player's own Avatar enters the world, it records whether this
 * is the first login of the day, initializes the avatar and the name list, and loads MainUI. It
 * also answers who the player and the two fighters are, converts screen points to the 720x1280
 * layout, and stores the volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameObject = UnityEngine.GameObject;

/// <summary>
/// 会话：与 clientapp、World 同在常驻物件上。玩家的 Avatar 进入世界后初始化玩家并打开主界面 MainUI；
/// 提供当前玩家、对战双方与若干全局状态
/// </summary>
public class UI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recent instance wins.
    /// </summary>
    public static UI inst;

    public AnimationCurve AnimCurve;           // 窗口弹出动画曲线

    [HideInInspector] public bool startRelogin;              // 重登录中，战斗消息不处理
    [HideInInspector] public bool isReloginSetting;          // 重登录场景重建中
    [HideInInspector] public bool isBeforeVS_Disconnected;   // 对战开始前断线
    [HideInInspector] public bool isBattleStart;
    [HideInInspector] public bool isFirstLogin = true;
    [HideInInspector] public bool isChangeDay_Login;         // 今天第一次登录

    const string VolumeKey = "GlobalVolume";

    void Awake()
    {
        inst = this;
    }

    void Start()
    {
        KBEngine.Event.registerOut("onAvatarEnterWorld", this, "onAvatarEnterWorld");
        KBEngine.Event.registerOut("onReloginBaseappSuccessfully", this, "onReloginBaseappSuccessfully");
    }

    void OnDestroy()
    {
        // This removes every handler registered in Start, so events stop calling a destroyed
        // object.
        KBEngine.Event.deregisterOut(this);
    }

    public void onAvatarEnterWorld(ulong rndUUID, int eid, KBEngine.Avatar avatar)
    {
        // Avatars of other players also enter the world, and they are ignored here.
        if (!avatar.isPlayer())
            return;
        // Year times 1000 plus the day of the year is different for each calendar day; on the very
        // first run the stored value defaults to 0, so the flag is true.
        int today = DateTime.Now.DayOfYear + DateTime.Now.Year * 1000;
        isChangeDay_Login = PlayerPrefs.GetInt("LastLoginDay") != today;
        PlayerPrefs.SetInt("LastLoginDay", today);

        avatar.fn_Init();
        NameListLoder.self.Init();
        // The avatar and the name list are initialized before the scene loads.
        SceneManager.LoadScene("MainUI");
    }

    // 断线重连成功：战场中时，在服务器送回战场信息(respBattleInfo)之前不处理战斗消息，并重建战场(World.IE_ResetBattle)
    public void onReloginBaseappSuccessfully()
    {
        KBEngine.Avatar avatar = player();
        Debug.Log("重连成功  isLoadedBattle:" + (avatar != null && avatar.isLoadedBattle));
        // The flags are set only when a battle had been loaded; otherwise a reconnect changes
        // nothing here.
        if (avatar != null && avatar.isLoadedBattle)
            startRelogin = isReloginSetting = true;
    }

    public bool hasKBEngineApp()
    {
        return KBEngineApp.app != null;
    }

    public KBEngine.Avatar player()
    {
        // This gives null both when there is no app and when the player entity is not an Avatar.
        return hasKBEngineApp() ? KBEngineApp.app.player() as KBEngine.Avatar : null;
    }

    // 战场上的双方：服务端 inBattle 标记的 Avatar
    List<KBEngine.Avatar> fn_GetFighters()
    {
        if (!hasKBEngineApp())
            return new List<KBEngine.Avatar>();
        // Only a boxed byte equal to 1 counts. Sorting by id keeps the order stable, so playerA
        // and playerB agree between calls.
        return KBEngineApp.app.entities.Values.OfType<KBEngine.Avatar>()
            .Where(a => a.getDefinedProperty("inBattle") is byte b && b == 1)
            .OrderBy(a => a.id).ToList();
    }

    public bool isFighter(int avatarId)
    {
        // The fighter list is rebuilt on every call.
        return fn_GetFighters().Any(a => a.id == avatarId);
    }

    // 我方：自己参战时是自己，观战时是第一位参战者
    public KBEngine.Avatar playerA()
    {
        KBEngine.Avatar self = player();
        if (self != null && isFighter(self.id))
            return self;
        // A spectator sees the fighter with the lower id as side A; with no fighters, this is
        // null.
        return fn_GetFighters().FirstOrDefault();
    }

    // 敌方：另一位参战者
    public KBEngine.Avatar playerB()
    {
        KBEngine.Avatar a = playerA();
        // With a single fighter who is side A, this is null.
        return fn_GetFighters().FirstOrDefault(x => x != a);
    }

    // 屏幕坐标换算到 720x1280 的界面坐标；matchWidth 时两轴都按宽度缩放
    public Vector2 fn_GetRealPos(Vector2 screenPos, bool matchWidth = false)
    {
        // For example, on a 1080x1920 screen both scales are 2/3, so (540, 960) becomes (360,
        // 640). With matchWidth, the height uses the width's scale as well.
        float scaleX = 720f / Screen.width;
        float scaleY = matchWidth ? scaleX : 1280f / Screen.height;
        return new Vector2(screenPos.x * scaleX, screenPos.y * scaleY);
    }

    public Vector2 fn_GetRealPos(Vector3 screenPos, bool matchWidth = false)
    {
        return fn_GetRealPos((Vector2)screenPos, matchWidth);
    }

    public float fn_GetGlobalVolume()
    {
        // The volume is stored as a whole percent with a default of 100, giving 1.0.
        return PlayerPrefs.GetInt(VolumeKey, 100) / 100f;
    }

    public void fn_SetGlobalVolume(float volume)
    {
        // The value is clamped to 0..1 and saved rounded, so 0.456 is stored as 46 and reads back
        // as 0.46, and 1.5 is stored as 100.
        PlayerPrefs.SetInt(VolumeKey, Mathf.RoundToInt(Mathf.Clamp01(volume) * 100));
        AudioListener.volume = Mathf.Clamp01(volume);
    }

    // 离开战场回到主界面
    public void fn_ResetToMainUI()
    {
        // The flag is cleared before the scene is loaded.
        isBattleStart = false;
        SceneManager.LoadScene("MainUI");
    }

    public static void fn_SetExtText(Transform textTrans, string key, string ext1, string ext2, string ext3, string ext4)
    {
        // The transform must carry a LocalizationText component.
        textTrans.GetComponent<LocalizationText>().fn_SetExtText(key, ext1, ext2, ext3, ext4);
    }

    public static void fn_SetTextKey(Transform textTrans, string key)
    {
        textTrans.GetComponent<LocalizationText>().KeyString = key;
    }
}
