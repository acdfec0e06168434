/*
 * Thin wrapper that reads and writes the fill amount of the Image on the same GameObject, cached
 * in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fill : MonoBehaviour
{
    private Image image = null;

    private void Awake()
    {
        image = GetComponent<Image>();
    }

    public float GetFillAmount()
    {
        return image.fillAmount;
    }

    public void SetFillAmount(float newFillAmount)
    {
        image.fillAmount = newFillAmount;
    }
}
