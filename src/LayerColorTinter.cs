/*
 * Tints each Image and SpriteRenderer found under this object's children with one color, in edit
 * mode as well as play mode. Start gathers them once, and Update then writes color to every
 * gathered one each frame, overriding any color they set themselves.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LayerColorTinter : MonoBehaviour
{
    List<SpriteRenderer> renderers = new List<SpriteRenderer>();
    List<Image> images = new List<Image>();
    public Color color;
    void Start()
    {
        // Only direct children are walked, so components on this object itself are skipped, and
        // children added after Start are never tinted.
        foreach(Transform child in transform)
        {
            Image[] childImages = child.GetComponentsInChildren<Image>();
            foreach(Image img in childImages)
            {
                images.Add(img);
            }

            SpriteRenderer[] spriteRenderers = child.GetComponentsInChildren<SpriteRenderer>();
            foreach(SpriteRenderer spriteRenderer in spriteRenderers)
            {
                renderers.Add(spriteRenderer);
            }
        }
    }
    void Update()
    {
        foreach(Image img in images)
        {
            img.color = color;
        }

        foreach(SpriteRenderer renderer in renderers)
        {
            renderer.color = color;
        }
    }
}
