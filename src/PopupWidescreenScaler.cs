/*
 * Resizes a popup's RectTransform for LandscapeLeft, where its size is the original sizeDelta
 * scaled per axis by scaler. In any other orientation the original size is restored. The resize
 * reruns on Start and on every dimension change.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PopupWidescreenScaler : UIBehaviour
{
    protected RectTransform _rect;
    public RectTransform rectTransform
    {
        get
        {
            if (_rect == null)
            {
                _rect = GetComponent<RectTransform>();
                if (_rect != null)
                {
                    // The baseline is whatever sizeDelta the rect has on first access and is never
                    // refreshed. For example, (800, 600) with scaler (1.2, 1) becomes (960, 600).
                    originalSize = _rect.sizeDelta;
                }
            }
            return _rect;
        }
    }

    [SerializeField] protected Vector2 scaler = Vector2.one;
    protected Vector2 originalSize = default(Vector2);

    protected override void Start()
    {
        base.Start();
        if (rectTransform)
            UpdateSize();
    }

    protected override void OnRectTransformDimensionsChange()
    {
        if (rectTransform)
            UpdateSize();
    }

    protected void UpdateSize()
    {
        if ( Screen.orientation == ScreenOrientation.LandscapeLeft )
        {
            rectTransform.sizeDelta = Vector2.Scale(originalSize, scaler);
        }
        else
        {
            rectTransform.sizeDelta = originalSize;
        }
    }
}
