using UnityEngine;
using System.Collections.Generic;
using DorvaDex.Data;
using System.Collections.ObjectModel;

/// <summary>
/// Fills a root transform with copies of a template, one per data row, reusing earlier copies
/// instead of destroying them.
/// </summary>
public class DataList : MonoBehaviour {
    [SerializeField] protected Transform root;      //Where our IDataElements will live
    [SerializeField] protected Transform template;  //.prefab to populate our root transform
    [SerializeField] protected bool forwardDragElements; //Forward drag events on the elements to the parent ScrollRect, rather than have the elements consume the events. Typically used for a ScrollRect of itemDataElements.

    private List<IDataElement> elements = new List<IDataElement>();

    public ReadOnlyCollection<IDataElement> Elements {
        get {
            return elements.AsReadOnly();
        }
    }

    //Number of active elements
    public int Count {
        get {
            return elements.FindAll((element) => element.gameObject.activeSelf).Count;
        }
    }
    
    void Start () {
        // The template lives in the scene as a hidden prototype; only its clones are shown.
        template.gameObject.SetActive(false);
	}

    /// <summary>
    /// Editor default: elements go under this object unless another root is assigned.
    /// </summary>
    void Reset() {
        root = this.transform;
    }

    //Returns the IDataElement we set or add
    public IDataElement SetOrAddElement(int index, DataObject data) {
        IDataElement element = null;

        if (elements.Count > index) {
            element = elements[index];
        } else {
            Transform tr = GameObject.Instantiate(template, root) as Transform;
            tr.gameObject.SetActive(true);

            element = tr.gameObject.GetComponent<IDataElement>();
            elements.Add(element);

            if (forwardDragElements && element as MonoBehaviour != null) {
                UtilitiesUI.MakeForwardDragEvents(element as MonoBehaviour, true);
            }
        }

        // A template without an IDataElement component yields null here, and the clone still stays
        // in the scene.
        if (element == null) {
            return null;
        }
            
        element.gameObject.SetActive(true);
        element.Populate(data);

        return element;
    }

    /// <summary>
    /// Rows past the end of the data are hidden, not destroyed, so a later longer list reuses them,
    /// e.g. 5 elements and 3 rows leaves elements 3 and 4 inactive.
    /// </summary>
    public virtual void Populate<T>(ReadOnlyCollection<T> data) where T : DataObject {

        int i = 0;
        for (; i < data.Count; i++) {
            SetOrAddElement(i, data[i]);
        }

        for (; i < elements.Count; i++) {
            elements[i].gameObject.SetActive(false);
        }
    }

    public virtual void Populate<T>(List<T> data) where T : DataObject {

        int i = 0;
        for (; i < data.Count; i++) {
            SetOrAddElement(i, data[i]);
        }

        for (; i < elements.Count; i++) {
            elements[i].gameObject.SetActive(false);
        }
    }
}
