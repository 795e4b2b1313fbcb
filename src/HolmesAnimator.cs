/*
 * Mirrors HolmesAI's state and the NavMeshAgent's speed onto the parameters of a child Animator.
 * Each Update smooths the agent's speed into Speed. Only on a state change since the last frame
 * does it rewrite four bool flags; Searching clears all four. HolmesAI and CatchSequence call the
 * two trigger methods for one-shot door and stumble animations.
 */
using UnityEngine;
using UnityEngine.AI;

public class HolmesAnimator : MonoBehaviour
{
    private Animator animator;
    private HolmesAI holmesAI;
    private NavMeshAgent agent;

    private static readonly string SPEED = "Speed";
    private static readonly string IS_CHASING = "IsChasing";
    private static readonly string IS_INVESTIGATING = "IsInvestigating";
    private static readonly string IS_WAITING = "IsWaiting";
    private static readonly string IS_GRABBING = "IsGrabbing";
    private static readonly string OPEN_DOOR = "OpenDoor";
    private static readonly string STUMBLE_FALL = "StumbleFall";

    /// <summary>
    /// Starts as Patrolling, the enum default, so the flags are first written on the first change
    /// away from that state.
    /// </summary>
    private HolmesAI.HolmesState lastState;
    private float smoothSpeed;

    void Start()
    {
        animator = GetComponentInChildren<Animator>();
        holmesAI = GetComponent<HolmesAI>();
        agent = GetComponent<NavMeshAgent>();

        if (animator != null)
        {
            // The Animator updates in step with physics and keeps animating while off screen.
            animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        }
    }

    void Update()
    {
        if (animator == null || holmesAI == null || agent == null)
            return;

        UpdateAnimations();
    }

    void UpdateAnimations()
    {
        HolmesAI.HolmesState state = holmesAI.currentState;
        float targetSpeed = agent.velocity.magnitude;

        // A factor of 10 times the frame time is about 0.167 at 60 fps, closing roughly a sixth of
        // the gap each frame.
        smoothSpeed = Mathf.Lerp(smoothSpeed, targetSpeed, Time.deltaTime * 10f);
        animator.SetFloat(SPEED, smoothSpeed);

        if (state != lastState)
        {
            animator.SetBool(IS_CHASING, state == HolmesAI.HolmesState.Chasing);
            animator.SetBool(IS_INVESTIGATING, state == HolmesAI.HolmesState.Investigating);
            animator.SetBool(IS_WAITING, state == HolmesAI.HolmesState.Patrolling);
            animator.SetBool(IS_GRABBING, state == HolmesAI.HolmesState.Caught);

            lastState = state;
        }
    }

    public void TriggerOpenDoor()
    {
        if (animator != null)
        {
            animator.SetTrigger(OPEN_DOOR);
        }
    }

    public void TriggerStumbleFall()
    {
        if (animator != null)
        {
            // IsGrabbing is cleared so the grab pose lets go; lastState stays Caught, so the flags
            // are rewritten once HolmesAI leaves that state.
            animator.SetBool(IS_GRABBING, false);
            animator.SetTrigger(STUMBLE_FALL);
        }
    }
}
