/*
 * Turns the object every frame so its forward axis points toward the main camera.
 */
using UnityEngine;

public class FaceToCam : MonoBehaviour {
	/*カメラを宣言*/
	private Camera cam;

	/*カメラを読み込み*/
	void Start(){
		cam = Camera.main;
	}

	/*一フレーム毎にオブジェクトにカメラを向かせる*/
	void Update(){
		transform.rotation = Quaternion.LookRotation(cam.transform.position - transform.position);
	}
}
