using UnityEngine;

namespace DorvaDex
{
	/// <summary>
	/// Debug switches kept on the device.
	/// </summary>
	public static class SynDebug
	{
		/// <summary>
		/// A bool kept in PlayerPrefs under its key (1 or 0); unset keys read as the default.
		/// </summary>
		[System.Serializable]
		public class LocalPref_bool
		{
			private readonly string _key;
			private readonly bool _default;

			public LocalPref_bool(string key, bool defaultValue = false)
			{
				_key = key;
				_default = defaultValue;
			}

			public bool Value
			{
				get { return PlayerPrefs.GetInt(_key, _default ? 1 : 0) != 0; }
				set { PlayerPrefs.SetInt(_key, value ? 1 : 0); }
			}

			public static implicit operator bool(LocalPref_bool pref)
			{
				return pref != null && pref.Value;
			}
		}
	}
}
