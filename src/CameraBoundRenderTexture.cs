/*
 * Creates a RenderTexture, points the camera's output at it and shows it through a RawImage,
 * enabling both so the camera's view appears inside the UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraBoundRenderTexture : MonoBehaviour
{
	[SerializeField]
	[Tooltip("Camera into which we plug the RenderTexture.")]
	Camera _cameraRenderTexture;

	[SerializeField]
	[Tooltip("Texture widget that'll be clipped properly by the panel.")]
	RawImage _rawImage;

	RenderTexture _renderTexture;

	public Camera TargetCamera
	{
		get
		{
			return _cameraRenderTexture;
		}
	}

	public RenderTexture RenderTexture
	{
		get
		{
			return _renderTexture;
		}
	}


	public void InitializeRenderTexture(int inWidth, int inHeight)
	{
		// The texture is created only on the first call, so later calls reuse it and ignore new
		// sizes.
		if (_renderTexture == null) {
			// 16-bit depth buffer.
			_renderTexture = new RenderTexture( Mathf.RoundToInt(inWidth), Mathf.RoundToInt(inHeight), 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default );
		}

		_cameraRenderTexture.targetTexture = _renderTexture;
		_cameraRenderTexture.enabled = true;

		_rawImage.texture = _renderTexture;
		_rawImage.enabled = true;
	}
}
