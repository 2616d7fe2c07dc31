using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Synapse.Utils
{
	/// <summary>
	/// Readers for the game's XML data files. "Own" readers read the node itself (its attributes or
	/// its text); the others read a child element by name. Missing or unreadable values give the
	/// default.
	/// </summary>
	public static class XmlExtensions
	{
		/// <summary>
		/// The first child element with that name, or null; unlike SelectSingleNode it runs no XPath.
		/// </summary>
		public static XmlNode OptimSelectSingleNode(this XmlNode node, string name)
		{
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element && child.Name == name) return child;
			}
			return null;
		}

		/// <summary>
		/// Every child element with that name, in document order.
		/// </summary>
		public static List<XmlNode> SelectAllNodes(this XmlNode node, string name)
		{
			List<XmlNode> found = new List<XmlNode>();
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element && child.Name == name) found.Add(child);
			}
			return found;
		}

		public static string OwnAttributeToString(this XmlNode node, string name)
		{
			XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
			return attribute == null ? string.Empty : attribute.Value;
		}

		public static int OwnAttributeToInt(this XmlNode node, string name)
		{
			return ToInt(node.OwnAttributeToString(name), 0);
		}

		/// <summary>
		/// "true" (any case) or "1" is true.
		/// </summary>
		public static bool OwnAttributeToBool(this XmlNode node, string name, bool defaultValue = false)
		{
			string text = node.OwnAttributeToString(name);
			if (text.Length == 0) return defaultValue;
			return text == "1" || string.Equals(text, "true", System.StringComparison.OrdinalIgnoreCase);
		}

		public static string OwnNodeToString(this XmlNode node, string defaultValue)
		{
			string text = node.InnerText;
			return string.IsNullOrEmpty(text) ? defaultValue : text;
		}

		public static int OwnNodeToInt(this XmlNode node, int defaultValue)
		{
			return ToInt(node.InnerText, defaultValue);
		}

		public static string NodeToString(this XmlNode node, string name, string defaultValue)
		{
			XmlNode child = node.OptimSelectSingleNode(name);
			return child == null ? defaultValue : child.OwnNodeToString(defaultValue);
		}

		public static int NodeToInt(this XmlNode node, string name, int defaultValue)
		{
			XmlNode child = node.OptimSelectSingleNode(name);
			return child == null ? defaultValue : child.OwnNodeToInt(defaultValue);
		}

		private static int ToInt(string text, int defaultValue)
		{
			int value;
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}
	}
}
