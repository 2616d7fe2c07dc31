/*
 * Shows or hides an indicator object according to whether NotificationManager holds this object's
 * key, listening for "NOTIFICATION_UPDATED" plus the key while enabled. Register and unregister
 * calls are paired in OnEnable and OnDisable and around each key change, so only the current key's
 * message refreshes it.
 */
using UnityEngine;

public class NotificationIndicator : MonoBehaviour
{
	[SerializeField]
	private GameObject	indicator;
	[SerializeField]
	private string		notificationKey;

	public void OnEnable() 
	{
		RegisterForNotification(notificationKey);
		// Refreshes at once, because a notification that changed while this object was disabled
		// sent a message it did not hear.
		OnNotificationUpdated();
	}

	public void OnDisable()
	{
		UnregisterForNotification(notificationKey);
	}

	private void RegisterForNotification(string key)
	{
		Messenger.AddListener("NOTIFICATION_UPDATED" + key, OnNotificationUpdated);
	}

	private void UnregisterForNotification(string key)
	{
		Messenger.RemoveListener("NOTIFICATION_UPDATED" + key, OnNotificationUpdated);
	}

	public void SetNotificationKey(string newKey)
	{
		// The old key is unregistered before it is overwritten; in the other order the listener on
		// the old message would stay attached.
		UnregisterForNotification(notificationKey);

		notificationKey = newKey;

		RegisterForNotification(notificationKey);

		OnNotificationUpdated();
	}

	public void ClearIndicator()
	{
		UnregisterForNotification(notificationKey);

		notificationKey = null;
		
		if (indicator != null)
		{
			indicator.SetActive(false);
		}
	}

	private void OnNotificationUpdated()
	{
		if (indicator != null)
		{
			indicator.SetActive(Managers.Notification.HasNotification(notificationKey));
		}
	}
}
