/*
 * Scrolls the texture of this object's Image material each frame. Offsets advance by speed/10 per
 * second, so a speed of 0.5 gives 0.05 per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageTextureScroller : MonoBehaviour
{
    private float _xOffset = 0;
    private float _yOffset = 0;
    public float horScrolling = 0.5f;
    public float vertScrolling = 0.5f;

    private void Start()
    {
    }

    private void Update()
    {
        _xOffset += Time.deltaTime * horScrolling / 10f;
        _yOffset += Time.deltaTime * vertScrolling / 10f;

        GetComponent<Image>().material.mainTextureOffset = new Vector2(_xOffset, _yOffset);
    }
}
