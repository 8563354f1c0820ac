/*
 * Keeps a money amount and a count in step with two sliders and their labels, and the money picked
 * sets how high the count may go. Start runs fn_InitOpenValue, which resets both values to their
 * minimums. After that, the add buttons and slider drags update the value and its label. Money
 * changes also reset the count ceiling through fn_SetMaxCount.
 */
using UnityEngine;
using UnityEngine.UI;

public class C3_ShanCai : MonoBehaviour
{
    private const int MinMoney = 100;
    private const int MaxMoney = 50000;
    private const int MinCount = 10;
    private const int LimitMoney = 1000;

    private int CurMoney;
    private int CurCount = 50;
    private int MaxCount = 100;

    public Slider Slider_Money;
    public Slider Slider_Count;
    public Text Text_CurMoney;
    public Text Text_MinMoney;
    public Text Text_MaxMoney;
    public Text Text_CurCount;
    public Text Text_MinCount;
    public Text Text_MaxCount;

    void Start()
    {
        fn_InitOpenValue();
    }

    public void fn_InitOpenValue()
    {
        CurMoney = MinMoney;
        Text_CurMoney.text = CurMoney.ToString();
        Slider_Money.minValue = MinMoney;
        Slider_Money.maxValue = MaxMoney;
        Slider_Money.value = CurMoney;
        // The ceiling is set before the count slider is configured, so the count slider gets its
        // maxValue from the starting money of 100.
        fn_SetMaxCount();

        CurCount = MinCount;
        Text_CurCount.text = CurCount.ToString();
        Slider_Count.minValue = MinCount;
        Slider_Count.maxValue = MaxCount;
        Slider_Count.value = CurCount;
    }

    public void fn_AddMoney(int value)
    {
        // Steps money to a multiple of 100. A positive value moves up to the next multiple (250 to
        // 300, 300 to 400). Otherwise a non-multiple drops down (250 to 200), and an exact
        // multiple moves by value itself. The result is clamped to 100..50000.
        int Count = CurMoney % MinMoney;

        if (value > 0)
        {
            value = MinMoney - Count;            
        }
        else if (Count > 0)
        {
            value = -Count;
        }

        CurMoney = Mathf.Clamp(CurMoney + value, MinMoney, MaxMoney);
        Slider_Money.value = CurMoney;
        Text_CurMoney.text = CurMoney.ToString();

        fn_SetMaxCount();
    }

    void fn_SetMaxCount()
    {
        // Below 1000 the ceiling is 10 for each full 100, e.g. 350 gives 30; from 1000 on it is
        // 100.
        if (CurMoney < LimitMoney)
        {
            MaxCount = (CurMoney / MinMoney) * MinCount;
        }
        else
        {
            MaxCount = MinMoney;
        }

        Slider_Count.maxValue = MaxCount;
        Text_MaxCount.text = MaxCount.ToString();
    }

    public void Drag_Slider_Money()
    {
        // Unlike fn_AddMoney, a drag is taken as-is and is not snapped to a multiple of 100.
        CurMoney = (int)Slider_Money.value;
        Text_CurMoney.text = CurMoney.ToString();

        fn_SetMaxCount();
    }

    public void fn_AddCount(int value)
    {
        CurCount = Mathf.Clamp(CurCount + value, MinCount, MaxCount);
        Slider_Count.value = CurCount;
        Text_CurCount.text = CurCount.ToString();
    }

    public void Drag_Slider_Count()
    {
        CurCount = (int)Slider_Count.value;
        Text_CurCount.text = CurCount.ToString();
    }
}
