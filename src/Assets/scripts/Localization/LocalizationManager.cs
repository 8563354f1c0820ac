/// <summary>
/// 切换语言时通知所有已打开的列表和文字刷新
/// </summary>
public static class LocalizationManager
{
    public static System.Action OnLocalize;
}
