/*
 * Gives a player a raised camera view for a limited time. Using the power lifts all three orbit
 * rigs of the player's free-look camera to a fixed height. A coroutine then counts the duration
 * down while updating the power's UI slot. When the countdown ends, the saved heights are restored
 * and the slot and player are released from the power. A consumed sound then plays, and the object
 * destroys itself once the sound stops.
 */
using Cinemachine;
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class BirdPower : Power
{
    private float topCameraRigInitialHeight;
    private float midCameraRigInitialHeight;
    private float bottomCameraRigInitialHeight;
    const float BIRD_HEIGHT = 35f;

    public override void Awake()
    {
        base.Awake();
        LIFE_TIME = 10f;
        POWER_DURATION = 5f;
        remaining_life_time = LIFE_TIME;
        remaining_power_duration = POWER_DURATION;
    }
    public override void Start()
    {
        this.PowerType = PowerType.Bird;
    }

    public override void CmdUsePower(NetworkIdentity identity)
    {
        base.CmdUsePower(identity);
        CinemachineFreeLook cineCamera = identity.GetComponent<PlayerController>().cinemachineFreeLookCamera;

        // These heights must be captured before the overwrite below, because RevertCameraToNormal
        // reads these fields to restore the rigs.
        topCameraRigInitialHeight = cineCamera.m_Orbits[0].m_Height;
        midCameraRigInitialHeight = cineCamera.m_Orbits[1].m_Height;
        bottomCameraRigInitialHeight = cineCamera.m_Orbits[2].m_Height;

        cineCamera.m_Orbits[0].m_Height = BIRD_HEIGHT;
        cineCamera.m_Orbits[1].m_Height = BIRD_HEIGHT;
        cineCamera.m_Orbits[2].m_Height = BIRD_HEIGHT;

        PlayerController ctrl = identity.GetComponent<PlayerController>();
        MyPlayerUI ui = identity.GetComponent<PlayerController>().playerUI;

        StartCoroutine(RevertCameraToNormal(cineCamera, ui, ctrl));
    }

    private IEnumerator RevertCameraToNormal(CinemachineFreeLook camera, MyPlayerUI playerUI, PlayerController playerController)
    {
        while (remaining_power_duration > 0)
        {
            // The duration is decremented before dividing, so the fraction sent to the UI falls
            // from just under 1 toward 0. For example, 2.5 s left of 5 gives 0.5.
            playerUI.OnUsePower(this, (remaining_power_duration -= Time.deltaTime) / POWER_DURATION);
            yield return null;
        }

        camera.m_Orbits[0].m_Height = topCameraRigInitialHeight;
        camera.m_Orbits[1].m_Height = midCameraRigInitialHeight;
        camera.m_Orbits[2].m_Height = bottomCameraRigInitialHeight;

        Debug.Log(PowerType + " consumed");
        GetAssociatedSlot().ClearOwner();
        SetAssociatedSlot(null);
        playerController.isUsingPower = false;
        playerController.RemoveFromList(this);

        powerSound.clip = onConsumedPower_clip;
        powerSound.Play();

        while (powerSound.isPlaying)
            yield return null;

        CmdAutoDestroy();
    }
}
