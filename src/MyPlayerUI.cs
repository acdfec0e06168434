/*
 * Drives a player's HUD, made up of power slots, life and run bars, and an end-of-game popup.
 * Grabbing a power binds it to the first slot whose fill is zero. Using a power shows the
 * remaining fraction as a fill and an n/100 label, and throwing it empties the slot. Start leaves
 * only the first slot highlighted, and ChangeSelection moves the highlight forward, wrapping to
 * the start. GetHighlighted returns the power in the highlighted slot, if there is one.
 */
using Mirror;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MyPlayerUI : NetworkBehaviour
{
    public List<Slot> powerSlots = null;

    public Image lifeBar = null;
    public float LifeValue { get => lifeBar.fillAmount; set { lifeBar.fillAmount = value; } }

    public Image runAbilityBar = null;
    public float RunAbilityValue { get => runAbilityBar.fillAmount; }

    [HideInInspector]
    public TMP_Text lifeBarText = null;

    [HideInInspector]
    public TMP_Text runAbilityBarText = null;

    AudioSource uiSound = null;
    public AudioClip onChangeSelection_clip = null;

    /// <summary>
    /// Drains the run bar by rate times frame time while it is above zero. For example, rate 0.5
    /// over 0.02 s removes 0.01.
    /// </summary>
    public void DecreaseRunAbilityValue(float dropRate, float deltaTime)
    {
        if (RunAbilityValue > 0)
            Mathf.Clamp(runAbilityBar.fillAmount -= dropRate * deltaTime, 0, 1);
    }
    /// <summary>
    /// Refills the run bar by rate times frame time while it is below full.
    /// </summary>
    public void IncreaseRunAbilityValue(float recoveryRate, float deltaTime)
    {
        if (RunAbilityValue < 1)
            Mathf.Clamp(runAbilityBar.fillAmount += recoveryRate * deltaTime, 0, 1);
    }
    private void Awake()
    {
        lifeBarText = lifeBar.GetComponentInChildren<TMP_Text>();
        runAbilityBarText = runAbilityBar.GetComponentInChildren<TMP_Text>();
        uiSound = GetComponent<AudioSource>();
    }

    private void Start()
    {
        for (int i = 0; i < powerSlots.Count; i++)
        {
            if (i != 0)
                powerSlots[i].RemoveHighlight();
        }

        // The popup's main-menu button stops the host through the shared network manager.
        mainMenuButton.onClick.AddListener(Mirror.NetworkManager.singleton.StopHost);
    }

    public void OnGrabPower(Power power)
    {
        Debug.Log(power.gameObject.name + "grabbed");
        // When no slot has zero fill, the grab is dropped silently and the power stays unbound.
        Slot emptySlot = GetFreePowerSlot();
        if (emptySlot != null)
        {
            power.SetAssociatedSlot(emptySlot);
            emptySlot.SetOwner(power);
            emptySlot.SetFillAmount(1);
            emptySlot.SetLabel(power.PowerType.ToString());
        }
    }

    public void OnThrowPower(Power power)
    {
        if (power != null)
        {
            Debug.Log(power.gameObject.name + "thrown");
            power.GetAssociatedSlot().SetFillAmount(0);
            power.GetAssociatedSlot().SetLabel("");
            power.GetAssociatedSlot().ClearOwner();
            power.SetAssociatedSlot(null);
        }
        else
        {
            Debug.Log("No Power to throw");
        }
    }

    public void OnUsePower(Power power, float currentFillAmount)
    {
        if (power != null)
        {
            // The cast truncates, so 0.456 becomes the label "45/100". At zero or below, the label
            // clears instead.
            power.GetAssociatedSlot().SetFillAmount(currentFillAmount);
            if (currentFillAmount > 0)
                power.GetAssociatedSlot().SetLabel(((int)(currentFillAmount * 100)).ToString() + "/100");
            else
                power.GetAssociatedSlot().SetLabel("");

        }
        else
        {
            Debug.Log("No Power to use");
        }
    }

    public Power GetHighlighted()
    {
        foreach (Slot slot in powerSlots)
        {
            if (slot != null)
            {
                // A highlighted but empty slot is skipped, so a null result means there is no
                // usable power.
                if (slot.IsHighlighted == true && slot.HasOwner)
                {
                    return slot.GetOwner();
                }
            }
        }
        return null;
    }

    Slot GetFreePowerSlot()
    {
        for (int i = 0; i < powerSlots.Count; i++)
        {
            // A slot's emptiness is judged by its fill amount, not by whether it has an owner.
            if (powerSlots[i].FillAmount == 0)
            {
                return powerSlots[i];
            }
        }
        return null;
    }

    public void ChangeSelection()
    {
        for (int i = 0; i < powerSlots.Count; i++)
        {
            if (powerSlots[i].IsHighlighted == true)
            {
                uiSound.clip = onChangeSelection_clip;
                uiSound.Play();

                powerSlots[i].RemoveHighlight();
                // With three slots, a highlight on slot 2 wraps to slot 0; otherwise it moves to i
                // + 1. The break stops the loop from moving the highlight again.
                if (i == powerSlots.Count - 1)
                {
                    powerSlots[0].AddHighlight();
                    break;
                }

                powerSlots[i + 1].AddHighlight();
                break;
            }
        }
    }

    public GameObject popUpPanel = null;
    public TMP_Text popUpMessage = null;
    public Button mainMenuButton = null; // from popup panel

    public void ShowPopUp(string message, bool activatePopUpButtons)
    {
        popUpPanel.SetActive(true);
        popUpMessage.text = message;
        ActivatePopUpButtons(activatePopUpButtons);
    }

    public void ActivatePopUpButtons(bool activate)
    {
        if (activate)
        {
            mainMenuButton.interactable = true;
        }
        if (!activate)
        {
            mainMenuButton.interactable = false;
        }
    }
}
