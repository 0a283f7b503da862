/*
 * Shows this object at a given screen location through OverlayParticlesCamera and bobs it up and
 * down while it is active. Show stores the location, activates the object and starts the bob
 * coroutine. Hide deactivates it and stops that coroutine. _floating holds the running coroutine,
 * so StartFloating never starts a second one.
 */
using UnityEngine;
using System.Collections;

namespace BraleZo.ReversiD.Battles.Presentations {
	public class ConfusedSubmit : MonoBehaviour {

		public ConfusedSubmit()
		{
		}

		void Awake() {
			gameObject.SetActive(false);
			gameObject.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
		}

		Vector2 _location;
		IEnumerator _floating;

		public void Show(Vector2 loc) {
			_location = loc;
			gameObject.SetActive(true);
			BraleZo.ReversiD.Presentations.OverlayParticlesCamera.AddGameObject(gameObject, loc);
			StartFloating();
		}

		public void Hide() {
			gameObject.SetActive(false);
			StopFloating();
		}

		private void StartFloating() {
			if (_floating != null) return;
			_floating = Floating();
			StartCoroutine(_floating);
		}

		private void StopFloating() {
			if (_floating == null) return;
			StopCoroutine(_floating);
			_floating = null;
		}

		private float _waveHeight = 4f;
		private float _speed = 0.15f;

		float t = 0.0f;
		private IEnumerator Floating() {
			while (gameObject.activeSelf) {
				Vector2 v2 = _location;
				// The offset is cos(t) * 4, so the object swings 4 units above and below the
				// stored location. t grows by 0.15 each frame and is never reset, so a later Show
				// carries on from the same point in the wave.
				v2.y += (Mathf.Cos(t) * _waveHeight );
				BraleZo.ReversiD.Presentations.OverlayParticlesCamera.SetGoLocation(gameObject, v2);
				t += _speed;
				yield return null;
			}
		}
	}
}
