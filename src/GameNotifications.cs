/*
 * Queues in-game notifications and shows them one at a time through an AbstractNotificationPopup
 * on the same object. Send enqueues at once; Schedule keeps keyed notifications with a trigger
 * time, and Update moves each one whose time has passed into the pending queue and the posted
 * list. The coroutine started in Start takes the head of the queue once the popup accepts it and
 * waits for its Show to finish before looking at the next. The static methods reach the object
 * through the instance set in Awake, so they work only after an instance has woken.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using static DorvaDex.AbstractManagers;
using DorvaDex;
using DorvaDex.Data;
using CalveLor;

public class GameNotifications : MonoBehaviour
{
    /// <summary>
    /// Designer-set notification templates, looked up by Key in SelectNotification.
    /// </summary>
    [SerializeField]
    private List<GameNotification> notifications;
    /// <summary>
    /// FIFO of notifications ready to show; the coroutine dequeues the head only after the popup
    /// accepts it.
    /// </summary>
    private Queue<GameNotification> pendingNotifications;
    /// <summary>
    /// Keyed notifications waiting for their TriggerTime; Schedule keeps at most one entry per key
    /// here.
    /// </summary>
    private List<GameNotification> scheduledNotifications;
    /// <summary>
    /// Notifications already moved to the pending queue; Schedule checks them so the same key and
    /// trigger time is not scheduled twice.
    /// </summary>
    private List<GameNotification> postedNotifications;

    /// <summary>
    /// Linear scan that returns the first template whose Key matches, or null when none does.
    /// </summary>
    private GameNotification SelectNotification(string key)
    {
        for ( int i = 0; i < notifications.Count; ++i )
        {
            if ( notifications[i].Key == key )
            {
                return notifications[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Set by the latest Awake; the static Send and Schedule go through it.
    /// </summary>
    private static GameNotifications _instance = null;
    private static GameNotifications instance
    {
        get
        {
            return _instance;
        }
    }

    private struct ScheduledItem
    {
        public string key;
        public long triggerTime;
        public string message;
    }

    /// <summary>
    /// A later instance's Awake replaces _instance; DontDestroyOnLoad keeps this object alive
    /// across scene loads.
    /// </summary>
    void Awake()
    {
        _instance = this;
        pendingNotifications = new Queue<GameNotification>();
        scheduledNotifications = new List<GameNotification>();
        postedNotifications = new List<GameNotification>();
        DontDestroyOnLoad(gameObject);
    }

    AbstractNotificationPopup popup;
    void Start()
    {
        popup = GetComponent<AbstractNotificationPopup>();
        // The popup must sit on the same GameObject; without it no processing loop starts and
        // queued notifications stay queued.
        if ( popup != null )
        {
            StartCoroutine( Coroutine_ProcessNotifications() );
        }
    }

    void Update()
    {
        // A notification is due when its TriggerTime is strictly below GameTime.seconds.
        // RemoveAt(i--) steps back so the item shifted into slot i is still checked: with [A, B]
        // and A due, A is removed, i goes to -1 then 0, and B is tested next.
        for ( int i = 0; i < scheduledNotifications.Count; ++i )
        {
            GameNotification n = scheduledNotifications[i];
            if ( n.TriggerTime < GameTime.seconds )
            {
                instance.pendingNotifications.Enqueue( n );
                instance.postedNotifications.Add( n );
                instance.scheduledNotifications.RemoveAt( i-- );
            }
        }
    }

    void TestSend()
    {
        Send("Test Title 1", "Test message 1 test message 1 test message 1");
        Send("Test Title 2", "Test message 2 test message 2 test message 2",
             "kongregate_button", "victory_loot");
    }

    /// <summary>
    /// Queues a notification to show as soon as earlier ones finish; it gets no key or trigger
    /// time.
    /// </summary>
    public static void Send
    (
        string title,
        string message,
        string iconName = null,
        string soundName = null,
        System.Action callback = null
    )
    {
        instance.pendingNotifications.Enqueue
            (new GameNotification( title, message, iconName, soundName, callback ));
    }

    /// <summary>
    /// key must not be null once either list has entries, since key.Equals is called on it against
    /// each one.
    /// </summary>
    public static void Schedule
    (
        long triggerTime,
        string key,
        string title,
        string message,
        string iconName = null,
        string soundName = null,
        System.Action callback = null
    )
    {
        GameNotification n = new GameNotification
            (title, message, iconName, soundName, callback)
            { TriggerTime = triggerTime, Key = key };
        // An entry with the same key is replaced in place, taking the new time and text. Example:
        // Schedule(100, "daily", ...) then Schedule(150, "daily", ...) leaves one entry, due at
        // 150.
        for ( int i = 0; i < instance.scheduledNotifications.Count; ++i )
        {
            if ( key.Equals( instance.scheduledNotifications[i].Key ) )
            {
                instance.scheduledNotifications[i] = n;
                return;
            }
        }
        // A notification already posted with this key and the same trigger time is not scheduled
        // again, while the same key with a different time is added.
        for ( int i = 0; i < instance.postedNotifications.Count; ++i )
        {
            if ( key.Equals( instance.postedNotifications[i].Key ) &&
                 triggerTime == instance.postedNotifications[i].TriggerTime )
            {
                return;
            }
        }
        instance.scheduledNotifications.Add( n );
    }

    /// <summary>
    /// Polls once per frame without end. A head the popup refuses stays at the head and blocks
    /// everything behind it until accepted, and yielding on Show keeps one notification on screen
    /// at a time.
    /// </summary>
    public IEnumerator Coroutine_ProcessNotifications()
    {
        while ( true )
        {
            yield return null;
            if ( pendingNotifications.Count == 0 )
            {
                continue;
            }
            if ( !popup.IsShowable(pendingNotifications.Peek()) )
            {
                continue;
            }
            yield return StartCoroutine( popup.Show(pendingNotifications.Dequeue()) );
        }
    }
}
