/*
 * Plays a location transition: on "LOCATION_TRANSITION" it pauses the tutorial, plays a sound,
 * stores the callback and triggers the animator's "in". When Transitioned runs, the callback
 * receives TransitionOut to call once it is done; with no callback it transitions out at once.
 * TransitionOut resumes the tutorial and triggers "out".
 */
using System;
using UnityEngine;
using DEFS = GameDefinitions;
using Logger = SynergyLogger;

public class TransitionListener : MonoBehaviour
{
	[SerializeField]
	private Animator	animator;

	private Action<Action>	callback;

	void Start()
	{
		Messenger<Action<Action>>.AddListener("LOCATION_TRANSITION", TransitionIn);
	}

	void  OnDestroy()
	{
		Messenger<Action<Action>>.RemoveListener("LOCATION_TRANSITION", TransitionIn);
	}

	private void TransitionIn(Action<Action> callback)
	{
		Managers.Tutorial.Pause(true);

		Managers.Audio.PlaySound("SFX/foliage_transition");

		this.callback = callback;

		animator.SetTrigger("in");
	}

	void Transitioned()
	{
		if (callback != null)
		{
			callback(TransitionOut);
		}
		else
		{
			TransitionOut();
		}

		// The callback is cleared after use, so a later Transitioned without a new TransitionIn
		// goes straight to TransitionOut.
		callback = null;
	}

	void TransitionOut()
	{
		Managers.Tutorial.Pause(false);

		animator.SetTrigger("out");
	}
}
