using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using DorvaDex.Data;

namespace DorvaDex
{
	/// <summary>
	/// Base of the game's manager registry. On Awake it hooks up the framework managers (GameTime,
	/// WWW, Data, AssetBundles, Popup) and every [Manager] static property of the subclass: each
	/// manager is the component of that type on this object (added when missing), or, with
	/// CustomHookup, what the named method returns. Every property is set before any manager wakes.
	/// Startup then runs stage by stage: the framework managers, stage 0, the platform login wait
	/// (the first startup only), stage 1, stage 2, then the managers without a stage in declaration
	/// order; each stage waits until its managers report Started. IsReady follows.
	/// </summary>
	public abstract class AbstractManagers : MonoBehaviour
	{
		protected static AbstractManagers instance;

		public static bool IsReady { get; private set; }

		public static TimeManager GameTime { get; private set; }
		public static WWWManager WWW { get; private set; }
		public static DataManager Data { get; private set; }
		public static AssetBundleManager AssetBundles { get; private set; }
		public static IPopupManager Popup { get; private set; }

		public static string UserID { get { return instance._UserID; } }
		public static string Password { get { return instance._Password; } }

		private readonly List<IManager> _frameworkManagers = new List<IManager>();
		private readonly List<KeyValuePair<int?, IManager>> _managers = new List<KeyValuePair<int?, IManager>>();
		private int _startedCount;
		private bool _loginsBegun;

		protected virtual bool IsWaitingForLogins { get { return false; } }
		protected abstract string _UserID { get; }
		protected abstract string _Password { get; }

		protected virtual void BeginLogin_iPhone() { }
		protected virtual void BeginLogin_Android() { }
		protected virtual void BeginLogin_Webplayer() { }

		protected virtual void LoadLostConnectionScene() { }

		private void Awake()
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			// Components added while the object is inactive wake only when it is activated again,
			// after every property below has been set.
			gameObject.SetActive(false);
			GameTime = Hookup<TimeManager>();
			WWW = Hookup<WWWManager>();
			Data = Hookup<DataManager>();
			AssetBundles = Hookup<AssetBundleManager>();
			Popup = Hookup<MilaNex>();
			_frameworkManagers.AddRange(new IManager[] { GameTime, WWW, Data, AssetBundles });

			var properties = GetType().GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(p => p.IsDefined(typeof(ManagerAttribute), false))
				.OrderBy(p => p.MetadataToken);
			foreach (PropertyInfo property in properties)
			{
				ManagerAttribute attribute = property.GetCustomAttribute<ManagerAttribute>();
				object manager = string.IsNullOrEmpty(attribute.CustomHookup)
					? (GetComponent(property.PropertyType) ?? gameObject.AddComponent(property.PropertyType))
					: GetType().GetMethod(attribute.CustomHookup, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
				property.SetValue(null, manager);
				if (manager is IManager)
				{
					_managers.Add(new KeyValuePair<int?, IManager>(attribute.InitStage, (IManager)manager));
				}
			}
			gameObject.SetActive(true);

			Messenger<string>.AddListener("CONNECTION_WWW_ERROR", OnConnectionError);
			Messenger<string>.AddListener("CONNECTION_BAD_RESPONSE", OnConnectionError);
			ForceStartup();
		}

		private void OnDestroy()
		{
			Messenger<string>.RemoveListener("CONNECTION_WWW_ERROR", OnConnectionError);
			Messenger<string>.RemoveListener("CONNECTION_BAD_RESPONSE", OnConnectionError);
		}

		private T Hookup<T>() where T : Component
		{
			T component = GetComponent<T>();
			return component != null ? component : gameObject.AddComponent<T>();
		}

		private void OnConnectionError(string error)
		{
			LoadLostConnectionScene();
		}

		/// <summary>
		/// Starts every manager again, stage by stage; IsReady is false until all have started.
		/// </summary>
		public void ForceStartup()
		{
			IsReady = false;
			StartCoroutine(StartupManagers());
		}

		/// <summary>
		/// Shuts every manager down and stops its coroutines, but for the canvas: its popups stay on
		/// screen while the game is down (the reconnect popup shuts the game down from its own Start,
		/// and closes the popups itself once the server answers), and a restart does not start it
		/// again. IsReady keeps its value, so a restart can still tell that the game had been running.
		/// </summary>
		public static void ForceShutdown()
		{
			instance.StopAllCoroutines();
			foreach (IManager manager in instance.AllManagers().Where(m => !(m is CanvasManager)))
			{
				((MonoBehaviour)manager).StopAllCoroutines();
				manager.Shutdown();
			}
		}

		public static void DispatchAPIResponse(JSONObject json)
		{
			foreach (IManager manager in instance.AllManagers())
			{
				manager.OnAPIResponse(json);
			}
		}

		public static void GatherSaveData(JSONObject saveData)
		{
			foreach (IManager manager in instance.AllManagers())
			{
				manager.AppendSaveData(saveData);
			}
		}

		private IEnumerable<IManager> AllManagers()
		{
			return _frameworkManagers.Concat(_managers.Select(m => m.Value));
		}

		private IEnumerator StartupManagers()
		{
			_startedCount = 0;
			Messenger<int>.Broadcast("INIT_PROGRESS", 0);

			foreach (IManager manager in AllManagers())
			{
				manager.PreInit();
			}

			yield return StartStage(_frameworkManagers);
			yield return StartStage(Stage(0));

			// The platform logins belong to the run, not to one startup: the sign-in services stay
			// signed in across a restart and report ready only once, so a restart does not wait again.
			if (!_loginsBegun)
			{
				_loginsBegun = true;
#if UNITY_ANDROID
				BeginLogin_Android();
#elif UNITY_IOS
				BeginLogin_iPhone();
#else
				BeginLogin_Webplayer();
#endif
			}
			while (IsWaitingForLogins)
			{
				yield return null;
			}

			yield return StartStage(Stage(1));
			yield return StartStage(Stage(2));
			yield return StartStage(_managers.Where(m => m.Key == null).Select(m => m.Value).ToList());

			IsReady = true;
		}

		private List<IManager> Stage(int stage)
		{
			return _managers.Where(m => m.Key == stage).Select(m => m.Value).ToList();
		}

		private IEnumerator StartStage(List<IManager> stage)
		{
			foreach (IManager manager in stage.Where(m => m.Status != TManagerStatus.Started))
			{
				manager.Startup();
			}
			foreach (IManager manager in stage)
			{
				while (manager.Status != TManagerStatus.Started)
				{
					yield return null;
				}
				_startedCount++;
				Messenger<int>.Broadcast("INIT_PROGRESS", _startedCount * 100 / (_frameworkManagers.Count + _managers.Count));
			}
		}
	}
}
