/*
 * Holds a target player ID and an action ID for a button. The click handlers pass pID to the
 * friend-reply, challenge or battle-watch requests.
 */
using UnityEngine;

public class Button_ParaIDs : MonoBehaviour
{
    public ulong pID;
    public int eID = 0;
    public int ListID;

    // Use this for initialization
    void Start()
    {
    }

    public void click_replyAddFriend_Yes(int Yes_No)
    {
        SendTalks_Friend.self.fn_replyAddFriend(pID, Yes_No);
    }

    public void Click_Req1V1Challenge()
    {
        Debug.Log("发送挑战:" + pID + "  eID:" + eID);
        // eID 1 sends a challenge, and eID 2 asks to watch that player's battle and switches the
        // view mode. Other values do nothing.
        if (eID == 1)
        {
            OneVsOneMain.self.fn_ReqChallenge(pID);
        }
        else if (eID == 2)
        {
            //界面显示模式切换
            UI.inst.player().reqBattleWatch(pID);
            UI_ShowMode.self.fn_SetWatchBattlePara(2, pID);
        }
    }
}
