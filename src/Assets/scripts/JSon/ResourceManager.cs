/*
 * Holds one lazily created instance whose fn_RemoveData frees a loaded text asset.
 */
using UnityEngine;

/// <summary>
/// 资源管理：数据表读入后释放其文本资源
/// </summary>
public class ResourceManager
{
    static ResourceManager instance;

    public static ResourceManager fn()
    {
        if (instance == null)
            instance = new ResourceManager();
        return instance;
    }

    public void fn_RemoveData(TextAsset data, bool unload)
    {
        // Nothing is unloaded unless unload is true and the asset is present.
        if (unload && data != null)
            Resources.UnloadAsset(data);
    }
}
