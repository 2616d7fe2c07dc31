using System.Collections.Generic;

namespace DorvaDex.Data
{
	/// <summary>
	/// A read-only source of data objects.
	/// </summary>
	public interface IDataProvider<T>
	{
		List<T> SelectAll();

		T FindByID(int id);

		void Refresh();
	}
}
