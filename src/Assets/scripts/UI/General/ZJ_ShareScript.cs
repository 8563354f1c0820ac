/*
 * Runs a three-tab book panel made of a row of tab labels in LableArray and one scrolling list per
 * tab in ScroollArray. Tab numbers 1 to 3 map to array slots 0 to 2. fn_MoveZhuJian switches tabs:
 * it refreshes the target book's counts, then runs two coroutines together, one restyling the
 * labels and one sliding the new list in as the old slides out. isFlagMoving blocks new switches
 * until the slide ends, and CurZhuJianIndex and Flag_Back record the active list and label. Update
 * bobs the scroll arrows around base heights recorded by fn_Init and maps keys to tab switches.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;

public class ZJ_ShareScript : MonoBehaviour {
	    public static ZJ_ShareScript self; 
    public GeneralResources ResourceScript;
    public MainSound SoundScript;
	RectTransform NewScrooll;
	RectTransform Scrooll3;
    public UI_ShowMode UIScript;

	[Header("--Flag--")]
    public Color DeepColor;
	
	
	
	RectTransform Flag_Back;
	bool isFlagMoving;
	int CurZhuJianIndex = 1;

    public RectTransform[] LableArray = new RectTransform[3];
    public RectTransform[] ScroollArray = new RectTransform[3];
    
	const float SliderDistance = 720f;
	const int ItemHeight = 100;
	public AnimationCurve SliderCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	
	public RectTransform ScrollArrowUP;
	public RectTransform ScrollArrowDN;
	float yPosUp;
	float yPosDn;
	

	/// <summary>
	/// Awake treats the first list as current and sets arrow visibility from its content, which is
	/// the list's first child.
	/// </summary>
	void Awake () {
		NewScrooll = ScroollArray[0];
		Scrooll3 = ScroollArray[2];
		fn_SetScrollArrowShow(NewScrooll.GetChild(0).GetComponent<RectTransform>());
	}

    /// <summary>
    /// Each list is refreshed while the panel is briefly active, then lists 2 and 3 and the panel
    /// itself are deactivated. List 1 stays active for when the panel opens. Flag_Back starts as
    /// the first label, matching CurZhuJianIndex 1.
    /// </summary>
    public void fn_Init()
    {
        self = this;
        gameObject.SetActive(true);
        for (int i = 1; i < ScroollArray.Length; i++)
        {
            ScroollArray[i].GetComponent<CopyItem.Root_SetParament>().fn_RefurbishShow();
            ScroollArray[i].gameObject.SetActive(false);
        }
        ScroollArray[0].GetComponent<CopyItem.Root_SetParament>().fn_RefurbishShow(); 
        gameObject.SetActive(false);

        Flag_Back = LableArray[0];

        // Update offsets the arrows from these heights every frame, so until fn_Init runs the
        // arrows bob around height 0.
        yPosUp = ScrollArrowUP.anchoredPosition.y;
        yPosDn = ScrollArrowDN.anchoredPosition.y;
    }

	///竹简专用 - ------------------------------------------
	public void fn_SetScrooll3Pos(int posId){	
		//  计算滚动的位置
		JsonData CurData = JSonLoader.self.GetTableRow_ByValue (JSonLoader.self.Book3_BaseList, "numId", posId.ToString());
		// Finds the Book3_BaseList row whose numId equals posId and sets list 3's content y to
		// that row's id times the item cell height. For example, id 4 with cells 100 high gives y
		// 400.
		Scrooll3.GetChild (0).GetComponent<RectTransform> ().anchoredPosition = new Vector2(0,int.Parse(CurData["id"].ToString()) * Book3_Base.self.Ref_ItemCell.GetComponent<RectTransform>().sizeDelta.y);
	}

    public void fn_MoveZhuJian(int Index)
    {
        // A switch is ignored while a slide runs or when the target is already current; the sound
        // and both coroutines start in the same call.
        if (!isFlagMoving && Index != CurZhuJianIndex)
        {
            fn_ShowText(Index);
            SoundScript.fn_PlayEffectSound(SoundScript.Sound_Click);
            StartCoroutine(IE_FlagMove(Index)); 
            StartCoroutine(IE_MoveZhuJian(Index));
        }
    }
    void fn_ShowText(int Index)
    {
        // Nothing is refreshed before a player exists, and indexes outside 1 to 3 refresh nothing.
        if(UI.inst.player() == null)
        { return; }
        switch (Index)
        {
            case 1:
                Book1_Heros.self.fn_RefurbishShow();
                break;
            case 2:
                Book2_Equips.self.fn_RefurbishShow();
                break;
            case 3:
                Book3_Base.self.fn_RefurbishShow();
                break;
        }
    }
    public void fn_ShowText_Flag(int Index ,string text)
    {
        // Index is the 1-based tab number, so 1 writes into LableArray[0]; child 1 of a label is
        // its count text.
        RectTransform Flag_Curr = LableArray[Index - 1];
        Text FlagNum_Curr = Flag_Curr.GetChild(1).GetComponent<Text>();
        FlagNum_Curr.text = text;
    }

    IEnumerator IE_FlagMove(int Index)
    {
        RectTransform Flag_Curr = LableArray[Index - 1];
        Text FlagName_Curr = Flag_Curr.GetChild(0).GetComponent<Text>();
        Text FlagNum_Curr = Flag_Curr.GetChild(1).GetComponent<Text>();
        // Flag_Back's children are read before the null check below, so Flag_Back must already
        // have been set by fn_Init.
        Text FlagName_Back = Flag_Back.GetChild(0).GetComponent<Text>();
        Text FlagNum_Back = Flag_Back.GetChild(1).GetComponent<Text>();
        float delay = 0;
        while(delay < 1){
            // Delay grows by deltaTime / 0.2 per frame, so the label change takes about 0.2
            // seconds. The new label drops from y 20 to 0 and brightens from DeepColor to white,
            // while the old one does the reverse. Lerp clamps its parameter, so a final step past
            // 1 still lands exactly on the targets.
            delay += Time.deltaTime / 0.2f;
            Flag_Curr.anchoredPosition = new Vector2(Flag_Curr.anchoredPosition.x,Mathf.Lerp(20,0,delay));
            FlagName_Curr.rectTransform.anchoredPosition = new Vector2(FlagName_Curr.rectTransform.anchoredPosition.x,Mathf.Lerp(-38,-31,delay));
            Flag_Curr.GetComponent<Image>().color = Color.Lerp(DeepColor,Color.white,delay);
            FlagName_Curr.color = Color.Lerp(DeepColor,Color.white,delay);
            FlagNum_Curr.color = Color.Lerp(DeepColor,Color.white,delay);
            if (Flag_Back != null)
            {
                Flag_Back.anchoredPosition = new Vector2(Flag_Back.anchoredPosition.x,Mathf.Lerp(0,20,delay));
                FlagName_Back.rectTransform.anchoredPosition = new Vector2(FlagName_Back.rectTransform.anchoredPosition.x,Mathf.Lerp(-31,-38,delay));
                Flag_Back.GetComponent<Image>().color = Color.Lerp(Color.white,DeepColor,delay);
                FlagName_Back.color = Color.Lerp(Color.white,DeepColor,delay);
                FlagNum_Back.color = Color.Lerp(Color.white,DeepColor,delay);
            }
            yield return null;
        }
        
        // The new label becomes the back label for the next switch.
        Flag_Back = Flag_Curr;
    }
	
	
	IEnumerator IE_MoveZhuJian(int Index){
		isFlagMoving = true;
		
		// Moving to a higher tab gives Dir 1, so the new list enters from x 720 while the old
		// leaves toward -720; a lower tab mirrors this.
		int Dir = Index < CurZhuJianIndex ? -1 : 1;
		
		RectTransform BackScrooll = ScroollArray[CurZhuJianIndex - 1];
		NewScrooll = ScroollArray[Index - 1];
		
		float MovePos = SliderDistance * Dir;
		NewScrooll.anchoredPosition = new Vector2(MovePos,0);
		NewScrooll.gameObject.SetActive(true);

        fn_SetScrollArrowShow(NewScrooll.GetChild(0).GetComponent<RectTransform>());

		float TimeProceed = 0;
		while ( TimeProceed < 1)  { 
            // MoveTowards advances by deltaTime and caps at 1, so the slide lasts about one
            // second, shaped by SliderCurve. The old list always stays SliderDistance behind the
            // new one. Halfway through, with the default linear curve and Dir 1, the new list is
            // at x 360 and the old at -360.
            TimeProceed = Mathf.MoveTowards(TimeProceed, 1, Time.deltaTime);
            NewScrooll.anchoredPosition = new Vector2((1 - SliderCurve.Evaluate (TimeProceed)) * MovePos,0);
			BackScrooll.anchoredPosition = NewScrooll.anchoredPosition + new Vector2(-MovePos,0);
			yield return null;
		}
		
		// The old list is hidden and the current index updated only after the slide, which is why
		// isFlagMoving guards fn_MoveZhuJian.
		BackScrooll.gameObject.SetActive(false);
		CurZhuJianIndex = Index;
		
		isFlagMoving = false;
	}

	public void pb_OpenHeroInfo ( int HeroId){
		Debug.Log ("OpenHeroInfo 竹简:" + HeroId);
		HeroConfig.self.pb_OpenHeroInfo(HeroId);
	}
	
	/// <summary>
	/// The up arrow shows once the content has scrolled to y 101 or more. The down arrow shows
	/// while content y plus the viewport height (the parent's sizeDelta.y) is at most the content
	/// height minus 101. Example: with a viewport of 500, content of 1000 and y 0, up is hidden and
	/// down shown, since 500 &lt;= 899.
	/// </summary>
	public void fn_SetScrollArrowShow(RectTransform scrooll, int curID = 0, int Count = 0){
		// 滚动box的递进位置
		float CurScrollY = scrooll.anchoredPosition.y; 
		ScrollArrowUP.gameObject.SetActive(!(CurScrollY < 101));
		ScrollArrowDN.gameObject.SetActive(!(CurScrollY + scrooll.parent.GetComponent<RectTransform>().sizeDelta.y > scrooll.sizeDelta.y - 101)); 
	}  
	
	void Update () {
        // PingPong over 15 at 25 per second moves each arrow up to 15 units from its base and
        // back, upward for the top arrow and downward for the bottom one.
        ScrollArrowUP.anchoredPosition = new Vector2(0, yPosUp + Mathf.PingPong(Time.time * 25f, 15));
        ScrollArrowDN.anchoredPosition = new Vector2(0, yPosDn - Mathf.PingPong(Time.time * 25f, 15));

        // Keys 1 and 2 switch to tabs 1 and 2; no key is mapped to tab 3 here.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            fn_MoveZhuJian(1);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            fn_MoveZhuJian(2);
        }
	
	}
}
