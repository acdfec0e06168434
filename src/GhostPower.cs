/*
 * Gives a player a timed effect on their character's skinned mesh. Using the power asks the server
 * to set the first entry of the player's skinned-mesh renderer state to false. A coroutine then
 * counts the five-second duration down on the UI slot. Afterwards the entry is set back to true
 * and the slot and player are released from the power. A consumed sound then plays, and the object
 * destroys itself once the sound finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class GhostPower : Power
{
    public override void Awake()
    {
        base.Awake();
        LIFE_TIME = 10;
        POWER_DURATION = 5f;
        remaining_life_time = LIFE_TIME;
        remaining_power_duration = POWER_DURATION;
    }

    public override void Start()
    {
        this.PowerType = PowerType.Ghost;
        
    }

    public override void CmdUsePower(NetworkIdentity identity)
    {
        base.CmdUsePower(identity);

        MyPlayerUI ui = identity.GetComponent<PlayerController>().playerUI;
        PlayerController ctrl = identity.GetComponent<PlayerController>();
        CmdDisableSkinnedMesh(ctrl);
        StartCoroutine(ShowPlayer(ui, ctrl));
    }

    private IEnumerator ShowPlayer(MyPlayerUI playerUI, PlayerController playerController)
    {
        while (remaining_power_duration > 0)
        {
            playerUI.OnUsePower(this, (remaining_power_duration -= Time.deltaTime) / POWER_DURATION);
            yield return null;
        }
       
        CmdEnableSkinnedMesh(playerController);

        Debug.Log(PowerType + "consumed");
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

    /// <summary>
    /// requiresAuthority = false lets any client invoke these commands, not only the object's
    /// owner. The state change itself runs on the server.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdDisableSkinnedMesh(PlayerController playerController)
    {
        playerController.skinnedMeshRendererState[0] = false;
    }

    [Command(requiresAuthority = false)]
    public void CmdEnableSkinnedMesh(PlayerController playerController)
    {
        playerController.skinnedMeshRendererState[0] = true;
    }
}
