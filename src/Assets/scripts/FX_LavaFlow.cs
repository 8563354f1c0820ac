using UnityEngine;

public class FX_LavaFlow : MonoBehaviour
{
	Material mat;
	// Use this for initialization
	void Start ()
	{
		// Reading .material gives this renderer its own copy, so only this object scrolls.
		mat = GetComponent<MeshRenderer>().material;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(mat)
			mat.mainTextureOffset = new Vector2(0, -Time.time * 0.05f);
	}
}
