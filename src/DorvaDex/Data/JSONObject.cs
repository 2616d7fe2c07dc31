using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace DorvaDex.Data
{
	/// <summary>
	/// One JSON value as the game reads and writes it: an object keeps its field names in keys and
	/// its values, in the same order, in list; an array keeps its elements in list.
	/// Text that is not valid JSON (or empty text) gives a NULL object: it has no fields, reads every
	/// FieldValue as its default and is false as a bool, so a garbled server reply is handled like
	/// a reply that carries nothing.
	/// </summary>
	public class JSONObject
	{
		public enum Type
		{
			NULL,
			STRING,
			NUMBER,
			OBJECT,
			ARRAY,
			BOOL
		}

		public Type type = Type.NULL;
		public List<JSONObject> list = new List<JSONObject>();
		public List<string> keys = new List<string>();
		public string str;
		// A double, so times in seconds and large counts keep their exact value.
		public double n;
		public bool b;

		public JSONObject()
		{
		}

		public JSONObject(Type t)
		{
			type = t;
		}

		public JSONObject(string text)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(text ?? string.Empty))
				{
					Read(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				type = Type.NULL;
				list.Clear();
				keys.Clear();
			}
		}

		/// <summary>
		/// The name this value has in the object that holds it; null for array elements and roots.
		/// </summary>
		public string Key { get; private set; }

		public int numChildren { get { return list.Count; } }

		/// <summary>
		/// A string's own text; any other value as its JSON text.
		/// </summary>
		public string baseString { get { return type == Type.STRING ? str : ToString(); } }

		public string StringValue { get { return baseString; } }

		public int IntValue
		{
			get
			{
				double number;
				return TryGetNumber(out number) ? Convert.ToInt32(number) : 0;
			}
		}

		/// <summary>
		/// True for a JSON true, a non-zero number, or the string "1" or "true".
		/// </summary>
		public bool BoolValue
		{
			get
			{
				switch (type)
				{
					case Type.BOOL: return b;
					case Type.NUMBER: return n != 0;
					case Type.STRING: return str == "1" || string.Equals(str, "true", StringComparison.OrdinalIgnoreCase);
				}
				return false;
			}
		}

		public static implicit operator bool(JSONObject o)
		{
			return (object)o != null && o.type != Type.NULL;
		}

		#region Building

		/// <summary>
		/// Adding a field turns a NULL or ARRAY value into an empty OBJECT first.
		/// </summary>
		public void AddField(string name, JSONObject value)
		{
			Become(Type.OBJECT);
			value.Key = name;
			keys.Add(name);
			list.Add(value);
		}

		public void AddField(string name, int value)
		{
			AddField(name, Number(value));
		}

		public void AddField(string name, double value)
		{
			AddField(name, Number(value));
		}

		/// <summary>
		/// Appends a number to an array.
		/// </summary>
		public void AddField(int value)
		{
			Add(Number(value));
		}

		/// <summary>
		/// Appends to an array; a NULL or OBJECT value becomes an empty ARRAY first.
		/// </summary>
		public void Add(JSONObject value)
		{
			Become(Type.ARRAY);
			value.Key = null;
			list.Add(value);
		}

		public void SetField(string name, JSONObject value)
		{
			int index = keys.IndexOf(name);
			if (type != Type.OBJECT || index < 0)
			{
				AddField(name, value);
				return;
			}
			value.Key = name;
			list[index] = value;
		}

		private void Become(Type t)
		{
			if (type != t)
			{
				type = t;
				list.Clear();
				keys.Clear();
			}
		}

		private static JSONObject Number(double value)
		{
			JSONObject number = new JSONObject(Type.NUMBER);
			number.n = value;
			return number;
		}

		#endregion

		#region Lookup

		public bool HasField(string name)
		{
			return type == Type.OBJECT && keys.Contains(name);
		}

		/// <summary>
		/// Returns null when this is not an object or has no such field.
		/// </summary>
		public JSONObject GetField(string name)
		{
			int index = type == Type.OBJECT ? keys.IndexOf(name) : -1;
			return index < 0 ? null : list[index];
		}

		public bool TryGetField(string name, out JSONObject field)
		{
			field = GetField(name);
			return field != null;
		}

		/// <summary>
		/// One step down: a field of an object, or an element of an array by its index ("0").
		/// Never null: a missing step gives a NULL object, so further reads give their defaults.
		/// </summary>
		public JSONObject Path(string step)
		{
			JSONObject found = GetField(step);
			int index;
			if (type == Type.ARRAY && int.TryParse(step, NumberStyles.None, CultureInfo.InvariantCulture, out index) && index < list.Count)
			{
				found = list[index];
			}
			return found ?? new JSONObject();
		}

		/// <summary>
		/// Each field of an object with its value as StringValue gives it.
		/// </summary>
		public Dictionary<string, string> ToDictionary()
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			for (int i = 0; i < keys.Count; i++)
			{
				result[keys[i]] = list[i].StringValue;
			}
			return result;
		}

		#endregion

		#region Field values

		// Every reader returns true and sets the value when the field is there and not null (a number
		// may also come as a numeric string); otherwise it sets the default and returns false.

		public bool FieldValue(string name, out int value, int defaultValue = 0)
		{
			double number;
			bool found = TryGetNumber(name, out number);
			value = found ? Convert.ToInt32(number) : defaultValue;
			return found;
		}

		public bool FieldValue(string name, out long value, long defaultValue = 0)
		{
			double number;
			bool found = TryGetNumber(name, out number);
			value = found ? Convert.ToInt64(number) : defaultValue;
			return found;
		}

		public bool FieldValue(string name, out float value, float defaultValue = 0f)
		{
			double number;
			bool found = TryGetNumber(name, out number);
			value = found ? (float)number : defaultValue;
			return found;
		}

		public bool FieldValue(string name, out double value, double defaultValue = 0d)
		{
			bool found = TryGetNumber(name, out value);
			if (!found) value = defaultValue;
			return found;
		}

		public bool FieldValue(string name, out string value, string defaultValue = null)
		{
			JSONObject field = ValueField(name);
			value = field != null ? field.StringValue : defaultValue;
			return field != null;
		}

		public bool FieldValue(string name, out bool value, bool defaultValue = false)
		{
			JSONObject field = ValueField(name);
			value = field != null ? field.BoolValue : defaultValue;
			return field != null;
		}

		/// <summary>
		/// Builds the value with the type's own Create.
		/// </summary>
		public bool FieldValue<T>(string name, out T value, T defaultValue = default(T)) where T : IServiceData, new()
		{
			JSONObject field = ValueField(name);
			value = field != null ? (T)new T().Create(field) : defaultValue;
			return field != null;
		}

		/// <summary>
		/// The list readers replace the list with a new one when the field is there and leave it
		/// untouched when it is not. A single value where an array is expected counts as a list of one.
		/// </summary>
		public bool FieldValue<T>(string name, ref List<T> value) where T : IServiceData, new()
		{
			List<JSONObject> items = ListField(name);
			if (items == null) return false;
			T maker = new T();
			value = items.ConvertAll(item => (T)maker.Create(item));
			return true;
		}

		public bool FieldValue(string name, ref List<int> value)
		{
			List<JSONObject> items = ListField(name);
			if (items == null) return false;
			value = items.ConvertAll(item => item.IntValue);
			return true;
		}

		public bool FieldValue(string name, ref List<string> value)
		{
			List<JSONObject> items = ListField(name);
			if (items == null) return false;
			value = items.ConvertAll(item => item.StringValue);
			return true;
		}

		/// <summary>
		/// Reads an enum from its name (any case) or its number.
		/// </summary>
		public bool FieldValueEnum<T>(string name, out T value, T defaultValue) where T : struct, Enum
		{
			JSONObject field = ValueField(name);
			if (field != null && field.type == Type.STRING && Enum.TryParse(field.str, true, out value))
			{
				return true;
			}
			if (field != null && field.type == Type.NUMBER)
			{
				value = (T)Enum.ToObject(typeof(T), Convert.ToInt64(field.n));
				return true;
			}
			value = defaultValue;
			return false;
		}

		private JSONObject ValueField(string name)
		{
			JSONObject field = GetField(name);
			return field ? field : null;
		}

		private List<JSONObject> ListField(string name)
		{
			JSONObject field = ValueField(name);
			if (field == null) return null;
			return field.type == Type.ARRAY ? field.list : new List<JSONObject> { field };
		}

		private bool TryGetNumber(string name, out double number)
		{
			JSONObject field = ValueField(name);
			number = 0;
			return field != null && field.TryGetNumber(out number);
		}

		private bool TryGetNumber(out double number)
		{
			number = n;
			if (type == Type.NUMBER) return true;
			return type == Type.STRING && double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}

		#endregion

		#region Text

		private void Read(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					type = Type.OBJECT;
					foreach (JsonProperty property in element.EnumerateObject())
					{
						JSONObject field = new JSONObject();
						field.Read(property.Value);
						AddField(property.Name, field);
					}
					break;
				case JsonValueKind.Array:
					type = Type.ARRAY;
					foreach (JsonElement item in element.EnumerateArray())
					{
						JSONObject value = new JSONObject();
						value.Read(item);
						Add(value);
					}
					break;
				case JsonValueKind.String:
					type = Type.STRING;
					str = element.GetString();
					break;
				case JsonValueKind.Number:
					type = Type.NUMBER;
					n = element.GetDouble();
					break;
				case JsonValueKind.True:
				case JsonValueKind.False:
					type = Type.BOOL;
					b = element.GetBoolean();
					break;
			}
		}

		/// <summary>
		/// Compact JSON text.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Print(sb);
			return sb.ToString();
		}

		private void Print(StringBuilder sb)
		{
			switch (type)
			{
				case Type.OBJECT:
					sb.Append('{');
					for (int i = 0; i < list.Count; i++)
					{
						if (i > 0) sb.Append(',');
						PrintString(sb, keys[i]);
						sb.Append(':');
						list[i].Print(sb);
					}
					sb.Append('}');
					break;
				case Type.ARRAY:
					sb.Append('[');
					for (int i = 0; i < list.Count; i++)
					{
						if (i > 0) sb.Append(',');
						list[i].Print(sb);
					}
					sb.Append(']');
					break;
				case Type.STRING:
					PrintString(sb, str);
					break;
				case Type.NUMBER:
					sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
					break;
				case Type.BOOL:
					sb.Append(b ? "true" : "false");
					break;
				default:
					sb.Append("null");
					break;
			}
		}

		private static void PrintString(StringBuilder sb, string text)
		{
			sb.Append('"');
			foreach (char c in text ?? string.Empty)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		#endregion
	}
}
