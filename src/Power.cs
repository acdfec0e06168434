/*
 * Base class for networked power pickups. Commands that any client may call run on the server and
 * fan out to ClientRpcs, so every client hides the pickup, parents it to the grabbing identity and
 * plays its sounds. Throwing shows it again just above the thrower and unparents it. PowerSpawner
 * ages each power through UpdateLife and destroys it through RemoveFromListAndDelete. The
 * isGrabbed flag links grabbing, the lifetime countdown and the tooltip.
 */
using Mirror;
using UnityEngine;
using UnityEngine.Events;

public abstract class Power : NetworkBehaviour
{
    public PowerType PowerType { get; internal set; }
    public GameObject powerEffect;
    public GameObject tooltipUI;

    /// <summary>
    /// remaining_life_time drops in UpdateLife, and PowerSpawner removes the power once it reaches
    /// 0 or less, so a power left at 0 is removed on the spawner's first pass.
    /// </summary>
    [HideInInspector] public float LIFE_TIME = 0;
    [HideInInspector] public float remaining_life_time = 0;

    [HideInInspector] public float POWER_DURATION = 0;
    [HideInInspector] public float remaining_power_duration = 0;

    /// <summary>
    /// A plain field written only inside ClientRpc bodies; CmdGrab reads it to refuse a second
    /// grab.
    /// </summary>
    [HideInInspector] public bool isGrabbed = false;

    /// <summary>
    /// Filled in Awake, so subclasses that override Awake must call base.Awake before any sound
    /// plays.
    /// </summary>
    [HideInInspector] public AudioSource powerSound;
    public AudioClip onGrabPower_clip, onUsePower_clip, onConsumedPower_clip;

    public virtual void Awake()
    {
        powerSound = GetComponent<AudioSource>();
    }

    public abstract void Start();

    [Command(requiresAuthority = false)]
    public virtual void CmdUsePower(NetworkIdentity identity)
    {
        CltOnUsePower();
    }

    [ClientRpc]
    public virtual void CltOnUsePower()
    {
        powerSound.clip = onUsePower_clip;
        powerSound.Play();
    }

    /// <summary>
    /// The grab is refused if the power is already held or if the sending connection's player is
    /// not the identity passed in, so a client can only grab for itself. The RPCs then parent,
    /// hide, and mark it grabbed in that order.
    /// </summary>
    [Command(requiresAuthority = false)]
    public virtual void CmdGrab(NetworkIdentity identity, NetworkConnectionToClient sender = null)
    {
        if (isGrabbed || (sender != null && sender.identity != identity)) return;
        CheckOwner(identity);
        CltFollowCommander(identity);
        CltDisable();
        CltOnGrabPower();
    }

    /// <summary>
    /// Only logs when the object has an owning client connection.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CheckOwner(NetworkIdentity identity)
    {
        if (netIdentity.connectionToClient != null)
        {
            Debug.Log("has owner");
        }
    }

    [ClientRpc]
    public virtual void CltDisable()
    {
        GetComponent<MeshRenderer>().enabled = false;
        // EmissionModule is a struct, but it refers to the live particle system, so setting
        // enabled on this local copy still stops emission.
        ParticleSystem.EmissionModule powerEffectEmission = powerEffect.GetComponent<ParticleSystem>().emission;
        powerEffectEmission.enabled = false;
    }

    [ClientRpc]
    public virtual void CltFollowCommander(NetworkIdentity identity)
    {
        transform.SetParent(identity.transform);
    }

    /// <summary>
    /// Also hides any tooltip that OnTriggerEnter showed before the grab.
    /// </summary>
    [ClientRpc]
    public void CltOnGrabPower()
    {
        isGrabbed = true;
        powerSound.clip = onGrabPower_clip;
        powerSound.Play();

        if (tooltipUI.activeSelf == true)
            tooltipUI.SetActive(false);
    }

    /// <summary>
    /// The thrower at (3, 0, 4) drops the power at (3, 0.5, 4). It is placed while still parented;
    /// SetParent(null) keeps world position, so it stays there.
    /// </summary>
    [Command(requiresAuthority = false)]
    public virtual void CmdThrow(NetworkIdentity identity)
    {
        CltTEnableAt(identity.transform.position + new Vector3(0, 0.5f, 0));
        TellClientsThatThisUnFollowCommander();
    }

    [ClientRpc]
    public virtual void CltTEnableAt(Vector3 position)
    {
        GetComponent<MeshRenderer>().enabled = true;
        ParticleSystem.EmissionModule powerEffectEmission = powerEffect.GetComponent<ParticleSystem>().emission;
        powerEffectEmission.enabled = true;

        gameObject.transform.position = position;
    }

    [ClientRpc]
    public virtual void TellClientsThatThisUnFollowCommander()
    {
        transform.SetParent(null);
        isGrabbed = false;
    }

    /// <summary>
    /// Unlike the other commands, this one needs the caller to have authority over the object.
    /// </summary>
    [Command]
    public virtual void CmdAutoDestroy()
    {
        SrvDestroy();
    }

    [Server]
    public virtual void SrvDestroy()
    {
        PowerSpawner.Instance.RemoveFromListAndDelete(this);
    }

    /// <summary>
    /// Called each server frame by PowerSpawner. Life runs out only while the power lies unheld.
    /// </summary>
    public virtual void UpdateLife()
    {
        if (!isGrabbed)
        {
            remaining_life_time -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Any collider entering shows the tooltip unless the power is held; leaving always hides it.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!isGrabbed)
            tooltipUI.SetActive(true);
    }

    private void OnTriggerExit(Collider other)
    {
        tooltipUI.SetActive(false);
    }

    private Slot associatedSlot;

    public void SetAssociatedSlot(Slot powerSlot)
    {
        associatedSlot = powerSlot;
    }
    
    public Slot GetAssociatedSlot()
    {
        // Returns null when no slot has been set.
        if (associatedSlot != null)
            return associatedSlot;
        else
            return null;
    }
}
