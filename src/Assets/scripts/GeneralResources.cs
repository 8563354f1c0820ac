/*
 * Holds sprites, colors, materials, prefabs and a canvas scaler assigned in the Unity inspector,
 * and exposes them through a static reference so other scripts can read shared art without their
 * own inspector links. The array sizes here are only initial lengths; serialized inspector values
 * replace them.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;


public class GeneralResources : MonoBehaviour
{
    public static GeneralResources self;

    public Sprite[] HeroIcon = new Sprite[70];
    public Color[] Hero_BGColor = new Color[10];
    public Sprite[] HeroType = new Sprite[10];
    public Sprite[] PoetryIcon = new Sprite[3];
    public Sprite[] EquipIcon = new Sprite[32];

    public Sprite IconCopper;
    public Sprite IconGold;
    public Sprite IconBook;

    public Sprite[] SoldierIcon = new Sprite[11];
    public Sprite Soldier_Slot;
    public Sprite SlotLight_Enable;
    public Sprite SlotLight_Disable;

    public enum CountryName { 无, 齐, 楚, 燕, 韩, 赵, 魏, 秦 };

    public Sprite[] ConerIcon = new Sprite[3];  //特效1 2 6星对应图标   

    public Sprite[] BuyButtons = new Sprite[3];     // 1科技 2金币 3元宝

    public Transform[] SoldierPrefabs = new Transform[11];

    public Sprite[] Icon_Frame=new Sprite[3];

    public Sprite[] FlagSprites=new Sprite[8];

    public Material GrayMaterial;
    public Material NormalMaterial;

    public CanvasScaler UICanvasScaler;

    public Sprite[] FightButton = new Sprite[2];

    public Sprite[] FightButtonText = new Sprite[5];

    void Awake ()
    {
        // Set in Awake so scripts that read self in their Start find it assigned; if several
        // instances exist, the last one to wake wins.
        self = this;
    }
}
