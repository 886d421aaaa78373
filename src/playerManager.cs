/*
 * Drives the player object and the creatures that follow it. Update latches jump and glide key
 * presses, and FixedUpdate consumes them. The horizontal move goes through the transform, and
 * jumps are Rigidbody2D forces. A jump or glide made in one physics step is passed to each
 * follower's crowdMover through the static event in the next step. Holding the pump key inside a
 * plant trigger moves energy from the plant to the player. Collisions and triggers keep the
 * ground, wall, plant and PNJ state, and the code writes to the shared soundManager and
 * gameStateManager singletons.
 */
using UnityEngine;
using UnityEngine.UI;

public class playerManager : MonoBehaviour
{
    //Creature Jumping States
    public delegate void JumpState();
    /// <summary>
    /// Being static, it is shared by every instance. FixedUpdate adds follower handlers, invokes
    /// once and removes them within the same step, so it is normally empty between steps.
    /// </summary>
    public static event JumpState jumpUpdate;

    public bool jumpStateEventFlag = false;

    /// <summary>
    /// Awake fills this with objects tagged "Creature". A rescan replaces them with objects tagged
    /// "Npc". Move and FixedUpdate call GetComponent for crowdMover and SpriteRenderer on each
    /// entry.
    /// </summary>
    public GameObject[] followers;
    /// <summary>
    /// When set, the next FixedUpdate rescans followers and clears it.
    /// </summary>
    public bool followersChecking = false;


    public Transform player;
    public KeyCode moveRight, moveLeft, jump, glide, pumpPower;
    public string buttonMoveRight;

    public Animator animator;
    public SpriteRenderer spriteRenderer;

    public Rigidbody2D body;

    //Player Speeds
    public float pumpSpeed;
    public float speed;
    //Player Jump Forces
    public float jumpForce;
    public float glideForce;
    /// <summary>
    /// Pumping raises this, and each glide jump spends one unit. The below-100 test comes before
    /// the add, so it can pass 100 slightly: 99.99 + 1 × 0.02 gives 100.01.
    /// </summary>
    public float energy;

    //Norm Booleans
    public bool bglide, bjump;

    public bool isGrounded = false;
    public bool wallBlockRight = false, wallBlockLeft = false;

    public bool plantContact;

    /// <summary>
    /// Set on entering a Plant trigger and not cleared on exit. It is read only while plantContact
    /// is true.
    /// </summary>
    private plantManager currentPlant;
    private bool jumpPressed, glidePressed;

    public static playerManager instance = null;
    public GameObject leader;


    private void Awake()
    {
        // Destroy is deferred, so a duplicate still runs the rest of Awake before it is removed.
        if (instance == null) { instance = this; }
        else if (instance != this) { Destroy(gameObject); }

        DontDestroyOnLoad(this.gameObject);
        jumpStateEventFlag = false;
        followers = GameObject.FindGameObjectsWithTag("Creature");
        followersChecking = false;

    }

    /// <summary>
    /// These assignments replace any inspector values. The keys are D and Q to move, E to jump,
    /// Space to glide and F to pump.
    /// </summary>
    void Start()
    {
        player = gameObject.transform;
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        animator = gameObject.GetComponent<Animator>();

        body = GetComponent<Rigidbody2D>();

        //Normal Speeds
        pumpSpeed = 1f;
        speed = 2.5f;
        jumpForce = 400f; glideForce = 600f;
        //Player Keys
        moveRight = KeyCode.D; moveLeft = KeyCode.Q; jump = KeyCode.E;
        glide = KeyCode.Space; pumpPower = KeyCode.F;
        //Bools
        bglide = false; bjump = false;

        leader = GameObject.FindWithTag("Leader");
    }


    // A key press shows for one frame only, so it is caught here and kept for the next physics step.
    void Update()
    {
        jumpPressed |= Input.GetKeyDown(jump);
        glidePressed |= Input.GetKeyDown(glide);
    }

    void FixedUpdate()
    {

        if (followersChecking)
        {
            followers = GameObject.FindGameObjectsWithTag("Npc");
            followersChecking = false;    
        }

        // Move set bjump in the previous physics step, so followers jump one FixedUpdate after the
        // leader. Each follower's Jump is subscribed, invoked once and then unsubscribed. The null
        // check covers an empty followers array.
        if (bjump)
        {
            foreach (GameObject g in followers)
            {
                jumpUpdate += g.GetComponent<crowdMover>().Jump;
            }
            

            // These Animator parameters belong to the leader object, not to this object's animator
            // field.
            leader.gameObject.GetComponent<Animator>().SetBool("idle", false);
            leader.gameObject.GetComponent<Animator>().SetBool("run", false);
            leader.gameObject.GetComponent<Animator>().SetBool("jump", true);

                if (jumpUpdate != null)
                {
                    jumpUpdate.Invoke();
                }

                foreach (GameObject g in followers)
                {
                    jumpUpdate -= g.GetComponent<crowdMover>().Jump;
                }
            bjump = false;
            }

            // Same one-shot subscribe, invoke and unsubscribe as the jump branch, using Glide.
            if (bglide)
            {

                foreach (GameObject g in followers)
            {
                jumpUpdate += g.GetComponent<crowdMover>().Glide;
            }
            

             leader.gameObject.GetComponent<Animator>().SetBool("idle", false);
                leader.gameObject.GetComponent<Animator>().SetBool("run", false);
                leader.gameObject.GetComponent<Animator>().SetBool("jump", true);

                if (jumpUpdate != null)
                {
                    jumpUpdate.Invoke();
                }
                foreach (GameObject g in followers)
                {
                    jumpUpdate -= g.GetComponent<crowdMover>().Glide;
                }
            bglide = false;
           
            }
            // Runs after the follower dispatch, so any jump it starts reaches followers next step.
            Move();

        // Time.deltaTime here is the fixed timestep. With pumpSpeed 1 and a 0.02 step, 0.02 moves
        // per step, or 1 per second. The destroy state grows on every step the key is held, even
        // when energy is full or the plant is empty.
        if (plantContact && Input.GetKey(pumpPower))
        {
            
            if (energy < 100)
            {

                soundManager.instance.PlaySingle(soundManager.instance.powerCharge);
                if (currentPlant.energyStock > 0f)
                {

                    
                    energy += pumpSpeed * Time.deltaTime;
                    
                    // The stock check comes before the subtraction, so the stock can end slightly
                    // below zero.
                    currentPlant.energyStock -= pumpSpeed * Time.deltaTime;
                }
            }


            gameStateManager.instance.currentEnvironmentDestroyState += pumpSpeed * Time.deltaTime;

        }
    }

    /// <summary>
    /// Both direction blocks can run in one step, so holding both keys cancels the movement.
    /// </summary>
    public void Move()
    {
        if ((Input.GetKey(moveRight)) && (!wallBlockRight))
        {
            
           leader.gameObject.GetComponent<Animator>().SetBool("idle", false);
           leader.gameObject.GetComponent<Animator>().SetBool("run", true);
           leader.gameObject.GetComponent<Animator>().SetBool("jump", false);
            leader.gameObject.GetComponent<SpriteRenderer>().flipX = false;
            // With speed 2.5 and a 0.02 step, this moves 0.05 units per step along local x.
            transform.Translate(new Vector2(1f, 0f) * speed * Time.deltaTime);
            

            foreach (GameObject g in followers)
            {
                g.GetComponent<SpriteRenderer>().flipX = false;
            }
            
        }
        if ((Input.GetKey(moveLeft)) && (!wallBlockLeft))
        {
            transform.Translate(new Vector2(1f, 0f) * -speed * Time.deltaTime);

                leader.gameObject.GetComponent<Animator>().SetBool("idle", false);
                leader.gameObject.GetComponent<Animator>().SetBool("run", true);
                leader.gameObject.GetComponent<Animator>().SetBool("jump", false);
                leader.gameObject.GetComponent<SpriteRenderer>().flipX = true;
            
            foreach (GameObject g in followers)
            {
                g.GetComponent<SpriteRenderer>().flipX = true;
            }
    
        }
        // Only a Ground collision sets isGrounded back to true. Clearing it here blocks another
        // jump until the next landing.
        if ((jumpPressed) && (isGrounded == true)) //Normal Jump
        {
            
                leader.gameObject.GetComponent<Animator>().SetBool("idle", false);
                leader.gameObject.GetComponent<Animator>().SetBool("run", false);
                leader.gameObject.GetComponent<Animator>().SetBool("jump", true);

            GetComponent<Rigidbody2D>().AddForce(Vector2.up * jumpForce);
            isGrounded = false;
            soundManager.instance.PlaySingle(soundManager.instance.jump1);
            foreach (GameObject g in followers)
            {
                g.GetComponent<crowdMover>().jumping = true;
            }
            bjump = true;
            
        }
        // The normal jump may already have cleared isGrounded in this call. If both keys were
        // pressed in one step, only the normal jump fires. A glide needs energy above 0, not a
        // full unit, so 0.5 becomes -0.5.
        if ((glidePressed) && (isGrounded == true) && (energy > 0)) //Glide Jump
        {          

                leader.gameObject.GetComponent<Animator>().SetBool("idle", false);
                leader.gameObject.GetComponent<Animator>().SetBool("run", false);
                leader.gameObject.GetComponent<Animator>().SetBool("jump", true);

            GetComponent<Rigidbody2D>().AddForce(Vector2.up * glideForce);
            isGrounded = false;
            soundManager.instance.PlaySingle(soundManager.instance.jump2);
            foreach (GameObject g in followers)
            {
                g.GetComponent<crowdMover>().jumping = true;
            }
            gameStateManager.instance.currentPollutionState += 0.1f;
            energy--;
            bglide = true;

        }

        else if (isGrounded && !Input.GetKey(moveRight) && !Input.GetKey(moveLeft))
        {
                    // Reached only when the glide branch was skipped, the player is grounded and
                    // no move key is held.
                    leader.gameObject.GetComponent<Animator>().SetBool("idle", true);
                    leader.gameObject.GetComponent<Animator>().SetBool("run", false);
                    leader.gameObject.GetComponent<Animator>().SetBool("jump", false);
            

        }
        // Clearing here limits each press to one physics step. A press made while airborne is
        // dropped, not buffered.
        jumpPressed = glidePressed = false;

        GroundCheck();
    }

    public void GroundCheck()
    {
        if (isGrounded == false)
        {

        }
    }

    public void WallCheck()
    {
        if (wallBlockRight == true)
        {
            
            // Uses this object's own animator and a "Walk" parameter, unlike the leader parameters
            // used in Move.
            animator.SetBool("Walk", false);
            
        }
        if (wallBlockLeft == true)
        {
            
            animator.SetBool("Walk", false);
        }
    }
    void OnCollisionEnter2D(Collision2D coll)
    {
        // Landing also resets the jumping flag on every follower.
        if (coll.gameObject.tag == "Ground")
        {
            isGrounded = true;
            foreach (GameObject g in followers)
            {
                g.GetComponent<crowdMover>().jumping = false;
            }
        }
        if (coll.gameObject.tag == "Wall")
        {
            // The side comes from comparing centres. A player at x 3 against a wall at x 5 blocks
            // the right side. Equal x sets neither flag.
            if (player.position.x < coll.transform.position.x)
                wallBlockRight = true;
        }
        if (coll.gameObject.tag == "Wall")
        {
            if (player.position.x > coll.transform.position.x)
                wallBlockLeft = true;
        }

    }

    void OnCollisionExit2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Wall")
        {
            // Uses the same centre comparison as on entry to pick which side to clear.
            if (player.position.x < coll.transform.position.x)
                wallBlockRight = false;
        }
        if (coll.gameObject.tag == "Wall")
        {
            if (player.position.x > coll.transform.position.x)
                wallBlockLeft = false;
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {

        if (coll.gameObject.tag == "Plant")
        {
            plantContact = true;
            currentPlant = coll.GetComponent<plantManager>();
        }

        // The food object is destroyed after 0.1 seconds, after counting it and playing one of
        // three eat sounds.
        if (coll.gameObject.tag == "Food")
        {
            gameStateManager.instance.currentFoodState++;
            soundManager.instance.RandomizeSfx(soundManager.instance.eat1, soundManager.instance.eat2, soundManager.instance.eat3);
            Destroy(coll.gameObject, 0.1f);
        }

        if (coll.gameObject.tag == "PNJ")
        {
            Debug.Log("mdr");
            // Shows the first Canvas found in the PNJ object or its children, and OnTriggerExit2D
            // hides it again.
            coll.GetComponentInChildren<Canvas>().enabled = true;

        }

    }

    void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Plant")
        {
            // currentPlant is kept, but pumping stops because plantContact gates it.
            plantContact = false;
        }
        if (coll.gameObject.tag == "PNJ")
        {
            coll.GetComponentInChildren<Canvas>().enabled = false;

        }
    }

}
