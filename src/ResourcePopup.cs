/*
 * Loads popup prefabs through the canvas manager and returns their component of type T, optionally
 * opening them with the popup's automatic effect. The static methods find the path through a
 * public static ResourcePath property on T, as the popup classes here declare it. The instance
 * methods use the serialized resx path instead. Each loader also hands back the GenericPopup it
 * loaded.
 */
using System;
using System.Reflection;
using UnityEngine;


[Serializable]
public class ResourcePopup
{
    [SerializeField, ResourcePath] private string resx = string.Empty;

    // STATIC Load and OpenPopup
    public static T StaticLoadAndOpenPopup<T>() where T : MonoBehaviour
    {
        // The nav analytics action begins only when T carries exactly one NavigationIDAttribute,
        // inherited ones not counted.
        object[] attributes = typeof(T).GetCustomAttributes(typeof(NavigationIDAttribute), false);
        if (attributes.Length == 1)
            Managers.Analytics.KAPI_BeginNavAction( (attributes[0] as NavigationIDAttribute).ID );

        GenericPopup genericPopup = null;

        T t = StaticLoadPopup<T>(out genericPopup);
        Managers.Canvas.OpenPopup(genericPopup, new PopupTransitionDefinition(genericPopup, new PopupEffectBase[] { genericPopup.AutomaticPopupEffect }));
        return t;
    }

    // STATIC Load
    public static T StaticLoadAndDontOpenPopup<T>() where T : MonoBehaviour
    {
        GenericPopup genericPopup = null;
        T t = StaticLoadPopup<T>(out genericPopup);
        return t;
    }

    public static T StaticLoadPopup<T>(out GenericPopup outGenericPopup) where T : MonoBehaviour
    {
        outGenericPopup = null;

        // T must declare a public static ResourcePath; without it prop is null and GetValue
        // throws.
        PropertyInfo prop = typeof(T).GetProperty("ResourcePath", BindingFlags.Static | BindingFlags.Public);
        string resx = prop.GetValue(null, null) as string;

        outGenericPopup = Managers.Canvas.LoadPopup(resx);

        T popup = null;
        // A failed load leaves both the result and outGenericPopup null.
        if (outGenericPopup != null)
        {
            popup = outGenericPopup.GetComponent<T>();
        }

        return popup;
    }
    // NONSTATIC Load and OpenPopup
    public T LoadAndOpenPopup<T>() where T : MonoBehaviour
    {
        GenericPopup genericPopup = null;

        T t = LoadPopup<T>(out genericPopup);
        Managers.Canvas.OpenPopup(genericPopup, new PopupTransitionDefinition(genericPopup, new PopupEffectBase[] { genericPopup.AutomaticPopupEffect } ));
        return t;
    }

    // NONSTATIC Load
    public T LoadPopup<T>(out GenericPopup outGenericPopup) where T : MonoBehaviour
    {
        outGenericPopup = null;

        // An empty path loads nothing, so both outputs stay null.
        if (!string.IsNullOrEmpty(resx))
        {
            outGenericPopup = Managers.Canvas.LoadPopup(resx);
        }

        T popup = null;
        if (outGenericPopup != null)
        {
            popup = outGenericPopup.GetComponent<T>();
        }

        return popup;
    }
}
