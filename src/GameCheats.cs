/*
 * Builds a debug panel of cheat switches at runtime by reflection. On Start, each property of this
 * class marked with the private ToggleField marker gets a cloned Toggle, and each EnumField
 * property gets a cloned Dropdown. The clones sit beside their template and are wired so that UI
 * changes write straight back through the property setter, after which the templates are hidden.
 * The remaining public methods and properties are standalone debug actions and flags, such as
 * frame-rate capping, tutorial and reset switches, PlayerPrefs wiping and logging of loaded
 * textures and meshes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;


public class GameCheats : MonoBehaviour
{
	/// <summary>
	/// Getter-only and fixed at false; it carries no marker attribute, so SetupTweakables creates
	/// no toggle for it.
	/// </summary>
	public static bool FillSkills
	{
		get
		{
			return false;
		}
	}
	
	public static bool FillHealth
	{
		get
		{
			return false;
		}
	}

    /// <summary>
    /// Frame rate applied by SimulatePoorFramerate when switched on.
    /// </summary>
    private const int kPoorFramerateTarget = 3;

    [SerializeField] private Toggle toggleTemplate;
    [SerializeField] private Dropdown dropdownTemplate;

    void Start()
    {
        SetupTweakables();
    }

    private void SetupTweakables()
    {
        // Static and non-public properties are scanned too; for a static one, the this argument
        // passed to GetValue and SetValue is ignored.
        PropertyInfo[] properties = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        for (int i = 0; i < properties.Length; i++)
        {
            // Exactly one marker is required, looked up on the property itself only (inherit is
            // false); a ToggleField property must be bool, or the cast below throws.
            if (properties[i].GetCustomAttributes(typeof(ToggleFieldAttribute), false).Length == 1)
            {
                PropertyInfo property = properties[i];
                Toggle toggle = Instantiate(toggleTemplate);
                toggle.transform.SetParent(toggleTemplate.transform.parent);
                toggle.transform.localScale = Vector3.one;
                toggle.GetComponentInChildren<Text>().text = property.Name;
                // isOn is set before the new event is attached, so this initial assignment cannot
                // call back into the property setter.
                toggle.isOn = (bool)property.GetValue(this, null);
                // Replacing the whole event drops any listeners cloned from the template, leaving
                // only the setter call.
                Toggle.ToggleEvent onValueChangedEvent = new Toggle.ToggleEvent();
                onValueChangedEvent.AddListener((Boolean x) =>
                {
                    property.SetValue(this, x, null);
                });
                toggle.onValueChanged = onValueChangedEvent;
            }
            else if (properties[i].GetCustomAttributes(typeof(EnumFieldAttribute), false).Length == 1)
            {
                PropertyInfo property = properties[i];
                Dropdown dropdown = Instantiate(dropdownTemplate);
                dropdown.transform.SetParent(dropdownTemplate.transform.parent);
                dropdown.transform.localScale = Vector3.one;
                dropdown.ClearOptions();
                dropdown.AddOptions(new List<String>(Enum.GetNames(property.PropertyType)));
                // The unboxing cast requires the enum's underlying type to be int.
                dropdown.value = GetEnumIndexForValue(property.PropertyType, (int)property.GetValue(this, null));
                Dropdown.DropdownEvent onValueChangedEvent = new Dropdown.DropdownEvent();
                onValueChangedEvent.AddListener((int x) =>
                {
                    // GetValues lists values in the same order as GetNames above, so option x maps
                    // to value x; for enum {A=0, B=5, C=9}, picking index 1 sets B.
                    property.SetValue(this, Enum.GetValues(property.PropertyType).GetValue(x), null);
                });
                dropdown.onValueChanged = onValueChangedEvent;
            }
        }

        // The clones were made from active templates, so they stay visible while the templates are
        // hidden.
        toggleTemplate.gameObject.SetActive(false);
        dropdownTemplate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Maps an enum value to its option index, e.g. 5 in {A=0, B=5, C=9} gives 1; a value with no
    /// named member falls back to 0.
    /// </summary>
    private int GetEnumIndexForValue(Type enumType, int value)
    {
        Array enumValues = Enum.GetValues(enumType);
        for (int i = 0; i < enumValues.Length; i++)
        {
            if ((int)enumValues.GetValue(i) == value)
            {
                return i;
            }
        }
        return 0;
    }

    
    [ToggleField]
    public bool SimulatePoorFramerate
    {
        get { return Application.targetFrameRate > -1 && Application.targetFrameRate < kPoorFramerateTarget; }
        // Setting true caps rendering at kPoorFramerateTarget; false restores -1, the platform
        // default.
        set
        {
            if (value)
            {
                Application.targetFrameRate = kPoorFramerateTarget;
            }
            else
            {
                Application.targetFrameRate = -1;
            }
        }
    }
    
    [ToggleField]
    public bool DisableTutorials
    {
        get { return TutorialManager.disableTutorials; }
        set
        {
            TutorialManager.disableTutorials.Value = value;

            // Turning the flag on also stops tutorials through the manager when one exists;
            // turning it off only clears the flag.
            if (value && Managers.Tutorial != null)
            {
                Managers.Tutorial.DisableTutorials();
            }
        }
    }

    [ToggleField]
    public bool AllowFreeReset
    {
        get { return ResetBoatController.allowFreeReset; }
        set { ResetBoatController.allowFreeReset.Value = value; }
    }
    
    /// <summary>
    /// Clears every PlayerPrefs key and then calls Application.Quit, which does nothing in the
    /// editor.
    /// </summary>
    public void DeletePlayerPrefsAndRestart()
    {
        PlayerPrefs.DeleteAll();
        Application.Quit();
    }
    
    public void ReportTextures()
    {
        // FindObjectsOfTypeAll also returns assets and hidden objects, not just scene ones; the
        // list is sorted with culture-aware string.Compare and unnamed textures are logged as ???.
        Texture[] textures = Resources.FindObjectsOfTypeAll<Texture>();
        List<Texture> list = new List<Texture>(textures);
        list.Sort(delegate (Texture a, Texture b) { 
            return string.Compare(a.name, b.name); 
        });
        
        Debug.Log("Texture (" + list.Count + ")");
        int index = 0;
        foreach (Texture c in list)
        {
            Debug.Log(index++ + ")   " + (string.IsNullOrEmpty(c.name) ? "???" : c.name));
        }
    }
    
    public void ReportMeshes()
    {
        // Same report as ReportTextures but for meshes, except that empty names are logged blank.
        Mesh[] textures = Resources.FindObjectsOfTypeAll<Mesh>();
        List<Mesh> list = new List<Mesh>(textures);
        list.Sort(delegate (Mesh a, Mesh b) { 
            return string.Compare(a.name, b.name); 
        });
        
        Debug.Log("Meshes (" + list.Count + ")");
        int index = 0;
        foreach (Mesh c in list)
        {
            Debug.Log(index++ + ")   " + c.name);
        }
    }
    
    public void CopyBundlesFromStreamingAssetsToPersistentData()
    {
        AssetBundleManager.CopyBundlesFromStreamingAssetsToPersistentData();
    }
    
    private bool manualZoomEnabled;
    /// <summary>
    /// Plain flag with no marker attribute, so no UI control is generated for it.
    /// </summary>
    public bool ManualZoomEnabled
    {
        get { return manualZoomEnabled; }
        set { manualZoomEnabled = value; }
    }

    /// <summary>
    /// Marker attributes with no data; SetupTweakables only checks whether they are present.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    private class ToggleFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    private class EnumFieldAttribute : Attribute
    {
    }
}
