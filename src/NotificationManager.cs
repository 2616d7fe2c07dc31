/*
 * Holds the set of active notification keys and broadcasts "NOTIFICATION_UPDATED" plus the key
 * whenever a key is added or removed, the message NotificationIndicator listens for. Startup and
 * Shutdown both empty the set.
 */
using DorvaDex.Data;
using System.Collections.Generic;

public class NotificationManager : GameManager
{
    private HashSet<string> notifications = new HashSet<string>();

    public override void Startup()
    {
        this._status = TManagerStatus.Started;

        notifications.Clear();
    }

    public override void Shutdown()
    {
        notifications.Clear();

        this._status = TManagerStatus.Shutdown;
    }

    void Update()
    {

    }

    public void AddNotification(string key)
    {
        // Adding a key that is already present returns early, so duplicates send no message.
        if(notifications.Contains(key))
        {
            return;
        }

        notifications.Add(key);
        Messenger.Broadcast("NOTIFICATION_UPDATED" + key);
    }

    public void ClearNotification(string key)
    {
        // Broadcasts only when a key was actually removed.
        if(notifications.Contains(key))
        {
            notifications.Remove(key);
            Messenger.Broadcast("NOTIFICATION_UPDATED" + key);
        }
    }

    /// <summary>
    /// For example, SetNotification("x", false) on an absent key changes nothing and sends nothing.
    /// </summary>
    public void SetNotification(string key, bool active)
    {
        if(active)
        {
            AddNotification(key);
        }
        else
        {
            ClearNotification(key);
        }
    }

    public bool HasNotification(string key)
    {
        return notifications.Contains(key);
    }
}
