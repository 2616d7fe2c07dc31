/*
 * Drives a hero's idle wandering with chained iTween moves. Wander and ReverseWander call each
 * other on completion, moving between a random x and the stored start position until the object is
 * destroyed. WanderStop makes one local move and then settles into Idle.
 */
using UnityEngine;

public class HeroGenericMovements : MonoBehaviour
{
	Vector3 start;

	public void WanderStop()
	{
		start = gameObject.transform.position;
		iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(Random.Range (40, -320), 0, 0), "Time", Random.Range(1, 2), "easetype", iTween.EaseType.linear, "islocal", true, "oncomplete", "Idle", "oncompletetarget", gameObject));
	}

	public void Idle()
	{
		gameObject.transform.localScale = new Vector3(-1, 1, 1);
		gameObject.GetComponentInChildren<Animator>().SetBool("run", false);

		// A random crossfade length between 0 and 1 means heroes that stop together enter Idle at
		// different moments.
		gameObject.GetComponentInChildren<Animator>().CrossFade("Idle", Random.Range(0f, 1f));
	}

	public void Wander()
	{
		start = gameObject.transform.position;
		gameObject.transform.localScale = new Vector3(1, 1, 1);
		iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(Random.Range(6, 1), gameObject.transform.position.y, 200), "Time", Random.Range(1, 2), "easetype", iTween.EaseType.linear, "oncomplete", "ReverseWander", "oncompletetarget", gameObject));
	}

	public void ReverseWander()
	{
		gameObject.transform.localScale = new Vector3(-1, 1, 1);
		iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(start.x, start.y, 200), "Time", Random.Range(1, 2), "easetype", iTween.EaseType.linear, "oncomplete", "Wander", "oncompletetarget", gameObject));
	}

	public void Die()
	{
		Destroy(gameObject);
	}
}
