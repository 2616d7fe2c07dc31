namespace DorvaDex.Data
{
	/// <summary>
	/// Base of the data read from the server (ServiceData) and from XML files (XmlObject).
	/// </summary>
	public abstract class DataObject
	{
		/// <summary>
		/// Lets callers test data with if (data), true when there is an object.
		/// </summary>
		public static implicit operator bool(DataObject data)
		{
			return (object)data != null;
		}
	}
}
