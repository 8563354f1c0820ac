/*
 * Controls a panel for free challenges between friends. fn_Init must run before OpenFrame or any
 * click. It finds the buttons and the content text under EnterPanel by path, wires three of them
 * to handlers and sets the static self. OpenFrame fills the message and picks the visible buttons
 * from the meOpp mode. Each handler sends the player's reply or cancel request; refuse and cancel
 * hide the panel first, while accept leaves it open.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeFriend : MonoBehaviour
{
    public static ChallengeFriend self;

    public Transform EnterPanel;

    private Button btnOk;//接受
    private Button btnNot;//拒绝
    private Button btnCancel;//取消
    private Button btnClose;//关闭


    private Text txtFrame;

    // Use this for initialization
    void Start()
    {


    }

    public void fn_Init()
    {
        self = this;
        // FindChild returns null for a missing path, and GetComponent on that throws, so the panel
        // hierarchy must match these paths exactly.
        btnOk = EnterPanel.FindChild("Frame/Bottom_Red/Button_Ok").GetComponent<Button>();
        btnNot = EnterPanel.FindChild("Frame/Bottom_Red/Button_Not").GetComponent<Button>();
        btnCancel = EnterPanel.FindChild("Frame/Bottom_Red/Button_Cancel").GetComponent<Button>();
        btnClose = EnterPanel.FindChild("Frame/Bottom_Red/Button_Close").GetComponent<Button>();

        txtFrame = EnterPanel.FindChild("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text>();

        // Only three buttons get listeners here; btnClose is only shown or hidden by OpenFrame.
        btnOk.onClick.AddListener(ClickRespChallenge);//接受
        btnNot.onClick.AddListener(ClickReqNot);//拒绝
        btnCancel.onClick.AddListener(ClickReqCancel);//取消

    }

    /// <summary>
    /// Accept sends reply 1 and does not close the panel; without a player nothing is sent.
    /// </summary>
    void ClickRespChallenge()//接受
    {
        Debug.Log("接受");
        KBEngine.Avatar player = UI.inst.player();

        if (player != null)
        {
            player.reqReplyFreeChallenge(1);
            
        }
    }
    /// <summary>
    /// Refuse hides the panel before sending reply 0. It then asks the player object to check for
    /// the next friend frame to open.
    /// </summary>
    void ClickReqNot()//拒绝
    {
        Debug.Log("拒绝");
        CloseFrame();
        KBEngine.Avatar player = UI.inst.player();

        if (player != null)
        {
            player.reqReplyFreeChallenge(0);   
            player.fn_CheckNextOpenFrame_Friend();
        }
    }
    /// <summary>
    /// Cancel needs both a player and a live SmallMenu instance, because the target id comes from
    /// SmallMenu.self.pID. Without either, the panel still closes but no request is sent.
    /// </summary>
    void ClickReqCancel()//取消
    {
        Debug.Log("Cancel");
        CloseFrame();
        KBEngine.Avatar player = UI.inst.player();

        if (player != null && SmallMenu.self)
        {
            player.reqCancelFreeChallenge(SmallMenu.self.pID);
        }

    }


    /// <summary>
    /// Every xxx in content is replaced with name, and the default empty content gives an empty
    /// message. meOpp 1 shows only Cancel, 0 shows Accept and Refuse, and 2 shows only Close. Any
    /// other value keeps whatever buttons were visible before.
    /// </summary>
    public void OpenFrame(int meOpp, string name,string content = "")
    {
        string txt = string.Empty;
        txt = content.Replace("xxx", name);

        if (meOpp == 1)//我发挑战
        {
            btnOk.gameObject.SetActive(false);
            btnNot.gameObject.SetActive(false);
            btnClose.gameObject.SetActive(false);
            btnCancel.gameObject.SetActive(true);
        }
        else if (meOpp == 0)//收到挑战
        {
            btnOk.gameObject.SetActive(true);
            btnNot.gameObject.SetActive(true);
            btnClose.gameObject.SetActive(false);
            btnCancel.gameObject.SetActive(false);
        }
        else if (meOpp == 2)//取消挑战
        {
            btnOk.gameObject.SetActive(false);
            btnNot.gameObject.SetActive(false);
            btnClose.gameObject.SetActive(true);
            btnCancel.gameObject.SetActive(false);
        }

        txtFrame.text = txt;
        EnterPanel.gameObject.SetActive(true);

    }

   

    /// <summary>
    /// ActiveSelf is the panel's own flag, so this can be true while a parent object is inactive.
    /// </summary>
    public bool isOpen()
    {
        return EnterPanel.gameObject.activeSelf;
    }

    public void CloseFrame()
    {
        // The Unity null check lets this run even when EnterPanel is unassigned or destroyed.
        if (EnterPanel)
        {
            EnterPanel.gameObject.SetActive(false);
        }
    }
}
