/*
 * Each entry into this animator state sets SpeedMultiply to a random value from 0.2 to 2.
 */
using UnityEngine;

public class CRS_2DUI_Idle : StateMachineBehaviour
{
	override public void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
	{
		var range = Random.Range( 0.2f, 2f );
		animator.SetFloat( "SpeedMultiply", range );
	}
}
