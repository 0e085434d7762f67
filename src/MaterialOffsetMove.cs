/*
 * Scrolls a material's main texture offset by MoveSpeed each physics step; disables itself when no
 * material is set.
 */
using UnityEngine;

public class MaterialOffsetMove : MonoBehaviour {

	public Material Material;
	public Vector2 MoveSpeed = Vector2.zero;
	
	// Use this for initialization
	void Awake ()
	{
		if (Material == null)
		{
			enabled = false;
			return;
		}
	}
	
	void FixedUpdate () {
		Material.mainTextureOffset += MoveSpeed;
	}
}
