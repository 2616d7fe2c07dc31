/*
 * Keeps its object alive across scene loads; Update does nothing.
 */
using UnityEngine;

public class Immortal : MonoBehaviour {
	
	void Awake() 
	{ 
        DontDestroyOnLoad(this);
	}

    private void Update()
    {
    }
}
