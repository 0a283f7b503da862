/*
 * Unity component that moves its object to a fixed position on Start and switches its renderer on
 * and off, starting hidden.
 */
using UnityEngine;
using LitJson;

public class GachaMaskObject : MonoBehaviour {
	// Use this for initialization
	void Start () {
		transform.position = new Vector3(0f, 1.3f, 1f);
		Hide();
	}

	public void Hide()
	{
		renderer.enabled = false;
	}

	public void Show()
	{
		renderer.enabled = true;
	}
}
