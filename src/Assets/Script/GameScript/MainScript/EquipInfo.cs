/*
 * Empty component placeholder; constructor, Start and setter do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipInfo : MonoBehaviour
{
    public EquipInfo()
    {

    }
    void Start()
    {

    }
    public void fn_SetEquipInfo(int EquipId)
    {

    }
}
