/*
 * Invokes every serialized UnityEvent whose entry name equals a given string, so one call can fan
 * out to several configured responses.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

public class AnimationTriggerForwarding : MonoBehaviour
{
	[Serializable]
	public struct AnimationTriggerEventData
	{
		public string name;
		public UnityEvent eData;
	}
	[SerializeField]
	List<AnimationTriggerEventData> events = new List<AnimationTriggerEventData>();

	public void NoParamsTrigger()
	{
	}

	public void TriggerEvent(string name)
	{
		// Duplicate names are allowed, and they all fire in list order.
		List<AnimationTriggerEventData> found = events.FindAll(e => e.name.CompareTo(name) == 0);
		for( int i = 0; i < found.Count; i++ ) {
			found[i].eData.Invoke();
		}
	} 
}
