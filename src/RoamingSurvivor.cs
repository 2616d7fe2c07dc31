/*
 * Caches a child Animator at Start and stores offset and target vectors set from outside. Each
 * frame only checks that the Animator was found, and logs an error while it is missing.
 */
using UnityEngine;

public class RoamingSurvivor : MonoBehaviour {
	private const float _threshold = 0.1f;

	private Animator _animator;

	private Vector2 _offset = Vector2.zero;
	private Vector2 _target = Vector2.zero;
	private Vector2 _speed = Vector2.one;

	void Start () {
		_animator = GetComponentInChildren<Animator>();
	}

	public void OffsetBy(float x , float y){
		_offset = new Vector2(x , y);
	}
	public void SetTarget(float x , float y){
		_target = new Vector2(x , y);
	}

	void Update(){
		if(_animator == null){
			Debug.LogError("character missing animator!");
			return;
		}
	}
}
