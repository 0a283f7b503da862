/*
 * Runs a two-phase camera effect after a delay. First it eases the field of view toward a target
 * angle while pulling the local position to zero. Then it keeps the frustum height at Target fixed
 * by recomputing the field of view as the camera moves along local z.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Presentations
{
	public class DollyZoom : MonoBehaviour
	{
		DollyStatus status;
		
		/// <summary>
		/// 視野フレームの中心点（ターゲット）のポジション
		/// </summary>
		public Vector3 Target;
		
		/// <summary>
		/// 視野角
		/// </summary>
		private float Fov;
		
		private float Speed;
		
		private float initHeightAtDist;
		
		public void Exec( float fov, float delay, float speed ) {
			Fov = fov;
			Speed    = speed;
			// Invoke calls _Exec by name after delay seconds, so renaming _Exec without updating
			// this string stops the effect from starting.
			Invoke( "_Exec", delay );
		}
		
		private void _Exec(){
			status = DollyStatus.FOV_CHANGE;
		}
		
		private void Update() {
			switch( status )
			{
			case DollyStatus.FOV_CHANGE:
				GetComponent<Camera>().fieldOfView = Mathf.Lerp( GetComponent<Camera>().fieldOfView, Fov,Time.deltaTime*10f );
				transform.localPosition = Vector3.Lerp( transform.localPosition , Vector3.zero , Time.deltaTime * 6f );
				// Within 0.1 degrees, the frustum height at the distance to Target is recorded;
				// for example, 60° at 10 units gives about 11.55.
				if( Mathf.Abs( Fov-GetComponent<Camera>().fieldOfView ) <= 0.1f ) {
					status = DollyStatus.DOLLY_ZOOM;
					var dist = Vector3.Distance( transform.position, Target );
					initHeightAtDist = FrustumHeightAtDistance( dist );
				}
				break;
				
			case DollyStatus.DOLLY_ZOOM:
				var now = this.transform.position;
				var currentDist = Vector3.Distance( now, Target );
				// Holds that height as the distance changes: at 5 units, the 11.55 example needs
				// about 98.2°.
				GetComponent<Camera>().fieldOfView = FOVForHeightAndDistance( initHeightAtDist, currentDist );
				GoAhead();
				break;
			}
		}
		
		private void GoAhead() {
			var pos = transform.localPosition;
			// Speed is added once per frame and is not scaled by deltaTime.
			pos.z += Speed;
			this.transform.localPosition = pos;
		}
		
		private float FrustumHeightAtDistance(float distance)
		{
			return (float) (2.0d* (double)distance * Mathf.Tan(GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad));
		}
		
		private float FOVForHeightAndDistance( float height, float distance )
		{
			return 2f * Mathf.Atan(height*0.5f/distance) * Mathf.Rad2Deg;
		}
	}
}
