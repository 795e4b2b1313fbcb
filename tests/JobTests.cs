/*
 * Plays the game scene through simulated keys, mouse movement and elapsed time, and checks only
 * what a player would notice. That means positions, UI text and visibility, the names recorded in
 * Host.Sounds, Host.LoadedScene and Host.Labels. Numbers passed to Run are seconds of game time,
 * and Program.Frame advances a single frame. Most tests call WakeUp() first, because movement,
 * looking and interaction stay off until the opening sequence hands control back. Pursuer tests
 * set up positions with Place, then follow the state machine through Holmes.currentState and its
 * NavMeshAgent.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>
/// One test a job of ../shared/JOBS.md, driven by keys, mouse and waits.
/// </summary>
public class JobTests : Scene
{
    [Fact]
    public void WakeUpStartsBlackAndFrozenThenHandsControlBack()
    {
        Run(Program.Frame);
        // One frame in, the wake fade's CanvasGroup is fully opaque and PlayerMovement is still
        // disabled; the yaw is compared to one decimal place.
        Assert.Equal(1f, h.wakeFade.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(new Vector3(0f, 1f, 0f), P.position);
        Assert.Equal(0f, P.eulerAngles.y, 1);
        Assert.False(h.player.GetComponent<PlayerMovement>().enabled);
        // 7.5 s covers the whole wake sequence. The filtered list of length one proves the scream
        // played exactly once, while the heartbeat only has to have played at least once.
        Run(7.5f);
        Assert.Equal(new[] { "scream" }, Host.Sounds.Where(s => s == "scream"));
        Assert.Contains("heartbeat", Host.Sounds);
        Assert.False(h.wakeFade.activeSelf);
        Assert.True(h.player.GetComponent<PlayerMovement>().enabled);
        Assert.True(h.cameraHolder.GetComponent<MouseLook>().enabled);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal("Something is wrong. Find out what happened.", h.objective.text);
    }

    [Fact]
    public void WalkFollowsFacingAndShiftSprintsButNotWhileDisabled()
    {
        // Before WakeUp, a second of W leaves the position unchanged because movement is still
        // off.
        Walk(1f, KeyCode.W);
        Assert.Equal(new Vector3(0f, 1f, 0f), P.position);
        WakeUp();
        Walk(1f, KeyCode.W);
        // One second of W after waking moves 3 units along +z, the starting facing, so walking
        // speed is 3 units per second.
        Assert.Equal(3f, P.position.z, 1);
        Turn(90f);
        // After a 90° turn, forward is +x; going from x = 0 to x = 6 in one second with Shift
        // means sprinting is 6 units per second, twice walking.
        Walk(1f, KeyCode.W, KeyCode.LeftShift);
        Assert.Equal(6f, P.position.x, 1);
        // Facing +x, A strafes toward +z, taking z from 3 to 6 in one second at walking speed.
        Walk(1f, KeyCode.A);
        Assert.Equal(6f, P.position.z, 1);
    }

    [Fact]
    public void MouseTurnsBodyAndPitchesHolderWithinNinetyDegrees()
    {
        WakeUp();
        // The 45° of yaw goes to the body and the 30° of pitch to the holder's local x rotation,
        // which eulerAngles reports in 0..360.
        Turn(45f, 30f);
        Assert.Equal(45f, P.eulerAngles.y, 1);
        Assert.Equal(30f, h.cameraHolder.transform.localRotation.eulerAngles.x, 1);
        // A further −300° would take the pitch from 30° to −270°. The clamp stops it at −90°,
        // where the holder's forward points straight up (y = 1), and the body's yaw stays at 45°.
        Turn(0f, -300f);
        Assert.Equal(1f, h.cameraHolder.transform.forward.y, 3);
        Assert.Equal(45f, P.eulerAngles.y, 1);
    }

    [Fact]
    public void ControlCrouchesAndReleaseStands()
    {
        WakeUp();
        var controller = h.player.GetComponent<CharacterController>();
        // Holding Control for a second halves the controller height from 2 to 1 and drops the
        // holder from 0.6 to 0.2 local y; releasing it restores both.
        Host.Hold(KeyCode.LeftControl);
        Run(1f);
        Assert.True(h.player.GetComponent<CrouchSystem>().isCrouching);
        Assert.Equal(1f, controller.height, 2);
        Assert.Equal(0.2f, h.cameraHolder.transform.localPosition.y, 2);
        Host.Release(KeyCode.LeftControl);
        Run(1f);
        Assert.False(h.player.GetComponent<CrouchSystem>().isCrouching);
        Assert.Equal(2f, controller.height, 2);
        Assert.Equal(0.6f, h.cameraHolder.transform.localPosition.y, 2);
    }

    [Fact]
    public void PromptShowsWhatIsInReachAndEUsesIt()
    {
        WakeUp();
        GoTo(3f, 0f);
        LookAt(5f, 0f);
        Assert.Equal("Open Door", h.prompt.text);
        // Facing away leaves nothing in reach, so the prompt object is hidden rather than left
        // showing old text.
        Turn(180f);
        Assert.False(h.prompt.gameObject.activeSelf);
        GoTo(13f, 0f);
        LookAt(15f, 0f);
        Assert.Equal("Locked. A key must be somewhere.", h.prompt.text);
        // The spot at (12, −2.5) holds the document: the prompt reads Pick Up, and E deactivates
        // its object.
        GoTo(12f, -1f);
        LookAt(12f, -2.5f);
        Assert.Equal("Pick Up", h.prompt.text);
        Press(KeyCode.E);
        Assert.False(h.document.gameObject.activeSelf);
    }

    [Fact]
    public void DoorSwingsAndOpensLockedOnlyWithItsKey()
    {
        WakeUp();
        GoTo(3f, 0f);
        LookAt(5f, 0f);
        Press(KeyCode.E);
        // One second lets the swing finish at 90° yaw, and the prompt then offers closing.
        Run(1f);
        Assert.True(h.hallDoor.isOpen);
        Assert.Equal(90f, h.hallDoor.transform.eulerAngles.y, 1);
        Assert.Equal("Close Door", h.prompt.text);
        GoTo(13f, 0f);
        LookAt(15f, 0f);
        Press(KeyCode.E);
        Run(1f);
        Assert.Equal("This door is locked...", h.message.text);
        Assert.False(h.studyDoor.isOpen);
        Assert.Contains("door rattle", Host.Sounds);
        // The key goes straight into cell (0, 0), skipping pickup. The next E both unlocks and
        // opens, and the door stays unlocked.
        InventoryManager.Instance.TryPlaceItem(h.studyDoor.requiredKey, 0, 0, false);
        Press(KeyCode.E);
        Assert.Equal("Door unlocked!", h.message.text);
        Run(1f);
        Assert.True(h.studyDoor.isOpen);
        Assert.False(h.studyDoor.isLocked);
    }

    [Fact]
    public void KeyShowsOnItsPanelAndJoinsTheGridWhenThatCloses()
    {
        WakeUp();
        GoTo(3f, 0f);
        GoTo(10f, 0f);
        GoTo(10f, 5f);
        GoTo(7f, 10.5f);
        LookAt(7f, 12f);
        Press(KeyCode.E);
        // E on the key opens its panel first, and cell (0, 0) stays empty until the click closes
        // the panel.
        Assert.True(h.keyPanel.activeSelf);
        Assert.Equal("Study Key", h.keyName.text);
        Assert.True(InventoryManager.Instance.IsCellEmpty(0, 0));
        Click();
        Assert.False(h.keyPanel.activeSelf);
        Assert.Equal(h.studyDoor.requiredKey, InventoryManager.Instance.GetItemAt(0, 0));
        Assert.False(h.key.gameObject.activeSelf);
        Assert.Equal("Study Key", h.inventoryUI.cellImages[0].sprite.name);
        // A further click with the panel closed must not add the key a second time.
        Click();
        Assert.Single(InventoryManager.Instance.placedItems);
    }

    [Fact]
    public void TabOpensAndClosesTheGridShowingEachCell()
    {
        WakeUp();
        h.document.Interact();
        Press(KeyCode.Tab);
        Assert.True(h.inventoryPanel.activeSelf);
        // Disabled cell images read as empty strings. The letter fills cells 0 and 1, and every
        // cell from index 2 on must be empty.
        string[] cells = h.inventoryUI.cellImages.Select(c => c.enabled ? c.sprite.name : "").ToArray();
        Assert.Equal(new[] { "Letter", "Letter", "" }, cells.Take(3));
        Assert.All(cells.Skip(2), c => Assert.Equal("", c));
        Press(KeyCode.Tab);
        Assert.False(h.inventoryPanel.activeSelf);
    }

    [Fact]
    public void TalkTypesLinesClicksAdvanceAndEndSetsObjective()
    {
        WakeUp();
        GoTo(3f, 0f);
        GoTo(10f, 0f);
        GoTo(10f, 5f);
        GoTo(12f, 9.5f);
        LookAt(12f, 11f);
        Assert.Equal("Talk", h.prompt.text);
        Press(KeyCode.E);
        Assert.Equal("Ana", h.npcName.text);
        Assert.False(h.player.GetComponent<PlayerMovement>().enabled);
        // After 0.1 s the line is only partly typed. In the StartsWith call the expected prefix
        // comes first, so it checks that the shown text is a prefix of the full line.
        Run(0.1f);
        Assert.NotEqual("You are awake.", h.line.text);
        Assert.StartsWith(h.line.text, "You are awake.");
        // A click while typing shows the whole line and the continue prompt. The next click moves
        // on, and 2 s let the second line type out.
        Click();
        Assert.Equal("You are awake.", h.line.text);
        Assert.True(h.continuePrompt.gameObject.activeSelf);
        Click();
        Run(2f);
        Assert.Equal("He walks the halls at night.", h.line.text);
        // The last clicks end the talk; 0.5 s later the panel is closed, control and the cursor
        // lock are back, and the talk's objective is set.
        Click();
        Run(2f);
        Click();
        Run(0.5f);
        Assert.False(h.dialoguePanel.activeSelf);
        Assert.True(h.player.GetComponent<PlayerMovement>().enabled);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal("Find the study key.", h.objective.text);
    }

    [Fact]
    public void TemporaryObjectiveGivesWayToThePermanentOne()
    {
        WakeUp();
        GoTo(3f, 0f);
        GoTo(8f, 0f);
        Assert.Equal("Search the house.", h.objective.text);
        // Entering the hall at (8, 0) sets a temporary objective, and 5 s later the permanent one
        // shows again.
        Run(5f);
        Assert.Equal("Something is wrong. Find out what happened.", h.objective.text);
    }

    [Fact]
    public void HudMessageHidesAfterItsTimeAndANewerOneRestartsIt()
    {
        WakeUp();
        GoTo(13f, 0f);
        LookAt(15f, 0f);
        Press(KeyCode.E);
        Assert.True(h.message.gameObject.activeSelf);
        // The second E at 1.5 s restarts the timer: the message is still up 1 s after the restart
        // (2.5 s in) and gone 2.1 s after it (3.6 s in).
        Run(1.5f);
        Press(KeyCode.E);
        Run(1f);
        Assert.True(h.message.gameObject.activeSelf);
        Run(1.1f);
        Assert.False(h.message.gameObject.activeSelf);
    }

    [Fact]
    public void RoomsFadeAmbienceSetObjectivesAndSwitchTheBedOn()
    {
        WakeUp();
        var bedroom = h.bedroom.GetComponent<AudioSource>();
        var hall = h.hall.GetComponent<AudioSource>();
        Assert.Equal(0.2f, bedroom.volume, 2);
        GoTo(3f, 0f);
        GoTo(8f, 0f);
        // Two seconds after entering the hall, the hall source has faded up to 0.2 and the bedroom
        // one down to 0.
        Run(2f);
        Assert.Contains("Hall enter creak", Host.Sounds);
        Assert.Equal(0.2f, hall.volume, 2);
        Assert.Equal(0f, bedroom.volume, 2);
        // Reaching (18, 0) enters the study, which turns on the bed's collider and passes it the
        // scene name set here.
        h.study.bedNextSceneName = "Night3";
        GoTo(18f, 0f);
        Run(Program.Frame);
        Assert.True(h.bed.GetComponent<Collider>().enabled);
        Assert.Equal("Night3", h.bed.nextSceneName);
        Assert.Equal("Go back to bed.", h.objective.text);
        // The study component compares equal to null, as a destroyed Unity object does.
        Assert.True(h.study == null);
    }

    [Fact]
    public void AtmosphereFadesInAndOutAndRandomSoundsPlayBetween()
    {
        Run(4f);
        var atmosphere = Object.FindObjectOfType<AmbientSoundManager>().GetComponent<AudioSource>();
        Assert.True(atmosphere.isPlaying);
        Assert.InRange(atmosphere.volume, 0.1f, 0.3f);
        while (atmosphere.isPlaying) Run(Program.Frame);
        // The loop is stepped frame by frame until it stops, and by then its volume has faded
        // below 0.02.
        Assert.True(atmosphere.volume < 0.02f);
        Run(40f);
        // Over 40 more seconds at least two atmosphere sounds are recorded in all, and at least
        // one of the four random sounds plays.
        Assert.True(Host.Sounds.Count(s => s.StartsWith("atmosphere")) >= 2);
        Assert.Contains(Host.Sounds, s => s == "floor creak" || s == "distant footsteps" || s == "wind gust" || s == "piano note");
    }

    [Fact]
    public void PursuerWalksBetweenWaypointsPausingAtEach()
    {
        var agent = Holmes.GetComponent<NavMeshAgent>();
        Run(Program.Frame);
        Vector3 first = agent.destination;
        Assert.Contains(Holmes.waypoints, w => w.position == first);
        Assert.Equal(1.5f, agent.speed);
        // The agent is stepped until it stops, for at most 1800 frames. It must then be within
        // waypointReachedDistance of the first waypoint, and it moves on to another one after a
        // 2.1 s pause.
        for (int i = 0; i < 1800 && !agent.isStopped; i++) Run(Program.Frame);
        Assert.True(Vector3.Distance(Holmes.transform.position, first) <= Holmes.waypointReachedDistance);
        Run(2.1f);
        Assert.False(agent.isStopped);
        Assert.NotEqual(first, agent.destination);
    }

    [Fact]
    public void PursuerSeesAndChasesAtChaseSpeed()
    {
        // Holmes starts at x = 10 facing +x with the player 4 units ahead. Seeing the player
        // switches him to Chasing at speed 3.5 and plays the line at once.
        Place(new Vector3(10f, 0f, 0f), 90f, new Vector3(14f, 1f, 0f));
        Assert.Equal(HolmesAI.HolmesState.Chasing, Holmes.currentState);
        Assert.Equal(3.5f, Holmes.GetComponent<NavMeshAgent>().speed);
        Assert.Contains("holmes: there you are", Host.Sounds);
        Run(0.3f);
        // At 3.5 units per second, 0.3 s covers about 1.05 units, taking x past 10.9.
        Assert.True(Holmes.transform.position.x > 10.9f);
    }

    [Fact]
    public void PursuerWalksToASprintNoiseWaitsThenPatrols()
    {
        // The player is behind Holmes, out of the cone, so a single sprinting frame makes him
        // investigate instead of chase.
        Place(new Vector3(10f, 0f, 2f), 90f, new Vector3(6f, 1f, -2f));
        Host.Hold(KeyCode.LeftShift);
        Walk(Program.Frame, KeyCode.W);
        Host.Release(KeyCode.LeftShift);
        Assert.Equal(HolmesAI.HolmesState.Investigating, Holmes.currentState);
        // The player leaves so sight plays no part. After 3.5 s Holmes stands within 1 unit of
        // where the noise was made, and 3 s later he patrols.
        P.position = new Vector3(3f, 1f, -4f);
        Run(3.5f);
        Assert.Equal(HolmesAI.HolmesState.Investigating, Holmes.currentState);
        Assert.True(Vector3.Distance(Holmes.transform.position, new Vector3(6f, 0f, -2f)) <= 1f);
        Run(3f);
        Assert.Equal(HolmesAI.HolmesState.Patrolling, Holmes.currentState);
    }

    [Fact]
    public void PursuerSearchesWhereItLostThePlayerThenPatrols()
    {
        Place(new Vector3(10f, 0f, 2f), 270f, new Vector3(7f, 1f, 2f));
        Assert.Equal(HolmesAI.HolmesState.Chasing, Holmes.currentState);
        // The player jumps to x = 2, where Holmes facing −x from (10, 0, 2) cannot see them.
        P.position = new Vector3(2f, 1f, 2f);
        Run(0.7f);
        Assert.Equal(HolmesAI.HolmesState.Searching, Holmes.currentState);
        // After 0.7 s he is Searching and has moved from x = 10 to below 8.1, toward the last
        // point where he saw the player.
        Assert.True(Holmes.transform.position.x < 8.1f);
        Assert.Contains("holmes: where are you", Host.Sounds);
        Run(1f);
        // One second later the search heads for waypoints[2], and 9.3 s after that it ends in
        // patrol.
        Assert.Equal(Holmes.waypoints[2].position, Holmes.GetComponent<NavMeshAgent>().destination);
        Run(9.3f);
        Assert.Equal(HolmesAI.HolmesState.Patrolling, Holmes.currentState);
    }

    [Fact]
    public void PursuerOpensAClosedDoorPassesAndItClosesBehind()
    {
        // Sight range 0 keeps the player out of sight, so only the closed hall door in his path
        // matters: he stops, sets OpenDoor and starts the swing.
        Holmes.sightRange = 0f;
        Place(new Vector3(7f, 0f, 0f), 270f, new Vector3(-4f, 1f, -4f));
        Assert.True(h.hallDoor.isAnimating);
        Assert.True(Holmes.GetComponent<NavMeshAgent>().isStopped);
        Assert.True(h.holmesAnimator.GetBool("OpenDoor"));
        // The door is open 0.6 s later and closes again within the next 7 s.
        Run(0.6f);
        Assert.True(h.hallDoor.isOpen);
        Run(7f);
        Assert.False(h.hallDoor.isOpen);
    }

    [Fact]
    public void PursuerStandingStillTooLongHeadsForAnotherWaypoint()
    {
        // With a 10 s waypoint wait, a destination change between 2.9 s and 3.2 s can only come
        // from standing still too long.
        Holmes.waypointWaitTime = 10f;
        var agent = Holmes.GetComponent<NavMeshAgent>();
        Run(Program.Frame);
        Vector3 first = agent.destination;
        Holmes.transform.position = first;
        Run(2.9f);
        Assert.Equal(first, agent.destination);
        Run(0.3f);
        Assert.NotEqual(first, agent.destination);
    }

    [Fact]
    public void PursuerCanBeSwitchedOffAndBackOnToPatrol()
    {
        Run(Program.Frame);
        Holmes.DeactivateHolmes();
        Vector3 at = Holmes.transform.position;
        Run(1f);
        Assert.False(Holmes.gameObject.activeSelf);
        Assert.Equal(at, Holmes.transform.position);
        // The state is forced to Searching, and ActivateHolmes must put it back to Patrolling and
        // set him moving.
        Holmes.currentState = HolmesAI.HolmesState.Searching;
        Holmes.ActivateHolmes();
        Run(1f);
        Assert.Equal(HolmesAI.HolmesState.Patrolling, Holmes.currentState);
        Assert.NotEqual(at, Holmes.transform.position);
        var agent = Holmes.GetComponent<NavMeshAgent>();
        for (int i = 0; i < 1800 && !agent.isStopped; i++) Run(Program.Frame);
        // Switching off and on while he waits at a waypoint must not leave him stopped.
        Holmes.DeactivateHolmes();
        Holmes.ActivateHolmes();
        Run(3f);
        Assert.False(agent.isStopped);
    }

    [Fact]
    public void AnimatorFollowsAgentSpeedAndState()
    {
        Run(1f);
        // After 1 s of patrol the Speed parameter matches the patrol speed of 1.5.
        Assert.Equal(1.5f, h.holmesAnimator.GetFloat("Speed"), 1);
        Place(new Vector3(10f, 0f, 0f), 90f, new Vector3(14f, 1f, 0f));
        Run(Program.Frame);
        Assert.True(h.holmesAnimator.GetBool("IsChasing"));
        // From 4 units at 3.5 units per second, one second is enough to catch; IsGrabbing then
        // replaces IsChasing.
        Run(1f);
        Assert.Equal(HolmesAI.HolmesState.Caught, Holmes.currentState);
        Assert.True(h.holmesAnimator.GetBool("IsGrabbing"));
        Assert.False(h.holmesAnimator.GetBool("IsChasing"));
    }

    [Fact]
    public void PursuerStepsBreathesAndSpeaksByState()
    {
        // Six seconds of patrol give 9 or 10 steps, one every 0.6 to 0.67 s. The third AudioSource
        // is the breathing.
        Run(6f);
        Assert.InRange(Count("holmes step"), 9, 10);
        AudioSource breathing = Holmes.GetComponents<AudioSource>()[2];
        Assert.Equal(0.1f, breathing.volume, 2);
        // From 9 units ahead, the chase gives 3 or 4 running steps in 1 s and louder breathing,
        // and within 2 s more the catch line plays.
        Place(new Vector3(10f, 0f, 0f), 90f, new Vector3(19f, 1f, 0f));
        Run(1f);
        Assert.InRange(Count("holmes run step"), 3, 4);
        Assert.True(breathing.volume > 0.5f);
        Run(2f);
        Assert.Contains("holmes: got you", Host.Sounds);
    }

    [Fact]
    public void CaughtPlayerMashesEToEscape()
    {
        WakeUp(withHolmes: true);
        Place(new Vector3(12f, 0f, 0f), 270f, new Vector3(10f, 1f, 0f));
        Run(0.5f);
        Assert.Equal(HolmesAI.HolmesState.Caught, Holmes.currentState);
        Assert.True(h.catchPanel.activeSelf);
        Assert.False(h.player.GetComponent<PlayerMovement>().enabled);
        // The catch panel shows, movement stops, and the countdown text starts at 10 s.
        Assert.Equal("Press E to Escape! (10s)", h.catchText.text);
        for (int i = 0; i < 10; i++) Press(KeyCode.E);
        Run(Program.Frame);
        // Ten presses fill the bar to 0.5, so twenty are needed; the twentieth closes the panel,
        // makes Holmes stumble and plays the running sound.
        Assert.Equal(0.5f, h.catchBar.fillAmount, 2);
        for (int i = 0; i < 10; i++) Press(KeyCode.E);
        Assert.False(h.catchPanel.activeSelf);
        Assert.True(h.holmesAnimator.GetBool("StumbleFall"));
        Assert.Contains("running", Host.Sounds);
        Run(0.5f);
        // The fade is opaque 0.5 s after escaping. By 3 s the player is at the escape point,
        // Holmes patrols, control is back, and no scene has loaded.
        Assert.Equal(1f, h.catchFade.GetComponent<CanvasGroup>().alpha);
        Run(2.5f);
        Assert.Equal(h.escapePoint.position, P.position);
        Assert.Equal(HolmesAI.HolmesState.Patrolling, Holmes.currentState);
        Assert.True(h.player.GetComponent<PlayerMovement>().enabled);
        Assert.False(h.catchFade.activeSelf);
        Assert.Null(Host.LoadedScene);
    }

    [Fact]
    public void CaughtPlayerOutOfTimeGetsGameOver()
    {
        WakeUp(withHolmes: true);
        Place(new Vector3(12f, 0f, 0f), 270f, new Vector3(10f, 1f, 0f));
        Run(0.5f);
        Press(KeyCode.E);
        // Ten seconds after Place, one press has not escaped and no scene has loaded yet; one more
        // second runs out the limit and loads GameOver.
        Run(9.5f);
        Assert.Null(Host.LoadedScene);
        Run(1f);
        Assert.Equal("GameOver", Host.LoadedScene);
    }

    [Fact]
    public void BedOnceSwitchedOnSleepsIntoTheNextScene()
    {
        WakeUp();
        GoTo(0f, 1f);
        LookAt(0f, 3.5f);
        // Before the study has been entered, the bed gives an empty prompt; after a visit to (18,
        // 0) it offers Sleep.
        Assert.Equal("", h.prompt.text);
        GoTo(3f, 0f);
        GoTo(18f, 0f);
        GoTo(0f, 1f);
        LookAt(0f, 3.5f);
        Assert.Equal("Sleep", h.prompt.text);
        Press(KeyCode.E);
        Assert.False(h.player.GetComponent<PlayerMovement>().enabled);
        Assert.Contains("sleep drone", Host.Sounds);
        // At 5.5 s the wake fade is back on but no scene has loaded; by 7 s it is opaque and
        // Night2 loads.
        Run(5.5f);
        Assert.True(h.wakeFade.activeSelf);
        Assert.Null(Host.LoadedScene);
        Run(1.5f);
        Assert.Equal(1f, h.wakeFade.GetComponent<CanvasGroup>().alpha);
        Assert.Equal("Night2", Host.LoadedScene);
    }

    [Fact]
    public void FrameTimeLabelShowsAtTopLeft()
    {
        Run(2f);
        // After 2 s exactly one label is drawn, showing a 16.7 ms frame as 60 fps.
        Assert.Equal(new[] { "16.7 ms (60 fps)" }, Host.Labels);
    }

    [Fact]
    public void TriggerVolumesHideTheirRenderer()
    {
        Assert.True(h.bedroomVolume.enabled);
        Run(Program.Frame);
        // The volume's renderer is on at load and off after the first frame.
        Assert.False(h.bedroomVolume.enabled);
    }

    [Fact]
    public void FloatingObjectIsLiftedToTheWaterButNotPulledDown()
    {
        Run(Program.Frame);
        // After one frame the boat sits at y 0.9; raised to y 2 it stays there, so the water only
        // pushes up.
        Assert.Equal(0.9f, h.paperBoat.transform.position.y);
        h.paperBoat.transform.position = new Vector3(14f, 2f, 12f);
        Run(Program.Frame);
        Assert.Equal(2f, h.paperBoat.transform.position.y);
    }
}
