using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A function call via serializable data. Supports any function statically callable and requiring 0..N mixed-type parameters.
/// </summary>
[Serializable]
public class SerializedFunctionCall{
	[SerializeField]
	GameObject target;

	[SerializeField]
	string classNameForStatic;

	[SerializeField]
	string name;

	[SerializeField]
	SerializedParameter[] parameters;

	/// <summary>
	/// These arrays are built once on first use and are not rebuilt if the parameters change
	/// afterwards.
	/// </summary>
	object[] _functionParameters;
	Type[] _functionParameterTypes;
	Type[] _functionValueTypes;

	bool IsStatic { get { return !string.IsNullOrEmpty(classNameForStatic); } }
	object[] FunctionParameters {
		get {
			if(_functionParameters == null) {
				_functionParameters = new object[parameters.Length];
				for(int i=0;i<parameters.Length;i++) {
					_functionParameters[i] = parameters[i].Value;
				}
			}
			return _functionParameters;
		}
	}
	Type[] FunctionParameterTypes {
		get {
			if(_functionParameterTypes == null) {
				_functionParameterTypes = new Type[parameters.Length];
				for(int i=0;i<parameters.Length;i++) {
					_functionParameterTypes[i] = parameters[i].ParamType;
				}
			}
			return _functionParameterTypes;
		}
	}

	// TypeInformation from the boxed parameters
	Type[] FunctionValueTypes {
		get {
			if(_functionValueTypes == null) {
				var pvalues = FunctionParameters;
				_functionValueTypes = new Type[pvalues.Length];
				for(int i=0;i<_functionValueTypes.Length;i++) {
					// A null value, such as an enum or object parameter, uses its declared type
					// from the tag so the method lookup still has a type for that slot.
					_functionValueTypes[i] = pvalues[i] == null ? FunctionParameterTypes[i] : pvalues[i].GetType();
				}
			}
			return _functionValueTypes;
		}
	}

	/// <summary>
	/// Calls the function using Type information from the serlialized parameters, rather than their boxed values.
	/// This avoids unnecessary downcasting from values in the serialized parameter series.
	/// 
	/// UnityEvents currently do this using polymorphic signatures, but their PersistentCalls are assumed to be all UnityEngine.Objects.
	/// Non-UnityEngine.Object serialization is a little novel in the current Unity3d version. However, this may become the mainline approach towards serialization
	/// moving forward.
	/// 
	/// If all parameters are UnityEngine.Objects, this also presents an option for calling the function on a MonoBehavior using SendMessage. So, typically we expect the first parameter to
	/// be the target, however, the target may also be set explicitly via the target property.
	/// </summary>
	/// <param name="target">Target, typically the first parameter of the function call.</param>
	/// <param name="no_warn">If set to <c>true</c> no_warn.</param>
	public bool Call(object target, bool no_warn = false)
	{
		// A serialized target always overrides the target passed in.
		if (this.target != null)
		{
			target = this.target;
		}

		Func<object, Type, BindingFlags, bool> dispatch = (_target, t, bindings) =>
		{
			// The method is matched by name and exact value types, so an int argument will not
			// match a float or long parameter.
			var mi = t.GetMethod(name, bindings, null, FunctionValueTypes, null);
			if (mi != null){
				mi.Invoke(_target, FunctionParameters);
				return true;
			}
			return false;
		};

		if (IsStatic){
			// The class is looked up only in the assembly that holds this type; if it is not
			// found, target becomes null and the static branch fails on it.
			target = GetType().Assembly.GetType(classNameForStatic);
		}

		var r = false;

		if (target as GameObject != null){
			var components = (target as GameObject).GetComponents<Component>();
			foreach (var item in components){
				// Every component on the GameObject that has a matching method is called, and the
				// result is true if at least one call is made.
				r |= dispatch(item, item.GetType(), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			}
		}else if (IsStatic){
			r |= dispatch(null, (Type)target, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
		} else{
			r |= dispatch(target, target.GetType(), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		}

		return r;
	}
}
