/*
 * Keeps one input package per player slot, up to six. Each frame it replaces the local player's
 * slot with a fresh package built from the latest look value and whether left Shift is held. The
 * look value arrives separately through OnLook, an input-system callback, and is only cached until
 * the next Update. Other code reads a slot through GetInput.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class InputPkg
{
    public Vector2 moveDirection;
    public Vector2 lookDirection;
    public float jumpDirection;
    public bool flashLightPressed;
    public bool fastRunPressed;
}

public class InputManager : MonoBehaviour
{

    const int PLAYERS_MAX = 6;
    static InputManager instance = null;

    private InputPkg[] inputs;

    // Reads the input from system
    private Vector2 moveDirectionReadFromSystem;
    private float jumpDirectionReadFromSystem;
    private Vector2 lookDirectionReadFromSystem;

    int localPID = 0;

    /// <summary>
    /// If accessed before any Awake has run, the getter falls back to searching the scene for an
    /// InputManager.
    /// </summary>
    public static InputManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<InputManager>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
        inputs = new InputPkg[PLAYERS_MAX];
        for(int i = 0; i < PLAYERS_MAX; i++)
        {
            inputs[i] = new InputPkg();
        }
    }


    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        inputs[localPID] = GetLocalInput();

    }
    private InputPkg GetLocalInput()
    {
        InputPkg inputPkg = new InputPkg();

        inputPkg.lookDirection = lookDirectionReadFromSystem;
        inputPkg.flashLightPressed = Input.GetKey(KeyCode.LeftShift);
        return inputPkg;
    }
    public void OnLook(InputAction.CallbackContext context)
    {
        lookDirectionReadFromSystem = context.ReadValue<Vector2>();
    }
    
    /// <summary>
    /// pid must be between 0 and 5; any other value throws an index exception.
    /// </summary>
    public InputPkg GetInput(int pid)
    {
        return this.inputs[pid];
    }
}
