/// <summary>
/// 点击音效类型，对应 TutorialLevel.fn_PlayFX 的编号
/// </summary>
public enum ClickType
{
    ct_TapEmpty = 0,
}
