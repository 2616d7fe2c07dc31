using System.Collections.Generic;
using System.Xml;

namespace DorvaDex.Data
{
	/// <summary>
	/// Turns an XML data file into its objects.
	/// </summary>
	public interface IDataMapper
	{
		List<XmlObject> Map(XmlDocument doc);
	}
}
