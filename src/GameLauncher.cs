/*
 * Holds references to the menu-flow screens and text fields, and exposes itself through a static
 * instance set in Awake. On start it shows the loading screen with a connecting message.
 * CloseAllMenu hides all six screens, and the main-menu helpers toggle only the menu screen.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using Mirror.Discovery;

public class GameLauncher : MonoBehaviour
{
    public GameObject loadingScreen;
    public GameObject menuScreen;
    public GameObject roomScreen;
    public GameObject errorScreen;
    public GameObject roomBrowserScreen;

    public TMPro.TMP_Text loadingText;
    public TMPro.TMP_Text errorText;

    public UnityEngine.UI.InputField createRoomInput;
    public UnityEngine.UI.InputField joinRoomInput;

    public UnityEngine.UI.Text roomNameText;
    
    public UnityEngine.UI.Text playerNameLabel;

    public GameObject nameInputScreen;
    public UnityEngine.UI.Text nameInput;
    private bool hasSetNickname;

    public string levelToPlay;
    public GameObject startButton;
    public GameObject roomTestButton;
    /// <summary>
    /// This value is static, so it is shared by every launcher and keeps its value across scene
    /// loads. It starts at 1.
    /// </summary>
    public static int NumOfPlayers = 1;

    private List<UnityEngine.UI.Text> allPlayerNames = new List<UnityEngine.UI.Text>();

    public static GameLauncher instance;

    private void Awake()
    {
        // Each Awake overwrites the static reference, so if several launchers exist, the last one
        // to wake is the one other code sees.
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        loadingScreen.SetActive(true);
        loadingText.text = "Connecting to network...";
    }

    private void CloseAllMenu()
    {
        menuScreen.SetActive(false);
        errorScreen.SetActive(false);
        loadingScreen.SetActive(false);
        roomScreen.SetActive(false);
        roomBrowserScreen.SetActive(false);
        nameInputScreen.SetActive(false);
    }

    private void EnableMainMenu()
    {
        menuScreen.SetActive(true);
    }

    private void DisableMainMenu()
    {
        menuScreen.SetActive(false);
    }


}
