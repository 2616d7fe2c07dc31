/*
 * Abstract base for models read from XML, holding an integer ID, a string NodeID, a name and a
 * description. ToString prints the ID, Name and Desc.
 */
namespace DorvaDex.Data
{
	public abstract class XmlObject : DataObject
	{
		protected XmlObject()
		{
		}

		[System.Obsolete("Starting with the idle game, we want to use strings for ID.")]
		public int ID { get; set; }

		public string NodeID { get; set; }
		public string Name { get; set; }
		public string Desc { get; set; }

		public override string ToString()
		{
			return string.Format("[XmlObject: ID={0}, Name={1}, Desc={2}]", ID, Name, Desc);
		}
	}
}
