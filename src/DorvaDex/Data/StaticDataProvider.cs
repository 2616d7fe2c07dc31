/*
 * Keeps an in-memory list of models produced by mapping an XML document with a new DataMapper.
 * Lookups read that list, and Refresh reparses the stored XML text to rebuild it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DorvaDex.Data
{
	public class StaticDataProvider<DataModel, DataMapper> : IDataProvider<DataModel>
		where DataModel : XmlObject
		where DataMapper : IDataMapper, new()
	{
		private List<DataModel> _dataSource;
		private readonly string _xmlData;

		public StaticDataProvider(string xmlData)
		{
			_xmlData = xmlData;
			Refresh();
		}

		public StaticDataProvider(XmlDocument doc)
		{
			_xmlData = doc.OuterXml;
			var mapper = new DataMapper();
			// Cast throws if the mapper yields any object that is not a DataModel.
			_dataSource = mapper.Map(doc).Cast<DataModel>().ToList();
		}

		public List<DataModel> SelectAll()
		{
			return _dataSource;
		}

		public DataModel FindByID(int id)
		{
			// Returns null when no model has this ID.
			return _dataSource.Find(o => o.ID == id);
		}

		public void Refresh()
		{
			var mapper = new DataMapper();
			var doc = XMLParser.ToXmlDoc(_xmlData);
			_dataSource = mapper.Map(doc).Cast<DataModel>().ToList();
		}
	}
}
