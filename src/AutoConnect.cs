/*
 * Wires two UI buttons to Mirror's shared network manager. One starts a host, and the other starts
 * a client that connects to this same machine.
 */
using UnityEngine;
using Mirror;

public class AutoConnect : MonoBehaviour
{
    public UnityEngine.UI.Button hostButton;
    public UnityEngine.UI.Button joinLocalButton;

    void Start()
    {
        hostButton.onClick.AddListener(HostGame);
        joinLocalButton.onClick.AddListener(JoinLocal);
    }

    void HostGame()
    {
        NetworkManager.singleton.StartHost();
    }

    public void JoinLocal()
    {
        NetworkManager.singleton.networkAddress = "localhost";
        NetworkManager.singleton.StartClient();
    }
}
