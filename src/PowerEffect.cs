using UnityEngine;

public class PowerEffect : MonoBehaviour
{
    public GameObject powerParticle;
    // Start is called before the first frame update
    void Start()
    {
        Instantiate(powerParticle, transform.position, Quaternion.identity);
    }
}
