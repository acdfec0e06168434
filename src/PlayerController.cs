/*
 * Drives a networked player character: input callbacks store the latest move, jump and look
 * values, and on the owning client Update turns them into turning, animator parameters, footstep
 * settings and run-stamina changes, while LateUpdate handles the flashlight and spine aim. State
 * that other clients need is sent through commands into SyncVars and SyncLists, such as spine
 * angle, flashlight state, life, landing state, score and grabbed powers. Copies owned by other
 * players read those values back every frame to drive their animator, spine, flashlight and
 * renderers. Combat runs through VisionCheck: a visible, unobstructed opponent lit by the
 * flashlight can be clicked to damage them and request a score. Damage is relayed by the server to
 * the victim's client as a camera shake and an alert sound, and a life of zero or below respawns
 * the owner and resets life.
 */
using Cinemachine;
using Mirror;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.UI;


public class PlayerController : NetworkBehaviour {
	private bool readyToJump;
	[HideInInspector]
	public bool onGround = true;
	private Vector2 moveDirection;
	private float jumpDirection;
	private Vector2 lookDirection;
	/// <summary>
	/// Each look input axis is scaled by this into degrees added to lastLookDirection; a mouse
	/// delta of 10 adds 2.5 degrees.
	/// </summary>
	private float sensitivityX = 0.25f;  // Cam rotation
	private float sensitivityY = 0.25f; // Cam rotation
	/// <summary>
	/// Applied once, as an upward AddForce in JumpBody, which an animation event calls; Jump itself
	/// only sets animator flags.
	/// </summary>
	private float jumpForce = 2750f;
	private float desiredSpeed;
	private float forwardSpeed;
	/// <summary>
	/// Rate of change of forwardSpeed per second while there is move input; reaching the 25 maximum
	/// from rest takes 25 / 20 = 1.25 s.
	/// </summary>
	private const float groundAccel = 20f;
	/// <summary>
	/// Used when there is no move input, so stopping from 25 takes about 25 / 70 ≈ 0.36 s.
	/// </summary>
	private const float groundDecel = 70f;
	/// <summary>
	/// Accumulated pitch (x) and yaw (y) in degrees for the spine, each kept within ±70 by
	/// HandleSpineRotation.
	/// </summary>
	private Vector3 lastLookDirection;
	private Vector3 spineRotation;
	private Animator animator;
	private Rigidbody rb;
    private FlashLight flashLight;

	// Camera
	[HideInInspector]
	public CinemachineFreeLook cinemachineFreeLookCamera;

	[HideInInspector]
	public SkinnedMeshRenderer[] skinnedMeshRenderers;
    // Found angle
	private const float FOUND_ANGLE = 60f;
	// Damage rate
	private const float DAMAGE_RATE = 0.05f;

	// Maximum count of grabbed power
	private const int MAX_POWER_COUNT = 3;

	// Run drop rate
	private const float RUN_ABILITY_DROP_RATE = 0.75f;
	// Run ability recovery rate
	private const float RUN_ABILITY_RECOVERY_RATE = 0.0375f;

	// sound
	private PlayerFootSteps playerFootSteps;
	/// <summary>
	/// Walk values are written back on every Move call, and the run values replace them only while
	/// the run key is held; a smaller step distance gives more frequent steps.
	/// </summary>
	private float run_Volume = 0.5f;
	private float walk_Volume_Min = 0.1f, walk_Volume_Max = 0.2f;
	private float walk_Step_Distance = 0.3f;
	private float run_Step_Distance = 0.125f;


	[Header("Player controls")]
	public float groundRayDistance = 2f;
	public float maxForwardSpeed = 25f;
	public float turnSpeed = 350f;
	public Transform spine;
	public GameObject flashLightObject;

	[Header("Life")]
	public Image overHeadLifeBar;
	private Color initialOverHeadLifeBarColor;

	// Name
	string initialName;

	// Player state
	[HideInInspector]
	public bool isUsingPower = false; // Handle Power Use And Throw
	[HideInInspector]
	public bool isCrouching = false;

	// Player POV
	public GameObject POV;

	// Score
	public int score = 0;
	// Score UI
	private ScoreUI scoreUI;

	/// <summary>
	/// Single-element list; index 0 holds the flag.
	/// </summary>
	[SerializeField]
	public readonly SyncList<bool> isWinner = new SyncList<bool>() { false };

	// Shake parameters
	private float[] INITIAL_AMPLITUDE_SHAKE = new float[3];
	private float[] INITIAL_FREQUENCY_SHAKE = new float[3];

	private const float AMPLITUDE_SHAKE = 4f;
	private const float FREQUENCY_SHAKE = 10f;

	/// <summary>
	/// Seconds a damage shake lasts before CoolDownCamera restores the gains.
	/// </summary>
	private const float CAMERA_COOLDOWN = 3f;

	// NetCode
	UISound uiSound;

	#region PLAYER NAME

	/// <summary>
	/// Server-only writer for the SyncVar; the new value reaches clients, where the hook updates
	/// the label.
	/// </summary>
	[Server]
	public void SetDisplayName(string newDisplayName) {
		displayName = newDisplayName;
	}

	/// <summary>
	/// The hook runs on clients when the synced value changes and copies it into the name label.
	/// </summary>
	[SyncVar(hook = nameof(HandleDisplayNameUpdated))]
	[SerializeField]
	string displayName = "Missing Name";

	[SerializeField]
	TMP_Text displayNameText = null;

	void HandleDisplayNameUpdated(string oldName, string newName) {
		displayNameText.text = newName;
	}

	/// <summary>
	/// requiresAuthority = false lets any client call this, not only the owner of this object.
	/// </summary>
	[Command(requiresAuthority = false)]
	private void CmdSetDisplayName(string newDisplayName) {
		SetDisplayName(newDisplayName);
	}

	/// <summary>
	/// Local-only label change; non-owned copies call it with an empty string every Update, so the
	/// name stays hidden for them.
	/// </summary>
	private void SetName(string name) {
		displayNameText.text = name;
	}

	#endregion

	#region Flashlight

	[SyncVar]
	[SerializeField]
	Color displayColor = Color.white;

	[Server]
	public void SetDisplayColor(Color newDisplayColor) {
		displayColor = newDisplayColor;
	}

	/// <summary>
	/// The owner sends its local spine angles every Update, and other copies apply them in
	/// LateUpdate.
	/// </summary>
	[SyncVar]
	[SerializeField]
	Vector3 spineLocalAngleToPass = Vector3.zero;

	[Server]
	public void SetSpineLocalAngle(Vector3 newAngle) {
		spineLocalAngleToPass = newAngle;
	}

	[Command]
	private void CmdSetSpineLocalAngle(Vector3 newAngle) {
		SetSpineLocalAngle(newAngle);
	}

	/// <summary>
	/// Adds the scaled look delta and clamps both axes; for input (4, -8) the pitch grows by 2 and
	/// the yaw by 1 degree.
	/// </summary>
	private void HandleSpineRotation(Vector2 lookDirection) {
		lastLookDirection += new Vector3(-lookDirection.y * sensitivityY, lookDirection.x * sensitivityX);
		lastLookDirection.x = Mathf.Clamp(lastLookDirection.x, -70f, 70f);
		lastLookDirection.y = Mathf.Clamp(lastLookDirection.y, -70f, 70f);

		// Spine rotation
		spine.transform.forward = (spine.transform.position - cinemachineFreeLookCamera.transform.forward).normalized;
		spine.localEulerAngles = lastLookDirection;
	}

	/// <summary>
	/// Owner's flashlight state; other copies switch their flashlight to match in LateUpdate.
	/// </summary>
	[SyncVar]
	[SerializeField]
	bool flashlightPressed = false;

	[Command]
	private void CmdSetFlashLightState(bool newState) {
		SetFlashlightState(newState);
	}

	[Server]
	public void SetFlashlightState(bool newState) {
		flashlightPressed = newState;
	}

	/// <summary>
	/// Lights the local flashlight at once and syncs the state; LateUpdate calls this every frame
	/// while Left Shift is held, so the command is sent each frame.
	/// </summary>
	public void UseFlashlight() {
		flashLight.TurnOn();
		CmdSetFlashLightState(true);
	}

	public void DisableFlashlight() {
		flashLight.TurnOff();
		CmdSetFlashLightState(false);
	}

	#endregion

	#region OPPONENTS MANAGEMENT
	/// <summary>
	/// Expected to hold at least two entries; GetOpponentTransform picks between index 0 and index
	/// 1.
	/// </summary>
	[SyncVar]
	[SerializeField]
	List<Transform> allPlayersTransforms = new List<Transform>();

	[Server]
	public void SetOpponentsTransform(List<Transform> newAllPlayersTransforms) {
		allPlayersTransforms = newAllPlayersTransforms;
	}

	/// <summary>
	/// Ready once a second entry exists and is not null; a destroyed Unity object also compares
	/// equal to null here.
	/// </summary>
	private bool allPlayersAreReady { get => allPlayersTransforms.Count > 1 && allPlayersTransforms[1] != null; }

	// Get the other player transform
	public Transform GetOpponentTransform() {

		if (this.allPlayersAreReady) {
			// The instance on the host returns entry 1 and every other instance returns entry 0.
			return isServer ? allPlayersTransforms[1] : allPlayersTransforms[0];
		}
		else {
			// Falls back to this player's own transform; VisionCheck only asks after checking
			// readiness.
			return transform;
		}

	}

	#endregion

	#region LIFE MANAGEMENT
	/// <summary>
	/// Synced life fraction from 0 to 1; the owner copies it into its overhead bar and UI every
	/// Update.
	/// </summary>
	[SyncVar]
	[SerializeField]
	public float lifeValueToPass = 1f;

	/// <summary>
	/// Any client may call this, so an attacker's client can write a victim's life value.
	/// </summary>
	[Command(requiresAuthority = false)]
	private void CmdSetLifeValue(float newLifeValue) {
		lifeValueToPass = newLifeValue;
	}

	/**
	 * Decreases the overHeadLifeBar by a certain amount (DAMAGE_RATE: 0.05)  
	 * Sets the lifebar to that value on the network using a command.  
	 * Shakes the camera and displays an alert sign.
	 */
	public void TakeDamage() {
		// Called by the attacker's VisionCheck on the victim's object, so the bar subtracted from
		// is the attacker's local view; 0.40 becomes 0.35 and is sent as the new synced value.
		overHeadLifeBar.fillAmount -= DAMAGE_RATE;
		CmdSetLifeValue(overHeadLifeBar.fillAmount);
		// Command, then server method, then TargetRpc: with no connection argument the target RPC
		// reaches the owner of this object, the victim.
		CmdShakeCamera();
		CmdAlertPlayer();
	}

	[Server]
	public void SrvShakeCamera() {
		TargetShakeCamera();
	}

	[Command(requiresAuthority = false)]
	public void CmdShakeCamera() {
		SrvShakeCamera();
	}

	/// <summary>
	/// Runs on the victim's client and raises noise on all three rigs; each hit starts its own
	/// cooldown coroutine, so the first one to finish restores the gains.
	/// </summary>
	[TargetRpc]
	public void TargetShakeCamera() {
		// Manual for loop cause cinemachine cameras rigs can instantiate later after a few milliseconds
		for (int i = 0; i < 3; i++) {
			cinemachineFreeLookCamera.GetRig(i).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain = AMPLITUDE_SHAKE;
			cinemachineFreeLookCamera.GetRig(i).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_FrequencyGain = FREQUENCY_SHAKE;
		}
		StartCoroutine(CoolDownCamera());
	}

	[Server]
	public void SrvAlertPlayer() {
		TargetAlertPlayer();
	}

	[Command(requiresAuthority = false)]
	public void CmdAlertPlayer() {
		SrvAlertPlayer();
	}

	[TargetRpc]
	public void TargetAlertPlayer() {
		uiSound.PlayAlertSound();
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so while PauseGame has set timeScale to 0 the restore is
	/// postponed.
	/// </summary>
	private IEnumerator CoolDownCamera() {
		yield return new WaitForSeconds(CAMERA_COOLDOWN);
		for (int i = 0; i < 3; i++) {
			cinemachineFreeLookCamera.GetRig(i).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain = INITIAL_AMPLITUDE_SHAKE[i];
			cinemachineFreeLookCamera.GetRig(i).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_FrequencyGain = INITIAL_FREQUENCY_SHAKE[i];
		}
	}

	// Reset player life
	[Command]
	public void ResetLife() {
		// The owner asks the server, which tells every client; each client resets its copy of the
		// bar and writes the synced life back to 1.
		CltResetLife();
	}


	[ClientRpc]
	public void CltResetLife() {
		overHeadLifeBar.fillAmount = 1f;
		CmdSetLifeValue(overHeadLifeBar.fillAmount);
	}


	#endregion

	#region Render Part


	/// <summary>
	/// Single-element list; index 0 mirrors the owner's landing flag so other copies can set the
	/// "ReadyLand" animator parameter.
	/// </summary>
	[SerializeField]
	public readonly SyncList<bool> readyToLandStateToPass = new SyncList<bool>() { false };

	/// <summary>
	/// Index 0 true means the player is shown; false makes IsImmune true, hides the meshes and
	/// flashlight on other clients and makes VisionCheck skip the player.
	/// </summary>
	[SerializeField]
	public readonly SyncList<bool> skinnedMeshRendererState = new SyncList<bool>() { true };


	private bool IsImmune {
		get {
			return !this.skinnedMeshRendererState[0];
		}
	}

	[HideInInspector]
	public bool IsMoveInput {
		get {
			// True for any non-zero move vector; Move uses it to choose between groundAccel and
			// groundDecel.
			return !Mathf.Approximately(moveDirection.sqrMagnitude, 0f);
		}
	}

	// Prompt message player UI
	[Server]
	public void SrvShowPopup(string message) {
		// Runs on the owner's client; isServer lets the UI tell whether this client is the host.
		TargetShowPopup(message);
	}

	[TargetRpc]
	public void TargetShowPopup(string message) {
		playerUI.ShowPopUp(message, isServer);
	}

	// Pause The Game
	[ClientRpc]
	public void PauseGame() {
		// Runs on every client; besides freezing scaled time, it stops LateUpdate from lighting
		// the flashlight, since that needs timeScale 1.
		Time.timeScale = 0f;
	}

	// UnPause The Game
	[ClientRpc]
	public void UnPauseGame() {
		Time.timeScale = 1f;
	}


	#endregion



	/// <summary>
	/// Caches components; FindObjectOfType returns a single scene camera and score UI, so every
	/// player instance on this client shares them.
	/// </summary>
	private void Awake() {
		animator = GetComponent<Animator>();
		rb = GetComponent<Rigidbody>();
		flashLight = flashLightObject.GetComponent<FlashLight>();
		cinemachineFreeLookCamera = FindObjectOfType<CinemachineFreeLook>();
		skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		playerFootSteps = GetComponentInChildren<PlayerFootSteps>();
		initialOverHeadLifeBarColor = overHeadLifeBar.color;
		scoreUI = FindObjectOfType<ScoreUI>();
		uiSound = GetComponent<UISound>();
	}

	//------------------------------------------------------

	// Initialize shake initial status
	private void Start() {
		// Camera has authority
		if (isLocalPlayer) {
			// Only the local player binds the shared camera and finds the player UI; playerUI
			// stays null on other copies, and Update reads it only in the owner branch.
			cinemachineFreeLookCamera.LookAt = transform;
			cinemachineFreeLookCamera.Follow = transform;
			playerUI = FindObjectOfType<MyPlayerUI>();
		}
		// Manual for loop cause cinemachine cameras rigs can instantiate later after a few milliseconds
		for (int i = 0; i < 3; i++) {
			INITIAL_AMPLITUDE_SHAKE[i] = cinemachineFreeLookCamera.GetRig(i).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain;
			INITIAL_FREQUENCY_SHAKE[i] = cinemachineFreeLookCamera.GetRig(i).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_FrequencyGain;
		}
		// Sound Management
		playerFootSteps.volume_Min = walk_Volume_Min;
		playerFootSteps.volume_Max = walk_Volume_Max;
		playerFootSteps.step_Distance = walk_Step_Distance;

		initialName = displayName;
	}


	// Activated on client only
	[ClientCallback]
	private void Update() {

		if (!NetworkClient.active)
			return;

		// Copies owned by another player only mirror synced state: landing animation, visibility,
		// flashlight visibility, and a hidden life bar and name.
		if (!hasAuthority) {

			if (readyToLandStateToPass[0]) animator.SetBool("ReadyLand", true);
			else if (!readyToLandStateToPass[0]) animator.SetBool("ReadyLand", false);

			if (IsImmune) {
				ShowSkin(false);
				flashLight.Show(false);
			}
			else if (!IsImmune) {
				ShowSkin(true);
				flashLight.Show(true);
			}

			overHeadLifeBar.color = Color.clear;
			SetName("");
		}

		// We are all authorized
		else {


			if (!NetworkClient.active)
				return;

			// Wait for network connection
			if (!NetworkClient.ready) {
				return;
			}

			// Sync spine rotation
			CmdSetSpineLocalAngle(spine.localEulerAngles);
			// The host instance writes the player-one score label and others write player two,
			// through a command that the server turns into a ClientRpc for all clients.
			score = scoreToPass;
			if (isServer) CmdSetScore1();
			if (!isServer) CmdSetScore2();

			// The bar follows the synced life, and the text truncates it: 0.349 shows as "34/100".
			overHeadLifeBar.fillAmount = lifeValueToPass;
			playerUI.LifeValue = overHeadLifeBar.fillAmount;
			playerUI.lifeBarText.text = ((int)(overHeadLifeBar.fillAmount * 100)).ToString() + "/100";
			lifeUI = playerUI.LifeValue;

			// Player has lost
			if (playerUI.LifeValue <= 0) {
				// Respawn at spawn position
				var startPosition = NetworkManager.singleton.GetStartPosition();
				transform.position = startPosition.position;
				ResetLife();
			}

			// Horizontal move
			Move(moveDirection);

			// Jump
			Jump(jumpDirection);

			// On ground ray
			Ray groundRay = new Ray(transform.position + Vector3.up * groundRayDistance, -Vector3.up);
			// The ray starts groundRayDistance above the pivot and is cast the same distance down,
			// so only hits between that point and the pivot count as ground; missing the ground
			// does not clear "ReadyLand".
			if (Physics.Raycast(groundRay, out RaycastHit hit, groundRayDistance)) {
				onGround = true;
				animator.SetBool("ReadyLand", true);
				CmdReadyToLand(true);
			}
			else onGround = false;

			// Crouching
			Crouch();

			// Vision check
			VisionCheck();

			// Powers Management

			// Select Power
			SelectPower();

			// Throw Power
			ThrowPower();

			//Use Power
			UsePower();
		}
	}

	/// <summary>
	/// Both score relays can be called by any client and turn into ClientRpcs that write
	/// scoreToPass into one of the two labels.
	/// </summary>
	[Command(requiresAuthority = false)]
	public void CmdSetScore1() {
		Clt1SetScore();
	}

	[Command(requiresAuthority = false)]
	public void CmdSetScore2() {
		Clt2SetScore();
	}

	[ClientRpc]
	public void Clt1SetScore() {
		scoreUI.p1_score.text = scoreToPass.ToString();
	}

	[ClientRpc]
	public void Clt2SetScore() {
		scoreUI.p2_score.text = scoreToPass.ToString();
	}


	[Command(requiresAuthority = false)]
	public void CmdReadyToLand(bool state) {
		// Writes index 0 so other copies mirror the landing state in Update.
		readyToLandStateToPass[0] = state;
	}


	//-------------------------------------

	[ClientCallback]
	private void OnTriggerStay(Collider other) {

		// Only the owner reacts to triggers: picking up a Power with I, starting a climb, or
		// checking whether to climb down from the back of a ladder.
		if (!NetworkClient.active)
			return;

		if (!hasAuthority) {
			return;
		}
		else if (other.CompareTag("Power") && Input.GetKey(KeyCode.I)) {
			var grabbedPower = other.gameObject.GetComponent<Power>();
			GrabPower(grabbedPower);
		}
		else if (other.CompareTag("Climbable")) {
			// Going down starts when the bottom-back checker is inside the ladder while
			// descending, which turns the body to the ladder's up axis.
			if (other.bounds.Contains(ladderCheckerBottomBack.transform.position) && isDescending) {
				
					transform.forward = other.gameObject.transform.up;
					isClimbing = true;
				
			}
			// Climbing up starts when the top checker is inside the ladder and the player is not
			// descending.
			if (other.bounds.Contains(ladderCheckerTop.transform.position) && !isDescending) {
				animator.SetBool("Climbing", true);
				isClimbing = true;
			}
		}
		else if (other.CompareTag("LadderBack")) {
			if (other.bounds.Contains(ladderCheckerBottomBack.transform.position)) {
				StartCoroutine(WaitBeforeDescendingFromBack(0f,other));
			}
		}

	}

    /// <summary>
    /// After the delay, descent starts only if the player's pivot is closer than goDownThreshold
    /// (1.5 by default) to the ladder object's pivot.
    /// </summary>
    private IEnumerator WaitBeforeDescendingFromBack(float sec,Collider other){
        yield return new WaitForSeconds(sec);
        if(Vector3.Distance(transform.position,other.gameObject.transform.position)<goDownThreshold){
            animator.SetBool("Descending", true);
			isDescending = true;
        }
    } 

	private void OnTriggerExit(Collider other) {
		if (!hasAuthority) {
			return;
		}
		else if (other.CompareTag("Climbable")) {
			// The climbing animation ends only when the player leaves the ladder with the top
			// checker outside its bounds.
			if (!other.bounds.Contains(ladderCheckerTop.transform.position)) {
				animator.SetBool("Climbing", false);
			}
		}
	}

	private void OnCollisionEnter(Collision collision) {
		// Touching Ground clears every climb state; this runs on every copy, with no authority
		// check.
		if (collision.gameObject.CompareTag("Ground")) {
			animator.SetBool("Descending", false);
			isClimbing = false;
			isDescending = false;
		}
	}

	[HideInInspector]
	public MyPlayerUI playerUI;
	public float lifeUI;

	public bool isClimbing;
	public bool isDescending;

	public GameObject cubeUI;
	public GameObject ladderCheckerTop;
	public GameObject ladderCheckerBottomBack;

	public float goDownThreshold = 1.5f;

	/// <summary>
	/// Changed only through the list commands; its count limits grabbing and gates throwing and
	/// using.
	/// </summary>
	[SerializeField]
	public readonly SyncList<Power> powerSyncList = new SyncList<Power>();

	public bool flReachOpponent = false;


	[ClientCallback]
	private void LateUpdate() {
		if (!NetworkClient.active)
			return;

		if (!hasAuthority) {
			// LateUpdate runs after animation, so the synced spine angles replace the animated
			// pose on other copies.
			spine.localEulerAngles = spineLocalAngleToPass;

			if (flashlightPressed)
				flashLight.TurnOn();
			if (!flashlightPressed)
				flashLight.TurnOff();

		}
		else {
			if (!NetworkClient.ready) {
				return;
			}

			// While Left Shift is held and the game is not paused, the owner raises the lamp,
			// lights it and aims the spine with the look input.
			if (Input.GetKey(KeyCode.LeftShift) && Time.timeScale == 1f) {
				animator.SetBool("LampIdle", true);
				UseFlashlight();
				HandleSpineRotation(lookDirection);
			}
			else {
				cinemachineFreeLookCamera.enabled = true;
				animator.SetBool("LampIdle", false);
				DisableFlashlight();
			}
		}
	}


	#region Powers Management

	// Sync the list of powers
	[Command]
	public void AssignAuthorityAndAddToList(Power grabbedPower) {
		if (isServer) {
			// Gives a client connection authority over the power, so that client can send commands
			// for it, then adds it to the synced list.
			grabbedPower.GetComponent<NetworkIdentity>().AssignClientAuthority(connectionToClient);
		}
		else {
			grabbedPower.GetComponent<NetworkIdentity>().AssignClientAuthority(connectionToServer);
		}
		powerSyncList.Add(grabbedPower);
	}

	// Sync the list of powers
	[Command]
	public void RemoveAuthorityAndRemoveFromList(Power powerToRemove) {
		// Removes authority as well as the list entry; RemoveFromList only removes the entry.
		powerToRemove.GetComponent<NetworkIdentity>().RemoveClientAuthority();
		powerSyncList.Remove(powerToRemove);
	}

	// Sync the list of powers
	[Command]
	public void RemoveFromList(Power powerToRemove) {
		powerSyncList.Remove(powerToRemove);

	}
	#endregion


	//-------------------------
	//  Methods
	//-------------------------

	// Move player according to input 
	private void Move(Vector2 moveDirection) {

		// To local player inputs
		var horizontal = moveDirection.x;
		var vertical = moveDirection.y;


		// Horizontal and vertical are read before normalizing, so turning uses the raw input; (1,
		// 1) becomes about (0.707, 0.707) before the speed is computed.
		if (moveDirection.sqrMagnitude > 1f)
			moveDirection.Normalize();

		// Mathf.Sign returns 1 for 0, so pure turning input (1, 0) gives a desired speed of +25;
		// (0.5, -0.5) gives about -17.7.
		desiredSpeed = moveDirection.magnitude * maxForwardSpeed * Mathf.Sign(vertical);
		var acceleration = IsMoveInput ? groundAccel : groundDecel;
		// forwardSpeed moves toward the target by the rate times frame time; at 20 and a 0.02 s
		// frame that is 0.4 per frame.
		forwardSpeed = Mathf.MoveTowards(forwardSpeed, desiredSpeed, acceleration * Time.deltaTime);

		// Turning is turnSpeed degrees per second at full input: about 5.8 degrees per frame at 60
		// fps.
		transform.Rotate(0f, horizontal * turnSpeed * Time.deltaTime, 0f);
		animator.SetFloat("ForwardSpeed", forwardSpeed);


		// Sounds
		playerFootSteps.step_Distance = walk_Step_Distance;
		playerFootSteps.volume_Min = walk_Volume_Min;
		playerFootSteps.volume_Max = walk_Volume_Max;

		// Run
		if (Input.GetKey(KeyCode.A) && playerUI.RunAbilityValue > 0f) {
			playerUI.DecreaseRunAbilityValue(RUN_ABILITY_DROP_RATE, Time.deltaTime);
			playerUI.runAbilityBarText.text = ((int)(playerUI.RunAbilityValue * 100)).ToString() + "/100";

			// Hardcoded
			animator.SetBool("FastRun", true);
			playerFootSteps.step_Distance = run_Step_Distance;
			playerFootSteps.volume_Min = run_Volume;
			playerFootSteps.volume_Max = run_Volume;
		}
		// Recover
		else {
			playerUI.IncreaseRunAbilityValue(RUN_ABILITY_RECOVERY_RATE, Time.deltaTime);
			playerUI.runAbilityBarText.text = ((int)(playerUI.RunAbilityValue * 100)).ToString() + "/100";
			animator.SetBool("FastRun", false);
		}


	}

	// Jump according to input
	private void Jump(float jumpDirection) {
		// Jumping is two-step: holding the input on the ground sets ReadyJump, and the first later
		// frame without that holds the jump, applying the force through the JumpBody animation
		// event.
		if (jumpDirection > 0f && onGround) {
			animator.SetBool("ReadyJump", true);
			readyToJump = true;
		}
		else if (readyToJump) {

			animator.SetBool("JumpBody", true);
			readyToJump = false;
			animator.SetBool("ReadyJump", false);// Jump called by animation itself
			onGround = false;
		}
	}

	// Crouching according to input
	private void Crouch() {
		// Each press of C toggles crouching and the matching animator flag.
		if (!isCrouching && Input.GetKeyDown(KeyCode.C)) {
			isCrouching = true;
			animator.SetBool("Crouching", true);

		}
		else if (isCrouching && Input.GetKeyDown(KeyCode.C)) {
			isCrouching = false;
			animator.SetBool("Crouching", false);
		}
	}

	// Show or hide 
	private void ShowSkin(bool state) {
		foreach (var SkinnedMeshRenderer in skinnedMeshRenderers) {
			// Only writes a renderer's enabled flag when it differs from the requested state.
			if (SkinnedMeshRenderer.enabled != state) {
				SkinnedMeshRenderer.enabled = state;
			}
		}
	}

	private void SelectPower() {
		// Right mouse button cycles the highlighted power in the player UI.
		if (Input.GetMouseButtonDown(1)) {
			playerUI.ChangeSelection();
		}
	}

	// Check if the opponent is touched
	private void VisionCheck() {
		if (this.allPlayersAreReady) {
			bool hitWall = false;
			cubeUI.SetActive(false);
			// Player is a receiver
			Transform playerTransform = this.GetOpponentTransform();
			PlayerController playerController = playerTransform.GetComponent<PlayerController>();
			// Opponents without a PlayerController or marked hidden in index 0 are skipped.
			if (playerController == null || !playerController.skinnedMeshRendererState[0]) {
				return;
			}

			// Debugger line
			Debug.DrawRay(POV.transform.position, playerController.POV.transform.position - POV.transform.position, Color.red);

			// Knew if behind Something
			Vector3 POVToOpponent = playerController.POV.transform.position - POV.transform.position;
			// The angle is measured against the body's forward, not the POV's; an opponent 45
			// degrees off passes the 60 degree limit, one 70 degrees off does not.
			float angle = Vector3.Angle(POVToOpponent, transform.forward);

			// Physics shoot
			var hits = Physics.RaycastAll(POV.transform.position, POVToOpponent.normalized, POVToOpponent.magnitude);
			foreach (RaycastHit hit in hits) {
				if (hit.collider.gameObject.CompareTag("Wall")) {
					hitWall = true;
					cubeUI.SetActive(false);
				}
			}

			// Sight needs all three: within the angle, no wall, and the flashlight reaching the
			// opponent; cubeUI then shows.
			if (angle < FOUND_ANGLE && !hitWall && flashLight.ReachOpponent(netIdentity)) {

				cubeUI.SetActive(true);

				// GetMouseButtonDown is true only on the press frame, so holding the button lands
				// one hit.
				if (Input.GetMouseButtonDown(0) && !playerController.IsImmune) {
					uiSound.PlayValidationSound();
					playerController.TakeDamage();
					// The score request only pays off if the server sees the opponent's synced
					// life at or below zero.
					IncrementScore(playerController);
				}
			}
			else {
				cubeUI.SetActive(false);
			}
		}
	}

	#region SCORE MANAGEMENT

	[SyncVar]
	[SerializeField]
	public int scoreToPass = 0;

	[Server]
	public void SetScore(int newScore) {
		scoreToPass = newScore;
	}

	/// <summary>
	/// Runs on the server's copy of this player; it raises score there and stores it in
	/// scoreToPass, which the owner's Update copies back into score.
	/// </summary>
	[Command]
	public void CmdIncrementScore(PlayerController opponent) {

		if (opponent.lifeValueToPass <= 0.0f) {
			Debug.Log("----------SCORE ++-------------");
			score++;
			SetScore(score);
		}
	}

	public void IncrementScore(PlayerController opponent) {
		CmdIncrementScore(opponent);
	}

	#endregion

	// Throw a power at spine forward
	private void ThrowPower() {
		// Throwing needs T, no power in use and at least one grabbed power; the UI's highlighted
		// power is the one thrown.
		if (!isUsingPower && Input.GetKeyDown(KeyCode.T) && powerSyncList.Count > 0) {
			var highlightedPower = playerUI.GetHighlighted(); // not grabbedPower !!
			if (highlightedPower != null) {
				// The throw command is sent before the request that drops authority and removes
				// the power from the list.
				highlightedPower.CmdThrow(this.netIdentity);
				playerUI.OnThrowPower(highlightedPower);
				RemoveAuthorityAndRemoveFromList(highlightedPower);
			}
		}
	}
	private void UsePower() {
		if (!isUsingPower && Input.GetKeyDown(KeyCode.U) && powerSyncList.Count > 0) {
			var highlightedPower = playerUI.GetHighlighted(); // not grabbedPower !!
			if (highlightedPower != null) {
				highlightedPower.CmdUsePower(this.netIdentity);
				// Marks a power as in use, which blocks both throwing and using further powers.
				isUsingPower = true;
			}
		}
	}

	// Set a power as grabbed one and authorized one
	private void GrabPower(Power grabbedPower) {
		// A power is grabbed only if free, active, not already held, and fewer than
		// MAX_POWER_COUNT are held.
		if (!grabbedPower.isGrabbed && grabbedPower.gameObject.activeSelf && !powerSyncList.Contains(grabbedPower) && powerSyncList.Count < MAX_POWER_COUNT) {

			grabbedPower.CmdGrab(this.netIdentity);
			AssignAuthorityAndAddToList(grabbedPower);

			playerUI.OnGrabPower(grabbedPower);
			// Parenting is done locally so the power follows this player's transform.
			grabbedPower.transform.SetParent(gameObject.transform);
		}
	}

	//------------------------------------------------------



	// Input callbacks calls comes from Player behaviour
	public void OnMove(InputAction.CallbackContext context) {
		// Input callbacks store only the latest value; Update and LateUpdate consume it each
		// frame.
		moveDirection = context.ReadValue<Vector2>();
	}

	public void OnJump(InputAction.CallbackContext context) {
		// A button reads 1 while pressed and 0 when released, which drives the two-step logic in
		// Jump.
		jumpDirection = context.ReadValue<float>();
	}

	public void OnLook(InputAction.CallbackContext context) {
		lookDirection = context.ReadValue<Vector2>();
	}


	// Animation Events Callback
	public void JumpBody() {
		// Root motion is turned off so the physics force, not the animation, moves the body; Land
		// turns it back on.
		rb.AddForce(0f, jumpForce, 0f);
		animator.SetBool("JumpBody", false);
		animator.applyRootMotion = false;
	}

	public void Land() {
		animator.SetBool("ReadyLand", false);
		// Clears landing locally and in the synced list so other copies leave the landing pose
		// too.
		CmdReadyToLand(false);
		animator.SetBool("JumpBody", false);
		animator.applyRootMotion = true;

	}
}
