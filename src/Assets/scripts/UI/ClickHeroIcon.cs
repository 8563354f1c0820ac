/*
 * Sends a click on a hero cell to ZhuJianScript.pb_OpenHeroInfo with the HeroId that Book1_Heros
 * sets for each cell.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickHeroIcon : MonoBehaviour, IPointerClickHandler
{
	public int HeroId;
	public ZJ_ShareScript ZhuJianScript;

	void Start ()
	{
	}

	#region IPointerClickHandler implementation
	public void OnPointerClick (PointerEventData eventData)
	{
		ZhuJianScript.pb_OpenHeroInfo (HeroId);
	}
	#endregion
}
