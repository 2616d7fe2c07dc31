/*
 * A LayoutElement with a serialized name, so that one element of a group can be switched on by
 * that name.
 */
using UnityEngine;
using UnityEngine.UI;




public class NamedLayoutElement : LayoutElement
{
    [SerializeField]
    private string uniqueName;
	
	
	//ENABLES 1 CHILD NAMED X (GIVE IT YOUR UNIQUE ID)
	public static void Enable(string name, NamedLayoutElement[] elements)
	{
	    // Every element is disabled, then the last one whose uniqueName matches exactly is
	    // enabled. With no match the first element is enabled, so the array must not be empty.
	    NamedLayoutElement toEnable = elements[0];
    
	    for (int i=0; i < elements.Length; i++)
        {
		    elements[i].enabled = false;
		    if(string.CompareOrdinal(name, elements[i].uniqueName) == 0)
            {
		        toEnable = elements[i];
		    }
		}
		toEnable.enabled = true;
    }

}
