using UnityEngine;

public class SA_Texture : MonoBehaviour
{
	
	private void Awake()
	{
		//set an instance of the material so I don't update the sharedMaterial which causes other items to use the incorrect texture
		GetComponent<Renderer>().material = new Material (GetComponent<Renderer>().material) ;
	}
	
	public Texture texture
	{
		get{
			// The material here is the per-object copy made in Awake, so texture changes stay on
			// this renderer.
			return GetComponent<Renderer>().material.mainTexture;
		}
		set{
			GetComponent<Renderer>().material.mainTexture = value;
		}
	}

}//=========================================================================================
