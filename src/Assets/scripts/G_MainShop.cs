/*
 * Switches the shop window between its two tabs: 1 highlights the shop label and shows the
 * equipment list, 2 does the same for the charge list, and any other value changes nothing. Start
 * opens tab 1, and the buy methods only show BuyWindow or print a message.
 */
using UnityEngine;
using UnityEngine.UI;

//--- 商場邏輯
public class G_MainShop : MonoBehaviour {
    public GameObject BuyWindow;
    int CurrentLabel;
    public RectTransform Label_Shop;
    public RectTransform Label_Charge;
    public RectTransform List_Shop;
    public RectTransform List_Charge;
    public Sprite LabSpriteHigh;
    public Sprite LabSpriteDark;
    void Start() {
        fn_ClickCurrentLabel(1);
    }
    public void fn_ClickCurrentLabel(int LabelValue) {
        switch (LabelValue) {
            case 1:
                Label_Shop.GetComponent<Image>().sprite = LabSpriteHigh;
                Label_Charge.GetComponent<Image>().sprite = LabSpriteDark;
                // The inactive tab's label content is dimmed to 0.2 alpha while the active one is
                // fully opaque.
                Label_Shop.GetChild(0).GetComponent<CanvasGroup>().alpha = 1;
                Label_Charge.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;
                List_Shop.gameObject.SetActive(true);
                List_Charge.gameObject.SetActive(false);
                break;
            case 2:
                Label_Shop.GetComponent<Image>().sprite = LabSpriteDark;
                Label_Charge.GetComponent<Image>().sprite = LabSpriteHigh;
                Label_Shop.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;
                Label_Charge.GetChild(0).GetComponent<CanvasGroup>().alpha = 1;
                List_Shop.gameObject.SetActive(false);
                List_Charge.gameObject.SetActive(true);
                break;
        }
    }
    public void fn_OpenBuyWindow(int EquipIndex) {
        BuyWindow.SetActive(true);
    }
    public void fn_BuyEquip(int EquipIndex) {
        UI_CostMotion();
    }
    public void UI_CostMotion() {
        print("您花了很多钱");
    }
}
