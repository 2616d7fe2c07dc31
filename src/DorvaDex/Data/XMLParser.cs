/*
 * Extension methods that load a TextAsset or string into an XmlDocument, with external resolution
 * turned off.
 */
using UnityEngine;
using System.Xml;

namespace DorvaDex.Data
{
	public static class XMLParser
	{
		public static XmlDocument ToXmlDoc(this TextAsset xml)
		{
			return ToXmlDoc(xml.text);
		}
		
		public static XmlDocument ToXmlDoc(this string xml)
		{
			var xDoc = new XmlDocument();
			xDoc.PreserveWhitespace = false;
			xDoc.XmlResolver = null;
			
			var xDocString = xml.Replace(System.Environment.NewLine, " ");
			
			// An empty string returns an empty document instead of throwing.
			if(xDocString.Length > 0)
			{
				xDoc.LoadXml(xDocString);
			}
			
			return xDoc;
		}
	}
}
