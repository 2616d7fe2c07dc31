/*
 * Holds four inspector-assigned sprites and publishes the most recently started instance as
 * Instance, which stays null until Start runs.
 */
using UnityEngine;

public class SpriteUtils : MonoBehaviour {

	//sand dollar stuff
	[SerializeField] public Sprite SandDollar;
	[SerializeField] public Sprite SandDollar2;
	[SerializeField] public Sprite SandDollar3;
	[SerializeField] public Sprite SandDollar4;		

	public static SpriteUtils Instance { get; private set; }


	void Start()
	{
		Instance = this;
	}


}
