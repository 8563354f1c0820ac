/*
 * Text that shows a key and up to four extra keys, each passed through Localization.Get and joined
 * in order, and that redoes the lookup whenever LocalizationManager.OnLocalize fires while it is
 * enabled.
 */
using UnityEngine.UI;

/// <summary>
/// 多语言文字：显示 KeyString 及附加各段翻译后的拼接，切换语言时刷新
/// </summary>
public class LocalizationText : Text
{
    string keyString = string.Empty;
    string[] extStrings = new string[0];

    public string KeyString
    {
        get { return keyString; }
        set
        {
            keyString = value;
            extStrings = new string[0];
            OnLocalize();
        }
    }

    public void fn_SetExtText(string key, string ext1, string ext2, string ext3, string ext4)
    {
        keyString = key;
        extStrings = new[] { ext1, ext2, ext3, ext4 };
        OnLocalize();
    }

    public void OnLocalize()
    {
        string str = Localization.Get(keyString);
        foreach (string ext in extStrings)
        {
            // Null or empty extras are skipped: fn_SetExtText("a", "b", null, "", null) shows
            // Get("a") + Get("b").
            if (!string.IsNullOrEmpty(ext))
                str += Localization.Get(ext);
        }
        text = str;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        LocalizationManager.OnLocalize += OnLocalize;
        // With no key set yet, the text keeps whatever it already holds.
        if (keyString != string.Empty)
            OnLocalize();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        LocalizationManager.OnLocalize -= OnLocalize;
    }
}
