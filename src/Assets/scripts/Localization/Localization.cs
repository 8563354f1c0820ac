/*
 * Looks up localized text by key and language. The table is loaded on the first Get.
 * SwitchLanguage saves the new choice and fires LocalizationManager.OnLocalize so that open texts
 * refresh.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// 多语言表：Resources/Datas/Localization 为 { IDS_键: { 语言: 文本 } }。表中没有的键原样返回
/// </summary>
public static class Localization
{
    static JsonData table;
    /// <summary>
    /// This value is read once, when the class is first used, and defaults to "Chinese".
    /// </summary>
    static string language = PlayerPrefs.GetString("Language", "Chinese");

    public static string Get(string key)
    {
        if (table == null)
        {
            TextAsset asset = Resources.Load("Datas/Localization") as TextAsset;
            // If the asset is missing, the table is empty, so every key comes back as given.
            table = asset != null ? JsonMapper.ToObject(asset.text) : new JsonData();
        }
        if (key == null || !table.Contains(key) || !table[key].Contains(language))
            return key;
        return table[key][language].ToString();
    }

    public static void SwitchLanguage(string languageName)
    {
        language = languageName;
        PlayerPrefs.SetString("Language", languageName);
        if (LocalizationManager.OnLocalize != null)
            LocalizationManager.OnLocalize();
    }
}
