using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
public class ManagerAttribute : Attribute
{
	/// <summary>
	/// Nullable so that an unset stage differs from stage 0.
	/// </summary>
	public int? InitStage;
	/// <summary>
	/// Used to specify custom behavior in the code generation. Supported arguments
	/// are as follows:
	///  - 'HIDDEN'   - Used only for defining an instance of a Manager's class
	///                    rather than a reference to the Manager's handler (e.g. EffectsManager
	///                    vs. EffectsManagerBehaviour).  If used, the Manager
	///                    must also hook up its own static, hidden instance to set
	///                    a reference instead of letting App.cs do it.
	///  - 'ONEWAY'   - Used only when accessing a Manager in one direction, e.g.
	///                    a lower level Manager accesses a higher level Manager but
	///                    not vice versa.
	/// </summary>
	public string CustomHookup;
	/// <summary>
	/// Attribute named arguments cannot be nullable, so usages set the stage through this property.
	/// Reading it gives 0 when unset.
	/// </summary>
	public int InitStageArg
	{
		set {
			InitStage = value;
		}
		get {
			return InitStage ?? 0;
		}
	}
}
