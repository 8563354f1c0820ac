/*
 * Start registers this instance as the static self and caches the main camera's MainSound plus the
 * HP and ST Text components found under HeroPortrait_Parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrentPlayerHero : MonoBehaviour {
    [Header("RectTransformRef")]
    public static CurrentPlayerHero self;
    public RectTransform HeroPortrait_Parent;
    Text Text_HeroHP;
	Text Text_HeroST;
    public Image FullScreenBlack;
    MainSound SoundScript;
	// Use this for initialization
	void Start () {
        self = this;
        SoundScript = Camera.main.GetComponent<MainSound>();
        Text_HeroHP = HeroPortrait_Parent.FindChild("Text_Hero_HP").GetComponent<Text>();
        Text_HeroST = HeroPortrait_Parent.FindChild("Text_Hero_ST").GetComponent<Text>();
    }
	
}
