/*
 * Every frame shows the wide splash in either landscape orientation and the normal one otherwise,
 * so exactly one is active.
 */
using UnityEngine;

public class SplashScreenController : MonoBehaviour {
	[SerializeField]
	private GameObject splashScreen;
	[SerializeField]
	private GameObject splashScreenWide;

	private void Update() {
		splashScreenWide.SetActive(Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight);
		splashScreen.SetActive(!splashScreenWide.activeSelf);
	}
}
