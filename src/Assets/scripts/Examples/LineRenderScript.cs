/*
 * Draws a two-point line between two soldiers, raised 0.41 units and stored as offsets from this
 * object's position, with a texture that Update scrolls at Speed per second.
 */
using UnityEngine;

public class LineRenderScript : MonoBehaviour {
    LineRenderer lr;
    public Transform lastSoldier;
    public float Speed = 0.4f;
    void Awake ()
    {
        lr = GetComponent<LineRenderer>();
    }

    public void fn_UpdateLinkPos(Transform FirstSoldier, Transform LastSoldier)
    {
        Vector3 Orgin = Vector3.up * 0.41f;
        lr.SetPosition(0, FirstSoldier.position - transform.position + Orgin);
        lr.SetPosition(1, LastSoldier.position - transform.position + Orgin);
        lastSoldier = LastSoldier;
        // Tiling grows with length: soldiers 4 units apart repeat the texture 5 times, which keeps
        // the pattern's size steady.
        lr.GetComponent<Renderer>().material.mainTextureScale = new Vector2(Vector3.Distance(LastSoldier.position, FirstSoldier.position) * 1.25f,1);
    }

    public void fn_UpdateLinkLastPos()
    {
        if (lastSoldier)
        {
            Vector3 Orgin = Vector3.up * 0.41f;
            lr.SetPosition(1, lastSoldier.position - transform.position + Orgin);
        }
    }

    void Update()
    {
        lr.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(Time.time*-Speed, 0);

    }
}
