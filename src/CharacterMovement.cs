using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CharacterMovement : MonoBehaviour {


    [Header("Jumping")]

    //How straight shortest collision normal has to be normalized always has to be between 0 and 1
    [SerializeField]
    private float _groundNormal;

    [SerializeField]
    private float _jumpVel;

    [SerializeField]
    private float _extendedJumpForce;

    [SerializeField]
    private float _extendedJumpTime;

    [SerializeField]
    private float _coyoteTime;

    [SerializeField]
    private float _maxFallSpeed;

    [SerializeField]
    private float _addedUpGravity;

    [SerializeField]
    private float _addedDownGravity;

    public UnityEvent onJump;


    public UnityEvent onLand;

    public UnityEvent onLeaveGround;

    public FloatEvent onJumpWithSpeed;

    [System.Serializable]
    public class FloatEvent : UnityEvent<float>{ }

    public FloatEvent onlandWithSpeed;

    [Header("Walking")]

    [SerializeField]
    private float _maxSpeed;


    [SerializeField]
    private float _stopFriction;

    [SerializeField]
    private float _acceleration;

    [Header("WallJump")]

    //Amount of horizontal velocity added as a walljump
    [SerializeField]
    private float _addedWallJumpVel;

    [SerializeField]
    private float wallSlideDrag;

    [SerializeField]
    private float wallSlideSpeedDecay;

    [SerializeField]
    private float vertWallJumpMultiplier;

    private float normalDrag;

    //If the player is wallHanging
    [HideInInspector]
    public bool wallHanging;

    //If the player is touching right wall
    private bool wallRight;

    //If player has touched ground since last walljump -> decides if the player can do another walljump
    private bool touchedGroundSinceWallJump;

    //Decides if the players last jumpwas right or left -> if this changes a walljump is allowed (so a player cant jump twice in the same direction)
    private bool lastJumpedWallRight;

    [SerializeField]
    private float wallhangTime;

    private float wallhangEntranceSpeed;

    [Header("Gliding")]

    [SerializeField]
    private float glideStrength;

    [Tooltip("How much it will glide horizontally rather than vertically")]
    [SerializeField]
    private float upHorizontal;
    
    [Tooltip("How much it will glide horizontally rather than vertically")]
    [SerializeField]
    private float downHorizontal;


    [SerializeField]
    private float glideLeftRightAcc;

    [SerializeField]
    private float upDraftForce;
    public bool isGliding { get; private set; }

    private Rigidbody2D rb;
    private int currentUpdrafts;

    [SerializeField]
    private LayerMask doNotGlideLayerMask;

    private void Start() {
        rb = GetComponent<Rigidbody2D>();
        normalDrag = rb.drag;
    }

    private Vector2 _targetDir;
    public void MoveLeft() {
        _targetDir += Vector2.left;
    }
    public void MoveRight() {
        _targetDir += Vector2.right;
    }

    /// <summary>
    /// Coyote jumps are allowed only while airborne for less than _coyoteTime and only if no jump
    /// started within the last _coyoteTime, so one jump cannot be followed by a second coyote jump.
    /// </summary>
    bool _coyoteTimeActive => _coyoteTimer < _coyoteTime && Time.timeSinceLevelLoad - lastJumpedTime > _coyoteTime;
    float _coyoteTimer;

    bool wasGrounded;

    float lastJumpedTime;

    /// <summary>
    /// Runs the per-step order: horizontal input, extra gravity, fall clamp, glide, ground
    /// bookkeeping, friction, then the land and leave events; _targetDir is summed from
    /// MoveLeft/MoveRight calls and cleared each step.
    /// </summary>
    void FixedUpdate() {
        //Checking wether the player is grounded is now done with onCollisionEnter and onCollisionExit functions

        var targetAcc = 0f;
        // Glide acceleration applies only outside updrafts; inside one the normal acceleration is
        // used.
        if (isGliding && currentUpdrafts < 1) {
            // If the user tries to adjust their X velocity while gliding, use glide acceleration, not the _acceleration. (This allows for customization)
            targetAcc = glideLeftRightAcc;
        } else {
            targetAcc = _acceleration;
        }
        
        // If the current velocity will not exceed maxspeed with this added velocity, apply it!
        if ((rb.velocity.x < _maxSpeed && _targetDir.x >= 0) || (rb.velocity.x > -_maxSpeed && _targetDir.x <= 0)) {

            // The thing multiplied with _acceleration is to make it framerate independant
            // (Because this code is inside FixedUpdate)
            rb.velocity += _targetDir * targetAcc * Time.fixedDeltaTime * 50f;
        }
        // The horizontal speed is frozen once hanging starts, so it remembers the speed the player
        // hit the wall with.
        if (!wallHanging) {
            wallhangEntranceSpeed = rb.velocity.x;
        }
        // Separate gravity going up and down; a velocity of exactly zero counts as rising.
        if(rb.velocity.y < 0) {
            rb.velocity -= new Vector2(0, _addedDownGravity * Time.fixedDeltaTime);
        } else {
            rb.velocity -= new Vector2(0, _addedUpGravity * Time.fixedDeltaTime);
        }
        if(rb.velocity.y < -_maxFallSpeed) {
            rb.velocity = new Vector2(rb.velocity.x, -_maxFallSpeed);
        }
        if (isGliding && Progression.Instance.glideUnlocked) {
            DoGlide();
        }
        if (IsGrounded)
            isGliding = false;

        if (IsGrounded) {
            _coyoteTimer = 0;
        }
        else {
            _coyoteTimer += Time.fixedDeltaTime;
        }

        if(!isGliding || currentUpdrafts > 0) {
            // The thing multiplied with _stopFrictions is to make it framerate independant
            // (Because this code is inside FixedUpdate)
            if (_targetDir == Vector2.zero) {

                // Decays speed by 0.99 raised to _stopFriction per 0.02 s; with _stopFriction 10
                // about 9.6% is lost each step.
                rb.velocity = new Vector2(rb.velocity.x * Mathf.Pow(.99f, _stopFriction * Time.fixedDeltaTime * 50f), rb.velocity.y);
            }
        }

        //Reset target dir
        _targetDir = Vector2.zero;

        if (!wasGrounded && IsGrounded) {
            wasGrounded = true;
            onLand.Invoke();
        }
        else if(wasGrounded && !IsGrounded) {
            wasGrounded = false;
            onLeaveGround.Invoke();
        }
    }

    //---------------------------------------Jumping-------------------------------------

    //Make player jump and apply extended jump if jumping hasnt been canceled
    public void Jump() {
        //If the player could do a walljump but has pressed jump ealier than the walljump -> walljump otherwise the player will glide against the wall
        if (queuedWallJump && !IsGrounded) {
            DoWallJump();
        }
        else if (IsGrounded || _coyoteTimeActive) {
            onJumpWithSpeed.Invoke(Mathf.Abs(rb.velocity.x));
            DoJump();
        } else {
            // a raycast from the player's position, parallel to its velocity, detects if the player is gliding directly into a wall. In this case, it adds them to the air queue.
            float length = rb.velocity.magnitude * _coyoteTime + transform.localScale.magnitude/2;
            Ray2D ray = new Ray2D(transform.position, rb.velocity);
            RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, length, doNotGlideLayerMask);
            if (hit.collider) Debug.DrawRay(ray.origin, ray.direction.normalized * length, Color.cyan, 1);
            else Debug.DrawRay(ray.origin, ray.direction.normalized * length, Color.red, 1);

            // Heading into a wall or hanging queues the jump instead of starting a glide.
            if(hit.collider || wallHanging) {
                StartCoroutine(QueueJump());         
            }
            else if (Progression.Instance.glideUnlocked) {
                isGliding = true;
            }
        }
    }

    public void InitExtendedJump() {
        _doExtendedJump = true;
    }

    /// <summary>
    /// Releasing jump ends both the jump extension and gliding.
    /// </summary>
    public void ReleaseJump() {
        _doExtendedJump = false;
        isGliding = false;
    }

    bool _doExtendedJump;

    //Do the jump and start the coroutine for extendedJump
    void DoJump() {
        // Set here so a jump extends even when InitExtendedJump is never called; ReleaseJump cuts
        // it short.
        _doExtendedJump = true;

        rb.velocity = new Vector2(rb.velocity.x, _jumpVel);
        lastJumpedTime = Time.timeSinceLevelLoad;

        onJump.Invoke();

        StartCoroutine(ExtendedJump());
    }

    //While _doExtendedJump is true the Player will get more airborne else return ealier
    IEnumerator ExtendedJump() {
        var timer = 0f;
        while (_doExtendedJump && timer < _extendedJumpTime) {
            // Adds _extendedJumpForce per second for at most _extendedJumpTime seconds while the
            // button is held.
            yield return new WaitForSeconds(Time.deltaTime);

            timer += Time.deltaTime;
            rb.velocity += new Vector2(0, _extendedJumpForce * Time.deltaTime);
        }

        _doExtendedJump = false;
    }


    bool queuedWallJump;
    /// <summary>
    /// Keeps a missed jump input alive for _coyoteTime, firing a ground jump or wall jump as soon
    /// as one becomes possible; it ends after the first jump.
    /// </summary>
    IEnumerator QueueJump() {
        var timeEllapsed = 0f;
        var hasJumped = false;
        while (timeEllapsed < _coyoteTime && !hasJumped) {
            yield return null;
            timeEllapsed += Time.deltaTime;

            if (IsGrounded) {
                onJumpWithSpeed.Invoke(Mathf.Abs(rb.velocity.x));
                DoJump();
                hasJumped = true;
            }
            //if you hit a wall while in the air, jump off the wall
            else if (wallHanging || queuedWallJump) {
                // Moves the stored wall speed toward zero, but stops once it is within 1 of zero.
                if(wallhangEntranceSpeed > 1) {
                    wallhangEntranceSpeed -= wallSlideSpeedDecay * Time.deltaTime;
                }
                if (wallhangEntranceSpeed < -1) {
                    wallhangEntranceSpeed += wallSlideSpeedDecay * Time.deltaTime;
                }
                DoWallJump();
                hasJumped = true;
            }
        }
    }

    //Hanging on Wall

    IEnumerator OnHitWall(bool right) {
        rb.constraints = RigidbodyConstraints2D.FreezeAll;
        wallHanging = true;
        wallRight = right;

        // Hitting a wall counts as a ground touch, so a new wall jump becomes available.
        touchedGroundSinceWallJump = true;

        var timeEllapsed = 0f;
        while (wallHanging && timeEllapsed < wallhangTime) {
            timeEllapsed += Time.deltaTime;
            
            yield return null;
        }

        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb.drag = wallSlideDrag;


        while (wallHanging && !IsGrounded) {

            if(wallhangEntranceSpeed > 1) {
                wallhangEntranceSpeed -= wallSlideSpeedDecay * Time.deltaTime;
            }
            if (wallhangEntranceSpeed < -1) {
                wallhangEntranceSpeed += wallSlideSpeedDecay * Time.deltaTime;
            }

            yield return null;
        }

        
        wallHanging = false;

        // Restores the drag read in Start; every path out of the slide has to pass through here.
        rb.drag = normalDrag;

        // A hang that ended in a wall jump leaves none queued.
        queuedWallJump = touchedGroundSinceWallJump;

        yield return new WaitForSeconds(_coyoteTime);

        queuedWallJump = false;
    }

    /// <summary>
    /// Kicks away from the wall with the absolute entry speed plus _addedWallJumpVel, so pressing
    /// into the wall harder throws the player farther.
    /// </summary>
    void DoWallJump() {
        wallHanging = false;
        queuedWallJump = false;

        lastJumpedWallRight = wallRight;

        DoJump();
        onJumpWithSpeed.Invoke(Mathf.Abs(wallhangEntranceSpeed));
        

        if (wallRight) {
            rb.velocity += (PosFloat(wallhangEntranceSpeed) + _addedWallJumpVel) * Vector2.left;
        }
        else {
            rb.velocity += (PosFloat(wallhangEntranceSpeed) + _addedWallJumpVel) * Vector2.right;
        }

        touchedGroundSinceWallJump = false;

        // Adds a vertical velocity offset between -m/2 and +m/2 from the vertical input, where m
        // is vertWallJumpMultiplier; with m 4 and up held this adds +2, with no input it adds -2.
        rb.velocity += new Vector2(0, (vertDir * vertWallJumpMultiplier) - (vertWallJumpMultiplier / 2));
    }

    /// <summary>
    /// Returns the absolute value.
    /// </summary>
    float PosFloat(float value) {
        return Mathf.Sqrt(value * value);
    }

    /// <summary>
    /// Pulls the velocity toward a direction chosen from vertical input and facing, keeping only
    /// the part of the velocity along that direction.
    /// </summary>
    void DoGlide() {
        Vector2 targetDir = Vector2.zero;
        if(vertDir > 0.1f) {
            targetDir = new Vector2(GetDirection(rb.velocity.x) * upHorizontal, vertDir).normalized;
        }
        else if(vertDir < -0.1f) {
            targetDir = new Vector2(GetDirection(rb.velocity.x) * downHorizontal, vertDir).normalized;
        }
        else {
            // With no vertical input the horizontal weight is 4, so the glide runs almost flat.
            targetDir = new Vector2(GetDirection(rb.velocity.x) * 4, vertDir).normalized;
        }

        // if the player is in an updraft...
        if (currentUpdrafts > 0) {
            // Give the player upwards velocity.
            rb.AddForce(Vector2.up * upDraftForce * Time.fixedDeltaTime);
            // Reflect player's direction.
            targetDir = new Vector2(targetDir.x, -targetDir.y);
        }

        Vector2 projected = Vector2.Dot(targetDir, rb.velocity) * targetDir;
        Debug.DrawRay(transform.position, projected - rb.velocity, Color.red, .1f);

        // Removes 1 - 0.5^(glideStrength*dt) of the off-direction velocity per step; with
        // glideStrength 50 and dt 0.02 half of it goes.
        rb.velocity -= (rb.velocity - projected) * (1 - (Mathf.Pow(.5f, glideStrength * Time.fixedDeltaTime)));
    }

    [HideInInspector]
    public float vertDir;

    public void ChangeVertDir(float value) {
        vertDir = value;
    }

    /// <summary>
    /// Zero counts as -1, so a standstill glide heads left.
    /// </summary>
    float GetDirection(float value) {
        if(value > 0) {
            return 1;
        }
        return -1;
    }


    public bool IsGrounded { get; private set; }
    private void OnTriggerEnter2D(Collider2D collision) {
        if(collision.CompareTag("Updraft")) {
            currentUpdrafts++;
        }
    }
    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.CompareTag("Updraft")) {
            currentUpdrafts--;
        }
    }

    Collider groundCollider;
    public Collider GroundCollider {
        get {
            return groundCollider;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision) {

        _contactedColliders.Add(collision.collider);

        // Reports landing speed only when hitting a Hitable object while airborne and not hanging.
        if (!IsGrounded && !wallHanging && collision.gameObject.CompareTag("Hitable")) {
            onlandWithSpeed.Invoke(collision.relativeVelocity.magnitude);
        }

        //Check for walljump collisions
        if (Progression.Instance.wallJumpUnlocked && !IsGroundNormal(collision.contacts[collision.contacts.Length - 1].normal) && !IsGroundNormal(collision.contacts[collision.contacts.Length - 1].normal * -1) && !IsGrounded) {

            wallRight = collision.contacts[collision.contacts.Length - 1].point.x > transform.position.x;

            // A new wall jump needs either the opposite wall from the last one or a ground touch
            // since it.
            if (lastJumpedWallRight != wallRight || touchedGroundSinceWallJump) {
                // A glider grabs the wall only when steering into it.
                if (!isGliding || (_targetDir.x > 0 && wallRight || _targetDir.x < 0 && !wallRight)) {
                    isGliding = false;
                    StartCoroutine(OnHitWall(wallRight));
                }
            }
        }
    }

    /// <summary>
    /// Leaving any collider clears both grounded and hanging; stay callbacks set grounded again on
    /// the next step.
    /// </summary>
    void OnCollisionExit2D(Collision2D collision) {
        _contactedColliders.Remove(collision.collider);
        IsGrounded = false;
        wallHanging = false;
    }
    private void OnCollisionStay2D(Collision2D collision) {
        //Will only check wether grounded with other collider if this is the collider grounded with
        if (_contactedColliders.Count > 0 && collision.collider == _contactedColliders[0]) {
            IsGrounded = false;
        }
        for (int i = 0; i < collision.contacts.Length; ++i) {
            var normal = collision.contacts[i].normal;

            

            if (IsGroundNormal(normal)) {
                IsGrounded = true;
                touchedGroundSinceWallJump = true;
            }
        }
    }

    /// <summary>
    /// A normal counts as ground when its upward part is above _groundNormal; with 0.7 the slope
    /// has to be less than about 45 degrees.
    /// </summary>
    public bool IsGroundNormal(Vector3 surfaceNormal) {
        bool isGroundNormal = false;

        if (Vector3.Dot(surfaceNormal, Vector3.up) > _groundNormal) {
            isGroundNormal = true;
        }
        return isGroundNormal;
    }

    public void ResetWallJump() {
        touchedGroundSinceWallJump = true;
    }

    List<Collider2D> _contactedColliders = new List<Collider2D>();
}
