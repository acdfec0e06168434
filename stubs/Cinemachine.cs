// Stand-in for Cinemachine, written from what src/ calls: the free-look camera's orbits and its three
// rigs, each with a noise component. Nothing moves a camera here.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour { }

    public class CinemachineBasicMultiChannelPerlin : MonoBehaviour
    {
        public float m_AmplitudeGain;
        public float m_FrequencyGain;
    }

    public class CinemachineFreeLook : MonoBehaviour
    {
        public struct Orbit
        {
            public float m_Height;
        }

        public Transform Follow;
        public Transform LookAt;
        public Orbit[] m_Orbits = { new Orbit { m_Height = 4.5f }, new Orbit { m_Height = 2.5f }, new Orbit { m_Height = 0.4f } };
        CinemachineVirtualCamera[] rigs;

        // Top, middle and bottom rigs: child objects made with the camera
        public CinemachineVirtualCamera GetRig(int i)
        {
            if (rigs == null)
            {
                rigs = new CinemachineVirtualCamera[3];
                for (int r = 0; r < 3; r++)
                {
                    GameObject rig = new GameObject("Rig " + r);
                    rig.transform.SetParent(transform);
                    rigs[r] = rig.AddComponent<CinemachineVirtualCamera>();
                    rig.AddComponent<CinemachineBasicMultiChannelPerlin>();
                }
            }
            return rigs[i];
        }
    }
}
