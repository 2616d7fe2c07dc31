using System;
using System.Collections;
using UnityEngine;
using CalveLor;

namespace CalveLor {
	/// <summary>
	/// A simple abstract class to implement your own looks for the notification popups when displayed in-game
	/// </summary>
	public abstract class AbstractNotificationPopup : MonoBehaviour 
	{
		/// <summary>
		/// Set per prefab in the Inspector, defaults to 3; subclasses read it through DisplayTime.
		/// </summary>
		[SerializeField]
		private float displayTime = 3;

		protected float DisplayTime {
			get {
				return displayTime;
			}
		}

		/// <summary>
		/// Play the display animation and gameobject instantiation for this notification data
		/// </summary>
		/// <returns>The for notifications.</returns>
		/// <param name="notification">Notification.</param>
		public abstract IEnumerator Show(GameNotification notification);

		/// <summary>
		/// Decide if a specific notification should be shown in-game based on displayed-status etc.
		/// </summary>
		/// <returns><c>true</c>, if showable was ised, <c>false</c> otherwise.</returns>
		/// <param name="notification">Notification.</param>
		public abstract bool IsShowable(GameNotification notification);
	}

	/// <summary>
	/// Unity serializes only the key and the four text fields. TriggerTime is an auto-property and
	/// the callback is a delegate, so both are lost when the object is reloaded.
	/// </summary>
	[System.Serializable]
	public class GameNotification {
		/// <summary>
		/// Key and TriggerTime are not set here and must be assigned afterwards.
		/// </summary>
		public GameNotification(string title, string message, string iconName, string soundName, System.Action callback) {
			this.title = title;
			this.message = message;
			this.iconName = iconName;
			this.soundName = soundName;
			this.callback = callback;	
		}

		// Notification data
		public long TriggerTime {
			get;
			set;	
		}

		// NotificationManager ID's notifications
		[SerializeField]
		private string key;
		public string Key {
			get {
				return key;
			}
			set {
				key = value;
			}
		}

		/// <summary>
		/// Every notification should have a reasonable title, body, and icon name.
		/// </summary>
		[SerializeField]
		private string title;
		public string Title {
			get { return title; }
		}
		[SerializeField]
		private string message;
		public string Message {
			get { return message; }
		}
		[SerializeField]
		private string iconName;
		public string IconName {
			get { return iconName; }
		}
		[SerializeField]
		private string soundName;
		public string SoundName {
			get { return soundName; }
		}

		private Action callback;
		public Action Callback {
			get { return callback; }
		}
	}
}
