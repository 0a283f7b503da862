/*
 * Parents this object under BattleMainCam and keeps it 10 units ahead on local z with identity
 * rotation and unit scale. Object and component are destroyed after two seconds.
 */
using UnityEngine;

public class TransformOffsetRay : MonoBehaviour {

	void Start() {
		transform.parent = GameObject.Find("BattleMainCam").transform;

		Destroy(gameObject, 2);

		// The Component script is also disposed to protect against duplication.
		Destroy(this, 2);
	}
	
	void Update () {
		transform.localRotation = Quaternion.identity;
		transform.localPosition = new Vector3(0, 0, 10);
		transform.localScale = Vector3.one;
	}
}
