/*
 * Toggles an Image between fully transparent and the colour it had at Awake. The image counts as
 * highlighted whenever its colour is anything other than clear.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Highlight : MonoBehaviour
{
    private Image image = null;
    private Color initialColor;

    private void Awake()
    {
        image = GetComponent<Image>();
        initialColor = image.color;
    }

    public bool isHighlightImageActive()
    {
        if (image.color != Color.clear)
        {
            return true;
        }
        else
            return false;
    }

    public void DeHighlight()
    {
        image.color = Color.clear;
    }

    public void ReHighlight()
    {
        image.color = initialColor;
    }
}
