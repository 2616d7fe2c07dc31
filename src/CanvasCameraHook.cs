/*
 * Polls each frame until a main camera exists, then makes it the Canvas's world camera.
 */
using UnityEngine;
using System.Collections;

public class CanvasCameraHook : MonoBehaviour
{
	IEnumerator Start ()
	{
		while (Camera.main == null) {
			yield return null;
		}
		Canvas canvas = GetComponent<Canvas> ();
		canvas.worldCamera = Camera.main;
	}
}
