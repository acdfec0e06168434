/*
 * Models a player's flashlight. It counts as on when the child light's intensity equals 4 and is
 * switched off by setting it to 0. Its meshes can be shown or hidden, and it can test whether its
 * beam points at another player.
 */
using UnityEngine;

public class FlashLight : MonoBehaviour
{
    private int maxIntensity = 4;
    public bool isActivated { get => f_light.intensity == maxIntensity ? true : false; }
    public Light f_light = null;
    public float detectionRadius = 30.0f;
    private MeshRenderer[] meshRenderers = null;
    private float flashlightRange;
    private void Awake()
    {
        meshRenderers = GetComponentsInChildren<MeshRenderer>();
    }

    // Start is called before the first frame update
    void Start()
    {
        f_light = GetComponentInChildren<Light>();  
        flashlightRange = f_light.range;
    }
    
    public void TurnOn()
    {
        f_light.intensity = maxIntensity;
    }

    public void TurnOff()
    {
       f_light.intensity = 0;
    }

    public void Show(bool state)
    {
        foreach (MeshRenderer mr in meshRenderers)
        {
            mr.enabled = state;
        }
    }

    public bool ReachOpponent(Mirror.NetworkIdentity ourIdentity)
    {
        Debug.DrawRay(f_light.transform.position, f_light.transform.forward * 100.0f, Color.red);
        // The ray has unlimited range but only hits the "Player" layer, and only the nearest hit
        // is examined. A hit on the caller's own object therefore yields false, even if another
        // player stands behind it.
        if (Physics.Raycast(f_light.transform.position, f_light.transform.forward, out RaycastHit hitInfo, Mathf.Infinity, LayerMask.GetMask("Player")))
        {
            if (hitInfo.collider.gameObject.GetInstanceID() != ourIdentity.gameObject.GetInstanceID())
            {
                Debug.Log(hitInfo.collider.gameObject.name + " detected");
                return true;
            }
            else
                return false;
        }
        else
            return false;
    }
}
