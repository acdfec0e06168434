/*
 * UI slot that drives child Highlight, Fill and Label components and remembers which Power
 * occupies it.
 */
using TMPro;
using UnityEngine;

public class Slot : MonoBehaviour
{
    private Highlight highlight;
    private Fill fill;
    private Label label;
    private Power owner;

    /// <summary>
    /// The children are looked up once here. Every method below assumes each was found.
    /// </summary>
    void Awake()
    {
        highlight = GetComponentInChildren<Highlight>();
        fill = GetComponentInChildren<Fill>();
        label = GetComponentInChildren<Label>();
    }

    /// <summary>
    /// True while a Power is stored. ClearOwner resets it.
    /// </summary>
    public bool HasOwner { get => owner != null; }

    public void SetOwner(Power newOwner)
    {
        owner = newOwner;
    }

    public Power GetOwner()
    {
        return owner;
    }

    public void ClearOwner()
    {
        owner = null;
    }

    public bool IsHighlighted { get => highlight.isHighlightImageActive(); }

    public void RemoveHighlight()
    {
        highlight.DeHighlight();
    }
    public void AddHighlight()
    {
        highlight.ReHighlight();
    }

    public float FillAmount { get => fill.GetFillAmount(); }

    public void SetFillAmount(float newFillAmount)
    {
        fill.SetFillAmount(newFillAmount);
    }

    public void SetLabel(string newLabel)
    {
        // The text component is taken from the label's own game object.
        label.GetComponent<TMP_Text>().text = newLabel;
    }

}
