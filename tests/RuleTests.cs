/*
 * Checks the single rules behind the jobs by driving components directly, changing one field or
 * calling one method, then running a measured time and reading the result. The rules covered are
 * the inventory grid's placement arithmetic, the pursuer's sight, chase and search rules, and door
 * handling. Also covered are the wake and catch sequences, dialogue, room triggers, pickup and the
 * bed. Failures show up as state, Host.Errors, Host.Sounds or Host.LoadedScene, so each test
 * points at one branch.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and branches the jobs rest on, grouped by part.
/// </summary>
public class InventoryRules : Scene
{
    static InventoryManager Grid => InventoryManager.Instance;

    /// <summary>
    /// xUnit creates a new instance for every test, so each inventory test runs one frame of the
    /// scene before touching the grid.
    /// </summary>
    public InventoryRules() => Run(Program.Frame);

    static InventoryItem Item(int width, int height)
    {
        var item = ScriptableObject.CreateInstance<InventoryItem>();
        item.width = width;
        item.height = height;
        return item;
    }

    [Fact]
    public void RotationSwapsTheFootprint()
    {
        InventoryItem chest = Item(2, 3);
        // Rotated, a 2×3 item becomes 3 wide and 2 high. At (3, 2) it covers x 3–5 and y 2–3, so
        // (5, 3) holds it and (3, 1) stays empty.
        Assert.True(Grid.TryPlaceItem(chest, 3, 2, true));
        Assert.Equal(chest, Grid.GetItemAt(5, 3));
        Assert.True(Grid.IsCellEmpty(3, 1));
    }

    [Fact]
    public void OutOfBoundsFailsAndLeavesTheGridEmpty()
    {
        // The grid is 6 cells wide: a 2-wide item at x = 5 would need column 6, and x = −1 is
        // outside, so both fail without writing a cell. The same item fits at x = 4.
        Assert.False(Grid.TryPlaceItem(Item(2, 1), 5, 0, false));
        Assert.False(Grid.TryPlaceItem(Item(1, 1), -1, 0, false));
        Assert.True(Grid.IsCellEmpty(5, 0));
        Assert.Empty(Grid.placedItems);
        Assert.True(Grid.TryPlaceItem(Item(2, 1), 4, 0, false));
    }

    [Fact]
    public void OverlapFailsAndLeavesTheGridAsItWas()
    {
        InventoryItem box = Item(2, 2);
        Grid.TryPlaceItem(box, 0, 0, false);
        // The box covers (0..1, 0..1), and a 3×1 item at (1, 1) would meet it at (1, 1). So
        // nothing is placed, not even the free cell (2, 1).
        Assert.False(Grid.TryPlaceItem(Item(3, 1), 1, 1, false));
        Assert.True(Grid.IsCellEmpty(2, 1));
        Assert.Equal(box, Grid.GetItemAt(1, 1));
        Assert.Single(Grid.placedItems);
    }

    [Fact]
    public void RemoveClearsEveryCoveredCell()
    {
        InventoryItem box = Item(2, 2);
        Grid.TryPlaceItem(box, 1, 1, false);
        // Removal takes the same origin and rotation as placement and clears all four cells from
        // (1, 1) to (2, 2).
        Grid.RemoveItem(box, 1, 1, false);
        Assert.True(Grid.IsCellEmpty(1, 1));
        Assert.True(Grid.IsCellEmpty(2, 2));
        Assert.Empty(Grid.placedItems);
    }
}

public class PursuerRules : Scene
{
    [Fact]
    public void SightNeedsRangeConeAndAClearLine()
    {
        // A player 10.5 units ahead is out of range, and one 4 units to the side, 90° off his
        // facing, is out of the cone.
        Place(new Vector3(10f, 0f, 0f), 90f, new Vector3(20.5f, 1f, 0f));
        Assert.Equal(HolmesAI.HolmesState.Patrolling, Holmes.currentState);
        Place(new Vector3(10f, 0f, 0f), 90f, new Vector3(10f, 1f, 4f));
        Assert.Equal(HolmesAI.HolmesState.Patrolling, Holmes.currentState);
        // Eight units straight ahead is within range and cone, so the line to that point must be
        // blocked.
        Place(new Vector3(10f, 0f, 2f), 270f, new Vector3(2f, 1f, 2f));
        Assert.Equal(HolmesAI.HolmesState.Patrolling, Holmes.currentState);
    }

    [Fact]
    public void CrouchingShrinksRangeAndCone()
    {
        Host.Hold(KeyCode.LeftControl);
        Run(1f);
        Place(new Vector3(10f, 0f, 0f), 90f, new Vector3(16f, 1f, 0f));
        Assert.Equal(HolmesAI.HolmesState.Patrolling, Holmes.currentState);
        // At (12, 1, 1.5) the player is 2.5 units away and atan(1.5 / 2) ≈ 37° off his facing.
        // Crouched they are unseen and standing they are seen, so crouching narrows the cone below
        // 37°.
        Place(new Vector3(10f, 0f, 0f), 90f, new Vector3(12f, 1f, 1.5f));
        Assert.Equal(HolmesAI.HolmesState.Patrolling, Holmes.currentState);
        Host.Release(KeyCode.LeftControl);
        Run(1f);
        Place(new Vector3(10f, 0f, 0f), 90f, new Vector3(12f, 1f, 1.5f));
        Assert.Equal(HolmesAI.HolmesState.Chasing, Holmes.currentState);
    }

    [Fact]
    public void StalledChaseTimesOutToPatrol()
    {
        // With chase speed 0 he cannot close in, and the chase still gives up between 3 s and 3.5
        // s after the player is lost.
        Holmes.chaseSpeed = 0f;
        Place(new Vector3(10f, 0f, 2f), 270f, new Vector3(7f, 1f, 2f));
        P.position = new Vector3(2f, 1f, 2f);
        Run(3f);
        Assert.Equal(HolmesAI.HolmesState.Chasing, Holmes.currentState);
        Run(0.5f);
        Assert.Equal(HolmesAI.HolmesState.Patrolling, Holmes.currentState);
    }

    [Fact]
    public void LostPlayerIsSoughtWhereLastSeen()
    {
        Place(new Vector3(10f, 0f, 2f), 270f, new Vector3(7f, 1f, 2f));
        P.position = new Vector3(7f, 1f, 1f);
        Run(Program.Frame);
        // The destination is the last point where he saw the player, (7, 1, 0), not where the
        // player has since gone.
        P.position = new Vector3(7f, 1f, 0f);
        Run(Program.Frame);
        P.position = new Vector3(2f, 1f, 2f);
        Run(Program.Frame);
        Assert.Equal(new Vector3(7f, 1f, 0f), Holmes.GetComponent<UnityEngine.AI.NavMeshAgent>().destination);
    }

    [Fact]
    public void WithoutCatchSequenceItKeepsChasingAndLogs()
    {
        Run(Program.Frame);
        // With the singleton cleared, a gap of 1.05 units that would otherwise catch leaves him
        // chasing and logs the error.
        CatchSequence.Instance = null;
        Place(new Vector3(11.05f, 0f, 0f), 270f, new Vector3(10f, 1f, 0f));
        Run(Program.Frame);
        Assert.Equal(HolmesAI.HolmesState.Chasing, Holmes.currentState);
        Assert.Contains("CatchSequence Instance is null!", Host.Errors);
    }
}

public class DoorRules : Scene
{
    [Fact]
    public void DoorWithNoKeySetNeverOpens()
    {
        Run(Program.Frame);
        InventoryManager.Instance.TryPlaceItem(h.studyDoor.requiredKey, 0, 0, false);
        // The key is in the grid, but with requiredKey cleared Interact keeps the door locked and
        // shut.
        h.studyDoor.requiredKey = null;
        h.studyDoor.Interact();
        Run(1f);
        Assert.Equal("This door is locked...", h.message.text);
        Assert.True(h.studyDoor.isLocked);
        Assert.False(h.studyDoor.isOpen);
    }

    [Fact]
    public void PursuerOpensOnlyUnlockedClosedIdleDoors()
    {
        Holmes.DeactivateHolmes();
        Run(Program.Frame);
        // A locked door ignores the pursuer's request and does not start moving.
        h.studyDoor.HolmesOpenDoor();
        Assert.False(h.studyDoor.isAnimating);
        h.hallDoor.Interact();
        // The player's Interact already has the door swinging, so the request made at the same
        // moment does nothing.
        h.hallDoor.HolmesOpenDoor();
        Run(1f);
        Assert.True(h.hallDoor.isOpen);
        // An open door ignores the request too, and it is still open 7 s later.
        h.hallDoor.HolmesOpenDoor();
        Run(1f);
        Assert.True(h.hallDoor.isOpen);
        Run(6f);
        Assert.True(h.hallDoor.isOpen);
    }

    [Fact]
    public void DoorClosedDuringThePursuersHoldStaysClosed()
    {
        Holmes.DeactivateHolmes();
        Run(Program.Frame);
        // The player shuts the door a second after Holmes opens it, and 6 s on it is still shut:
        // his pending close did not toggle it back open.
        h.hallDoor.HolmesOpenDoor();
        Run(1f);
        h.hallDoor.Interact();
        Run(6f);
        Assert.False(h.hallDoor.isOpen);
        h.hallDoor.HolmesOpenDoor();
        // In the second round the player closes it 4.3 s after Holmes opened it, and 3 s later it
        // is still shut at 0° yaw.
        Run(4.3f);
        h.hallDoor.Interact();
        Run(3f);
        Assert.False(h.hallDoor.isOpen);
        Assert.Equal(0f, h.hallDoor.transform.eulerAngles.y, 1);
    }
}

public class WakeUpRules : Scene
{
    [Fact]
    public void WithoutAFadePanelControlStillComesBack()
    {
        // Clearing fadePanel must raise no error, and after 7.5 s control and the first objective
        // still come back.
        Object.FindObjectOfType<WakeUpSequence>().fadePanel = null;
        Run(7.5f);
        Assert.Empty(Host.Errors);
        Assert.True(h.player.GetComponent<PlayerMovement>().enabled);
        Assert.Equal("Something is wrong. Find out what happened.", h.objective.text);
    }
}

public class CatchRules : Scene
{
    void Catch()
    {
        // Holmes 1.05 units from the player and facing them is close enough to catch at once.
        Place(new Vector3(11.05f, 0f, 0f), 270f, new Vector3(10f, 1f, 0f));
    }

    [Fact]
    public void PressOnTheLastFrameStillEscapes()
    {
        Run(Program.Frame);
        // With no time allowed and one press needed, a press in the first frame of the catch still
        // escapes.
        CatchSequence.Instance.timeLimit = 0f;
        CatchSequence.Instance.totalButtonPresses = 1;
        Catch();
        Press(KeyCode.E);
        Run(1f);
        Assert.Null(Host.LoadedScene);
        Assert.Contains("running", Host.Sounds);
    }

    [Fact]
    public void NoGameOverSceneLogsAndLoadsNothing()
    {
        Run(Program.Frame);
        CatchSequence.Instance.gameOverSceneName = "";
        Catch();
        // With an empty scene name, running out the 10 s limit logs an error, loads nothing and
        // gives control back.
        Run(11f);
        Assert.Null(Host.LoadedScene);
        Assert.Contains("Game Over scene name is not set in CatchSequence!", Host.Errors);
        Assert.True(h.player.GetComponent<PlayerMovement>().enabled);
    }
}

public class DialogueRules : Scene
{
    [Fact]
    public void SecondConversationWhileTalkingIsIgnored()
    {
        Run(Program.Frame);
        var other = ScriptableObject.CreateInstance<DialogueData>();
        other.npcName = "Holmes";
        other.lines = new[] { "Hello." };
        DialogueManager.Instance.StartDialogue(h.npc.dialogueData, h.npc);
        // The second call arrives while Ana is talking and is dropped, so her name and first line
        // stay on screen.
        DialogueManager.Instance.StartDialogue(other);
        Run(1f);
        Assert.Equal("Ana", h.npcName.text);
        Assert.Equal("You are awake.", h.line.text);
    }

    [Fact]
    public void TemporaryObjectiveAfterTalkGivesWayToThePermanentOne()
    {
        WakeUp();
        h.npc.isPermanentObjective = false;
        DialogueManager.Instance.StartDialogue(h.npc.dialogueData, h.npc);
        // Six clicks finish typing and step through every line, ending the talk. The temporary
        // objective then gives way after about 5 s.
        for (int i = 0; i < 6; i++) Click();
        Assert.Equal("Find the study key.", h.objective.text);
        Run(5.1f);
        Assert.Equal("Something is wrong. Find out what happened.", h.objective.text);
    }
}

public class PlaceRules : Scene
{
    [Fact]
    public void RoomsIgnoreAnyoneButThePlayer()
    {
        Run(Program.Frame);
        var cat = new GameObject("Cat");
        // A CharacterController on an object other than the player, placed in the hall, neither
        // plays the creak nor raises the hall volume.
        cat.AddComponent<CharacterController>();
        cat.transform.position = new Vector3(10f, 1f, 0f);
        Run(1f);
        Assert.DoesNotContain("Hall enter creak", Host.Sounds);
        Assert.Equal(0f, h.hall.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void FullInventorySaysSoAndLeavesTheItem()
    {
        Run(Program.Frame);
        // Twenty-four keys at (i % 6, i / 6) fill every cell of a 6×4 grid, so the document cannot
        // fit and stays in the world.
        for (int i = 0; i < 24; i++) InventoryManager.Instance.TryPlaceItem(h.studyDoor.requiredKey, i % 6, i / 6, false);
        h.document.Interact();
        Run(Program.Frame);
        Assert.Equal("Inventory is full!", h.message.text);
        Assert.True(h.document.gameObject.activeSelf);
    }

    [Fact]
    public void ItemIsPickedUpOnce()
    {
        Run(Program.Frame);
        h.document.Interact();
        h.document.Interact();
        Assert.Single(InventoryManager.Instance.placedItems);
    }

    [Fact]
    public void CrouchedPlayerStaysDownUnderTheTable()
    {
        WakeUp();
        P.position = new Vector3(13f, 1f, 6f);
        // After a second of Control at (13, 1, 6), the player is still crouched a second later.
        // Moved to (10, 1, 0), they stand up.
        Walk(1f, KeyCode.LeftControl);
        Run(1f);
        Assert.True(h.player.GetComponent<CrouchSystem>().isCrouching);
        P.position = new Vector3(10f, 1f, 0f);
        Run(1f);
        Assert.False(h.player.GetComponent<CrouchSystem>().isCrouching);
    }

    [Fact]
    public void BedIgnoresASecondSleep()
    {
        Run(Program.Frame);
        h.bed.Interact();
        // Two Interact calls in a row play the sleep drone only once.
        h.bed.Interact();
        Run(1f);
        Assert.Equal(1, Count("sleep drone"));
    }
}
