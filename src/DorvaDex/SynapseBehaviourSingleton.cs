using UnityEngine;

namespace DorvaDex
{
	/// <summary>
	/// Base for scene singletons: Instance is the live object of type T (the one that woke last, or
	/// the first active one found), HasInstance tells whether one exists. Subclasses extend OnAwake.
	/// </summary>
	public abstract class SynapseBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
				}
				return _instance;
			}
		}

		public static bool HasInstance
		{
			get { return Instance != null; }
		}

		protected virtual void Awake()
		{
			_instance = this as T;
			OnAwake();
		}

		protected virtual void OnAwake()
		{
		}
	}
}
