/*
 * Destroys its own game object DeadTime seconds after it starts.
 */
using UnityEngine;

public class AutoKill : MonoBehaviour
{
		/*生存時間*/
		public float DeadTime = 1.0f;
	
		/*即座に実行*/
		void Start ()
		{
				Destroy (this.gameObject, DeadTime);
		}
}
