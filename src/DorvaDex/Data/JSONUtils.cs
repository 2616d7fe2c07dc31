using System.Collections.Generic;

namespace DorvaDex.Data
{
	/// <summary>
	/// Readers return the caller's default only when the object or the named field is missing; a
	/// field that is present but unparsable throws from System.Convert instead.
	/// </summary>
	public static class JSONUtils
	{
		/// <summary>
		///  1. ToJSONxxx function's fieldName is null, to json is null(origin -> safe), return default value
		/// <summary>
		/// for JSON type convert to boolean
		/// </summary>
		public static bool ToJSONBool( this JSONObject json, string fieldName, bool defaultValue  )
		{ 
			if ( json == null )
				return defaultValue;

			var fnJson = json.GetField( fieldName );
			if ( fnJson == null )
				return defaultValue;

			// Any of three encodings counts as true: a JSON true, a number of 1 or more (so 2.5 is
			// true), or the exact string "1"; "true" as a string is false.
			if ( fnJson.b == true )
				return true;
			if ( fnJson.n >= 1.0f )
				return true;
			if ( fnJson.str == "1" )
				return true;
			
			return false;
		}
			
		/// <summary>
		///  1. ToJSONxxx function's fieldName is null, to json is null(origin -> safe), return default value
		/// <summary>
		/// for JSON type convert to float
		/// </summary>
		public static float ToJSONFloat( this JSONObject json, string fieldName, float defaultValue = 0f )
		{ 
			if ( json == null )
				return defaultValue;
				
			var fnJson = json.GetField( fieldName );
			if ( fnJson == null )
				return defaultValue;

			// A non-empty string wins over the number, so "3.5" parses to 3.5; a string that is
			// not numeric throws a FormatException.
			if ( !string.IsNullOrEmpty( fnJson.str ) )
				return (float)System.Convert.ToDouble( fnJson.str, System.Globalization.CultureInfo.InvariantCulture );

			return (float)System.Convert.ToDouble( fnJson.n );
		}
		
		/// <summary>
		///  1. ToJSONxxx function's fieldName is null, to json is null(origin -> safe), return default value
		/// <summary>
		/// for JSON type convert to double
		/// </summary>
		public static double ToJSONDouble( this JSONObject json, string fieldName, double defaultValue )
		{ 
			if ( json == null )
				return defaultValue;
				
			var fnJson = json.GetField( fieldName );
			if ( fnJson == null )
				return defaultValue;

			if ( !string.IsNullOrEmpty( fnJson.str ) )
				return System.Convert.ToDouble( fnJson.str, System.Globalization.CultureInfo.InvariantCulture );


			return System.Convert.ToDouble( fnJson.n );
		}
			
		/// <summary>
		///  1. ToJSONxxx function's fieldName is null, to json is null(origin -> safe), return default value
		/// <summary>
		/// for JSON type convert to int
		/// </summary>
		public static int ToJSONInt( this JSONObject json, string fieldName, int defaultValue = 0 )
		{ 
			if ( json == null )
				return defaultValue;
				
			var fnJson = json.GetField( fieldName );
			if ( fnJson == null )
				return defaultValue;

			if ( !string.IsNullOrEmpty( fnJson.str ) )
				return System.Convert.ToInt32( fnJson.str );

			return System.Convert.ToInt32( fnJson.n );
		}
		
		/// <summary>
		///  1. ToJSONxxx function's fieldName is null, to json is null(origin -> safe), return default value
		/// <summary>
		/// for JSON type convert to long
		/// </summary>
		public static long ToJSONLong( this JSONObject json, string fieldName, long defaultValue )
		{ 
			if ( json == null )
				return defaultValue;
				
			var fnJson = json.GetField( fieldName );
			if ( fnJson == null )
				return defaultValue;
			
			if ( !string.IsNullOrEmpty( fnJson.str ) )
				return System.Convert.ToInt64( fnJson.str );

			// The number path goes through a float, so large IDs lose precision: beyond 2^24 not
			// every integer survives the round trip.
			return System.Convert.ToInt64( fnJson.n );
		}
			
		/// <summary>
		///  1. JSONStringObject function's fieldName is null, to json is null(origin -> safe), return default value
		/// <summary>
		/// for JSON type convert to String
		/// </summary>
		public static string ToJSONString( this JSONObject json, string fieldName, string defaultValue )
		{
			if ( json == null )
				return defaultValue;

			var fnJson = json.GetField( fieldName );
			if ( fnJson == null )
				return defaultValue;
			
			// An empty or missing string falls back to the number's text, so a field holding ""
			// comes back as "0".
			return ( string.IsNullOrEmpty( fnJson.str ) ) ? fnJson.n.ToString() : fnJson.str;
		}
		
		/// <summary>
		///  1. JSONStringObject function's fieldName is null, to json is null(origin -> safe), return default value
		/// <summary>
		/// for JSON type convert to String
		/// </summary>
		public static string ToJSONStringFromStr( this JSONObject json, string fieldName, string defaultValue )
		{
			if ( json == null )
				return defaultValue;

			var fnJson = json.GetField( fieldName );
			if ( fnJson == null )
				return defaultValue;
			
			// Unlike ToJSONString, this never uses the number; a numeric field yields an empty
			// string.
			return fnJson.str == null ? string.Empty : fnJson.str;
		}

		/// <summary>
		/// for JSON type convert to boolean
		/// </summary>
		public static bool OwnToJSONBool( this JSONObject json, bool defaultValue  )
		{ 
			var ownJson = json;
			if ( ownJson == null )
				return defaultValue;
			
			// Unlike ToJSONBool, only exactly 1 counts here, so 2 reads as false.
			if ( ownJson.n == 1.0f )
				return true;
			if ( ownJson.str == "1" )
				return true;
			if ( ownJson.b == true )
				return true;
			
			return false;
		}
			
		/// <summary>
		///  2. if json is null, return default value( because origin is dangerous )
		/// <summary>
		/// for JSON type convert to int
		/// </summary>
		public static int OwnToJSONInt( this JSONObject json, int defaultValue )
		{ 
			var ownJson = json;
			if ( ownJson == null )
				return defaultValue;
			
			if ( !string.IsNullOrEmpty( ownJson.str ) )
				return System.Convert.ToInt32( ownJson.str );
			
			return System.Convert.ToInt32( ownJson.n );
		}

		/// <summary>
		///  2. if json is null, return default value( because origin is dangerous )
		/// <summary>
		/// for JSON type convert to long
		/// </summary>
		public static long OwnToJSONLong( this JSONObject json, long defaultValue )
		{ 
			var ownJson = json;
			if ( ownJson == null )
				return defaultValue;
			
			if ( !string.IsNullOrEmpty( ownJson.str ) )
				return System.Convert.ToInt64( ownJson.str );
			
			return System.Convert.ToInt64( ownJson.n );
		}
			
		/// <summary>
		///  1. JSONStringObject function's fieldName is null, to json is null(origin -> safe), return default value
		/// <summary>
		/// for JSON type convert to String
		/// </summary>
		public static string OwnToJSONString( this JSONObject json, string defaultValue )
		{
			var ownJson = json;
			if ( ownJson == null )
				return defaultValue;
			
			// May return null when the element is not a string, even though a default was given.
			return ownJson.str;
		}

		/// <summary>
		///  JSON type convert to List<int>
		/// </summary>
		public static List<int> ToJSONIntList( this JSONObject json, string fieldName )
		{
			// An absent field gives an empty list, but a null json throws here because GetField is
			// called on it directly.
			List<int> intList = new List<int>();
			
			JSONObject fieldNameJson = json.GetField( fieldName );
			
			// Uses JSONObject's implicit bool conversion to skip a missing field.
			if ( fieldNameJson )
			{
				foreach ( var data in fieldNameJson.list )
					intList.Add( OwnToJSONInt( data, 0 ) );
			}
			
			return intList;
		}
		
		/// <summary>
		///  JSON type convert to List<string>
		/// </summary>
		public static List<string> ToJSONStringList( this JSONObject json, string fieldName )
		{
			List<string> intList = new List<string>();
			
			JSONObject fieldNameJson = json.GetField( fieldName );
			
			if ( fieldNameJson )
			{
				foreach ( var data in fieldNameJson.list )
					intList.Add( OwnToJSONString( data, string.Empty ) );
			}
			
			return intList;
		}
		
		/// <summary>
		///  JSON type convert to List<bool>
		/// </summary>
		public static List<bool> ToJSONBoolList( this JSONObject json, string fieldName )
		{
			List<bool> intList = new List<bool>();
			
			JSONObject fieldNameJson = json.GetField( fieldName );
			
			if ( fieldNameJson )
			{
				foreach ( var data in fieldNameJson.list )
					intList.Add( OwnToJSONBool( data, false ) );
			}
			
			return intList;
		}
	}
}
