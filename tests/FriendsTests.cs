using System.Collections.Generic;
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Friends and chat: the list and its panel, adding and answering, removing, private chat, the friendly challenge.
public class FriendsTests : System.IDisposable
{
    /// <summary>
    /// The first row of the friends list; the row with the name and the menu button sits under it.
    /// </summary>
    const string Cell = "Canvas/F_Friends/FriendList_Script/Scrooll_ItemParent/Ref_ItemCell_0";
    const string Row = Cell + "/F_Friend";
    const string Frame = "Canvas/F_Friends/EnterPanel/Frame/";

    /// <summary>
    /// Static so that Debug.output can append to it. Tests never run in parallel (assembly
    /// attribute in Game.cs), so each test reads only its own lines.
    /// </summary>
    static readonly List<string> log = new List<string>();

    // alice in the main city with bob and carol as friends, on the friends screen; the game's log is kept.
    static Avatar Friends()
    {
        // The log is cleared before output is rerouted, so Tipped sees only lines from this start.
        log.Clear();
        Debug.output = log.Add;
        Game.Start("alice");
        // The tutorial back button comes first, then the ordinary one, as in HeroesTests.Login, to
        // reach the main city.
        Program.Perform("click Canvas UI_ShowMode fn_GoBack_Tut");
        Program.Perform("click Canvas UI_ShowMode fn_GoBack");
        Program.Perform("wait 1");
        // The list is pushed before the screen opens. Its order decides the rows: bob is
        // Ref_ItemCell_0 and carol is Ref_ItemCell_1.
        Program.Perform("server player onSendFriendsList [{\"values\":[{\"id\":20001,\"name\":\"bob\"},{\"id\":20002,\"name\":\"carol\"}]}]");
        Program.Perform("click Canvas UI_ShowMode Click_SwitchUIScene 9");
        return UI.inst.player();
    }

    // The row's button opens the small menu; after its wait, one of the menu's buttons.
    static void Menu(string method)
    {
        // The wait lets the menu finish opening before one of its buttons is clicked.
        Program.Perform("click " + Row + " Canvas/SmallMenu:SmallMenu Click_OpenMenu 2");
        Program.Perform("wait 1");
        Program.Perform("click Canvas/SmallMenu SmallMenu " + method);
    }

    /// <summary>
    /// Puts output back on the console so later tests in other classes do not write into this log.
    /// </summary>
    public void Dispose() { Debug.output = System.Console.WriteLine; }

    /// <summary>
    /// An exact match against a whole log line, including the "DnyInfo: " prefix.
    /// </summary>
    static bool Tipped(string tip) { return log.Contains("DnyInfo: " + tip); }
    /// <summary>
    /// One request per line, keeping only what follows the first ")." of each request's text. A
    /// request text without ")." would throw at [1].
    /// </summary>
    static string Requests() { return string.Join("\n", Server.requests.Select(r => r.ToString().Split(").", 2)[1])); }

    [Fact]
    public void FriendListShowsTheServersFriendsWithTheirCountAndSlidesOutAndBack()
    {
        Friends();
        Assert.Equal(Row + "/Text_Name: bob", Game.Show(Row));
        Assert.Equal("Canvas/F_Friends/Text_FrientNum: 2/30", Game.Show("Canvas/F_Friends/Text_FrientNum"));
        Assert.Equal("Canvas/F_Friends/TalkBarContent: 选择一位好友开始对话", Game.Show("Canvas/F_Friends/TalkBarContent"));

        RectTransform list = (RectTransform)Program.Find("Canvas/F_Friends/FriendPanel_Move").transform.GetChild(0);
        Program.Perform("click Canvas/F_Friends/FriendPanel_Move FriendPanel_Move Click_MoveList False");
        Program.Perform("wait 1");
        // After the wait the slide has finished. The list sits 230 to the left and is switched
        // off, and sliding back restores both.
        Assert.Equal(-230f, list.anchoredPosition.x);
        Assert.False(list.gameObject.activeSelf);
        Program.Perform("click Canvas/F_Friends/FriendPanel_Move FriendPanel_Move Click_MoveList True");
        Program.Perform("wait 1");
        Assert.Equal(0f, list.anchoredPosition.x);
        Assert.True(list.gameObject.activeSelf);
        // Exceptions thrown during frames are collected rather than failing the click, so each
        // test checks that none occurred.
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void AddingByNameRefusesAnEmptyNameAndTheRepliesAddARowOrTellWhy()
    {
        Avatar alice = Friends();
        Program.Perform("click Canvas/F_Friends SendTalks_Friend click_reqAddFriend_byName");
        // An empty name gives only a tip and sends nothing.
        Assert.True(Tipped("请输入玩家名称"));
        Assert.DoesNotContain("reqAddFriend", Requests());

        Program.Perform("type Canvas/F_Friends/inputAddName dave");
        Program.Perform("click Canvas/F_Friends SendTalks_Friend click_reqAddFriend_byName");
        Assert.Contains("reqAddFriend(0, \"dave\")", Requests());
        Assert.Equal("", Program.Find("Canvas/F_Friends/inputAddName").GetComponent<InputField>().text);
        // A result of 0 adds dave as a third row and raises the count to 3/30.
        Program.Perform("server player respAddFriend [20004, \"dave\", 0]");
        Assert.Equal("Canvas/F_Friends/Text_FrientNum: 3/30", Game.Show("Canvas/F_Friends/Text_FrientNum"));
        Assert.Contains("Ref_ItemCell_2/F_Friend/Text_Name: dave", Game.Show("Canvas/F_Friends/FriendList_Script"));
        Assert.Equal(new[] { "bob", "carol", "dave" }, alice.FriendList_Info.Values.Select(f => f.name));

        Menu("Click_reqAddFriend_byID");
        // Adding by id sends the row's id with an empty name; adding by name sends id 0 and the
        // name.
        Assert.Contains("reqAddFriend(20001, \"\")", Requests());
        // A result of 4 gives the tip and adds no row, so the count stays at 3.
        Program.Perform("server player respAddFriend [20001, \"bob\", 4]");
        Assert.True(Tipped("对方已经是你的好友"));
        Assert.Equal("Canvas/F_Friends/Text_FrientNum: 3/30", Game.Show("Canvas/F_Friends/Text_FrientNum"));
    }

    // Every requester gets a row, also after the first one (the running counter is no requester); a repeated
    // requester does not; yes and no are sent and take the row away, the corner icons go with the last one.
    [Fact]
    public void IncomingRequestsEachGetARowAndAreAnsweredYesOrNo()
    {
        Avatar alice = Friends();
        Program.Perform("server player onReqAddFriend [{\"values\":[{\"id\":20005,\"name\":\"erin\",\"state\":2},{\"id\":20006,\"name\":\"frank\",\"state\":3}]}]");
        // erin comes again in the second push and does not get a second row.
        Program.Perform("server player onReqAddFriend [{\"values\":[{\"id\":20007,\"name\":\"gus\",\"state\":1},{\"id\":20005,\"name\":\"erin\",\"state\":2}]}]");
        Assert.Equal(new[] { "erin", "frank", "gus" }, alice.ReqAddList_Info.Values.Select(r => r.name));
        Assert.True(Program.Find("Canvas/F_Friends/Icon_ReqListCorn").activeSelf);

        string req = "Canvas/F_Friends/AddFriendList_Script/Scrooll_ItemParent/Ref_ItemCell_0";
        Assert.Equal(req + "/Text_Content: <erin>请求加你为好友", Game.Show(req));
        // Each answer takes the top row away, so the next request moves into cell 0 and the same
        // path is clicked again. The argument is sent as the reply: 1 for the first, 0 for the
        // others.
        Program.Perform("click " + req + " Button_ParaIDs click_replyAddFriend_Yes 1");
        Assert.Equal(req + "/Text_Content: <frank>请求加你为好友", Game.Show(req));
        Program.Perform("click " + req + " Button_ParaIDs click_replyAddFriend_Yes 0");
        Program.Perform("click " + req + " Button_ParaIDs click_replyAddFriend_Yes 0");
        Assert.Contains("replyAddFriend(20005, 1)\nreplyAddFriend(20006, 0)\nreplyAddFriend(20007, 0)", Requests());
        Assert.Empty(alice.ReqAddList_ID);
        Assert.False(Program.Find("Canvas/F_Friends/Icon_ReqListCorn").activeSelf);
        Assert.False(Program.Find("Canvas/F_Friends/Icon_FrdButtonCorn").activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void RemovingTheOpenTalksFriendAsksFirstThenTakesTheRowAndClosesTheTalk()
    {
        Avatar alice = Friends();
        // The talk with bob is opened first, so the removal has to close it.
        Menu("Click_OpenFriendTalk");
        Menu("Click_OpenBreakWindow");
        Assert.Equal("Canvas/F_Friends/BreakTip: 确定与bob解除好友关系吗？", Game.Show("Canvas/F_Friends/BreakTip"));
        Program.Perform("click Canvas/SmallMenu SmallMenu Click_BreakFriend");
        Assert.Contains("reqRemoveFriend(20001)", Requests());
        // A result of 1 keeps bob's row; only 0 removes it.
        Program.Perform("server player respRemoveFriend [20001, 1]");
        Assert.Equal(Row + "/Text_Name: bob", Game.Show(Row));

        Program.Perform("server player respRemoveFriend [20001, 0]");
        Assert.Equal(Row + "/Text_Name: carol", Game.Show(Row));
        Assert.Equal("Canvas/F_Friends/Text_FrientNum: 1/30", Game.Show("Canvas/F_Friends/Text_FrientNum"));
        // With the talk closed, the talk id is back to 0 and the input is disabled.
        Assert.Equal(0UL, alice.curTalkID);
        Assert.False(Program.Find("Canvas/F_Friends/inputTalk").GetComponent<InputField>().interactable);
        Assert.Equal("Canvas/F_Friends/TalkBarContent: 选择一位好友开始对话", Game.Show("Canvas/F_Friends/TalkBarContent"));
    }

    [Fact]
    public void PrivateChatShowsTheTalkSendsTypedLinesAndFetchesPushedOnes()
    {
        Friends();
        Menu("Click_OpenFriendTalk");
        // Opening a talk fetches from chatID 0.
        Assert.Contains("reqGetPrivateChat(20001, 0)", Requests());
        // The reply lists chatID 2 before chatID 1, and the panel shows chatID 1 (hello) first.
        Program.Perform("server player respGetPrivateChat [{\"values\":[{\"chatID\":2,\"senderID\":10001,\"reciverID\":20001,\"senderName\":\"alice\",\"content\":\"fine\"},{\"chatID\":1,\"senderID\":20001,\"reciverID\":10001,\"senderName\":\"bob\",\"content\":\"hello\"}]}]");
        // The wait lets the cloned talk items appear before they are read.
        Program.Perform("wait 1");
        string talks = "Canvas/F_Friends/TalksScrooll_Parent/";
        Assert.Equal(talks + "Ref_TalkItem_opp(Clone)/Text_Content: hello\n" + talks + "Ref_TalkItem_opp(Clone)/TalkTitle/Text_Name: bob\n"
            + talks + "Ref_TalkItem_me(Clone)/Text_Content: fine\n" + talks + "Ref_TalkItem_me(Clone)/TalkTitle/Text_Name: alice",
            Game.Show("Canvas/F_Friends/TalksScrooll_Parent"));

        InputField input = Program.Find("Canvas/F_Friends/inputTalk").GetComponent<InputField>();
        // A click with empty input comes first; together with the masked line it must send
        // nothing.
        Program.Perform("click Canvas/F_Friends SendTalks_Friend click_SendSelfTalk");
        Program.Perform("type Canvas/F_Friends/inputTalk 你是傻逼吗");
        Program.Perform("click Canvas/F_Friends SendTalks_Friend click_SendSelfTalk");
        // The masked text stays in the input and no sendPrivateChat goes out.
        Assert.Equal("你是**吗", input.text);
        Assert.DoesNotContain("sendPrivateChat", Requests());
        Program.Perform("type Canvas/F_Friends/inputTalk see you");
        Program.Perform("click Canvas/F_Friends SendTalks_Friend click_SendSelfTalk");
        Assert.EndsWith("sendPrivateChat(20001, \"see you\")", Requests());
        Assert.Equal("", input.text);

        Program.Perform("server player onReciveNewChat [[20001]]");
        // A push for the open talk fetches from 2, the highest chatID received so far.
        Assert.EndsWith("reqGetPrivateChat(20001, 2)", Requests());
        Program.Perform("server player onReciveNewChat [[20002]]");
        // A push for a friend whose talk is not open fetches nothing. It moves carol's row to the
        // top and lights its corner icon and the friends-button icon.
        Assert.Equal(Row + "/Text_Name: carol", Game.Show(Row));
        Assert.True(Program.Find(Cell + "/Sprite_CornerIcon").activeSelf);
        Assert.True(Program.Find("Canvas/F_Friends/Icon_FrdButtonCorn").activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void FriendlyChallengeIsSentCancelledRefusedReceivedQueuedAndAnswered()
    {
        Friends();
        Menu("Click_ChallengeFriend");
        // Without a main hero only the tip is shown; heroIDB is then set so the challenge goes
        // ahead.
        Assert.True(Tipped("请先设置主将"));
        Program.Perform("set player heroIDB 1");
        Program.Perform("click Canvas/SmallMenu SmallMenu Click_ChallengeFriend");
        Assert.Equal(Frame + "BottomFrame/ContentBoard/Text_Content: 等待bob回应切磋……", Game.Show("Canvas/F_Friends/EnterPanel"));
        Program.Perform("touch click " + Frame + "Bottom_Red/Button_Cancel");
        // Cancelling sends reqCancelFreeChallenge right after the invitation and closes the panel.
        Assert.Contains("reqFreeChallenge(20001, \"bob\")\nreqCancelFreeChallenge(20001)", Requests());
        Assert.False(ChallengeFriend.self.isOpen());

        // The small menu is still on bob, so its button is clicked directly.
        Program.Perform("click Canvas/SmallMenu SmallMenu Click_ChallengeFriend");
        // A reply of 5 shows bob's refusal in the panel.
        Program.Perform("server player respFreeChallenge [5, 20001, \"bob\"]");
        Assert.Equal(Frame + "BottomFrame/ContentBoard/Text_Content: bob拒绝了切磋", Game.Show("Canvas/F_Friends/EnterPanel"));
        Program.Perform("click " + Frame + "Bottom_Red/Button_Close Canvas/F_Friends:ChallengeFriend CloseFrame");

        Program.Perform("server player onReqFreeChallenge [20002, \"carol\"]");
        // A second invitation that arrives while the first is shown waits until the first is
        // answered.
        Program.Perform("server player onReqFreeChallenge [20005, \"erin\"]");
        Assert.Equal(Frame + "BottomFrame/ContentBoard/Text_Content: carol向你发起友谊切磋", Game.Show("Canvas/F_Friends/EnterPanel"));
        Program.Perform("touch click " + Frame + "Bottom_Red/Button_Not");
        Assert.Equal(Frame + "BottomFrame/ContentBoard/Text_Content: erin向你发起友谊切磋", Game.Show("Canvas/F_Friends/EnterPanel"));
        Program.Perform("touch click " + Frame + "Bottom_Red/Button_Ok");
        // Button_Not sends 0 and Button_Ok sends 1.
        Assert.EndsWith("reqReplyFreeChallenge(20002, \"carol\", 0)\nreqReplyFreeChallenge(20005, \"erin\", 1)", Requests());
        // A reply of 4 closes the panel with a tip.
        Program.Perform("server player respReplyFreeChallenge [4, 20005, \"erin\"]");
        Assert.False(ChallengeFriend.self.isOpen());
        Assert.True(Tipped("对方已取消挑战"));
        Assert.Empty(EngineLoop.exceptions);
    }
}
