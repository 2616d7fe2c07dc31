/*
 * Places an icon to the left and a text label to the right of their shared centre, with a gap
 * between them. Populate calls set the text and sprite and flag the layout as dirty. LateUpdate
 * then moves both elements horizontally from their measured widths. When only one of them is
 * usable, that one is centred alone.
 */
using DorvaDex;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Attach this to any game object that has a label in it to enable it to have an icon.
/// This script will automatically create a spacing.
/// </summary>
public class CenterIconLabel : MonoBehaviour
{
    [SerializeField]
    private Image Icon;

    [SerializeField]
    private TextMeshProUGUI Label;

    [SerializeField]
    private float Spacing = 5;

    /// <summary>
    /// Set by text changes, icon-name changes and OnEnable. LateUpdate repositions the elements
    /// while it is set.
    /// </summary>
    private bool _isDirty;

    /// <summary>
    /// An icon counts only when it is assigned, enabled and active. A disabled icon takes no width.
    /// </summary>
    private bool IsUsingIcon => Icon != null && Icon.enabled && Icon.gameObject.activeSelf;

    public void MarkDirty()
    {
        _isDirty = true;
    }

    public void OnEnable()
    {
        MarkDirty();
    }

    private void LateUpdate()
    {
        if (_isDirty)
        {
            UpdateSpacing();
        }
    }

    public void PopulateText(string text)
    {
        if (Label != null)
        {
            Label.text = text;
        }
        MarkDirty();
    }

    public void PopulateIcon(string iconName, int iconBundle)
    {
        if (Icon != null)
        {
            if (string.IsNullOrEmpty(iconName))
            {
                Icon.enabled = false;
            }
            else
            {
                // The sprite arrives in a callback, and an empty result disables the icon.
                AssetManager.Instance.LoadSprite(iconName, iconBundle, s =>
                {
                    Icon.sprite = s;
                    Icon.enabled = s != null;
                });
            }
        }
        MarkDirty();
    }

    /// <summary>
    /// Does not mark the layout as dirty. The Populate overloads call PopulateText first, which
    /// does.
    /// </summary>
    public void PopulateIcon(Sprite icon)
    {
        if (Icon != null)
        {
            Icon.enabled = icon != null;
            Icon.sprite = icon;
        }
    }

    public void Populate(string text)
    {
        PopulateText(text);
        // A null argument selects the Sprite overload, which hides the icon.
        PopulateIcon(null);
    }

    public void Populate(string text, Sprite icon)
    {
        PopulateText(text);
        PopulateIcon(icon);
    }

    public void Populate(string text, string iconName, int iconBundle = 0)
    {
        PopulateText(text);
        PopulateIcon(iconName, iconBundle);
    }

    [ContextMenu("Update Spacing")]
    private void UpdateSpacing()
    {
        Vector3 position = Vector3.zero;

        // Example: an icon 20 wide, a label 100 wide and spacing 5 give a total of 125. The icon
        // goes to x = -52 and the label to x = 12, each truncated toward zero by the int cast.
        if (Icon != null && Icon.gameObject.activeSelf && Label != null)
        {
            // forces text to generate the text immediately, which is important to know its width
            Label.ForceMeshUpdate();

            // An icon that is active but disabled counts as 0 wide, which leaves the label at
            // Spacing/2.
            float width_icon = IsUsingIcon ? Icon.rectTransform.rect.width : 0;
            float width_label = Label.bounds.size.x;
            float width_allElements = width_icon + width_label + Spacing;

            position = Icon.rectTransform.localPosition;
            position.x = (int)(-(width_allElements - width_icon) / 2);
            Icon.rectTransform.localPosition = position;

            position = Label.rectTransform.localPosition;
            position.x = (int)((width_allElements - width_label) / 2);
            Label.rectTransform.localPosition = position;
        }
        else if (Icon != null && Icon.gameObject.activeSelf)
        {
            position = Icon.rectTransform.localPosition;
            position.x = 0;
            Icon.rectTransform.localPosition = position;
        }
        else if (Label != null)
        {
            position = Label.rectTransform.localPosition;
            position.x = 0;
            Label.rectTransform.localPosition = position;
        }
    }
}
