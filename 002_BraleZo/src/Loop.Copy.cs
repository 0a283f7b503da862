/*
 * Calls OnUpdate from a coroutine started in Start, waiting 1/30 of a second (about 0.033 s)
 * between calls, so roughly 30 times a second.
 */
using System;
using UnityEngine;
using System.Collections;

public class Loop : MonoBehaviour {
	public Action OnUpdate;
	private float frame = 30f;
	void Start () {
		this.StartCoroutine("LoopAction");
	}

	/// <summary>  
	/// コルーチン  
	/// </summary>  
	IEnumerator LoopAction(){
		while(true){
			//update待機
			yield return new WaitForSeconds(1/frame);
			if (OnUpdate != null) OnUpdate();
		}
	}

	public void Dispose()
	{
		Destroy(this);
	}
}
