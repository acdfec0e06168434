using UnityEngine;

public class PlayerFootSteps : MonoBehaviour
{
    private AudioSource footStep_Sound;

    [SerializeField]
    private AudioClip[] footStep_Clip = null;

    private PlayerController playerController;

    [HideInInspector]
    public float volume_Min, volume_Max;

    [HideInInspector]
    public float step_Distance;

    private float accumulated_Distance;

    void Awake()
    {
        footStep_Sound = GetComponent<AudioSource>();
        playerController = GetComponentInParent<PlayerController>();
    }

    // Update is called once per frame
    void Update()
    {
        CheckToPlayFootStepSound();
    }

    void CheckToPlayFootStepSound()
    {
        if (!playerController.onGround || !playerController.IsMoveInput)
        {
            accumulated_Distance = 0f;
            return;
        }

        accumulated_Distance += Time.deltaTime;

        if (accumulated_Distance > step_Distance)
        {
            footStep_Sound.volume = Random.Range(volume_Min, volume_Max);
            footStep_Sound.clip = footStep_Clip[Random.Range(0, footStep_Clip.Length)];
            footStep_Sound.Play();
            accumulated_Distance = 0f;
        }
    }
}
