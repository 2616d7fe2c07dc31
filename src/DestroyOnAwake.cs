/*
 * Removes its own game object as soon as Unity wakes it.
 */
using UnityEngine;

public class DestroyOnAwake : MonoBehaviour {
    void Awake()
	{
		Destroy(this.gameObject);
	}
}
