/*
 * Slides a friend list frame in and out horizontally while fading a black backdrop. A click starts
 * a coroutine that moves the frame 10 units per frame between x = -230 (hidden) and 0 (shown). The
 * coroutine toggles the list entries' buttons and the backdrop's own Button around the move.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FriendPanel_Move : MonoBehaviour
{
    private RectTransform ListFrame;
    private Image BlackBottom;

    public RectTransform Scrooll_Parent;

    void Start()
    {
        BlackBottom = this.GetComponent<Image>();
        ListFrame = this.transform.GetChild( 0 ).GetComponent<RectTransform>();
    }
    public void Click_MoveList( bool ListOnOff )
    {
        StartCoroutine( IE_MoveList( ListOnOff ) );
    }
    IEnumerator IE_MoveList( bool ListOnOff )
    {
        // The closed position, -230, must match the constant in the alpha formula below, which
        // makes the backdrop fully transparent when the frame is closed.
        int TargetValue = ListOnOff ? 0 : -230;
        if ( ListOnOff )
        {
            // The frame and backdrop are activated before the move so the slide is visible while
            // opening.
            ListFrame.gameObject.SetActive( true );
            BlackBottom.enabled = true;
        }
        else
        {
            // Entry buttons are disabled before closing, so they cannot be pressed during the
            // slide.
            fn_SetButtonOnOff( false );
        }
        float MoveSpeed = 10f;
        float CurPosX = ListFrame.anchoredPosition.x;
        // Exact comparison ends the loop because MoveTowards clamps to the target; a full slide
        // takes 230 / 10 = 23 frames.
        while ( CurPosX != TargetValue )
        {
            CurPosX = Mathf.MoveTowards( CurPosX, TargetValue, MoveSpeed );
            ListFrame.anchoredPosition = new Vector2( CurPosX, 0 );
            // Alpha runs from 0 at x = -230 to 115/255 at x = 0; for example x = -130 gives
            // 50/255.
            BlackBottom.color = new Color( 0, 0, 0, ( CurPosX + 230f ) / 2f / 255f );
            yield return null;
        }
        if ( ListOnOff )
        {
            fn_SetButtonOnOff( true );
            BlackBottom.GetComponent<Button>().enabled = true;
        }
        else
        {
            ListFrame.gameObject.SetActive( false );
            BlackBottom.enabled = false;
            BlackBottom.GetComponent<Button>().enabled = false;
        }
    }
    void fn_SetButtonOnOff( bool OnOff )
    {
        for ( int i = 0 ; i < Scrooll_Parent.childCount ; i++ )
        {
            // Each entry's first child must carry a Button component.
            Scrooll_Parent.GetChild( i ).GetChild( 0 ).GetComponent<Button>().enabled = OnOff;
        }
    }
    public void Click_SeekHelp()
    {
    }
}
