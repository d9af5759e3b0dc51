/*
 * Moves a boss through an ordered list of phases, each with its own brick group, height, movement
 * and orbit settings. Start activates the first phase. Update then sways the boss sideways and
 * circles the active group's child bricks around their parent, using a radius and angle cached for
 * each brick when the phase activates. A ball hit starts a coroutine, gated by an invulnerability
 * flag, that pauses the orbit and plays the hit trigger. After a delay it either activates the
 * next phase and resets the level, or, after the last phase, plays the death trigger, reports to
 * GameManager and destroys the boss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossController : MonoBehaviour
{
    [Header("Movement")]
    public float moveSpeed = 2f;
    public float moveRange = 3f;
    /// <summary>
    /// X position the sideways sway is centred on, reset each time a phase activates.
    /// </summary>
    private float baseX;
    /// <summary>
    /// Seconds since the current phase activated, so the sine sway in each phase starts at zero
    /// offset.
    /// </summary>
    private float phaseTimer;

    public enum MovementType { None, Horizontal }

    [System.Serializable]
    public class BossPhase
    {
        public string phaseName = "Phase";
        public MovementType movement;
        public GameObject bricks;
        public float fixedY;

        // Orbit settings
        public bool useOrbit = true;
        public float orbitSpeed = 60f;
    }

    [Header("Phases")]
    public BossPhase[] phases;

    [Header("Hit Behaviour")]
    public float hitPauseDuration = 2f;
    public float deathDelay = 3f;

    [Header("Animation")]
    public Animator animator;
    public string hitTrigger = "Hit";
    public string deathTrigger = "Death";

    private int currentPhase = 0;
    private Vector3 startPos;
    private bool invulnerable = false;

    private bool orbitPaused = false;
    private Transform orbitPivot;

    /// <summary>
    /// Polar snapshot of one orbiting brick relative to the pivot, plus the rotation it is held at
    /// every frame.
    /// </summary>
    private class OrbitBrick
    {
        public Transform transform;
        public float radius;
        public float angle;
        public Quaternion rotation;
    }

    private List<OrbitBrick> orbitBricks = new List<OrbitBrick>();

    private void Start()
    {
        if (phases.Length == 0) return;
        ActivatePhase(0);
    }

    private void Update()
    {
        if (phases.Length == 0) return;

        phaseTimer += Time.deltaTime;

        BossPhase phase = phases[currentPhase];

        HandleMovement(phase);

        if (!orbitPaused)
            HandleOrbit(phase);
    }

    /// <summary>
    /// Only the chosen phase's brick group stays active, and the non-null groups of other phases
    /// are disabled. The boss snaps to that phase's fixedY and the orbit cache is rebuilt, which
    /// leaves it empty when useOrbit is off or the phase has no bricks.
    /// </summary>
    void ActivatePhase(int index)
    {
        for (int i = 0; i < phases.Length; i++)
        {
            if (phases[i].bricks != null)
                phases[i].bricks.SetActive(i == index);
        }

        currentPhase = index;
        startPos = new Vector3(transform.position.x, phases[index].fixedY, transform.position.z);
        transform.position = startPos;
        baseX = transform.position.x;
        phaseTimer = 0f;

        if (phases[index].useOrbit && phases[index].bricks != null)
            orbitPivot = phases[index].bricks.transform;
        else
            orbitPivot = null;

        CacheBricks();
    }

    void CacheBricks()
    {
        orbitBricks.Clear();

        if (orbitPivot == null)
            return;

        foreach (Transform child in orbitPivot)
        {
            if (child == null)
                continue;

            // Assigning to a Vector2 drops z, so the radius and angle come from the x-y plane
            // only.
            Vector2 offset = child.position - orbitPivot.position;

            OrbitBrick ob = new OrbitBrick()
            {
                transform = child,
                radius = offset.magnitude,
                angle = Mathf.Atan2(offset.y, offset.x),
                rotation = child.rotation
            };

            orbitBricks.Add(ob);
        }
    }

    void HandleOrbit(BossPhase phase)
    {
        if (!phase.useOrbit || orbitPivot == null)
            return;

        // Converts degrees per second to radians for this frame: 60 degrees per second over a 1/60
        // s frame gives about 0.0175 rad, which is one degree.
        float angleSpeedRad = phase.orbitSpeed * Mathf.Deg2Rad * Time.deltaTime;

        // Iterating backwards lets destroyed bricks be removed without skipping the entry after
        // them.
        for (int i = orbitBricks.Count - 1; i >= 0; i--)
        {
            OrbitBrick ob = orbitBricks[i];

            if (ob.transform == null)
            {
                orbitBricks.RemoveAt(i);
                continue;
            }

            ob.angle += angleSpeedRad;

            float x = Mathf.Cos(ob.angle) * ob.radius;
            float y = Mathf.Sin(ob.angle) * ob.radius;

            ob.transform.position = orbitPivot.position + new Vector3(x, y, 0f);
            // Reapplies the cached rotation so bricks keep their original facing while they
            // circle.
            ob.transform.rotation = ob.rotation;
        }
    }

    void HandleMovement(BossPhase phase)
    {
        switch (phase.movement)
        {
            case MovementType.Horizontal:
                // Swings up to moveRange either side of baseX: with moveSpeed 2 and moveRange 3, x
                // runs from baseX-3 to baseX+3 and a full cycle takes π seconds.
                float offset = Mathf.Sin(phaseTimer * moveSpeed) * moveRange;
                transform.position = new Vector3(baseX + offset, phase.fixedY, transform.position.z);
                break;
        }
    }

    public void HitBoss()
    {
        if (invulnerable)
            return;

        StartCoroutine(HitRoutine());
    }

    /// <summary>
    /// invulnerable stays set for the whole pause, so further ball hits are ignored until the next
    /// phase is ready, and on the death path it is never cleared.
    /// </summary>
    IEnumerator HitRoutine()
    {
        invulnerable = true;
        orbitPaused = true;

        PlayHitAnimation();

        yield return new WaitForSeconds(hitPauseDuration);

        int nextPhase = currentPhase + 1;

        if (nextPhase >= phases.Length)
        {
            StartCoroutine(DeathRoutine());
            yield break;
        }

        ActivatePhase(nextPhase);

        orbitPaused = false;

        if (GameManager.Instance != null)
            GameManager.Instance.ResetLevel();

        invulnerable = false;
    }

    IEnumerator DeathRoutine()
    {
        orbitPaused = true;

        PlayDeathAnimation();

        yield return new WaitForSeconds(deathDelay);

        if (GameManager.Instance != null)
            GameManager.Instance.BrickDestroyed();

        Destroy(gameObject);
    }

    void PlayHitAnimation()
    {
        if (animator == null)
            return;

        animator.SetTrigger(hitTrigger);
    }

    void PlayDeathAnimation()
    {
        if (animator == null)
            return;

        animator.SetTrigger(deathTrigger);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ball"))
        {
            HitBoss();
        }
    }
}
