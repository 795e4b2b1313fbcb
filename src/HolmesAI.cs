/*
 * Drives the chasing enemy with a NavMeshAgent through a state machine of Patrolling, Chasing,
 * Searching, Investigating and Caught. Each Update estimates the player's velocity from frame
 * movement, runs a stuck check, then calls the handlers for the current state. Patrol visits
 * random waypoints, and sight and sprint-noise checks switch to Chasing or Investigating. Chasing
 * predicts the player's path to cut it off and falls back on a small ring buffer of remembered
 * positions when sight is lost. Searching walks those memories, then nearby waypoints, and finally
 * returns to patrol. Reaching catch distance hands control to CatchSequence, which later resets
 * this state and the agent.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

public class HolmesAI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance; CatchSequence reads it to face, animate and reset the
    /// chaser.
    /// </summary>
    public static HolmesAI Instance;

    [Header("State")]
    public HolmesState currentState = HolmesState.Patrolling;

    [Header("Patrol Settings")]
    public List<Transform> waypoints = new List<Transform>();
    public float patrolSpeed = 1.5f;
    /// <summary>
    /// Seconds spent standing at each waypoint, measured in scaled time.
    /// </summary>
    public float waypointWaitTime = 2f;
    public float waypointReachedDistance = 1f;

    [Header("Chase Settings")]
    public float chaseSpeed = 3.5f;
    public float sightRange = 10f;
    /// <summary>
    /// Full cone width in degrees; CheckForPlayer compares against half, so 90 allows 45 on each
    /// side.
    /// </summary>
    public float sightAngle = 90f;
    public float catchDistance = 1.5f;
    /// <summary>
    /// Seconds a search lasts before the chaser returns to patrol.
    /// </summary>
    public float searchTime = 10f;

    [Header("Sound Detection Settings")]
    public float sprintHearingRange = 8f;
    public float investigateWaitTime = 3f;

    [Header("Smart Search Settings")]
    public int memorySize = 5;
    /// <summary>
    /// Appended in order until memorySize entries exist, then overwritten at currentMemoryIndex.
    /// </summary>
    private List<Vector3> playerMemory = new List<Vector3>();
    public float roomCheckRadius = 5f;
    /// <summary>
    /// Waypoints already visited during the current search; cleared when a search starts and when
    /// all have been visited.
    /// </summary>
    private List<Transform> checkedRooms = new List<Transform>();

    [Header("Intercept Settings")]
    public float interceptLookAheadTime = 2f;
    public float interceptUpdateInterval = 0.5f;

    [Header("Door Settings")]
    public float doorCheckDistance = 2f;

    [Header("Stuck Detection")]
    public float stuckTimeLimit = 3f;

    [Header("Chase Timeout")]
    public float chaseTimeoutLimit = 10f;

    [Header("References")]
    public Transform player;
    /// <summary>
    /// Layers whose colliders block the sight line in CanSeePlayer.
    /// </summary>
    public LayerMask sightBlockLayers;

    private NavMeshAgent agent;
    private HolmesAudio holmesAudio;
    private int currentWaypointIndex = 0;
    private bool isWaiting = false;
    private float searchTimer;
    private Vector3 lastKnownPlayerPos;
    /// <summary>
    /// Next slot to overwrite once memory is full; stays 0 while the list is still filling.
    /// </summary>
    private int currentMemoryIndex = 0;
    /// <summary>
    /// Read cursor for UpdateSearch, kept apart from the write index.
    /// </summary>
    private int searchMemoryIndex;
    private Vector3 soundInvestigatePos;
    private bool isInvestigating;
    private float investigateTimer;
    /// <summary>
    /// Per-frame estimate in world units per second.
    /// </summary>
    private Vector3 playerVelocity;
    private Vector3 lastPlayerPos;
    private float interceptTimer;
    /// <summary>
    /// True while the agent heads for a predicted point; stops UpdateChase from retargeting the
    /// player directly.
    /// </summary>
    private bool isIntercepting;
    private Door currentDoor;
    /// <summary>
    /// Prevents a second HandleDoor from starting while one is in progress.
    /// </summary>
    private bool isWaitingForDoor;
    private Vector3 lastHolmesPosition;
    private float stuckTimer;
    /// <summary>
    /// Grows while the player is out of sight, and faster while the agent is stalled.
    /// </summary>
    private float chaseTimeoutTimer;

    public enum HolmesState
    {
        Patrolling,
        Chasing,
        Caught,
        Searching,
        Investigating
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        holmesAudio = GetComponent<HolmesAudio>();

        if (player == null)
        {
            player = GameObject.FindGameObjectWithTag("Player").transform;
        }

        // Seeding the previous position makes the first velocity estimate zero, not a jump from
        // the origin.
        lastPlayerPos = player.position;
        agent.speed = patrolSpeed;
        GoToNextWaypoint();
    }

    void Update()
    {
        // Finite difference: moving 0.1 units in a 0.02 s frame gives 5 units per second.
        playerVelocity = (player.position - lastPlayerPos) / Time.deltaTime;
        lastPlayerPos = player.position;

        CheckIfStuck();

        // Caught has no case, so while caught only velocity tracking, the stuck check (which
        // returns at once) and the audio update run.
        switch (currentState)
        {
            case HolmesState.Patrolling:
                UpdatePatrol();
                CheckForPlayer();
                CheckForSound();
                CheckForDoors();
                break;

            case HolmesState.Chasing:
                UpdateChase();
                CheckForDoors();
                break;

            case HolmesState.Searching:
                UpdateSearch();
                CheckForPlayer();
                CheckForSound();
                CheckForDoors();
                break;

            case HolmesState.Investigating:
                UpdateInvestigate();
                CheckForPlayer();
                CheckForDoors();
                break;
        }

        if (holmesAudio != null)
        {
            holmesAudio.UpdateAudioState(currentState);
        }
    }

    void UpdatePatrol()
    {
        if (isWaiting) return;
        if (waypoints.Count == 0) return;
        if (!agent.isOnNavMesh) return;

        // Arrival is trusted only once the path is computed, since remainingDistance does not
        // reflect a path still pending. isWaiting stops a new wait coroutine from starting every
        // frame.
        if (agent.remainingDistance <= waypointReachedDistance && !agent.pathPending)
        {
            StartCoroutine(WaitAtWaypoint());
        }
    }

    /// <summary>
    /// Not cancelled on a state change, so after the wait it still picks a waypoint; it resumes
    /// the agent unless caught.
    /// </summary>
    IEnumerator WaitAtWaypoint()
    {
        isWaiting = true;
        agent.isStopped = true;

        yield return new WaitForSeconds(waypointWaitTime);

        if (currentState != HolmesState.Caught) agent.isStopped = false;
        isWaiting = false;
        GoToNextWaypoint();
    }

    /// <summary>
    /// With two or more waypoints, it rerolls until the index differs from the current one, so two
    /// waypoints simply alternate. With one waypoint, the same one is sent again.
    /// </summary>
    void GoToNextWaypoint()
    {
        if (waypoints.Count == 0) return;

        int previousIndex = currentWaypointIndex;

        if (waypoints.Count > 1)
        {
            while (currentWaypointIndex == previousIndex)
            {
                currentWaypointIndex = Random.Range(0, waypoints.Count);
            }
        }

        agent.SetDestination(waypoints[currentWaypointIndex].position);
    }

    /// <summary>
    /// Checks only obstruction: a linecast between points one unit above each position, blocked by
    /// any hit on sightBlockLayers. Range and angle are left to the callers.
    /// </summary>
    bool CanSeePlayer()
    {
        RaycastHit hit;

        if (Physics.Linecast(
            transform.position + Vector3.up,
            player.position + Vector3.up,
            out hit,
            sightBlockLayers
        )) return false;

        return true;
    }

    /// <summary>
    /// Tests range, then the view cone, then the sight line. Crouching scales range to 40% and the
    /// cone to half, so the defaults of 10 units and 90 degrees become 4 units and 22.5 degrees on
    /// each side.
    /// </summary>
    void CheckForPlayer()
    {
        if (player == null) return;

        float distanceToPlayer = Vector3.Distance(transform.position, player.position);

        CrouchSystem crouchSystem = player.GetComponent<CrouchSystem>();
        bool isCrouching = crouchSystem != null && crouchSystem.isCrouching;

        float finalSightRange = isCrouching ? sightRange * 0.4f : sightRange;
        float finalSightAngle = isCrouching ? sightAngle * 0.5f : sightAngle;

        if (distanceToPlayer > finalSightRange) return;

        Vector3 directionToPlayer = (player.position - transform.position).normalized;
        float angleToPlayer = Vector3.Angle(transform.forward, directionToPlayer);

        if (angleToPlayer > finalSightAngle / 2) return;

        if (!CanSeePlayer()) return;

        AddToMemory(player.position);
        lastKnownPlayerPos = player.position;
        StartChase();
    }

    void CheckForSound()
    {
        if (player == null) return;

        // Sprinting is read straight from the keyboard: Left Shift held together with any nonzero
        // movement axis.
        bool isSprinting = Input.GetKey(KeyCode.LeftShift) && (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0);

        if (!isSprinting) return;
        if (currentState == HolmesState.Chasing || currentState == HolmesState.Caught) return;

        float distanceToPlayer = Vector3.Distance(transform.position, player.position);

        // Hearing ignores walls and facing. Only Patrolling and Searching call this, and the
        // switch to Investigating fixes the destination at the player's position at that moment.
        if (distanceToPlayer <= sprintHearingRange)
        {
            soundInvestigatePos = player.position;
            StartInvestigating(soundInvestigatePos);
        }
    }

    void StartInvestigating(Vector3 position)
    {
        currentState = HolmesState.Investigating;
        // Investigation speed is 20% above patrol speed: 1.5 becomes 1.8.
        agent.speed = patrolSpeed * 1.2f;
        agent.SetDestination(position);
        investigateTimer = investigateWaitTime;
        isInvestigating = true;
    }

    void UpdateInvestigate()
    {
        if (!agent.isOnNavMesh) return;

        // The wait timer runs down only after arrival. There the player is spotted by range and
        // sight line alone, with no view cone.
        if (agent.remainingDistance <= waypointReachedDistance && !agent.pathPending)
        {
            investigateTimer -= Time.deltaTime;

            if (Vector3.Distance(transform.position, player.position) <= sightRange && CanSeePlayer())
            {
                StartChase();
                return;
            }

            if (investigateTimer <= 0f)
            {
                currentState = HolmesState.Patrolling;
                agent.speed = patrolSpeed;
                GoToNextWaypoint();
            }
        }
    }

    /// <summary>
    /// Ring buffer: with memorySize 5, the sixth position overwrites slot 0 and the write index
    /// moves to 1.
    /// </summary>
    void AddToMemory(Vector3 position)
    {
        if (playerMemory.Count < memorySize)
        {
            playerMemory.Add(position);
        }
        else
        {
            playerMemory[currentMemoryIndex] = position;
            currentMemoryIndex = (currentMemoryIndex + 1) % memorySize;
        }
    }

    Vector3 GetBestMemoryPosition()
    {
        if (playerMemory.Count == 0) return lastKnownPlayerPos;

        // Returns the slot just before the write index. While filling, the index is 0, so this
        // yields count-1, the last appended entry; once full, it is the most recent overwrite.
        int lastIndex = (currentMemoryIndex - 1 + playerMemory.Count) % playerMemory.Count;
        return playerMemory[lastIndex];
    }

    void StartChase()
    {
        currentState = HolmesState.Chasing;
        agent.speed = chaseSpeed;
        agent.isStopped = false;
        // Resetting the intercept flag lets the next frame with the player in view target the
        // player directly.
        isIntercepting = false;

        if (holmesAudio != null)
        {
            holmesAudio.OnSpotPlayer();
        }
    }

    void UpdateChase()
    {
        if (player == null) return;

        float distanceToPlayer = Vector3.Distance(transform.position, player.position);
        bool canSeePlayer = CanSeePlayer();

        // The catch is checked before anything else, so contact ends the chase even when the
        // player is out of sight.
        if (distanceToPlayer <= catchDistance)
        {
            chaseTimeoutTimer = 0f;
            CatchPlayer();
            return;
        }

        interceptTimer += Time.deltaTime;
        // Intercept re-planning runs on a fixed interval; 0.5 s means twice per second.
        if (interceptTimer >= interceptUpdateInterval)
        {
            interceptTimer = 0f;
            UpdateIntercept();
        }

        if (canSeePlayer)
        {
            chaseTimeoutTimer = 0f;
            lastKnownPlayerPos = player.position;
            AddToMemory(player.position);
            if (!isIntercepting) agent.SetDestination(player.position);
        }
        else
        {
            chaseTimeoutTimer += Time.deltaTime;

            // When the agent has distance left but moves slower than 0.1, the timeout grows at
            // three times the normal rate, so a limit of 10 s is reached after about 3.3 s of
            // stalling.
            if (agent.remainingDistance > waypointReachedDistance && agent.velocity.magnitude < 0.1f)
            {
                chaseTimeoutTimer += Time.deltaTime * 2f;
            }

            // Retargeted every frame out of sight; arriving at the newest memory turns the chase
            // into a search.
            agent.SetDestination(GetBestMemoryPosition());

            if (agent.remainingDistance <= waypointReachedDistance && !agent.pathPending)
            {
                StartSearching();
                chaseTimeoutTimer = 0f;
                return;
            }

            if (chaseTimeoutTimer >= chaseTimeoutLimit)
            {
                chaseTimeoutTimer = 0f;
                currentState = HolmesState.Patrolling;
                agent.speed = patrolSpeed;
                playerMemory.Clear();
                currentMemoryIndex = 0;
                GoToNextWaypoint();
            }
        }
    }

    void UpdateIntercept()
    {
        // The prediction is snapped to the NavMesh within 2 units. It is used only when closer
        // than 80% of the distance to the player: with the player 10 away, a predicted point 7
        // away is chased, while one 9 away means following the player directly.
        Vector3 predictedPos = player.position + playerVelocity * interceptLookAheadTime;
        NavMeshHit hit;

        if (NavMesh.SamplePosition(predictedPos, out hit, 2f, NavMesh.AllAreas))
        {
            float distanceToPlayer = Vector3.Distance(transform.position, player.position);
            float distanceToPredicted = Vector3.Distance(transform.position, hit.position);

            isIntercepting = distanceToPredicted < distanceToPlayer * 0.8f;
            if (isIntercepting)
            {
                agent.SetDestination(hit.position);
            }
            else
            {
                agent.SetDestination(player.position);
            }
        }
        else
        {
            agent.SetDestination(player.position);
        }
    }

    /// <summary>
    /// Resets the visited waypoints and the memory read cursor, then heads for the newest memory
    /// first.
    /// </summary>
    void StartSearching()
    {
        currentState = HolmesState.Searching;
        agent.speed = patrolSpeed;
        searchTimer = searchTime;
        checkedRooms.Clear();
        searchMemoryIndex = 0;

        agent.SetDestination(GetBestMemoryPosition());
    }

    void UpdateSearch()
    {
        if (!agent.isOnNavMesh) return;

        // The search clock runs every frame whatever the progress; when it expires, memory is
        // wiped and patrol resumes.
        searchTimer -= Time.deltaTime;

        if (searchTimer <= 0f)
        {
            currentState = HolmesState.Patrolling;
            agent.speed = patrolSpeed;
            playerMemory.Clear();
            currentMemoryIndex = 0;
            GoToNextWaypoint();
            return;
        }

        if (agent.remainingDistance <= waypointReachedDistance && !agent.pathPending)
        {
            if (playerMemory.Count > 0 && searchMemoryIndex < playerMemory.Count)
            {
                // Visits each remembered position once, on its own read cursor, then the rooms.
                agent.SetDestination(playerMemory[searchMemoryIndex]);
                searchMemoryIndex++;
            }
            else
            {
                GoToNearestUncheckedWaypoint();
            }
        }
    }

    /// <summary>
    /// Chooses the unvisited waypoint nearest the last known player position, not nearest the
    /// chaser. Once every waypoint is visited, the list clears and a random waypoint is chosen
    /// while the state stays Searching.
    /// </summary>
    void GoToNearestUncheckedWaypoint()
    {
        Transform nearestWaypoint = null;
        float nearestDistance = float.MaxValue;

        foreach (Transform waypoint in waypoints)
        {
            if (!checkedRooms.Contains(waypoint))
            {
                float distance = Vector3.Distance(lastKnownPlayerPos, waypoint.position);

                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearestWaypoint = waypoint;
                }
            }
        }

        if (nearestWaypoint != null)
        {
            checkedRooms.Add(nearestWaypoint);
            agent.SetDestination(nearestWaypoint.position);
        }
        else
        {
            checkedRooms.Clear();
            GoToNextWaypoint();
        }
    }

    void CatchPlayer()
    {
        if (CatchSequence.Instance == null)
        {
            Debug.LogError("CatchSequence Instance is null!");
            return;
        }

        currentState = HolmesState.Caught;
        agent.isStopped = true;

        // Places the chaser 3.2 units back from the player along the line between them, then turns
        // it toward the player on the horizontal plane only.
        Vector3 dirToPlayer = (player.position - transform.position).normalized;
        transform.position = player.position - dirToPlayer * 3.2f;
        transform.LookAt(new Vector3(player.position.x, transform.position.y, player.position.z));

        if (holmesAudio != null)
        {
            holmesAudio.OnCatchPlayer();
        }

        CatchSequence.Instance.StartCatchSequence();
    }

    /// <summary>
    /// The first collider from the overlap sphere whose Door is unlocked, closed, not animating and
    /// less than 60 degrees off the forward direction starts HandleDoor; colliders are not sorted
    /// by distance.
    /// </summary>
    void CheckForDoors()
    {
        if (isWaitingForDoor) return;

        Collider[] nearbyColliders = Physics.OverlapSphere(transform.position, doorCheckDistance);

        foreach (Collider col in nearbyColliders)
        {
            Door door = col.GetComponent<Door>();
            if (door != null && !door.isLocked && !door.isOpen && !door.isAnimating)
            {
                Vector3 dirToDoor = (door.transform.position - transform.position).normalized;
                float angleToDoor = Vector3.Angle(transform.forward, dirToDoor);

                if (angleToDoor < 60f)
                {
                    currentDoor = door;
                    StartCoroutine(HandleDoor(door));
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Saves the destination, stops, opens the door and plays the animation, then waits 1.2 s. It
    /// walks to a point 2 units past the door centre on the far side, until 2 units from the door
    /// or 4 s pass. It then restores the saved destination and holds a further 1 s before another
    /// door can be handled.
    /// </summary>
    IEnumerator HandleDoor(Door door)
    {
        isWaitingForDoor = true;
        Vector3 currentDestination = agent.destination;
        agent.isStopped = true;

        door.HolmesOpenDoor();

        HolmesAnimator animator = GetComponent<HolmesAnimator>();
        if (animator != null)
        {
            animator.TriggerOpenDoor();
        }

        yield return new WaitForSeconds(1.2f);

        Vector3 throughDoor = door.transform.position + (door.transform.position - transform.position).normalized * 2f;
        // The Caught check keeps a catch made during the door wait from being undone by resuming
        // the agent.
        if (currentState != HolmesState.Caught) agent.isStopped = false;
        agent.SetDestination(throughDoor);

        float timeout = 0f;
        while (Vector3.Distance(transform.position, door.transform.position) < 2f)
        {
            timeout += Time.deltaTime;
            if (timeout > 4f) break;
            yield return null;
        }

        agent.SetDestination(currentDestination);

        yield return new WaitForSeconds(1f);

        isWaitingForDoor = false;
        currentDoor = null;
    }

    void CheckIfStuck()
    {
        if (currentState == HolmesState.Caught) return;

        // Movement under 0.01 units since the last frame counts as stuck; after stuckTimeLimit
        // seconds a new waypoint is chosen, whatever the state.
        if (Vector3.Distance(transform.position, lastHolmesPosition) < 0.01f)
        {
            stuckTimer += Time.deltaTime;
            if (stuckTimer >= stuckTimeLimit)
            {
                stuckTimer = 0f;
                GoToNextWaypoint();
            }
        }
        else
        {
            stuckTimer = 0f;
        }

        lastHolmesPosition = transform.position;
    }

    public void ActivateHolmes()
    {
        // Only the state is set here; agent speed and destination keep whatever values they held
        // when the object was hidden.
        currentState = HolmesState.Patrolling;
        gameObject.SetActive(true);
    }

    public void DeactivateHolmes()
    {
        // Hiding ends a waypoint or door pause mid-wait, so its hold is released here.
        isWaiting = false;
        isWaitingForDoor = false;
        GetComponent<NavMeshAgent>().isStopped = false;
        gameObject.SetActive(false);
    }
}
