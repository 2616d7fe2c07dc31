/*
 * Start caches a component found by object name; the press calls a static method instead.
 */
using UnityEngine;

public class KongButton : MonoBehaviour
{
	private KongregateGameObject _kong;
			
	void Start()
	{
		this._kong = GameObject.Find("Kongregate").GetComponent<KongregateGameObject>();
	}
	
	public void OnButtonPress()
	{
		KongregateGameObject.OnButtonSelected();
	}
}
