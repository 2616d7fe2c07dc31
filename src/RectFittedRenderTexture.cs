/*
 * Sizes a camera's render texture to a framing RectTransform once that rect has a usable size.
 * Every enable starts a coroutine that polls once per frame until the rect's local width and
 * height are both positive, then does the same for its world-space edges. It then passes the local
 * size, truncated to whole numbers, to the CameraBoundRenderTexture. In play mode a gizmo marks
 * the four world corners.
 */
using System.Collections;
using UnityEngine;


public class RectFittedRenderTexture : MonoBehaviour
{
    #region Serialized Fields

    /// <summary>
    /// Camera into which we plug the RenderTexture.
    /// </summary>
    [SerializeField, Tooltip("Camera into which we plug the RenderTexture.")]
    CameraBoundRenderTexture _cameraBoundRenderTexture = null;

    /// <summary>
    /// Widget that defines the border for sizing the RenderTexture.
    /// </summary>
    [Tooltip("Widget that defines the border for sizing the RenderTexture.")]
    [SerializeField]
    RectTransform _rectTransformRenderTextureFraming = null;
    #endregion

    #region Fields

    /// <summary>
    /// Holds the running sizing coroutine and is reset to null when it completes.
    /// </summary>
    private Coroutine _initializeRenderTextureCoroutine = null;

    #endregion

    #region MonoBehaviour

    void OnEnable()
    {
        InitializeRenderTexture();
    }

    [ContextMenu("InitializeRenderTexture")]
    private void InitializeRenderTexture()
    {
        _initializeRenderTextureCoroutine = StartCoroutine(InitializeRenderTexture_Coroutine());
    }

    private IEnumerator InitializeRenderTexture_Coroutine()
    {
        //cache rect corners
        Vector3[] corners = new Vector3[4];

        //check for such a thing as sane rect dimensions
        float rectWidth = 0;
        float rectHeight = 0;
        // The rect is read before each yield, so at least one frame passes and the size used is
        // the one from the last pass.
        do
        {
            rectWidth = _rectTransformRenderTextureFraming.rect.width;
            rectHeight = _rectTransformRenderTextureFraming.rect.height;

            yield return null;
        }
        while(rectWidth <= 0 || rectHeight <= 0);


        //check for such a thing as sane world-dimensions
        float worldHeight = 0;
        float worldWidth = 0;
        do
        {
            _rectTransformRenderTextureFraming.GetWorldCorners(corners);

            Vector3 bl = corners[0];
            Vector3 tl = corners[1];
            Vector3 tr = corners[2];
            Vector3 br = corners[3];

            // GetWorldCorners returns bottom-left, top-left, top-right and bottom-right, so the
            // top edge gives the width and the left edge the height, each divided by local scale.
            // For example, a 4-unit top edge at scale 2 gives 2. These values only gate the wait.
            worldWidth = (tr - tl).magnitude / transform.localScale.x;
            worldHeight = (tl - bl).magnitude / transform.localScale.y;

            yield return null;
        }
        while(worldWidth <= 0 || worldHeight <= 0);

        // Example: a 300.7 by 200.2 rect yields a 300 by 200 texture.
        _cameraBoundRenderTexture.InitializeRenderTexture((int)rectWidth, (int)rectHeight);

        _initializeRenderTextureCoroutine = null;

    }


    void OnDrawGizmos()
    {
        //MUST BE PLAY MODE to get valid world corners
        if(Application.isPlaying)
        {
            //cache rect corners
            Vector3[] corners = new Vector3[4];
            _rectTransformRenderTextureFraming.GetWorldCorners(corners);

            // Corner shades run from black at bottom-left to white at bottom-right, showing the
            // corner order.
            Gizmos.color = Color.Lerp(Color.black, Color.white, 0f);
            Gizmos.DrawWireSphere(corners[0], 1f);

            Gizmos.color = Color.Lerp(Color.black, Color.white, .33f);
            Gizmos.DrawWireSphere(corners[1], 1f);

            Gizmos.color = Color.Lerp(Color.black, Color.white, .66f);
            Gizmos.DrawWireSphere(corners[2], 1f);

            Gizmos.color = Color.Lerp(Color.black, Color.white, 1f);
            Gizmos.DrawWireSphere(corners[3], 1f);
        }

    }
    #endregion

}
