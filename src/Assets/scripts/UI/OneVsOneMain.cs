/*
 * Controls the 1V1 arena screen. It shows the player's record and season rate, switches between
 * the challenger list and today's ranking, and shows a create or cancel button for the player's
 * own entry. It also drives one popup with four buttons, used for incoming challenges, outgoing
 * requests and notices. Requests go out through the player object; after a popup closes, the
 * player's fn_CheckNextOpenFrame_1V1 is called to show the next one. fn_Init must run before
 * fn_RefurbishMainInfo or OpenFrame, because they use the references it caches.
 */
using UnityEngine;
using UnityEngine.UI;

public class OneVsOneMain : MonoBehaviour
{
    public static OneVsOneMain self;

    public GameObject Button_Create,Button_Cancel;

    public Transform Main1V1Panel;         //左边主面板
    public Transform EnterPanel;             // 提示框面板

    public GameObject ClgListPanel,RankListPanel;     //左右面板

    public Image Lab_Clg, Lab_Rnk;                //左右面板选择标签




    /// <summary>
    /// Starts at 0, so the first Click_SwitchList(1) from Start is not skipped.
    /// </summary>
    private int CurList;


    //左面板信息
    Text Text_WinCount, Text_LoseCount, Text_Division, Text_Rata;

    //赛季比率
    Transform Group_Rata;


    //最终选择按钮
    UnityEngine.UI.Button btnOk, btnNot, btnCancel, btnClose;
    Text txtFrame;

    /// <summary>
    /// Row backgrounds and button sprites used by Challenge_SetParament: index 0 is the copper
    /// style, and ButtonSprites is indexed by that script's sprID 0 to 2.
    /// </summary>
    public Sprite[] BottomListSprites = new Sprite[2];
    public Sprite[] ButtonSprites = new Sprite[3];


    //===================================================================================


    public void fn_Init()
    {
        self = this;

        btnOk = EnterPanel.FindChild("Frame/Bottom_Red/Button_Ok").GetComponent<UnityEngine.UI.Button>();
        btnNot = EnterPanel.FindChild("Frame/Bottom_Red/Button_Not").GetComponent<UnityEngine.UI.Button>();
        btnCancel = EnterPanel.FindChild("Frame/Bottom_Red/Button_Cancel").GetComponent<UnityEngine.UI.Button>();
        btnClose = EnterPanel.FindChild("Frame/Bottom_Red/Button_Close").GetComponent<UnityEngine.UI.Button>();
        txtFrame = EnterPanel.FindChild("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<UnityEngine.UI.Text>();

        Text_WinCount = Main1V1Panel.FindChild("Plane_Main/Icon_Win/Text_WinCount").GetComponent<UnityEngine.UI.Text>();
        Text_LoseCount = Main1V1Panel.FindChild("Plane_Main/Icon_Lose/Text_LoseCount").GetComponent<UnityEngine.UI.Text>();

        Text_Division = Main1V1Panel.FindChild("Plane_Division/Text_Division").GetComponent<UnityEngine.UI.Text>();

        Group_Rata = Main1V1Panel.FindChild("Plane_Division/Group_Rata");
        Text_Rata = Group_Rata.FindChild("Text_Rata").GetComponent<UnityEngine.UI.Text>();

    }
    //===================================================================================
    void Start()
    {
        fn_RefurbishMainInfo();
        Click_SwitchList(1);
    }

    //===================================================================================
    public void Click_SwitchList(int id)
    {
        // Clicking the tab that is already active sends no new request.
        if (CurList == id)
        {
            return;
        }
        var player = UI.inst.player();
        CurList = id;
        if (id == 1)
        {
            var timeOutLine = Time.time - player.BackTime_HY;
            Debug.Log("切换列表显示： 挑战者:");
            Lab_Clg.sprite = MatchScript.self.LabSprites[0];
            Lab_Rnk.sprite = MatchScript.self.LabSprites[1];
            ClgListPanel.SetActive(true);
            RankListPanel.SetActive(false);
            // Each switch to the challenger tab asks for the challenge list again.
            UI.inst.player().reqOpenChallengeDataList();
        }
        else if (id == 2)
        {
            Debug.Log("切换列表显示： 今日排名");
            Lab_Clg.sprite = MatchScript.self.LabSprites[1];
            Lab_Rnk.sprite = MatchScript.self.LabSprites[0];
            ClgListPanel.SetActive(false);
            RankListPanel.SetActive(true);
            if (RankListPanel.activeSelf)
            {
                player.reqGetChallengeRankingData();
            }
        }
    }

    public void fn_Open1V1()
    {
        UI.inst.player().reqOpenChallengeDataList();
    }
    public void fn_Close1V1()
    {
        UI.inst.player().reqCloseChallengeDataList();
    }
    //===================================================================================


    public void fn_RefurbishMainInfo()
    {
        var player = UI.inst.player();

        // Unboxing through object needs the exact stored type (uint or int); any other boxed type
        // throws InvalidCastException.
        uint lastTime = (uint)(object)player.getDefinedProperty("challengeOnlineAccTime");              //在线累计时间
        uint fightCount = (uint)(object)player.getDefinedProperty("challengeFightCount");               //其中参与战斗次数
        int Division = (int)(object)player.getDefinedProperty("challengeDivision");                    //我的段位
        int WinCount = (int)(object)player.getDefinedProperty("challengeWinCount");                   //胜场信息
        int LoseCount = (int)(object)player.getDefinedProperty("challengeLoseCount");               //负场信息
        int scoreRatio = (int)(object)player.getDefinedProperty("scoreRatio");                        //积分
        //胜负场次
        Text_WinCount.text = WinCount.ToString();
        Text_LoseCount.text = LoseCount.ToString();
        Text_Division.text = Division.ToString();
        //赛季比率
        for ( int i = 0 ; i < 5 ; i++ )
        {
            // Shows the first scoreRatio of the five pips; a value of 5 or more shows all five.
            Group_Rata.GetChild( i ).gameObject.SetActive( i < scoreRatio );
        }
        // Example: a scoreRatio of 3 shows three pips and "80%".
        Text_Rata.text = (50 + scoreRatio * 10) + "%";


        //创建挑战者按钮
        bool isNormal = player.fn_Find1V1ChallengeData_ByDBID( player.GetAvatarDBID() ) == null;
        Button_Create.SetActive( isNormal );
        Button_Cancel.SetActive( !isNormal );
        if ( !isNormal )
        {
            // The cancel number is "0" once accumulated time passes 300 or any fight has taken
            // place, and "-20" otherwise.
            Button_Cancel.transform.Find( "Text_Num" ).GetComponent<Text>().text =  (lastTime> 300 || fightCount > 0) ? "0":"-20";
        }
    }
    public void Click_CreateChallenge()
    {
        UI.inst.player().reqNewChallenge();
    }
    public void Click_RemovelChallenge()
    {
        UI.inst.player().reqRemoveChallenge();
    }
    public void Check_CancelSelfChallengeList()
    {
        var player = UI.inst.player();
        // The code is read and reset in one call, so each removal notice shows once.
        int removeCode = player.fn_GetAndResetRemoveCode();
        Debug.Log("Check_CancelSelfChallengeList  removeCode:"+ removeCode);
        if (removeCode > 0)
        {
            // Code 1 gives the no-copper message and any other positive code the offline message;
            // 0 or less shows nothing.
            string removeContent = removeCode == 1 ? "IDS_1VS1_NoCopperCancel" : "IDS_1VS1_OfflineCancel";
            OpenFrame( 2, Localization.Get( removeContent ) );
        }
    }


    public void fn_ReqChallenge( ulong dbid )
    {
        Debug.Log( "name:" + name + "  dbid:" + dbid );
        var player = UI.inst.player();
        var listInfo = player.fn_Find1V1ChallengeData_ByDBID( dbid );
        // The DBID must match an entry in the challenge list; otherwise no request is sent and no
        // popup opens.
        if ( listInfo == null )
        {
            Debug.Log( "找不到挑战列表数据" );
            return;
        }
        player.reqChallenge( listInfo.DBID_1P, listInfo.Name_1P );
        // Mode 1 shows only the cancel button while the reply is pending; "xxx" becomes the
        // challenged player's name.
        OpenFrame( 1, Localization.Get( "IDS_FRIEND_WaitChallenge" ).Replace( "xxx", listInfo.Name_1P ) );
    }
    public void Click_AcceptChallenge()
    {

        Debug.Log( "Resp接受" );
        var player = UI.inst.player();
        if ( player != null )
        {
            // Accepting sends reply 1 but leaves the popup open.
            player.reqReplyChallenge( 1 );
        }

    }

    public void Click_ReqNot()
    {
        Debug.Log( "ReqNot拒绝" );
        CloseFrame();
        var player = UI.inst.player();
        if ( player != null )
        {
            player.reqReplyChallenge( 0 );
            // After a refusal, any queued popup is shown next.
            player.fn_CheckNextOpenFrame_1V1();
        }
    }
    public void Click_ReqCancel()
    {
        Debug.Log( "ReqCancel" );
        CloseFrame();
        var player = UI.inst.player();
        if ( player != null )
        {
            // The cancel request is sent after the popup is hidden, and then the next queued popup
            // is checked.
            player.reqCancelChallenge( );
            CloseFrame();
            player.fn_CheckNextOpenFrame_1V1();
        }
    }
    //==========================================
    public void Click_OkAndClose()
    {
        CloseFrame();
        // The notice is closed before the next queued popup is checked, so a new popup is not
        // hidden by this close.
        UI.inst.player().fn_CheckNextOpenFrame_1V1();
    }



    //==========================================
    /// <summary>
    /// 打开挑战者邀请弹窗
    /// </summary>
    /// <param name="meOpp">0:被组队方  1：组队方  2：提示</param>
    public void OpenFrame( int meOpp, string content = "" )
    {
        Debug.Log("OpenFrame:" + meOpp);
        // Modes: 0 shows accept and refuse, 1 shows cancel only, and 2 shows close only. Any other
        // value leaves the buttons as they were but still sets the text and opens the panel.
        if ( meOpp == 1 )
        {
            btnOk.gameObject.SetActive( false );
            btnNot.gameObject.SetActive( false );
            btnClose.gameObject.SetActive( false );
            btnCancel.gameObject.SetActive( true );
        }
        else if ( meOpp == 0 )
        {
            btnOk.gameObject.SetActive( true );
            btnNot.gameObject.SetActive( true );
            btnClose.gameObject.SetActive( false );
            btnCancel.gameObject.SetActive( (false) );
        }
        else if ( meOpp == 2 )
        {
            btnOk.gameObject.SetActive( false );
            btnNot.gameObject.SetActive( false );
            btnClose.gameObject.SetActive( true );
            btnCancel.gameObject.SetActive( (false) );
        }
        txtFrame.text = content;
        EnterPanel.gameObject.SetActive( true );

    }

    public void CloseFrame()
    {
        Debug.Log("关闭挑战者窗口");
        EnterPanel.gameObject.SetActive( false );
    }

    public bool isOpen()
    {
        // Reports the popup panel's own active flag, whatever the state of its parents.
        return EnterPanel.gameObject.activeSelf;
    }
}
