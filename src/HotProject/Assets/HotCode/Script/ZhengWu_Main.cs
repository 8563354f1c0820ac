/*
 * Runs the ZhengWu panel. On Start it calls fn_AddSetSalary on the player with 2 and then 1, and
 * Click_Label switches which List_ZhengWu child is shown.
 */
using UnityEngine;
using KBEngine;
using UnityEngine.UI;

public class ZhengWu_Main : MonoBehaviour
{
    public RectTransform List_ZhengWu;

    void Awake()
    {
    }

    void Start()
    {
        Avatar player = UI.inst.player();

        player.fn_AddSetSalary(2);
        player.fn_AddSetSalary(1);
    }

    public void Click_Label(int LabelId)
    {
        // Only the child whose index equals LabelId stays active; an id outside the child range
        // hides them all.
        for (int i = 0; i < List_ZhengWu.childCount; i++)
        {
            List_ZhengWu.GetChild(i).gameObject.SetActive(LabelId == i);
        }

        switch (LabelId)
        {
            case 0:
                {

                    break;
                }
            case 1:
                {
                    break;
                }
            case 2:
                {
                    break;
                }
        }
    }
}
