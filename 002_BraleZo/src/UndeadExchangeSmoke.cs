using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.Assets;
using pumpkin.display;

public class UndeadExchangeSmoke : MonoBehaviour
{
	public float rangeX = 0.0f;
	public float Direction = 1.0f;
	public float Speed = 0.1f;

	public static IEnumerator Create (DisplayObject targetDisp)
	{
		AssetBundleLoadAssetOperation operation = AssetBundleUtils.LoadBattleParticle ("UNDEADSMOKE");

		while (operation.keepWaiting) {
			yield return null;
		}

		// The loop above has finished, so the loaded asset is ready here.
		GameObject gio = (GameObject)GameObject.Instantiate (operation.GetAsset<GameObject>());

		LifeTime lif = gio.AddComponent<LifeTime> ();
		// The LifeTime component gets a two-second lifetime, in line with the Destroy delay in
		// Start.
		lif.Time = 2.0f; //大体2秒で消える( ・Θ・)

		OverlayParticlesCamera.AddGameObject(gio, targetDisp);
	}
	
	
	// Use this for initialization
	void Start ()
	{
		// The sway range is a fifth of the overlay camera's orthographic size. A size of 5 gives
		// 1.
		rangeX = OverlayParticlesCamera.OVLParticleCam.orthographicSize * 0.2f;
		Destroy(this.gameObject, 2.0f);
	}

	void Update ()
	{
		// 座標を取得
		Vector3 _pos = this.transform.localPosition;

		// 左右に揺れる処理
		float _speedX = (rangeX * Direction) - _pos.x;
		// Each frame the smoke moves a fraction Speed of the way toward rangeX * Direction, so it
		// eases in. With range 1, x 0 and Speed 0.1, the steps are 0.1, then 0.09, and so on.
		_pos.x += _speedX * Speed;
		
		// 座標を設定
		this.transform.localPosition = _pos;
	}
}
