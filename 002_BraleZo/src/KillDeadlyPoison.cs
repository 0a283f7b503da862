/*
 * Waits for the shared BD_PS_SYMBOL particle's current time modulo two seconds, then asks
 * ParticleManager to destroy the board particle registered under UqId, so UqId must be set before
 * that wait ends.
 */
using UnityEngine;
using System.Collections;

public class KillDeadlyPoison : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start () {
		// 同じParticleを共用しているので同期を取る
		var particle = transform.FindChild("BD_PS_SYMBOL").GetComponent<ParticleSystem>();
		var time = particle.time % 2f;

		yield return new WaitForSeconds(time);

        BraleZo.ReversiD.Battles.Presentations.ParticleManager.Instance.DestroyBoardParticle(UqId);
	}

    // ユニークID
    public string UqId { get; set; }
}
