/*
 * Exercises the game end to end through a scripted Scene. Each test starts a session with
 * Game.Start, which runs the host alone when join is false. It then drives the session with text
 * commands passed to scene.Do, such as move, hold, press, click, look, seat and frames. Finally it
 * checks animator parameters, transforms, HUD text, audio and Mirror network state. Commands run
 * in the order given and frame counts set how far the game advances before each check, so many
 * assertions rest on exact frame totals.
 */
using Cinemachine;
using Mirror;
using TMPro;
using UnityEngine;
using Xunit;

// One test a job of ../shared/JOBS.md, in its order
public class JobTests
{
    /// <summary>
    /// Reads the Perlin noise amplitude on the top rig (index 0) of a free-look camera; the hit
    /// test reads it as shake strength, 4 right after a hit and 0 once the shake has run out.
    /// </summary>
    static float Noise(CinemachineFreeLook camera) => camera.GetRig(0).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain;
    /// <summary>
    /// Text of the Label inside a HUD power slot: the power's name while held, a count such as
    /// 59/100 while in use, and empty once the slot is emptied.
    /// </summary>
    static string Label(Slot slot) => slot.GetComponentInChildren<Label>().GetComponent<TMP_Text>().text;

    [Fact]
    public void HostStartsServerPlayerAndSpawner()
    {
        // With join false only the host runs, so it is server and client at once, which the next
        // assert requires.
        Scene scene = Game.Start(join: false);
        PlayerController host = scene.Player(0);
        Assert.True(NetworkServer.active && NetworkClient.active);
        Assert.Equal("Player 1", host.GetComponentInChildren<TMP_Text>().text);
        // Positions are compared as strings, so each axis is rounded to Vector3.ToString precision
        // and tiny float drift does not fail the check.
        Assert.Equal(new Vector3(0, 0, -5).ToString(), host.transform.position.ToString());
        Assert.NotNull(PowerSpawner.Instance);
        // timeScale starts at 1; the win test shows it dropping to 0 when a match ends.
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void JoinAddsSecondPlayerAndBothKnowEachOther()
    {
        Scene scene = Game.Start(join: false);
        // Two frames give Mirror time to spawn the joining player before it is read as Player(1).
        scene.Do("join", "frames 2");
        PlayerController host = scene.Player(0), joined = scene.Player(1);
        Assert.Equal("Player 2", joined.GetComponentInChildren<TMP_Text>().text);
        Assert.True(joined.isLocalPlayer);
        // The opponent link must be set in both directions, each player pointing at the other.
        Assert.Same(joined.transform, host.GetOpponentTransform());
        Assert.Same(host.transform, joined.GetOpponentTransform());
        // Starting a client again while one is connected must not throw; output over the next two
        // frames is scanned for any exception text.
        NetworkManager.singleton.StartClient();
        Assert.DoesNotContain("Exception", Game.Output(() => scene.Do("frames 2")));
    }

    [Fact]
    public void MoveWalksTurnsRunsAndSoundsFootsteps()
    {
        Scene scene = Game.Start(join: false);
        PlayerController player = scene.Player(0);
        Animator animator = player.GetComponent<Animator>();
        AudioSource steps = player.GetComponentInChildren<PlayerFootSteps>().GetComponent<AudioSource>();
        // Full forward input for 25 frames brings ForwardSpeed to 10 within 2 decimals and carries
        // the player more than 2 units past its start at z -5.
        scene.Do("move 0 1", "frames 25");
        Assert.Equal(10, animator.GetFloat("ForwardSpeed"), 2);
        Assert.True(player.transform.position.z > -3);
        // Walking footsteps play at volume at most 0.2; holding A to run raises them to 0.5.
        Assert.True(steps.isPlaying && steps.volume <= 0.2f);
        scene.Do("hold A", "frames 10");
        // Ten frames of running take the bar from 100 to 85, a drain of 1.5 per frame.
        Assert.Equal("85/100", scene.huds[0].runAbilityBarText.text);
        Assert.Equal(0.5f, steps.volume);
        scene.Do("release A", "move 1 0", "frames 10");
        // Once A is released the value is above 0.85, so the bar refills; the same quantity shows
        // here as a fraction and above as 85/100 text.
        Assert.True(scene.huds[0].RunAbilityValue > 0.85f);
        // Sideways input turns the player toward +x within ten frames.
        Assert.True(player.transform.forward.x > 0.5f);
        scene.Do("move 0 0", "frames 25");
        // With no input ForwardSpeed decays to exactly 0 within 25 frames.
        Assert.Equal(0, animator.GetFloat("ForwardSpeed"));
    }

    [Fact]
    public void JumpReadiesThenStartsAndLandingRestoresRootMotion()
    {
        Scene scene = Game.Start();
        PlayerController player = scene.Player(0);
        Animator animator = player.GetComponent<Animator>();
        // Holding jump only readies it; the launch happens on release with jump 0.
        scene.Do("jump 1", "frames 1");
        Assert.True(animator.GetBool("ReadyJump"));
        // Lifting the player to y 5 before release keeps it airborne, so after launch onGround,
        // root motion and ReadyJump are all off and it moves upward.
        player.transform.position = new Vector3(0, 5, -5);
        scene.Do("jump 0", "frames 1");
        Assert.False(animator.applyRootMotion || player.onGround || animator.GetBool("ReadyJump"));
        Assert.True(player.GetComponent<Rigidbody>().velocity.y > 0);
        // Putting it back at ground height for one frame is enough to land: root motion returns
        // and the first land flag is set.
        player.transform.position = new Vector3(0, 0, -5);
        scene.Do("frames 1");
        Assert.True(animator.applyRootMotion && player.onGround && player.readyToLandStateToPass[0]);
        // C toggles crouch, on with the first press and off with the second.
        scene.Do("press C", "frames 1");
        Assert.True(player.isCrouching && animator.GetBool("Crouching"));
        scene.Do("press C", "frames 1");
        Assert.False(player.isCrouching);
    }

    [Fact]
    public void FlashlightFollowsLookWhileHeldAndOtherPlayerSeesIt()
    {
        Scene scene = Game.Start();
        PlayerController player = scene.Player(0);
        FlashLight light = player.flashLightObject.GetComponent<FlashLight>();
        // A large downward look while LeftShift is held stops the spine pitch at 70 degrees rather
        // than at the full input.
        scene.Do("hold LeftShift", "look 0 -1000", "frames 2");
        Assert.True(light.isActivated && player.GetComponent<Animator>().GetBool("LampIdle"));
        Assert.Equal(70, player.spine.localEulerAngles.x, 2);
        // After control moves to seat 1, player 0's light is switched off and its spine zeroed by
        // hand; two frames later both are restored, so the held key keeps being applied while
        // another seat is active.
        scene.Do("look 0 0", "seat 1");
        light.TurnOff();
        player.spine.localEulerAngles = Vector3.zero;
        scene.Do("frames 2");
        Assert.True(light.isActivated);
        Assert.Equal(70, player.spine.localEulerAngles.x, 2);
        // Releasing the key back in seat 0 turns the light off within one frame.
        scene.Do("seat 0", "release LeftShift", "frames 1");
        Assert.False(light.isActivated);
    }

    [Fact]
    public void SpottedOpponentIsHitShakenAndAlerted()
    {
        Scene scene = Game.Start();
        PlayerController player = scene.Player(0), opponent = scene.Player(1);
        // The opponent must be in view at start for the marker (cubeUI) to show after one frame.
        scene.Do("frames 1");
        Assert.True(player.cubeUI.activeSelf);
        // One hit takes 5% of life, and both the overhead bar and the synced value read 0.95.
        scene.Hit(1);
        Assert.Equal(0.95f, opponent.overHeadLifeBar.fillAmount, 4);
        Assert.Equal(0.95f, opponent.lifeValueToPass, 4);
        // The hitter hears the Validation clip while the victim plays Alert.
        Assert.Equal("Validation", player.GetComponent<AudioSource>().clip.name);
        Assert.True(opponent.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("Alert", opponent.GetComponent<AudioSource>().clip.name);
        // Shake on the victim's camera is 4 right after the hit and back to 0 after 155 frames.
        Assert.Equal(4, Noise(scene.cameras[1]));
        scene.Do("frames 155");
        Assert.Equal(0, Noise(scene.cameras[1]));
    }

    [Fact]
    public void OnlyTheHitThatEmptiesLifeScoresAndTheEmptiedPlayerRespawns()
    {
        Scene scene = Game.Start();
        PlayerController player = scene.Player(0), opponent = scene.Player(1);
        // At 0.05 per hit, 19 hits leave life at 0.05 and score nothing; the 20th empties it and
        // scores one point.
        scene.Hit(19);
        Assert.Equal(0, player.score);
        scene.Hit(1);
        Assert.Equal(1, player.score);
        // Score text updates on the next frame; seat 1's HUD shows its own score, still 0.
        scene.Do("frames 1");
        Assert.Equal("1", scene.scoreUI.p1_score.text);
        scene.Do("seat 1", "frames 1");
        Assert.Equal("0", scene.scoreUI.p2_score.text);
        // The emptied player respawns with full life at the start point (0,0,-5).
        Assert.Equal(1, opponent.lifeValueToPass);
        Assert.Equal(1, opponent.overHeadLifeBar.fillAmount);
        Assert.Equal(new Vector3(0, 0, -5).ToString(), opponent.transform.position.ToString());
        // Moving it to z 5 and hitting once more shows life restarted from 1: it drops to 0.95 and
        // the score stays at 1.
        opponent.transform.position = new Vector3(0, 0, 5);
        scene.Do("seat 0", "frames 1");
        scene.Hit(1);
        Assert.Equal(0.95f, opponent.lifeValueToPass, 4);
        Assert.Equal(1, player.score);
    }

    [Fact]
    public void TwoPointsWinPauseAndOnlyTheHostMayLeave()
    {
        Scene scene = Game.Start();
        // One point leaves play running; the second point ends the match.
        scene.Score();
        Assert.False(scene.huds[0].popUpPanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        scene.Score();
        Assert.Equal("You win!", scene.huds[0].popUpMessage.text);
        // Only the host's HUD gets an active main-menu button; the losing client's is disabled,
        // and timeScale 0 pauses play.
        Assert.True(scene.huds[0].mainMenuButton.interactable);
        Assert.Equal("You lose!", scene.huds[1].popUpMessage.text);
        Assert.False(scene.huds[1].mainMenuButton.interactable);
        Assert.Equal(0, Time.timeScale);
        // Clicking main menu on the host stops the server within a frame and leaves no players.
        scene.huds[0].mainMenuButton.onClick.Invoke();
        scene.Do("frames 1");
        Assert.False(NetworkServer.active);
        Assert.Empty(scene.Players());
        // Hosting and joining again after leaving must pair the new players as opponents.
        scene.Do("host", "frames 2", "join", "frames 2");
        Assert.Same(scene.Player(1).transform, scene.Player(0).GetOpponentTransform());
    }

    [Fact]
    public void PowersSpawnJoinInventoryAndExpire()
    {
        Scene scene = Game.Start(join: false);
        // Two birds are dropped on one spot; the loop steps one frame at a time until the first is
        // destroyed (Unity's == null is true for destroyed objects), and the second must be gone
        // by then too.
        Power one = scene.Drop(scene.birdPower, Vector3.zero), other = scene.Drop(scene.birdPower, Vector3.zero);
        while (one != null) scene.Do("frames 1");
        Assert.True(other == null);
        // After 150 frames the spawner has listed a power; within the next 400 that first one
        // expires and leaves the list, while spawning goes on so a ghost and a bird are both
        // listed.
        scene.Do("frames 150");
        GameObject first = PowerSpawner.Instance.powersInventory[0];
        scene.Do("frames 400");
        Assert.True(first == null);
        Assert.DoesNotContain(first, PowerSpawner.Instance.powersInventory);
        Assert.Contains(PowerSpawner.Instance.powersInventory, go => go.GetComponent<GhostPower>() != null);
        Assert.Contains(PowerSpawner.Instance.powersInventory, go => go.GetComponent<BirdPower>() != null);
    }

    [Fact]
    public void TooltipShowsInsidePowerTrigger()
    {
        Scene scene = Game.Start(join: false);
        // Dropped at y 1.3 beside the host's start point the power is inside its trigger; moving
        // it to z -9, 4 units further, puts it outside.
        Power power = scene.Drop(scene.birdPower, new Vector3(0, 1.3f, -5));
        scene.Do("frames 1");
        Assert.True(power.tooltipUI.activeSelf);
        power.transform.position = new Vector3(0, 1.3f, -9);
        scene.Do("frames 1");
        Assert.False(power.tooltipUI.activeSelf);
    }

    [Fact]
    public void GrabHidesPowerFollowsPlayerAndFillsSlot()
    {
        Scene scene = Game.Start(join: false);
        PlayerController player = scene.Player(0);
        // A grabbed power is hidden, listed in the player's synced list and shown in slot 0 with a
        // full bar.
        Power power = scene.Grab(scene.birdPower)[0];
        Assert.True(power.isGrabbed);
        Assert.False(power.GetComponent<MeshRenderer>().enabled);
        Assert.Contains(power, player.powerSyncList);
        Assert.Equal("Bird", Label(scene.huds[0].powerSlots[0]));
        Assert.Equal(1, scene.huds[0].powerSlots[0].FillAmount);
        // No frame is stepped, so the power's x follows the player's at once, which holds because
        // the power is parented to the player.
        player.transform.position = new Vector3(3, 0, -5);
        Assert.Equal(3, power.transform.position.x, 3);
        scene.Do("join", "frames 2");
        // A second player's grab of an already grabbed power is refused, and the parent stays the
        // first player.
        power.CmdGrab(scene.Player(1).netIdentity);
        Assert.Same(player.transform, power.transform.parent);
    }

    [Fact]
    public void RightClickMovesHighlightAndWraps()
    {
        Scene scene = Game.Start(join: false);
        var slots = scene.huds[0].powerSlots;
        // Each right click moves the highlight one slot and plays a sound; three clicks wrap from
        // slot 2 back to 0, so there are three slots.
        scene.Do("click 1", "frames 1");
        Assert.True(slots[1].IsHighlighted && !slots[0].IsHighlighted);
        Assert.True(scene.huds[0].GetComponent<AudioSource>().isPlaying);
        scene.Do("click 1", "frames 1", "click 1", "frames 1");
        Assert.True(slots[0].IsHighlighted && !slots[2].IsHighlighted);
    }

    [Fact]
    public void ThrowDropsHighlightedPowerAndEmptiesItsSlotOnce()
    {
        Scene scene = Game.Start(join: false);
        PlayerController player = scene.Player(0);
        Power[] powers = scene.Grab(scene.birdPower, scene.birdPower);
        // T throws the highlighted slot-0 power: it becomes visible and unparented, lies 0.5 above
        // the player's feet at (0,0,-5), and the slot is emptied.
        scene.Do("press T", "frames 1");
        Assert.False(powers[0].isGrabbed);
        Assert.True(powers[0].GetComponent<MeshRenderer>().enabled);
        Assert.Null(powers[0].transform.parent);
        Assert.Equal(new Vector3(0, 0.5f, -5).ToString(), powers[0].transform.position.ToString());
        Assert.Equal("", Label(scene.huds[0].powerSlots[0]));
        Assert.Equal(0, scene.huds[0].powerSlots[0].FillAmount);
        // After the player moves, a second T throws nothing: the first power stays where it landed
        // and the slot-1 power stays grabbed, because the highlight is on the empty slot 0.
        player.transform.position = new Vector3(0, 0, -8);
        scene.Do("press T", "frames 1");
        Assert.Equal(new Vector3(0, 0.5f, -5).ToString(), powers[0].transform.position.ToString());
        Assert.True(powers[1].isGrabbed);
    }

    [Fact]
    public void BirdLiftsCameraForFiveSecondsAndIsConsumed()
    {
        Scene scene = Game.Start(join: false);
        Power power = scene.Grab(scene.birdPower)[0];
        CinemachineFreeLook camera = scene.cameras[0];
        // U uses the highlighted power; the bird raises the top and bottom orbits to 35.
        scene.Do("press U", "frames 1");
        Assert.Equal(35, camera.m_Orbits[0].m_Height);
        Assert.Equal(35, camera.m_Orbits[2].m_Height);
        scene.Do("frames 100");
        // The slot label counts the time left; after 261 frames in all the orbits return to 4.5
        // and 0.4, and 30 frames later the power is destroyed.
        Assert.Equal("59/100", Label(scene.huds[0].powerSlots[0]));
        scene.Do("frames 160");
        Assert.Equal(4.5f, camera.m_Orbits[0].m_Height);
        Assert.Equal(0.4f, camera.m_Orbits[2].m_Height);
        scene.Do("frames 30");
        Assert.True(power == null);
        Assert.DoesNotContain(power.gameObject, PowerSpawner.Instance.powersInventory);
    }

    [Fact]
    public void GhostHidesAndProtectsForFiveSeconds()
    {
        Scene scene = Game.Start();
        PlayerController player = scene.Player(0), opponent = scene.Player(1);
        Power power = scene.Grab(scene.ghostPower)[0];
        // Player 0 uses the ghost, then seat 1 drives the opponent, who turns to face -z and
        // left-clicks.
        scene.Do("press U", "frames 1", "seat 1", "frames 1");
        Assert.False(player.skinnedMeshRenderers[0].enabled);
        opponent.transform.forward = new Vector3(0, 0, -1);
        scene.Do("frames 1", "click 0", "frames 1");
        // The opponent's marker stays hidden and player 0's life stays full, so the ghost blocks
        // both spotting and hits.
        Assert.False(opponent.cubeUI.activeSelf);
        Assert.Equal(1, player.lifeValueToPass);
        // 300 frames later player 0 is visible again and the power is consumed.
        scene.Do("frames 300");
        Assert.True(player.skinnedMeshRenderers[0].enabled);
        Assert.True(power == null);
    }

    [Fact]
    public void LadderIsClimbedWhileTopCheckerIsInside()
    {
        Scene scene = Game.Start();
        PlayerController player = scene.Player(1);
        Rigidbody body = player.GetComponent<Rigidbody>();
        // Player 1 walks forward from its start into the ladder; gravity is off while climbing.
        scene.Do("seat 1", "move 0 1", "frames 20");
        Assert.True(player.GetComponent<Animator>().GetBool("Climbing") && player.isClimbing);
        Assert.False(body.useGravity);
        // Eight more frames end the climb: gravity returns and x settles at -0.5.
        scene.Do("frames 8");
        Assert.False(player.isClimbing);
        Assert.True(body.useGravity);
        Assert.Equal(-0.5f, player.transform.position.x, 3);
    }

    [Fact]
    public void LadderBackIsDescendedUntilGroundIsTouched()
    {
        Scene scene = Game.Start();
        PlayerController player = scene.Player(1);
        Animator animator = player.GetComponent<Animator>();
        // Walking on for 32 frames reaches the ladder's back, where the player descends at x -0.3;
        // four frames later ground is touched and descending stops.
        scene.Do("seat 1", "move 0 1", "frames 32");
        Assert.True(animator.GetBool("Descending") && player.isDescending);
        Assert.Equal(-0.3f, player.transform.position.x, 3);
        scene.Do("frames 4");
        Assert.False(animator.GetBool("Descending") || player.isDescending);
    }

    [Fact]
    public void LevelIsLaidOutTileByTile()
    {
        // With no player or network started, the tiles alone must put Ground-tagged colliders
        // under both corners (-9,-9) and (29,29), and nothing under x 31.
        new Scene();
        foreach (Vector3 at in new[] { new Vector3(-9, 5, -9), new Vector3(29, 5, 29) })
        {
            Assert.True(Physics.Raycast(new Ray(at, -Vector3.up), out RaycastHit hit, 10));
            Assert.True(hit.collider.CompareTag("Ground"));
        }
        Assert.False(Physics.Raycast(new Ray(new Vector3(31, 5, 0), -Vector3.up), out _, 10));
    }

    [Fact]
    public void OverheadFacesCameraAndPowerEffectSpawnsParticle()
    {
        Scene scene = Game.Start(join: false);
        Transform overhead = scene.Player(0).GetComponentInChildren<UILookAt>().transform;
        Vector3 toCamera = (Camera.main.transform.position - overhead.position).normalized;
        // A dot product above 0.999 means the overhead UI points within about 2.6 degrees of the
        // camera.
        Assert.True(Vector3.Dot(overhead.forward, toCamera) > 0.999f);

        int made = 0;
        // The effect's particle prefab is swapped for one that counts creations, so one frame
        // after the drop exactly one particle must have been made.
        Prefab counted = new Prefab("Counted", () => { made++; return new GameObject("Particle"); });
        Power power = scene.Drop(scene.birdPower, new Vector3(9, 1.3f, 9));
        power.powerEffect.GetComponent<PowerEffect>().powerParticle = counted;
        scene.Do("frames 1");
        Assert.Equal(1, made);
    }

    [Fact]
    public void LoadingScreenSaysConnecting()
    {
        // A fresh Scene with no host or join shows the loading screen and its connecting text.
        Scene scene = new Scene();
        Assert.True(scene.launcher.loadingScreen.activeSelf);
        Assert.Equal("Connecting to network...", scene.launcher.loadingText.text);
    }

    [Fact]
    public void InputManagerKeepsLocalLookAndFlashlightKey()
    {
        Scene scene = Game.Start(join: false);
        // look 3 4 gives a look input of x 3 and y 4; the input kept for seat 0 holds that y and
        // the flashlight key.
        scene.Do("look 3 4", "hold LeftShift", "frames 1");
        InputPkg input = scene.inputManager.GetInput(0);
        Assert.Equal(4, input.lookDirection.y);
        Assert.True(input.flashLightPressed);
    }

    [Fact]
    public void PlayersObserveSpawnedObjectsAndClientOnlyUiIsHidden()
    {
        Scene scene = Game.Start();
        NetworkIdentity spawner = PowerSpawner.Instance.netIdentity;
        // With two players, both connections observe the spawner and player 1.
        Assert.Equal(2, spawner.observers.Count);
        Assert.Equal(2, scene.Player(1).netIdentity.observers.Count);

        // A UI-layer object spawned with client authority ends inactive on the host, whether the
        // authority is the remote connection (1) or the host's own (0).
        foreach (int owner in new[] { 1, 0 })
        {
            GameObject ui = new GameObject("Client UI");
            ui.layer = LayerMask.NameToLayer("UI");
            ui.AddComponent<NetworkIdentity>().AssignClientAuthority(NetworkServer.connections[owner]);
            NetworkServer.Spawn(ui);
            Assert.False(ui.activeSelf);
        }
    }
}
