/*
 * Draws one row of a runtime scene-hierarchy tree that mirrors a single Transform.
 * PerformanceDebugger creates rows for root objects and calls Initialize; expanding a row clones
 * the debugger's template once per child Transform and places those rows as siblings directly
 * below it, one indent level deeper. Clicking an unselected row raises OnHierarchyItemClicked,
 * which Initialize wires to the debugger's selection handler, while clicking the already-selected
 * row toggles expansion. Collapsing hides every descendant row recursively instead of destroying
 * it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;


public class HierarchyItem : MonoBehaviour
{
    [System.Serializable]
    public class OnClickHierarchyItemEvent : UnityEngine.Events.UnityEvent<HierarchyItem>
    {
    }

    [SerializeField]
    private TextMeshProUGUI objectName;
    [SerializeField]
    private RectTransform indentableRect;
    [SerializeField]
    private Image imageToggle;
    [SerializeField]
    private Sprite spriteExpanded;
    [SerializeField]
    private Sprite spriteCollapsed;

    public OnClickHierarchyItemEvent OnHierarchyItemClicked;

    private PerformanceDebugger perfDebug;

    private List<HierarchyItem> children = new List<HierarchyItem>();
    private Transform obj;
    private int _indentLevel;
    [SerializeField]
    private float indentSize = 6.0f;
    private bool expanded;

    public Transform Obj
    {
        get { return obj; }
    }

    private int indentLevel
    {
        get { return _indentLevel; }
        set
        {
            _indentLevel = value;
            // The offset is added to the current x, so setting it twice shifts twice; for a fresh
            // clone, level 2 with indentSize 6 moves it 12 units right of the template's x.
            indentableRect.anchoredPosition = new Vector2(indentableRect.anchoredPosition.x + (indentLevel * indentSize), indentableRect.anchoredPosition.y);
        }
    }

    private bool HasChildren
    {
        get { return obj != null && obj.childCount > 0; }
    }

    /// <summary>
    /// Must run before any click, since OnClickName reads perfDebug; the expand icon is shown only
    /// when the Transform has children.
    /// </summary>
    public void Initialize(PerformanceDebugger perfDebug, Transform obj)
    {
        this.obj = obj;
        this.perfDebug = perfDebug;
        objectName.text = this.obj.name;
        name = "HierarchyItem-" + this.obj.name;
        imageToggle.sprite = (expanded) ? spriteExpanded : spriteCollapsed;
        imageToggle.enabled = HasChildren;
        OnHierarchyItemClicked.AddListener(perfDebug.OnHierarchyItemChanged);
    }

    public void OnClickName()
    {
        // A first click selects the row; a second click on the same row expands or collapses it.
        if (perfDebug.Selected == this)
        {
            ToggleExpand();
        }
        else
        {
            OnHierarchyItemClicked.Invoke(this);
        }
    }

    void Update()
    {
        if (Obj)
        {
            // Grey marks an object inactive in the hierarchy; the color is written only when it
            // differs.
            Color goalColor = Obj.gameObject.activeInHierarchy ? Color.white : Color.grey;
            if (objectName.color != goalColor)
            {
                objectName.color = goalColor;
            }
        }
    }

    public void ToggleExpand()
    {
        if (!HasChildren)
        {
            return;
        }

        expanded = !expanded;

        imageToggle.sprite = (expanded) ? spriteExpanded : spriteCollapsed;

        if (expanded)
        {
            // Child rows are built on the first expand only; later expands just reshow them, so
            // Transforms added afterwards get no row until the hierarchy is rebuilt.
            if (children.Count == 0)
            {
                int siblingIndex = transform.GetSiblingIndex() + 1;
                // The template is briefly activated so its clones start active.
                perfDebug.HierarchyUITemplate.gameObject.SetActive(true);
                foreach (Transform child in obj)
                {
                    HierarchyItem child2 = Instantiate(perfDebug.HierarchyUITemplate);
                    child2.transform.SetParent(transform.parent, false);
                    // Incrementing siblingIndex keeps the child rows directly below this row, in
                    // Transform order.
                    child2.transform.SetSiblingIndex(siblingIndex++);
                    child2.Initialize(perfDebug, child);
                    child2.indentLevel = indentLevel + 1;
                    children.Add(child2);
                }
                perfDebug.HierarchyUITemplate.gameObject.SetActive(false);
            }
            else
            {
                ShowChildren(true);
            }
        }
        else
        {
            ShowChildren(false);
        }
    }

    /// <summary>
    /// Applies to all descendants, depth first, regardless of their own expanded state.
    /// </summary>
    private void ShowChildren(bool show)
    {
        for (int i = 0; i < children.Count; i++)
        {
            children[i].ShowChildren(show);
            children[i].gameObject.SetActive(show);
        }
    }
}
