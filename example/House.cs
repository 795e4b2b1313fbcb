/*
 * Builds the whole playable scene from code and returns a House that holds references to its key
 * objects. Build is the only entry point. It makes the player and camera first, then the UI panels
 * and the manager components wired to them, then rooms, walls, doors, items, the character and the
 * pursuer with its waypoints. Small static helpers make bare objects, colliders, texts and items.
 * The instance helpers Room, Door and Pickup add the game components, and every sound here is a
 * blank clip from Clip, told apart only by its name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Builds the house scene in code, standing in for the scene file: each of the game's components
/// placed as the game uses it. The layout is drawn in the README.
/// </summary>
public class House
{
    /// <summary>
    /// Wall puts each wall box on this layer, and the pursuer's sight mask is built as 1 &lt;&lt; 8
    /// = 256. So in that mask only these walls count: the doors and the kitchen table stay on the
    /// default layer.
    /// </summary>
    public const int WallLayer = 8;
    /// <summary>
    /// This is Unity's built-in Ignore Raycast layer. A raycast with the default mask skips it, so
    /// the interact ray passes through a room box to the door or item behind it.
    /// </summary>
    public const int IgnoreRaycastLayer = 2;

    /// <summary>
    /// These references are kept after Build so the host program can read the scene back;
    /// Program.Show reads the player, panels, texts, inventory screen and pursuer through them.
    /// </summary>
    public GameObject player, cameraHolder, wakeFade, catchFade, catchPanel, dialoguePanel, keyPanel, inventoryPanel;
    public HolmesAI holmes;
    public Animator holmesAnimator;
    public Door hallDoor, studyDoor;
    public WorldItem key, document;
    public NPCDialogue npc;
    public BedInteract bed;
    public RoomAmbience bedroom, hall, study;
    public WaterFloat paperBoat;
    public Renderer bedroomVolume;
    public InventoryUI inventoryUI;
    public TextMeshProUGUI objective, message, prompt, npcName, line, continuePrompt, keyName, keyDescription, catchText;
    public Image catchBar;
    public Transform escapePoint;

    /// <summary>
    /// A blank clip with a name and a length, standing in for the sound file.
    /// </summary>
    public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>
    /// The world position is set before parenting, and SetParent keeps the world position by
    /// default, so the given position is always in world space. For example, the Camera at (0, 1.6,
    /// -3) under the holder at the same point ends with a local offset of zero.
    /// </summary>
    static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// The collider itself is returned so callers can chain on it, as Wall does with gameObject and
    /// the bed with enabled. No isTrigger is set here.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    static TextMeshProUGUI Text(string name, Transform parent) => Make(name, Vector3.zero, parent).AddComponent<TextMeshProUGUI>();

    /// <summary>
    /// The icon is a sprite with only a name, the item's. The inventory cells copy that sprite, and
    /// Program.Show prints its name padded to 9 characters, so "Study Key" fills a cell exactly and
    /// "Letter" gets three spaces.
    /// </summary>
    static InventoryItem Item(string name, InventoryItem.ItemType type, int width, int height, string description)
    {
        var item = ScriptableObject.CreateInstance<InventoryItem>();
        item.name = item.itemName = name;
        item.itemType = type;
        item.width = width;
        item.height = height;
        item.itemDescription = description;
        item.itemIcon = new Sprite { name = name };
        return item;
    }

    static void Wall(string name, Vector3 center, Vector3 size) => Box(Make(name, center), size).gameObject.layer = WallLayer;

    /// <summary>
    /// A room is a box the size of the room on the Ignore Raycast layer, with a Renderer and
    /// DisableRenderer beside it. Its RoomAmbience carries the name, one enter sound, a 20 s
    /// ambience clip and the objective text.
    /// </summary>
    RoomAmbience Room(string name, Vector3 center, Vector3 size, string objective, bool permanent)
    {
        GameObject go = Make(name, center);
        go.layer = IgnoreRaycastLayer;
        Box(go, size);
        go.AddComponent<Renderer>();
        go.AddComponent<DisableRenderer>();
        RoomAmbience room = go.AddComponent<RoomAmbience>();
        room.roomName = name;
        room.roomEnterSounds = new[] { Clip(name + " enter creak", 1f) };
        room.roomAmbience = Clip(name + " ambience", 20f);
        room.roomObjective = objective;
        room.isPermanentObjective = permanent;
        return room;
    }

    /// <summary>
    /// The box is 0.2 thick along x, 2 high and 1.5 wide along z. That fills the doorway between
    /// the split walls: at x 5 they span z -5.25..-0.75 and 0.75..5.25, leaving exactly 1.5 around
    /// z 0.
    /// </summary>
    Door Door(string name, Vector3 position)
    {
        GameObject go = Make(name, position);
        Box(go, new Vector3(0.2f, 2f, 1.5f));
        Door door = go.AddComponent<Door>();
        door.openSound = Clip("door open", 1f);
        door.closeSound = Clip("door close", 1f);
        door.unlockSound = Clip("door unlock", 1f);
        door.lockedSound = Clip("door rattle", 1f);
        return door;
    }

    WorldItem Pickup(InventoryItem item, Vector3 position)
    {
        GameObject go = Make(item.itemName, position);
        Box(go, new Vector3(0.4f, 0.8f, 0.4f));
        WorldItem worldItem = go.AddComponent<WorldItem>();
        worldItem.item = item;
        return worldItem;
    }

    /// <summary>
    /// Random is seeded with 1 so random draws during and after the build follow the same sequence
    /// on each run with the same input.
    /// </summary>
    public static House Build()
    {
        Random.InitState(1);
        var h = new House();

        // Player: controller, movement, crouch and interact; the camera holder pitches.
        h.player = Make("Player", new Vector3(0f, 1f, -3f));
        h.player.tag = "Player";
        CharacterController cc = h.player.AddComponent<CharacterController>();
        cc.radius = 0.4f;
        h.player.AddComponent<PlayerMovement>();
        h.player.AddComponent<CrouchSystem>();
        PlayerInteract interact = h.player.AddComponent<PlayerInteract>();
        // World y 1.6 with the player at y 1 puts the holder 0.6 above the player's origin.
        // Program.Show reads yaw from the player and pitch from this holder's local rotation.
        h.cameraHolder = Make("CameraHolder", new Vector3(0f, 1.6f, -3f), h.player.transform);
        h.cameraHolder.AddComponent<MouseLook>().playerBody = h.player.transform;
        // PlayerInteract finds this camera with GetComponentInChildren and casts from it, so the
        // camera must stay under the player.
        Make("Camera", new Vector3(0f, 1.6f, -3f), h.cameraHolder.transform).AddComponent<Camera>();

        // Screen: texts, panels and the managers that drive them.
        Transform canvas = Make("Canvas", Vector3.zero).transform;
        h.prompt = interact.promptText = Text("Prompt", canvas);
        h.objective = Text("Objective", canvas);
        Make("Objectives", Vector3.zero).AddComponent<ObjectiveManager>().objectiveText = h.objective;
        h.message = Text("Message", canvas);
        Make("HUD", Vector3.zero).AddComponent<HUDMessage>().messageText = h.message;

        h.wakeFade = Make("WakeFadePanel", Vector3.zero, canvas);
        // Program.Show reads the alpha of this CanvasGroup as the fade level while the wake fade
        // is active.
        h.wakeFade.AddComponent<CanvasGroup>();
        h.catchFade = Make("CatchFadePanel", Vector3.zero, canvas);
        h.catchPanel = Make("CatchPanel", Vector3.zero, canvas);
        CatchSequence catchSequence = Make("Catch", Vector3.zero).AddComponent<CatchSequence>();
        catchSequence.catchPanel = h.catchPanel;
        catchSequence.fadePanel = h.catchFade;
        h.catchText = catchSequence.instructionText = Text("CatchText", h.catchPanel.transform);
        h.catchBar = catchSequence.progressBar = Make("CatchBar", Vector3.zero, h.catchPanel.transform).AddComponent<Image>();
        h.escapePoint = catchSequence.escapeSpawnPoint = Make("EscapePoint", new Vector3(-3f, 1f, -3f)).transform;
        catchSequence.runningSound = Clip("running", 3f);

        h.dialoguePanel = Make("DialoguePanel", Vector3.zero, canvas);
        DialogueManager dialogue = Make("Dialogue", Vector3.zero).AddComponent<DialogueManager>();
        dialogue.dialoguePanel = h.dialoguePanel;
        h.npcName = dialogue.nameText = Text("Name", h.dialoguePanel.transform);
        h.line = dialogue.dialogueText = Text("Line", h.dialoguePanel.transform);
        h.continuePrompt = dialogue.continuePrompt = Text("Continue", h.dialoguePanel.transform);
        h.continuePrompt.text = "Click to continue";

        h.keyPanel = Make("KeyPanel", Vector3.zero, canvas);
        KeyItemUI keyUI = Make("KeyUI", Vector3.zero).AddComponent<KeyItemUI>();
        keyUI.keyPanel = h.keyPanel;
        keyUI.keyIcon = Make("KeyIcon", Vector3.zero, h.keyPanel.transform).AddComponent<Image>();
        h.keyName = keyUI.keyNameText = Text("KeyName", h.keyPanel.transform);
        h.keyDescription = keyUI.keyDescriptionText = Text("KeyDescription", h.keyPanel.transform);

        // InventoryUI.Start reads the grid size from InventoryManager.Instance, so a manager has
        // to be in the scene with the screen.
        Make("Inventory", Vector3.zero).AddComponent<InventoryManager>();
        h.inventoryPanel = Make("InventoryPanel", Vector3.zero, canvas);
        h.inventoryUI = Make("InventoryScreen", Vector3.zero).AddComponent<InventoryUI>();
        h.inventoryUI.inventoryPanel = h.inventoryPanel;

        GameObject managers = Make("Managers", Vector3.zero);
        AmbientSoundManager ambient = managers.AddComponent<AmbientSoundManager>();
        ambient.atmosphereTracks = new[] { Clip("atmosphere low hum", 12f), Clip("atmosphere wind", 10f) };
        ambient.creakSounds = new[] { Clip("floor creak", 1f) };
        ambient.distantFootstepSounds = new[] { Clip("distant footsteps", 2f) };
        ambient.windSounds = new[] { Clip("wind gust", 3f) };
        ambient.pianoSounds = new[] { Clip("piano note", 2f) };
        managers.AddComponent<CutsceneManager>();
        managers.AddComponent<FPSDisplay>();

        // Bedroom: x -5..5, z -5..5; the bed at the north wall.
        GameObject bedObject = Make("Bed", new Vector3(0f, 1f, 3.5f));
        // The bed's box starts disabled, so the interact ray cannot hit it; the study volume gets
        // this bed through bedToActivate below. At y 1 with size 2, the bed spans z 2.5..4.5,
        // against the bedroom's north edge at z 5.
        Box(bedObject, new Vector3(2f, 2f, 2f)).enabled = false;
        h.bed = bedObject.AddComponent<BedInteract>();
        h.bed.fadePanel = h.wakeFade;
        h.bed.ambientDrone = Clip("sleep drone", 8f);

        WakeUpSequence wakeUp = Make("WakeUp", Vector3.zero).AddComponent<WakeUpSequence>();
        wakeUp.fadePanel = h.wakeFade;
        wakeUp.playerWakeUpPosition = Make("WakeUpPoint", new Vector3(0f, 1f, 0f)).transform;
        wakeUp.bedLookTarget = bedObject.transform;
        wakeUp.screamSound = Clip("scream", 1.5f);
        wakeUp.heartbeatSound = Clip("heartbeat", 1f);

        // The rooms tile the floor: bedroom x -5..5; hall x 5..15, z -3..3; kitchen x 5..15, z
        // 3..13; study x 15..25, z -5..5. The walls stand on their shared edges at x 5, x 15 and z
        // 3.
        h.bedroom = h.Room("Bedroom", new Vector3(0f, 1.5f, 0f), new Vector3(10f, 3f, 10f), "", false);
        h.bedroomVolume = h.bedroom.GetComponent<Renderer>();
        h.hall = h.Room("Hall", new Vector3(10f, 1.5f, 0f), new Vector3(10f, 3f, 6f), "Search the house.", false);
        h.Room("Kitchen", new Vector3(10f, 1.5f, 8f), new Vector3(10f, 3f, 10f), "Someone is in the kitchen.", false);
        // The study is the one room with a permanent objective.
        h.study = h.Room("Study", new Vector3(20f, 1.5f, 0f), new Vector3(10f, 3f, 10f), "Go back to bed.", true);
        h.study.bedToActivate = h.bed;
        h.study.destroyAfterEnter = true;

        // Walls between rooms block the pursuer's sight; doorways are gaps.
        Wall("Wall Bedroom-Hall South", new Vector3(5f, 1.5f, -3f), new Vector3(0.2f, 3f, 4.5f));
        Wall("Wall Bedroom-Hall North", new Vector3(5f, 1.5f, 3f), new Vector3(0.2f, 3f, 4.5f));
        Wall("Wall Hall-Study South", new Vector3(15f, 1.5f, -3f), new Vector3(0.2f, 3f, 4.5f));
        Wall("Wall Hall-Study North", new Vector3(15f, 1.5f, 3f), new Vector3(0.2f, 3f, 4.5f));
        // Walls 4 wide centred at x 7 and x 13 cover x 5..9 and 11..15 along z 3. That leaves a
        // 2-wide doorway at x 9..11 with no door.
        Wall("Wall Hall-Kitchen West", new Vector3(7f, 1.5f, 3f), new Vector3(4f, 3f, 0.2f));
        Wall("Wall Hall-Kitchen East", new Vector3(13f, 1.5f, 3f), new Vector3(4f, 3f, 0.2f));
        // The table is solid but stays on the default layer, so it is not in the sight mask; its
        // top spans y 1.1..1.3.
        Box(Make("Kitchen Table", new Vector3(13f, 1.2f, 6f)), new Vector3(2f, 0.2f, 2f));

        h.hallDoor = h.Door("Hall Door", new Vector3(5f, 1f, 0f));
        h.studyDoor = h.Door("Study Door", new Vector3(15f, 1f, 0f));
        h.studyDoor.isLocked = true;
        h.studyDoor.lockedText = "Locked. A key must be somewhere.";

        InventoryItem studyKey = Item("Study Key", InventoryItem.ItemType.Key, 1, 1, "A small brass key. It opens the study.");
        // The door and the key pickup share this one item asset.
        h.studyDoor.requiredKey = studyKey;
        // The key lies in the kitchen at (7, 1.4, 12), and the letter lies in the hall.
        h.key = h.Pickup(studyKey, new Vector3(7f, 1.4f, 12f));
        h.document = h.Pickup(Item("Letter", InventoryItem.ItemType.Document, 2, 1, "A torn letter."), new Vector3(12f, 1.4f, -2.5f));

        GameObject girl = Make("Girl", new Vector3(12f, 1f, 11f));
        Box(girl, new Vector3(0.6f, 2f, 0.6f));
        h.npc = girl.AddComponent<NPCDialogue>();
        h.npc.dialogueData = ScriptableObject.CreateInstance<DialogueData>();
        h.npc.dialogueData.npcName = "Ana";
        h.npc.dialogueData.lines = new[] { "You are awake.", "He walks the halls at night.", "The study key is by the window." };
        h.npc.objectiveAfterDialogue = "Find the study key.";
        h.npc.isPermanentObjective = true;

        h.paperBoat = Make("Paper Boat", new Vector3(14f, 0.5f, 12f)).AddComponent<WaterFloat>();
        h.paperBoat.WaterHeight = 0.9f;

        // The pursuer walks between waypoints in the study, hall and kitchen.
        GameObject holmesObject = Make("Holmes", new Vector3(22f, 0f, 3f));
        holmesObject.AddComponent<NavMeshAgent>();
        h.holmes = holmesObject.AddComponent<HolmesAI>();
        h.holmes.sightBlockLayers = 1 << WallLayer;
        // The four waypoints are kept in list order, all at floor height y 0.
        h.holmes.waypoints = new List<Transform>
        {
            Make("Waypoint Study", new Vector3(20f, 0f, -3f)).transform,
            Make("Waypoint Study Window", new Vector3(22f, 0f, 3f)).transform,
            Make("Waypoint Hall", new Vector3(12f, 0f, -1f)).transform,
            Make("Waypoint Kitchen", new Vector3(8f, 0f, 9f)).transform,
        };
        HolmesAudio audio = holmesObject.AddComponent<HolmesAudio>();
        audio.patrolFootsteps = new[] { Clip("holmes step", 0.3f) };
        audio.chaseFootsteps = new[] { Clip("holmes run step", 0.2f) };
        audio.spotSounds = new[] { Clip("holmes: there you are", 1f) };
        audio.searchSounds = new[] { Clip("holmes: where are you", 1f) };
        audio.catchSounds = new[] { Clip("holmes: got you", 1f) };
        audio.breathingLoop = Clip("holmes breathing", 4f);
        holmesObject.AddComponent<HolmesAnimator>();
        // The Animator sits on a child model, not on the object carrying HolmesAnimator.
        h.holmesAnimator = Make("Holmes Model", new Vector3(22f, 0f, 3f), holmesObject.transform).AddComponent<Animator>();
        return h;
    }
}
