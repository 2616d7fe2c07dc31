/*
 * Sets a carousel layout's left and right padding to half the spare width between the viewport and
 * one child, so an end item can sit centred in the viewport. It runs every frame, in the editor
 * too.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AbstractCarouselLayoutGroup))]
[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class CarouselLayoutGroupAutoPadder : MonoBehaviour {

    protected AbstractCarouselLayoutGroup carouselLayoutGroup;

    [SerializeField]
    protected RectTransform viewport;

    [SerializeField]
    protected RectTransform child;

    [SerializeField]
    protected float childSize;

    [ContextMenu("Update")]
    void Update () {

        if (carouselLayoutGroup == null)
            carouselLayoutGroup = GetComponent<AbstractCarouselLayoutGroup>();

        // Example: a viewport 1000 wide and a child 300 wide give 350 on each side. childSize is
        // used when no child is set.
        var padding = Mathf.Abs((viewport.rect.width - (child == null ? childSize : child.rect.width))/2);

        carouselLayoutGroup.padding.left =  (int)padding;
        carouselLayoutGroup.padding.right = (int)padding;
    }
}
