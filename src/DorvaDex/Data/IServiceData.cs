namespace DorvaDex.Data
{
	/// <summary>
	/// Data built from a JSON value; JSONObject.FieldValue creates list items and fields through it.
	/// </summary>
	public interface IServiceData
	{
		IServiceData Create(JSONObject json);
	}
}
