/*
 * Controls the player character. Dragging back from it with the mouse aims a throw, a chain of
 * dots previews the arc, and releasing sets a throw animation trigger, with CreateProjectile
 * spawning the shot with an impulse. Holding on the character for a second opens a selector for
 * three shot types, which also change how Breakable and Bendable objects react. It also handles
 * jumps to targets with rewind to earlier positions, pipe teleports, pausing, an outline pulse
 * when powered up and idle animations. Update reads input each frame, while FixedUpdate applies
 * jumps and detects landing; many methods re-centre the camera directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Character : MonoBehaviour {

    public bool dragging;
    public GameObject TrajectoryPointPrefeb;
    int numOfTrajectoryPoints = 30;

    public List<GameObject> trajectoryPoints;
    public Vector3 shotSelect1;
    public AnimationCurve poweredPulse;
    public Camera mainCamera;
    public Vector3 shotSelect2;
    public float shotSelect2Angle;
    ShotType currentShotType;
    public GameObject regularShot;
    public GameObject spoonShot;
    public GameObject strawShot;
    Vector3 currentThrowVector;
    bool shotSelectActive;
    float accumulate;
    float idleAccumulator;
    public Vector3 jumpingTo;
    /// <summary>
    /// Positions to rewind to: Start pushes the spawn point, each Jump pushes the point it leaves,
    /// and RewindGweep never pops the last entry.
    /// </summary>
    Stack<Vector3> positions;

    bool jumping;
    public float staticCameraOrthographicSize;
    Vector3 aimPosition;
    Animator animator;
    Vector2 shotForceVector;

    /// <summary>
    /// Indexed by ShotType's integer value (regular 0, spoon 1, straw 2), so each array needs at
    /// least three entries; GetForceFrom clamps the throw force between the two.
    /// </summary>
    public float[] minPower;
    public float[] maxPower;

    GameObject puzzlePipeExit;
    Vector2 pauseVelocity;
    bool flying;
    LevelController levelController;

    public OutlineEffect outlineEffect;
    public bool poweredUp;
    public bool levelEndPending;

    /// <summary>
    /// Stores the exit that PuzzlePipeTeleport reads, so this must run first; the body is stopped
    /// and put to sleep once the pipe_enter trigger is set.
    /// </summary>
    internal void PuzzlePipeEntry(GameObject exit)
    {
        puzzlePipeExit = exit;
        GetComponent<Rigidbody2D>().velocity = Vector3.zero;
        animator.SetTrigger("pipe_enter");
        GetComponent<Rigidbody2D>().Sleep();
    }

    /// <summary>
    /// animationSpeed is the animator speed. A value of 0 stores the velocity and sleeps the body; any
    /// other value wakes it and restores that velocity.
    /// </summary>
    internal void PauseToggle(float animationSpeed)
    {
        animator.SetFloat("animation_speed", animationSpeed);
        if (animationSpeed == 0)
        {
            pauseVelocity = GetComponent<Rigidbody2D>().velocity;
            GetComponent<Rigidbody2D>().Sleep();
        }
        else
        {
            GetComponent<Rigidbody2D>().WakeUp();
            GetComponent<Rigidbody2D>().velocity = pauseVelocity;
        }
    }

    /// <summary>
    /// Moves to the exit saved by PuzzlePipeEntry and wakes the body that entry put to sleep.
    /// </summary>
    public void PuzzlePipeTeleport() {
        transform.position = puzzlePipeExit.transform.position;
        GetComponent<Rigidbody2D>().WakeUp();
        SetCameraOnCharacter();
    }

    /// <summary>
    /// Order matters: the integer values index minPower and maxPower and set how many trajectory
    /// dots are drawn.
    /// </summary>
    enum ShotType{
        regular, spoon, straw
    }

    // Use this for initialization
    void Start () {
        mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        positions = new Stack<Vector3>();
        positions.Push(transform.position);
        animator = GetComponent<Animator>();
        // Turns off collisions between layers 9 and 8 for the whole 2D physics world, not only for
        // this object.
        Physics2D.IgnoreLayerCollision(9, 8);
        // Creates the pool of trajectory dots once, as hidden children; setTrajectoryPoints only
        // moves and shows them.
        for (int i = 0; i < numOfTrajectoryPoints; ++i)
        {
            GameObject dot = Instantiate(TrajectoryPointPrefeb);
            dot.transform.parent = gameObject.transform;
            dot.GetComponent<Renderer>().enabled = false;
            trajectoryPoints.Insert(i, dot);
        }
        levelController = FindObjectOfType<LevelController>();
        SetCameraOnCharacter();
    }

    void FixedUpdate()
    {
        // jumping is raised by Jumping after Jump has stored jumpingTo; the body is placed at the
        // target in one step and then counts as flying until a landing is detected.
        if (jumping)
        {
            transform.position = jumpingTo;
            jumping = false;
            flying = true;
        }
        if (flying)
        {
            // Landing is detected three ways: within one unit of jumpingTo, the body falling
            // asleep, or any collision in OnCollisionEnter2D.
            if(Vector3.Distance(transform.position,jumpingTo) < 1)
            {
                animator.SetTrigger("landing");
                flying = false;
            }
            Rigidbody2D myBody = GetComponent<Rigidbody2D>();
            if (myBody.IsSleeping())
            {
                animator.SetTrigger("landing");
                flying = false;
            }
            SetCameraOnCharacter();
        }
    }

    // Update is called once per frame
    void Update () {

        if(poweredUp)
        {
            // While powered up, the outline pulses with the curve sampled at the current time,
            // intensity kept two below thickness; this runs even when paused.
            outlineEffect.lineIntensity = poweredPulse.Evaluate(Time.time)- 2;
            outlineEffect.lineThickness = poweredPulse.Evaluate(Time.time);
        }

        if (levelController.Paused)
            return;
        if (Input.GetButtonUp("Fire2"))
        {
            TogglePoweredUp();
        }

        if (animator.GetCurrentAnimatorStateInfo(0).IsName("crawl"))
        {
            SetCameraOnCharacter();
        }
        Rigidbody2D myBody = GetComponent<Rigidbody2D>();
        // Speeds above 40 units per second, or the Cancel button, send the character back to the
        // last recorded position.
        if (myBody.velocity.magnitude > 40f || Input.GetButtonUp("Cancel"))
        {
            RewindGweep();
        }
        // Once the level end is pending and the body has come to rest, the happy trigger is set
        // only if that state is not already playing, so it is not restarted every frame.
        if(levelEndPending && !myBody.IsAwake())
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("happy"))
            {
                animator.SetTrigger("happy");
            }
        }
        animator = GetComponent<Animator>();
        PolygonCollider2D pCollider = GetComponent<PolygonCollider2D>();
        // Idle time only accumulates when not dragging or flying, when the animator is in none of
        // the listed idle, squish, folding, melt, freeze or crawl states, and when no object named
        // Gwop exists; after ten seconds a random idle decoration plays and the timer restarts.
        if (!dragging && !flying)
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("idle_basic") &&
                !animator.GetCurrentAnimatorStateInfo(0).IsName("idle_spoon") &&
                !animator.GetCurrentAnimatorStateInfo(0).IsName("idle_straw") &&
                !animator.GetCurrentAnimatorStateInfo(0).IsName("squish_idle") &&
                !animator.GetCurrentAnimatorStateInfo(0).IsName("squish_spoon") &&
                !animator.GetCurrentAnimatorStateInfo(0).IsName("squish_straw") &&
                !animator.GetCurrentAnimatorStateInfo(0).IsName("folding_idle") &&
                !animator.GetCurrentAnimatorStateInfo(0).IsName("folding_spoon") &&
                !animator.GetCurrentAnimatorStateInfo(0).IsName("folding_straw") &&
                !animator.GetCurrentAnimatorStateInfo(0).IsName("melt") &&
                !animator.GetCurrentAnimatorStateInfo(0).IsName("freeze") 
                && !animator.GetCurrentAnimatorStateInfo(0).IsName("crawl")
                )
            {
                if (GameObject.Find("Gwop") == null)
                {
                    idleAccumulator += Time.deltaTime;
                }
            }
        }
        if (idleAccumulator > 10)
        {
            DecorateIdleGweep();
            idleAccumulator = 0;
        }

        // A Fire1 release over a visible shot icon picks that type, a release over the character
        // closes the selector, and otherwise it stays open; the chosen type's animator bool is set
        // every frame.
        if (shotSelectActive)
        {
            GetComponent<Animator>().SetBool("crawl", false);
            if (spoonShot.activeInHierarchy && 
                spoonShot.GetComponent<PolygonCollider2D>().OverlapPoint(mainCamera.ScreenToWorldPoint(Input.mousePosition)) && 
                Input.GetButtonUp("Fire1"))
            {
                currentShotType = ShotType.spoon;
                shotSelectActive = false;
                animator.SetBool(ShotType.straw.ToString(), false);
                animator.SetBool(ShotType.regular.ToString(), false);
            }
            else if (strawShot.activeInHierarchy &&
                strawShot.GetComponent<PolygonCollider2D>().OverlapPoint(mainCamera.ScreenToWorldPoint(Input.mousePosition)) &&
                Input.GetButtonUp("Fire1"))
            {
                currentShotType = ShotType.straw;
                shotSelectActive = false;
                animator.SetBool(ShotType.regular.ToString(), false);
                animator.SetBool(ShotType.spoon.ToString(), false);
            }
            else if (regularShot.activeInHierarchy &&
                regularShot.GetComponent<PolygonCollider2D>().OverlapPoint(mainCamera.ScreenToWorldPoint(Input.mousePosition)) && 
                Input.GetButtonUp("Fire1"))
            {
                currentShotType = ShotType.regular;
                shotSelectActive = false;
                animator.SetBool(ShotType.straw.ToString(), false);
                animator.SetBool(ShotType.spoon.ToString(), false);
            }
            else if (pCollider.OverlapPoint(mainCamera.ScreenToWorldPoint(Input.mousePosition)) && Input.GetButtonUp("Fire1"))
            {
                shotSelectActive = false;
            }
            animator.SetBool(currentShotType.ToString(), true);
            // Reapplied each frame while selecting, so Breakable and Bendable objects follow the
            // type as soon as it changes.
            ToggleBreakability();
            // The current type's icon is hidden and the others are placed at shotSelect1 and
            // shotSelect2 relative to the character, the second rotated by shotSelect2Angle; spoon
            // appears only when the latest level reached is above 7, and straw only when it is
            // above 12.
            switch (currentShotType)
            {
                case ShotType.regular:
                    regularShot.SetActive(false);
                    if (Singleton<GameController>.Instance.LatestLevelReached() > 12)
                    {
                        strawShot.SetActive(true);
                    }
                    if (Singleton<GameController>.Instance.LatestLevelReached() > 7)
                    {
                        spoonShot.SetActive(true);
                    }
                    spoonShot.transform.position = new Vector3(shotSelect1.x, shotSelect1.y, 0) + gameObject.transform.position;
                    spoonShot.transform.eulerAngles = new Vector3(0, 0, 0);
                    strawShot.transform.position = new Vector3(shotSelect2.x, shotSelect2.y, 0) + gameObject.transform.position;
                    strawShot.transform.eulerAngles = new Vector3(0, 0, shotSelect2Angle);
                    break;
                case ShotType.spoon:
                    regularShot.SetActive(true);
                    if (Singleton<GameController>.Instance.LatestLevelReached() > 12)
                    {
                        strawShot.SetActive(true);
                    }
                    spoonShot.SetActive(false);
                    regularShot.transform.position = new Vector3(shotSelect1.x, shotSelect1.y, 0) + gameObject.transform.position;
                    regularShot.transform.eulerAngles = new Vector3(0, 0, 0);
                    strawShot.transform.position = new Vector3(shotSelect2.x, shotSelect2.y, 0) + gameObject.transform.position;
                    strawShot.transform.eulerAngles = new Vector3(0, 0, shotSelect2Angle);
                    break;
                case ShotType.straw:
                    regularShot.SetActive(true);
                    if (Singleton<GameController>.Instance.LatestLevelReached() > 12)
                    {
                        strawShot.SetActive(false);
                    }
                    if (Singleton<GameController>.Instance.LatestLevelReached() > 7)
                    {
                        spoonShot.SetActive(true);
                    }
                    regularShot.transform.position = new Vector3(shotSelect1.x, shotSelect1.y, 0) + gameObject.transform.position;
                    regularShot.transform.eulerAngles = new Vector3(0, 0, 0);
                    spoonShot.transform.position = new Vector3(shotSelect2.x, shotSelect2.y, 0) + gameObject.transform.position;
                    spoonShot.transform.eulerAngles = new Vector3(0, 0, shotSelect2Angle);
                    break;
            }
        }
        else
        {
            regularShot.SetActive(false);
            strawShot.SetActive(false);
            spoonShot.SetActive(false);
            // Holding Fire1 over the character for more than one second opens the selector, but
            // only when the latest level reached is above 7; releasing or moving off resets the
            // timer, and panning stays blocked while held.
            if (pCollider.OverlapPoint(mainCamera.ScreenToWorldPoint(Input.mousePosition)) && Input.GetButton("Fire1"))
            {
                CameraControl.bCanPan = false;
                accumulate += Time.deltaTime;
                if (accumulate > 1f)
                {
                    if (Singleton<GameController>.Instance.LatestLevelReached() > 7)
                    {
                        shotSelectActive = true;
                        accumulate = 0;
                        dragging = false;
                        HideAllProjectilePathPoints();
                    }
                }
            }
            else
            {
                accumulate = 0;
            }

            // Pressing on the character starts a drag; releasing anywhere ends it and fires the
            // <type>_throw trigger, and any release re-enables camera panning.
            if (pCollider.OverlapPoint(mainCamera.ScreenToWorldPoint(Input.mousePosition)) && Input.GetButtonDown("Fire1"))
            {
                dragging = true;
                CameraControl.bCanPan = false;
            }
            else if (!Input.GetButton("Fire1") && dragging)
            {
                dragging = false;
                animator.SetTrigger(currentShotType.ToString()+"_throw");
                CameraControl.bCanPan = true;
            }
            else if(!Input.GetButton("Fire1"))
            {
                CameraControl.bCanPan = true;
            }
            if (dragging)
            {
                aimPosition = Input.mousePosition;
                currentThrowVector = GetForceFrom(transform.position, mainCamera.ScreenToWorldPoint(aimPosition));
                // Turning 180 degrees about the up axis mirrors the character horizontally when
                // IsAimingLeft is true; otherwise the rotation is reset to identity.
                if (IsAimingLeft())
                {
                    transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
                }
                else{
                    transform.rotation = new Quaternion(0, 0, 0, 1);
                }
                setTrajectoryPoints (transform.position, currentThrowVector);
            }
        }
    }

    /// <summary>
    /// Powering up adds this sprite to the camera's outline renderers and enables the effect;
    /// powering down clears the whole renderer list. Breakability is reapplied either way.
    /// </summary>
    private void TogglePoweredUp()
    {
        poweredUp = !poweredUp;
        if (poweredUp)
        {
            outlineEffect = mainCamera.GetComponent<OutlineEffect>();
            outlineEffect.outlineRenderers.Add(GetComponent<SpriteRenderer>());
            outlineEffect.enabled = true;
        }
        else
        {
            outlineEffect.outlineRenderers.Clear();
        }
        ToggleBreakability();
    }

    /// <summary>
    /// Straw turns every Breakable collider into a trigger, so contacts arrive as trigger events;
    /// spoon frees every Bendable body's constraints, and the other types freeze them fully.
    /// </summary>
    private void ToggleBreakability()
    {
        foreach (GameObject b in GameObject.FindGameObjectsWithTag("Breakable"))
        {
            if (currentShotType == ShotType.straw)
            {
                b.GetComponent<Collider2D>().isTrigger = true;
            }
            else {
                b.GetComponent<Collider2D>().isTrigger = false;
            }
        }
        foreach (GameObject b in GameObject.FindGameObjectsWithTag("Bendable"))
        {
            if (currentShotType == ShotType.spoon)
            {
                b.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
            }
            else {
                b.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
            }
        }
    }

    /// <summary>
    /// The bottom of the stack is the spawn point and is only peeked, so repeated rewinds walk back
    /// through jump origins and then stay at spawn; velocity is zeroed afterwards.
    /// </summary>
    private void RewindGweep()
    {
        Rigidbody2D myBody = GetComponent<Rigidbody2D>();
        if (positions.Count == 1)
        {
            transform.position = positions.Peek();
        }
        else {
            transform.position = positions.Pop();
        }
        SetCameraOnCharacter();
        myBody.velocity = Vector3.zero;
    }

    public void SetCameraOnCharacter() {
        mainCamera.transform.position = new Vector3(transform.position.x, transform.position.y, mainCamera.transform.position.z);
    }

    /// <summary>
    /// True when the aim point is to the right of the character; since GetForceFrom points from the
    /// aim back to the character, the throw then heads left.
    /// </summary>
    public bool IsAimingLeft(){
        return transform.position.x < mainCamera.ScreenToWorldPoint(aimPosition).x;
    }

    /// <summary>
    /// Places dots along x = v·t·cosθ, y = v·t·sinθ − g·t²/2 at 0.1 second steps and z = 2,
    /// treating pVelocity as the launch velocity and using the magnitude of global 2D gravity. The
    /// loop stops once i exceeds 3·type+2, so regular shows 4 dots, spoon 7 and straw 10.
    /// </summary>
    private void setTrajectoryPoints(Vector3 pStartPosition, Vector3 pVelocity)
    {
        double velocity = Mathf.Sqrt((pVelocity.x * pVelocity.x) + (pVelocity.y * pVelocity.y));
        double angle = Mathf.Rad2Deg * (Mathf.Atan2(pVelocity.y, pVelocity.x));
        double fTime = 0.1f;
        double time = 0;
        for (int i = 0; i < numOfTrajectoryPoints; ++i)
        {
            double dx = velocity * time * Mathf.Cos((float)(angle * Mathf.Deg2Rad));
            double dy = velocity * time * Mathf.Sin((float)(angle * Mathf.Deg2Rad)) - (Physics2D.gravity.magnitude * time * time / 2.0f);
            Vector3 pos = new Vector3((float)(pStartPosition.x + dx), (float)(pStartPosition.y + dy), 2);
            trajectoryPoints[i].transform.position = pos;
            trajectoryPoints[i].GetComponent<Renderer>().enabled = true;
            time += fTime;

            if((int)currentShotType*3 < i - 2)
            {
                break;
            }
        }
    }

    public void CreateProjectile()
    {
        HideAllProjectilePathPoints();
        // The prefab is loaded from Resources by name on each shot; the force is recomputed from
        // the aim position last stored while dragging, applied as an impulse, and the shot is
        // reported to the level controller.
        GameObject newShot =(GameObject)Instantiate(Resources.Load("Gwop"),transform.position,Quaternion.identity);

        Rigidbody2D rb = newShot.GetComponent<Rigidbody2D>();
        Projectile projectile = newShot.GetComponent<Projectile>();
        projectile.character = gameObject;
        shotForceVector = GetForceFrom(transform.position, mainCamera.ScreenToWorldPoint(aimPosition));
        rb.AddForce(shotForceVector, ForceMode2D.Impulse);
        levelController.TakeShot();
        outlineEffect = mainCamera.GetComponent<OutlineEffect>();
        outlineEffect.enabled = false;
    }

    /// <summary>
    /// Only raises the flag; FixedUpdate does the move to jumpingTo, which Jump must have set
    /// first.
    /// </summary>
    public void Jumping() {
        jumping = true;
    }

    /// <summary>
    /// Triggers the jump animation, records the target and pushes the current position so a rewind
    /// can return here.
    /// </summary>
    public void Jump(Vector3 jumpTo) {
        animator = GetComponent<Animator>();
        animator.SetTrigger("jump");
        jumpingTo = jumpTo;
        positions.Push(transform.position);
    }

    private void DecorateIdleGweep() {        animator = GetComponent<Animator>();

        // Picks one of three idle variants prefixed with the current shot type name; for example,
        // spoon with index 1 gives spoon_folding_idle.
        System.Random rnd = new System.Random();
        int rndIndex = rnd.Next(3);
        string currentShotName = currentShotType.ToString();
        switch(rndIndex){
            case 0:
                animator.SetTrigger(currentShotName + "_basic_idle");
                break;
            case 1:
                animator.SetTrigger(currentShotName + "_folding_idle");
                break;
            case 2:
                animator.SetTrigger(currentShotName + "_squish_idle");
                break;
        }
    }

    private void HideAllProjectilePathPoints()
    {
        for (int i = 0; i < numOfTrajectoryPoints; ++i)
        {
            trajectoryPoints[i].GetComponent<Renderer>().enabled = false;
        }
    }

    /// <summary>
    /// The force points from the aim point back to the character and is scaled by 3, then its
    /// length is clamped to [minPower, maxPower] for the current type. From (0,0) to (2,0) gives
    /// (-6,0), which becomes (-10,0) with a minPower of 10. A zero vector stays zero, since
    /// normalizing it yields zero.
    /// </summary>
    private Vector2 GetForceFrom(Vector3 fromPos, Vector3 toPos)
    {
        Vector2 directionalVector = (new Vector2(fromPos.x, fromPos.y) - new Vector2(toPos.x, toPos.y));
        Vector2 force = directionalVector * 3; //3 is the magic number
        int shotType = (int)currentShotType;
        if (force.magnitude < minPower[shotType])
        {
            force.Normalize();
            force *= minPower[shotType];
        }
        if (force.magnitude > maxPower[shotType])
        {
            force.Normalize();
            force *= maxPower[shotType];
        }
        return force;
    }

    public void LevelCompleteEvent()
    {
        levelController.LevelComplete();
    }

    /// <summary>
    /// Any collision while flying counts as a landing.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collisionInfo)
    {
        Debug.Log(GetComponent<Rigidbody2D>().velocity);
        if (flying)
        {
            animator.SetTrigger("landing");
            flying = false;
        }
    }

    void OnCollisionExit2D(Collision2D collisionInfo)
    {

    }
}
