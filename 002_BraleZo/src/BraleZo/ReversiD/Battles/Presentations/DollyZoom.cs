/*
 * Makes a camera do a dolly zoom. Exec stores a target field of view and a speed. After the delay,
 * Update eases the field of view toward that target and eases the local position back to the
 * origin. Once the field of view is within 0.1 degrees, the camera records the frustum height at
 * its distance to Target. From then on it moves forward every frame and recomputes the field of
 * view so that height stays the same.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Presentations {
	public class DollyZoom : MonoBehaviour {
		private DollyStatus status;
		public Vector3 Target;
		private float Fov;
		private float Speed;
		private float initHeightAtDist;

		public void Exec (float fov, float delay, float speed) {
			Fov = fov;
			Speed = speed;
			// Invoke calls _Exec by name after delay seconds, so the animation starts only then.
			Invoke("_Exec", delay);
		}

		private void _Exec () {
			status = DollyStatus.FOV_CHANGE;
		}
		
		void Update () {
			switch (status) {
				case DollyStatus.FOV_CHANGE:
					// Lerp clamps t to 1, so a frame longer than 0.1 seconds snaps straight to
					// Fov.
					GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, Fov, Time.deltaTime * 10);
					transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, Time.deltaTime * 6);
					if (Mathf.Abs(Fov - GetComponent<Camera>().fieldOfView) <= 0.1f) {
						// 画角変更アニメ完了
						status = DollyStatus.DOLLY_ZOOM;
						var distance = Vector3.Distance(transform.position, Target);
						// The height is taken once. For example, distance 10 at 60 degrees gives
						// 2*10*tan(30°), about 11.55.
						initHeightAtDist = FrustumHeightAtDistance(distance);
					}
					break;
				case DollyStatus.DOLLY_ZOOM:
					var position = transform.position;
					var dist = Vector3.Distance(position, Target);
					// With that height of 11.55, a distance of 5 gives 2*atan(11.55/2/5), about 98
					// degrees, so the framing at Target holds.
					GetComponent<Camera>().fieldOfView = FOVForHeightAndDistance(initHeightAtDist, dist);
					GoAhead();
					break;
			}
		}

		private void GoAhead () {
			var position = transform.localPosition;
			// Speed is added each frame, not each second.
			position.z += Speed;
			transform.localPosition = position;
		}

		private float FrustumHeightAtDistance(float distance) {
			return (float)(2.0 * distance * Mathf.Tan (GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad));
		}

		private float FOVForHeightAndDistance(float height, float distance) {
			return 2.0f * Mathf.Atan (height * 0.5f / distance) * Mathf.Rad2Deg;
		}
	}
}
