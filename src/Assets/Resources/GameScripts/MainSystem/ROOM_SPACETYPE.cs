/// <summary>
/// 服务端 spaceType：3 好友切磋，4 教学，5 幻境/Boss，其余为天梯
/// </summary>
public enum ROOM_SPACETYPE
{
    TUTORIAL = 4,
}
