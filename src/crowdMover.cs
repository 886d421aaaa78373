/*
 * Makes a creature follow the Player-tagged leader through a PolyNavAgent, switching between a
 * grounded mode and an airborne mode. groundManager triggers set isGrounded. FixedUpdate turns
 * that into groundedBody by freezing physics and snapping to the leader's height. Jump and Glide
 * turn physics back on and clear both flags. While airborne the agent keeps chasing the leader
 * until the ground trigger is entered again. The agent's top speed is refreshed from
 * playerManager.instance.speed on each call to either follow method.
 */
using UnityEngine;

[RequireComponent(typeof(PolyNavAgent))]
public class crowdMover : MonoBehaviour
{
    public PolyNavAgent polynavAgent;
    public Transform leader;
    public Rigidbody2D body;
    public Animator animator;
    public SpriteRenderer spriteRenderer;


    public float jumpForce;
    public float glideForce;
    public bool jumping;
    public bool isGrounded;
    public bool groundedBody;
    public float distanceToStopFromGround = 0.2f;
    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
        jumping = false;
        isGrounded = false;
        groundedBody = false;
        jumpForce = 300;
        glideForce = 600;
        body = GetComponent<Rigidbody2D>();
        polynavAgent = GetComponent<PolyNavAgent>();
        leader = GameObject.FindWithTag("Player").transform;
    }

    void FixedUpdate()
    {

        if (groundedBody)
        {
            animator.SetBool("petitjeump", false);
            animator.SetBool("run", false);
            // The creature moves only when the horizontal gap exceeds the agent's stopping
            // distance: a gap of 3 with stoppingDistance 1 makes it run, and a gap of 0.5 leaves
            // it idle.
            if (Mathf.Abs(leader.position.x - transform.position.x) > polynavAgent.stoppingDistance)
            {
                followTheLeaderGround();
                print(leader.position.x - transform.position.x);
            }
            else
            {
                animator.SetBool("idle", true);
                animator.SetBool("run", false);
            }
        }

        if(!groundedBody)
        {
            followTheLeaderAir();
        }

        // This is the landing step. It zeroes gravity, mass and velocity so the body stops
        // falling, then pins it to the leader's y. The ground branch above has already been
        // skipped this step, so grounded following starts on the next FixedUpdate.
        if(isGrounded && !groundedBody)
        {
            body.gravityScale = 0;
            body.mass = 0;
            body.velocity = Vector2.zero;
            transform.position = new Vector2(transform.position.x, leader.transform.position.y);
            groundedBody = true;
        }

    }

    public void Jump()
    {
        // Gravity and mass go back to 1 so the upward force lifts the creature and it falls again.
        // The next FixedUpdate then takes the airborne branch, and it lands only when the ground trigger
        // is entered again.
        body.gravityScale = 1;
        body.mass = 1;
        body.AddForce(Vector2.up * jumpForce);
        groundedBody = false;
        isGrounded = false;
    }

    /// <summary>
    /// Glide works like Jump but pushes with glideForce, which Start sets to 600, twice the jump
    /// force.
    /// </summary>
    public void Glide()
    {
        body.gravityScale = 1;
        body.mass = 1;
        body.AddForce(Vector2.up * glideForce);
        groundedBody = false;
        isGrounded = false;
    }

    public void followTheLeaderAir()
    {
        animator.SetBool("idle", false);
        animator.SetBool("run", false);
        animator.SetBool("petitjeump", true);
        polynavAgent.SetDestination(leader.position);
        // The agent's limit is kept 2 above the speed read from playerManager, so a player speed
        // of 5 gives a maxSpeed of 7.
        polynavAgent.maxSpeed = playerManager.instance.speed + 2;
    }

    public void followTheLeaderGround()
    {
        animator.SetBool("petitjeump", false);
        animator.SetBool("idle", false);
        animator.SetBool("run", true);
        print("run");
        polynavAgent.SetDestination(leader.position);
        polynavAgent.maxSpeed = playerManager.instance.speed + 2;
    // On the ground only x comes from navigation, and y is forced to the leader's height every
    // step.
    transform.position = new Vector2(transform.position.x, leader.transform.position.y);

    }




}
