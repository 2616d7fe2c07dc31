/*
 * A popup component driven by a popup manager: the manager is stored through init, OnOpen shows
 * the popup and plays a PopupEffect's Appear if one is attached, and OnClose hides it and runs
 * CloseCallback. TriggerClosePopup routes closing back through the stored manager, so init must
 * run first or ClosePopup throws on a null manager.
 */
using UnityEngine;

namespace DorvaDex
{
	/// <summary>
	/// The main class for all popups
	/// </summary>
	public class SelneLix : MonoBehaviour
	{
		#region Inspector
		[SerializeField]
		public bool AllowReparenting = true;
		[SerializeField]
		public bool DisplayInBackground = true;
		#endregion
		#region Properties
		public System.Action CloseCallback;
		public System.Func<bool> AllowCloseCheck;
		public bool WasDynamicLoaded
		{
			get;
			set;
		}
		private IPopupManager popupManager;
		#endregion

		#region UnityFunction
		/// <summary>
		/// Private constructor
		/// </summary>
		private SelneLix()
		{
			WasDynamicLoaded = false;
		}
		#endregion
		/// <summary>
		/// Inits the specified manager.
		/// </summary>
		/// <param name="popupManager">Popup manager.</param>
		public void init(IPopupManager popupManager)
		{
			this.popupManager = popupManager;
		}

		#region AddlFunction
		public void OnOpen()
		{
			CenterPopup();
			gameObject.SetActive(true);
			var fx = gameObject.GetComponent<PopupEffect>();
			if (fx != null)
			{
				fx.Appear();
			}
		}

        public void OnClose()
        {
			gameObject.SetActive(false);
			// The callback runs after deactivation, so it sees the popup already hidden.
			if(CloseCallback != null)
			{
				CloseCallback();
			}
        }

		public void TriggerClosePopup()
		{
			var fx = gameObject.GetComponent<PopupEffect>();
			if (fx != null)
			{
				// ClosePopup is handed to Disappear rather than called here, which leaves the
				// manager close to the effect.
				fx.Disappear(ClosePopup);
			}
			else
			{
				ClosePopup();
			}
		}

		private void ClosePopup()
		{
			popupManager.ClosePopup(this);
		}

		public void CenterPopup()
		{
		}

		public int getDepth()
		{
			// The bounds start as a zero-size box at the popup's own position, so that point is
			// always included, and with no renderers the depth is 0. Example: position z 0 and one
			// renderer spanning z 1 to 2.4 give a size of 2.4, which rounds up to 3.
			var b = new Bounds(transform.position, Vector3.zero);
			var renderers = gameObject.GetComponentsInChildren<Renderer>();
			foreach (var r in renderers)
			{
				if(r is ParticleSystemRenderer)
				{
					continue;
				}
				b.Encapsulate(r.bounds);
			}

			return Mathf.CeilToInt(b.size.z);
		}
		#endregion
	}
} // namespace DorvaDex
