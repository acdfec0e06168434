// The host's part, as Unity would do it: builds the scene and prefabs in code, runs frames with the
// animator's root motion, and turns typed commands into input. Art and sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Cinemachine;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

// The animator's part: a clip's event, sent when its state is entered
public class ClipEvent : StateMachineBehaviour
{
    readonly string method;

    public ClipEvent(string method) { this.method = method; }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) =>
        animator.gameObject.SendMessage(method);
}

public class Scene
{
    public readonly GameObject[] screens = new GameObject[2];
    public readonly MyPlayerUI[] huds = new MyPlayerUI[2];
    public readonly CinemachineFreeLook[] cameras = new CinemachineFreeLook[2];
    public readonly Prefab birdPower, ghostPower, particle, tile;
    public readonly AutoConnect menu;
    public readonly GameLauncher launcher;
    public readonly ScoreUI scoreUI;
    public readonly InputManager inputManager;
    public readonly GameNetworkManager manager;
    public int seat;

    public Scene()
    {
        Engine.Reset();
        LayerMask.layers["Player"] = 8;
        particle = new Prefab("Particle", () => Root("Particle").AddComponent<ParticleSystem>().gameObject);
        birdPower = new Prefab("Bird Power", () => Power<BirdPower>("Bird Power"));
        ghostPower = new Prefab("Ghost Power", () => Power<GhostPower>("Ghost Power"));
        tile = new Prefab("Tile", Tile);
        Prefab player = new Prefab("Player", Player);
        Prefab powerSpawner = new Prefab("Power Spawner", () =>
        {
            GameObject go = Root("Power Spawner");
            go.AddComponent<NetworkIdentity>();
            PowerSpawner spawner = go.AddComponent<PowerSpawner>();
            Set(spawner, "birdPowerPrefab", birdPower);
            Set(spawner, "teleportationPowerPrefab", ghostPower);
            return go;
        });

        List<GameObject> roots = new List<GameObject>();
        GameObject mainCamera = Root("Main Camera", roots);
        mainCamera.tag = "MainCamera";
        mainCamera.transform.position = new Vector3(0, 10, -20);
        mainCamera.AddComponent<Camera>();
        for (int i = 0; i < screens.Length; i++) Screen(i);

        GameObject score = Root("Score UI", roots);
        scoreUI = score.AddComponent<ScoreUI>();
        scoreUI.p1_score = Child(score, "P1").AddComponent<TMP_Text>();
        scoreUI.p2_score = Child(score, "P2").AddComponent<TMP_Text>();

        GameObject menuObject = Root("Menu", roots);
        menu = menuObject.AddComponent<AutoConnect>();
        menu.hostButton = Child(menuObject, "Host").AddComponent<Button>();
        menu.joinLocalButton = Child(menuObject, "Join").AddComponent<Button>();
        launcher = menuObject.AddComponent<GameLauncher>();
        launcher.loadingScreen = Child(menuObject, "Loading Screen");
        launcher.loadingText = Child(launcher.loadingScreen, "Loading Text").AddComponent<TMP_Text>();
        launcher.loadingScreen.SetActive(false);

        Root("Game Manager", roots).AddComponent<GameManager>();
        inputManager = Root("Input Manager", roots).AddComponent<InputManager>();

        GameObject network = Root("Network Manager", roots);
        manager = network.AddComponent<GameNetworkManager>();
        network.AddComponent<UiInterestManagement>();
        manager.playerPrefab = player;
        Set(manager, "powerSpawnerGo", powerSpawner);
        manager.startPositions.Add(Child(network, "Start 1", 0, 0, -5).transform);
        manager.startPositions.Add(Child(network, "Start 2", 0, 0, 5).transform);

        ProceduralScene level = Root("Level", roots).AddComponent<ProceduralScene>();
        level.grids = new GameObject[] { tile };
        level.levelSize = 2;

        foreach (GameObject root in roots) root.SetActive(true);
        screens[0].SetActive(true);
        Engine.Frame();
    }

    static GameObject Root(string name, List<GameObject> roots = null)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        roots?.Add(go);
        return go;
    }

    // Placed in the frame of its root, which is built at the origin
    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static GameObject Box(GameObject go, string tag, Vector3 center, Vector3 size, bool isTrigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = isTrigger;
        go.tag = tag;
        return go;
    }

    // A private [SerializeField] field, set as Unity's loader does
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    static AudioClip Clip(string name) => new AudioClip(name, 0.5f);

    void Screen(int i)
    {
        GameObject screen = Root("Screen " + (i + 1));
        screens[i] = screen;
        cameras[i] = Child(screen, "FreeLook Camera").AddComponent<CinemachineFreeLook>();
        GameObject hud = Child(screen, "HUD");
        hud.AddComponent<AudioSource>();
        MyPlayerUI ui = huds[i] = hud.AddComponent<MyPlayerUI>();
        ui.onChangeSelection_clip = Clip("Selection");
        ui.lifeBar = Bar(hud, "Life Bar");
        ui.runAbilityBar = Bar(hud, "Run Ability Bar");
        ui.powerSlots = new List<Slot>();
        for (int s = 0; s < 3; s++)
        {
            GameObject slot = Child(hud, "Slot " + (s + 1));
            ui.powerSlots.Add(slot.AddComponent<Slot>());
            GameObject highlight = Child(slot, "Highlight");
            highlight.AddComponent<Image>().color = new Color(1, 1, 0);
            highlight.AddComponent<Highlight>();
            GameObject fill = Child(slot, "Fill");
            fill.AddComponent<Image>().fillAmount = 0;
            fill.AddComponent<Fill>();
            GameObject label = Child(slot, "Label");
            label.AddComponent<TMP_Text>();
            label.AddComponent<Label>();
        }
        ui.popUpPanel = Child(hud, "Pop Up Panel");
        ui.popUpMessage = Child(ui.popUpPanel, "Message").AddComponent<TMP_Text>();
        ui.mainMenuButton = Child(ui.popUpPanel, "Main Menu Button").AddComponent<Button>();
        ui.popUpPanel.SetActive(false);
    }

    static Image Bar(GameObject hud, string name)
    {
        GameObject bar = Child(hud, name);
        Child(bar, "Text").AddComponent<TMP_Text>();
        return bar.AddComponent<Image>();
    }

    static GameObject Player()
    {
        GameObject go = Root("Player");
        go.layer = LayerMask.NameToLayer("Player");
        go.AddComponent<NetworkIdentity>();
        Animator animator = go.AddComponent<Animator>();
        animator.applyRootMotion = true;
        animator.AddState("Climbing", new EndClimb());
        animator.AddState("Descending", new EndDescend());
        animator.AddState("JumpBody", new ClipEvent("JumpBody"));
        animator.AddState("ReadyLand", new ClipEvent("Land"));
        go.AddComponent<Rigidbody>();
        Box(go, "Player", new Vector3(0, 1, 0), new Vector3(1, 2, 1), false);
        go.AddComponent<AudioSource>();
        UISound sound = go.AddComponent<UISound>();
        sound.validationSoundClip = Clip("Validation");
        sound.alertSoundClip = Clip("Alert");

        PlayerController player = go.AddComponent<PlayerController>();
        player.spine = Child(go, "Spine", 0, 1.2f, 0).transform;
        player.flashLightObject = Child(player.spine.gameObject, "FlashLight", 0, 1.5f, 0.3f);
        player.flashLightObject.AddComponent<MeshRenderer>();
        player.flashLightObject.AddComponent<FlashLight>();
        Light light = Child(player.flashLightObject, "Light", 0, 1.5f, 0.4f).AddComponent<Light>();
        light.intensity = 0;
        light.range = 30;
        player.POV = Child(go, "POV", 0, 1.6f, 0);
        Child(go, "Body").AddComponent<SkinnedMeshRenderer>();
        GameObject footSteps = Child(go, "FootSteps");
        footSteps.AddComponent<AudioSource>();
        Set(footSteps.AddComponent<PlayerFootSteps>(), "footStep_Clip", new[] { Clip("Step 1"), Clip("Step 2") });
        GameObject overhead = Child(go, "Overhead UI", 0, 2.5f, 0);
        overhead.AddComponent<UILookAt>();
        player.overHeadLifeBar = Child(overhead, "Life Bar", 0, 2.5f, 0).AddComponent<Image>();
        Set(player, "displayNameText", Child(overhead, "Name", 0, 2.8f, 0).AddComponent<TMP_Text>());
        player.cubeUI = Child(go, "Marker", 0, 3.2f, 0);
        player.cubeUI.SetActive(false);
        player.ladderCheckerTop = Child(go, "Ladder Checker Top", 0, 1.8f, 0.6f);
        player.ladderCheckerBottomBack = Child(go, "Ladder Checker Bottom Back", 0, 0.2f, -0.6f);
        return go;
    }

    GameObject Power<T>(string name) where T : Power, new()
    {
        GameObject go = Root(name);
        go.AddComponent<NetworkIdentity>();
        Box(go, "Power", Vector3.zero, new Vector3(1, 1, 1), true);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<AudioSource>();
        T power = go.AddComponent<T>();
        power.onGrabPower_clip = Clip("Grab");
        power.onUsePower_clip = Clip("Use");
        power.onConsumedPower_clip = Clip("Consumed");
        power.powerEffect = Child(go, "Power Effect");
        power.powerEffect.AddComponent<ParticleSystem>();
        power.powerEffect.AddComponent<PowerEffect>().powerParticle = particle;
        power.tooltipUI = Child(go, "Tooltip", 0, 1, 0);
        power.tooltipUI.SetActive(false);
        return go;
    }

    // 20 x 20: ground, a wall beside the starts, a ladder ahead of the second start with its back beyond
    static GameObject Tile()
    {
        GameObject go = Root("Tile");
        Box(Child(go, "Ground"), "Ground", new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20), false);
        Box(Child(go, "Wall", 6, 1.5f, 0), "Wall", Vector3.zero, new Vector3(1, 3, 4), false);
        GameObject ladder = Child(go, "Ladder", 0, 2, 7);
        Box(ladder, "Climbable", Vector3.zero, new Vector3(1, 4, 0.5f), true);
        Box(Child(ladder, "Ladder Back", 0, 0.5f, 8.2f), "LadderBack", Vector3.zero, new Vector3(2, 1, 1), true);
        return go;
    }

    public PlayerController Played => NetworkClient.connection?.identity?.GetComponent<PlayerController>();

    public List<PlayerController> Players()
    {
        List<PlayerController> players = new List<PlayerController>();
        for (int i = 0; i < NetworkServer.connections.Count; i++)
            if (NetworkServer.connections[i].identity != null)
                players.Add(NetworkServer.connections[i].identity.GetComponent<PlayerController>());
        return players;
    }

    void ShowScreen(int n)
    {
        for (int i = 0; i < screens.Length; i++)
            screens[i].SetActive(i == n);
        seat = n;
    }

    // One frame, then the animator's root motion
    public void Frames(int count)
    {
        for (int f = 0; f < count; f++)
        {
            Engine.Frame();
            foreach (PlayerController player in Players())
            {
                Animator animator = player.GetComponent<Animator>();
                if (animator.applyRootMotion)
                    player.transform.position += player.transform.forward * animator.GetFloat("ForwardSpeed") * Time.deltaTime;
            }
        }
    }

    static InputAction.CallbackContext Value(object value) => new InputAction.CallbackContext(value);

    public void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
        try
        {
            switch (words[0])
            {
                case "host": menu.hostButton.onClick.Invoke(); break;
                case "join":
                    ShowScreen(NetworkServer.connections.Count);
                    menu.joinLocalButton.onClick.Invoke();
                    break;
                case "seat":
                    NetworkClient.connection = NetworkServer.connections[int.Parse(words[1])];
                    ShowScreen(int.Parse(words[1]));
                    break;
                case "hold": Input.Hold(Enum.Parse<KeyCode>(words[1])); break;
                case "release": Input.Release(Enum.Parse<KeyCode>(words[1])); break;
                case "press": Input.Press(Enum.Parse<KeyCode>(words[1])); break;
                case "click": Input.Click(int.Parse(words[1])); break;
                case "move": Played.OnMove(Value(new Vector2(number(1), number(2)))); break;
                case "look":
                    Played.OnLook(Value(new Vector2(number(1), number(2))));
                    inputManager.OnLook(Value(new Vector2(number(1), number(2))));
                    break;
                case "jump": Played.OnJump(Value(number(1))); break;
                case "frames": Frames(int.Parse(words[1])); break;
                case "show": Show(); break;
                default: Console.WriteLine($"unknown command: {line}"); break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"cannot run '{line}': {e.Message}");
        }
    }

    void Show()
    {
        foreach (PlayerController p in Players())
            Console.WriteLine($"player {p.connectionToClient.connectionId}: label \"{p.GetComponentInChildren<TMP_Text>().text}\" at {p.transform.position}"
                + $" life {p.overHeadLifeBar.fillAmount:F2} synced {p.lifeValueToPass:F2} score {p.score}"
                + $" light {(p.flashLightObject.transform.GetComponentInChildren<Light>().intensity > 0 ? "on" : "off")}"
                + $" {(p.skinnedMeshRenderers[0].enabled ? "shown" : "hidden")}");
        MyPlayerUI hud = huds[seat];
        Console.WriteLine($"seat {seat}: life \"{hud.lifeBarText.text}\" run \"{hud.runAbilityBarText.text}\"");
        for (int i = 0; i < hud.powerSlots.Count; i++)
        {
            Slot slot = hud.powerSlots[i];
            Console.WriteLine($"  slot {i + 1}: \"{slot.GetComponentInChildren<Label>().GetComponent<TMP_Text>().text}\" fill {slot.FillAmount:F2}{(slot.IsHighlighted ? " highlighted" : "")}");
        }
        Console.WriteLine(hud.popUpPanel.activeSelf
            ? $"  popup \"{hud.popUpMessage.text}\" button {(hud.mainMenuButton.interactable ? "enabled" : "disabled")}"
            : "  popup hidden");
        Console.WriteLine($"score: p1 \"{scoreUI.p1_score.text}\" p2 \"{scoreUI.p2_score.text}\"");
        if (PowerSpawner.Instance != null)
            foreach (GameObject go in PowerSpawner.Instance.powersInventory)
            {
                Power power = go.GetComponent<Power>();
                if (!power.isGrabbed)
                    Console.WriteLine($"power {power.PowerType} at {go.transform.position} tooltip {(power.tooltipUI.activeSelf ? "shown" : "hidden")}");
            }
        CinemachineFreeLook camera = cameras[seat];
        Console.WriteLine($"time scale {Time.timeScale}; camera orbits {camera.m_Orbits[0].m_Height}/{camera.m_Orbits[1].m_Height}/{camera.m_Orbits[2].m_Height}"
            + $" noise {camera.GetRig(0).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain}; loading \"{launcher.loadingText.text}\"");
    }
}
