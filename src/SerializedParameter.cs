using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A Single parameter for take in a function
/// A tagged union that simulates a union and only contains once piecse of data given the parameter's type
/// The type is the discriminant.
/// This allows a parameter to be in the inspector and point to an object or a primitive and not have to give a reference to an object
/// </summary>
[Serializable]
public class SerializedParameter : ISerializationCallbackReceiver {
	[SerializeField]
	type _type;

	[SerializeField]
	string rawValue;
	bool _bool;
	int _int;
	float _float;

	Type _paramType;

	// use typemap array as a lookup table for serialization. Use the enum mapping as the index. This allows us to write better serialization code, rather than using a switch statement full of magic constants
	static Type[] typemap = new Type[] { 
		typeof(bool), 
		typeof(int), 
		typeof(float), 
		typeof(string), 
		typeof(Enum), 
		typeof(UnityEngine.Object) 
	};

	/// <summary>
	/// The second argument is not used in the lookup.
	/// </summary>
	public static Type Typemap(int typeEnumIndex, int typeID) { return typemap[typeEnumIndex]; }

	// enum to be serialized, used as a discriminant
	public enum type
	{
		bool_,
		int_,
		float_,
		string_,
		enum_,
		object_
	}

	/// <summary>
	/// Enum and object parameters give null here, so callers fall back to ParamType for their type.
	/// </summary>
	public System.Object Value
	{
		get
		{
			switch (_type)
			{
				case type.bool_:
					return _bool;
				case type.int_:
					return _int;
				case type.float_:
					return _float;
				case type.string_:
					return rawValue;
				default:
					return null;
			}
		}
	}

	public bool Bool { get { return _bool; } }
	public int Int { get { return _int; } }
	public float Float { get { return _float; } }
	public string String { get { return rawValue; } }
	public Type ParamType { get { return _paramType ?? (_paramType = Typemap((int)_type, _int)); } }

	public void OnAfterDeserialize()
	{
		switch (_type)
		{
			case type.bool_:
				// Parse throws on a raw value that does not fit the tag, such as an empty string
				// for an int.
				_bool = bool.Parse(rawValue);
				break;
			case type.int_:
				_int = int.Parse(rawValue);
				break;
			case type.float_:
				_float = float.Parse(rawValue, CultureInfo.InvariantCulture);
				break;
			case type.string_:
				break;
			//enum and object are currently not serialized
			default:
				break;
		}
	}

	public void OnBeforeSerialize()
	{
		switch (_type)
		{
			case type.bool_:
				rawValue = _bool.ToString();
				break;
			case type.int_:
				rawValue = _int.ToString();
				break;
			case type.float_:
				// float.ToString and float.Parse use the invariant culture, so a value saved under
				// one culture reads back the same under another.
				rawValue = _float.ToString(CultureInfo.InvariantCulture);
				break;
			case type.string_:
				break;
			default:
				break;
		}
	}
}
