/*
 * Runs a runtime inspector that lists the scene's root Transforms as HierarchyItem rows and edits
 * the selected object. CreateHierarchy rebuilds the list from scratch and clears the selection.
 * Rows report clicks to OnHierarchyItemChanged, which stores the selection and fills the
 * inspector: the active toggle, the name label, and the light and camera panels, each shown only
 * when the object has that component. The Light_, Camera_ and GameObject_ handlers then write UI
 * changes back to the selected object.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;


public class PerformanceDebugger : MonoBehaviour
{
    /// <summary>
    /// Groups a panel with its control so the panel can be hidden when the selected object has no
    /// matching component.
    /// </summary>
    [System.Serializable]
    private struct LightProperties
    {
        [SerializeField]
        public RectTransform Parent;
        [SerializeField]
        public Dropdown ShadowTypeDropdown;
    }

    [System.Serializable]
    private struct CameraProperties
    {
        [SerializeField]
        public RectTransform Parent;
        [SerializeField]
        public Toggle Enabled;
    }

    [SerializeField]
    Toggle _toggleButtonGameObjectActiveSelf;
    [SerializeField]
    private HierarchyItem hierarchyUITemplate;
    [SerializeField]
    private RectTransform parentForHierarchyItems;

    [SerializeField]
    private GameObject hierarchyRoot;
    [SerializeField]
    private GameObject inspectorRoot;

    [SerializeField]
    private TextMeshProUGUI _textSelected;
    [SerializeField]
    LightProperties _lightProperties;
    [SerializeField]
    CameraProperties _cameraProperties;

    private HierarchyItem _selected;
    private List<Transform> rootObjects = new List<Transform>();

    public HierarchyItem HierarchyUITemplate
    {
        get { return hierarchyUITemplate; }
    }

    public HierarchyItem Selected
    {
        get { return _selected; }
    }

    public void CreateHierarchy()
    {
        rootObjects = new List<Transform>();
        // Roots are every Transform without a parent; FindObjectsOfType returns only active
        // objects, so inactive roots get no row.
        foreach (Transform t in FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
            {
                rootObjects.Add(t);
            }
        }

        // Old rows are destroyed but the template, which shares this parent, is kept; Destroy
        // takes effect at frame end, so iterating the children here is unaffected.
        foreach (Transform child in parentForHierarchyItems)
        {
            if (child.gameObject == hierarchyUITemplate.gameObject)
            {
                continue;
            }
            Destroy(child.gameObject);
        }

        // The template is active during cloning so the new rows start active.
        hierarchyUITemplate.gameObject.SetActive(true);
        for (int i = 0; i < rootObjects.Count; i++)
        {
            HierarchyItem hierarchyItem = Instantiate(hierarchyUITemplate);
            hierarchyItem.transform.SetParent(parentForHierarchyItems, false);
            hierarchyItem.Initialize(this, rootObjects[i]);
        }
        hierarchyUITemplate.gameObject.SetActive(false);

        // Each rebuild starts with nothing selected and the light and camera panels hidden.
        OnHierarchyItemChanged(null);
    }

    public void OnHierarchyItemChanged(HierarchyItem hierarchyItem)
    {
        // Clearing _selected before setting isOn means that if the toggle's change event reaches
        // GameObject_OnClickToggleActive, it finds no selection and leaves the object alone.
        _selected = null;
        _toggleButtonGameObjectActiveSelf.isOn = hierarchyItem != null ? hierarchyItem.Obj.gameObject.activeSelf : false;
        _selected = hierarchyItem;

        _textSelected.text = "Selected: " + ((_selected) ? _selected.Obj.name : string.Empty);

        Light light = (_selected != null) ? _selected.Obj.GetComponent<Light>() : null;
        // The Light converts to bool, so the panel is active only when one exists; activeSelf then
        // guards the read of light.
        _lightProperties.Parent.gameObject.SetActive(light);
        if (_lightProperties.Parent.gameObject.activeSelf)
        {
            // The dropdown index is the LightShadows value, so the options must follow None, Hard,
            // Soft.
            _lightProperties.ShadowTypeDropdown.value = (int)light.shadows;
        }

        Camera camera = (_selected != null) ? _selected.Obj.GetComponent<Camera>() : null;
        _cameraProperties.Parent.gameObject.SetActive(camera);
        if (_cameraProperties.Parent.gameObject.activeSelf)
        {
            _cameraProperties.Enabled.isOn = camera.enabled;
        }
    }

    public void ToggleHierarchy(bool inState)
    {
        // Closing only hides the panel; opening always rebuilds the list first.
        if (!inState)
        {
            gameObject.SetActive(false);
        }
        else
        {
            CreateHierarchy();
            gameObject.SetActive(true);
        }
    }

    public void General_OnClickRefreshHiearchy()
    {
        CreateHierarchy();
    }

    public void General_OnClickShowHideHierarchy()
    {
        // Both roots take the state flipped from hierarchyRoot, so they stay in step.
        bool state = !hierarchyRoot.activeSelf;
        hierarchyRoot.SetActive(state);
        inspectorRoot.SetActive(state);
    }

    public void GameObject_OnClickToggleActive()
    {
        if (_selected != null)
        {
            _selected.Obj.gameObject.SetActive(!_selected.Obj.gameObject.activeSelf);
        }
    }

    public void Light_OnChangeShadowType(int inShadowType)
    {
        if (_selected != null)
        {
            Light light = _selected.Obj.GetComponent<Light>();
            if (light)
            {
                // Inverse of the mapping in OnHierarchyItemChanged: index 2 gives
                // LightShadows.Soft.
                light.shadows = (LightShadows)inShadowType;
            }
        }
    }

    public void Camera_OnChangeValue()
    {
        if (_selected != null)
        {
            Camera camera = _selected.Obj.GetComponent<Camera>();
            if (camera)
            {
                // Reads the toggle's current state rather than a value passed by the event.
                camera.enabled = _cameraProperties.Enabled.isOn;
            }
        }
    }
}
