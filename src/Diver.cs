/*
 * Drives the player's diver through a dive: a jump, spinning in the air, entry into the water or
 * the rocks, then a reset. Messenger events move it through its states. DiveReady stores the
 * performance. A start-button press makes it Diving. PerformanceReady launches the body.
 * FixedUpdate adds the spin and adds up how far it has turned. The first trigger or collision
 * after the diver has risen over 0.3 units ends the dive: a trigger scores it, a collision turns
 * on the ragdoll. After respawnTime seconds in DiveOver, CompleteDive clears the per-dive fields
 * and broadcasts DiveCompleted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Diver : MonoBehaviour
{
    /// <summary>
    /// None is set by OnDiveReady, Diving by StartDive, DiveOver by OnTriggerEnter, HitRocks by
    /// OnCollisionEnter, and NotReady by CompleteDive and OnGameComplete.
    /// </summary>
    public enum DiverState
    {
        None, Diving, DiveOver, NotReady, HitRocks
    }

    public DiverState state = DiverState.NotReady;

    /// <summary>
    /// Holds transform.up from the last FixedUpdate step; Vector3.zero means no step has been
    /// sampled yet in this dive.
    /// </summary>
    Vector3 previousRotation = Vector3.zero;
    Vector3 totalRotation = Vector3.zero;

    bool diving;
    bool diveOver;
    bool mouseDriven;
    float elapsedDiveOver = 0f;
    public float respawnTime = 2f;
    public UILabel divePower;
    public ParticleSystem splash;
    public Transform platform;

    /// <summary>
    /// Degrees turned so far, added up step by step from the change in transform.up; it is cleared
    /// by OnDiveReady and after a trigger or collision.
    /// </summary>
    float angle;
    float actualRotations;
    float diveAccuracy;
    float entryAngle;
    bool diveReady;
    DiveMananger.Performance performance;

    public Rigidbody rigid;
    Animation ani;

    float rotationSpeed = 50f;
    float twistSpeed = 25f;
    public UILabel altitude;

    /// <summary>
    /// Launch multiplier from 0 to 1; it stays 1 unless advanced mode lets the press length set it.
    /// </summary>
    float jumpStrength = 1f;
    bool inputReceived;

    public UIButton tuckButton;
    public UIButton pikeButton;
    public UIButton startDiveButton;

    bool buttonPressed = false;
    bool inTuck;
    bool inPike;

    float pikeTime;
    float tuckTime;
    float totalTrickTime;

    /// <summary>
    /// Set only once the diver has risen more than 0.3 units, so contacts made before the jump have
    /// no effect.
    /// </summary>
    bool collisionPrimed;
    float startingY;
    float distanceY;
    float lastTransformY;

    /// <summary>
    /// Seconds of holding needed for full jump strength in advanced mode.
    /// </summary>
    public float maxPressTime;
    float jumpPressTime;
    bool jumpPressed;
    bool feetFirstDive;
    bool positionChanged;
    bool advancedJump;

    public Transform waterPlane;
    bool rotatedForDive;
    public Animator animator;

    string jumpPowerString = string.Empty;
    string metersString = string.Empty;

    /// <summary>
    /// These two listeners are added in Awake, so they are in place before Start runs; the other
    /// three are added in Start.
    /// </summary>
    void Awake()
    {
        Messenger.AddListener<bool>( "AdvancedModeSet", OnAdvancedModeSet );
        Messenger.AddListener<DiveMananger.Performance>( "DiveReady", OnDiveReady );
    }

	// Use this for initialization
	void Start ()
    {
        // GetComponentInChildren also looks at this object, so rigid is the first Rigidbody found;
        // the ragdoll array below includes it, and all bodies start kinematic until the launch.
        I = this;
        rigid = GetComponentInChildren<Rigidbody>();
        ani = GetComponentInChildren<Animation>();

        ragdollParts = GetComponentsInChildren<Rigidbody>();

        rigid.isKinematic = true;

        for (int i = 0; i < ragdollParts.Length; ++i)
        {
            ragdollParts[i].isKinematic = true;
        }

        Messenger.AddListener( "GameCompleted", OnGameComplete );
        Messenger.AddListener( "GameStarted", OnGameStarted );
        Messenger.AddListener( "PerformanceReady", OnPerformanceReady );

        // Sent only after this object's listeners are registered.
        Messenger.Broadcast("DiverMessengerSet");

        // Scene references from the "- Global" object replace any values set in the Inspector.
        var globalReferences = GameObject.Find("- Global").GetComponent<ReferenceLocker>();

        divePower = globalReferences.divePower;
        splash = globalReferences.splash;
        platform = globalReferences.platform;
        altitude = globalReferences.altitude;
        tuckButton = globalReferences.tuckButton;
        pikeButton = globalReferences.pikeButton;
        startDiveButton = globalReferences.startDiveButton;
        waterPlane = globalReferences.waterPlane;

        jumpPowerString = Localization.Get( "UI_JUMP_POWER" );
        metersString = Localization.Get( "UI_METERS" );
	}

    void OnGameStarted()
    {
        jumpPowerString = Localization.Get( "UI_JUMP_POWER" );
        metersString = Localization.Get( "UI_METERS" );
        rotatedForDive = false;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Any touch or key pressed while the third tutorial page is showing resumes time and
        // closes the tutorial.
        if (Input.touchCount > 0 || Input.anyKeyDown)
        {
            if (GUIInteraction.I.tuturialThree.activeSelf)
            {
                 Time.timeScale = 1;
                GUIInteraction.I.tutorialPanel.SetActive(false);
                GUIInteraction.I.toggleTutorial.value = false;
            }
        }
       

        if (!positionChanged)
        {
            // Below 15 units of height, and with no touch or left mouse held, the diver moves to
            // its entry pose. This happens once per dive because StartDive clears positionChanged.
            if (transform.position.y <= 15f && state == DiverState.Diving && Input.touchCount == 0 && !Input.GetMouseButton(0))
            {
                if (feetFirstDive)
                {
                    Messenger.Broadcast("FeetFirstStarting");
                }
                else
                {
                    Messenger.Broadcast("DivePositionStarting");
                }

                feetFirstDive = false;

                positionChanged = true;
            }
        }

        if (jumpPressed)
        {
            // The press ends when there are no touches on a touch device, or when the left mouse
            // button is released.
            if ((Input.touchSupported && Input.touchCount == 0) || Input.GetMouseButtonUp(0))
            {
                jumpPressed = false;
            }

            if (GUIInteraction.startState == GUIInteraction.GameStartState.Female && !rotatedForDive)
            {
                rotatedForDive = true;
            }

            if (advancedJump)
            {

                // The hold time is capped, so the strength grows in a straight line up to 1. For
                // example, with maxPressTime 2 and a 1 s hold it is 0.5, and the label shows 50%.
                jumpPressTime += Time.deltaTime;

                if (jumpPressTime > maxPressTime)
                {
                    jumpPressTime = maxPressTime;
                }

                jumpStrength = jumpPressTime / maxPressTime;

                divePower.text = jumpPowerString + ": " + (int)(jumpStrength * 100) + "%";
            }
            else
            {
                 divePower.text = string.Empty;
            }
        }

        // The altitude label freezes at its last value once the diver drops to 0 or below.
        if (transform.position.y > 0)
        {
            altitude.text = (int)transform.position.y + " " + metersString;
        }

        if (state == DiverState.DiveOver)
        {
            elapsedDiveOver += Time.deltaTime;

            // One second into DiveOver the body is frozen. At respawnTime (2 s by default) the
            // dive is reset.
            if (elapsedDiveOver > 1.0f)
            {
                rigid.isKinematic = true;
            }

            if (elapsedDiveOver >= respawnTime)
            {
                CompleteDive();
            }
        }
	}

    /// <summary>
    /// Waits one second of scaled time, then shows tutorial page 2 or 3 and pauses the game with
    /// timeScale 0.
    /// </summary>
    IEnumerator WaitToShowNextTutorial(int number)
    {
        yield return new WaitForSeconds(1);

        if (number == 2)
        {
            GUIInteraction.I.tuturialTwo.SetActive(true);
            Time.timeScale = 0;
        }

        if (number == 3)
        {
            GUIInteraction.I.tuturialThree.SetActive(true);
            Time.timeScale = 0;
        }
    }

    /// <summary>
    /// Starting the dive while the tutorial is open swaps page one for page two after a delay.
    /// </summary>
    public void StartDive()
    {
        state = DiverState.Diving;
        Ads.I.Hide();

        if (GUIInteraction.I.tutorialPanel.activeSelf)
        {
            GUIInteraction.I.tuturialOne.SetActive(false);
            StartCoroutine(WaitToShowNextTutorial(2));
        }

        // Clears the per-dive trick timers that OnTriggerEnter uses to detect a mixed jump.
        positionChanged = false;
        inTuck = false;
        inPike = false;
        tuckTime = 0;
        pikeTime = 0;
        totalTrickTime = 0;

        Messenger.Broadcast("DiveStarted");
        GUIInteraction.I.panelDiveAttempt.SetActive(false);
        GUIInteraction.I.panelOverlay.SetActive(true);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<bool>( "AdvancedModeSet", OnAdvancedModeSet );
        Messenger.RemoveListener<DiveMananger.Performance>( "DiveReady", OnDiveReady );
        Messenger.RemoveListener( "GameCompleted", OnGameComplete );
        Messenger.RemoveListener( "GameStarted", OnGameStarted );
        Messenger.RemoveListener( "PerformanceReady", OnPerformanceReady );
    }

    /// <summary>
    /// Launches the diver with an upward force of 250 and a forward force of divePower ×
    /// jumpStrength, in local space.
    /// </summary>
    void OnPerformanceReady()
    {
        rigid.isKinematic = false;

        if (!advancedJump)
        {
            jumpStrength = 1;
        }

        // The Female start adds 30 to the forward force, and first lifts the body by 0.1 units.
        if (GUIInteraction.startState == GUIInteraction.GameStartState.Female)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y + .1f, transform.position.z);
            rigid.AddRelativeForce(new Vector3(0, 250, performance.divePower * jumpStrength + 30));
        }
        else
        {
            rigid.AddRelativeForce(new Vector3(0, 250, performance.divePower * jumpStrength));
        }
    }


    void OnAdvancedModeSet( bool advancedMode )
    {
        advancedJump = advancedMode;
    }

    /// <summary>
    /// Returns every per-dive field to its starting value, so the next dive begins unprimed at full
    /// strength.
    /// </summary>
    void CompleteDive()
    {
        elapsedDiveOver = 0;
        collisionPrimed = false;
        distanceY = 0;
        lastTransformY = 0;
        jumpPressed = false;
        jumpPressTime = 0;
        jumpStrength = 1;
        rotatedForDive = false;

		state = DiverState.NotReady;
        GUIInteraction.I.tutorialPanel.SetActive(false);
        Messenger.Broadcast( "DiveCompleted" );
    }

    void FixedUpdate()
    {
        // Adds up only upward motion, and only from the second Diving step on, because
        // lastTransformY is 0 after a reset. More than 0.3 units of rise primes the collision and
        // trigger handlers.
        if (transform.position.y > lastTransformY && lastTransformY != 0)
        {
            distanceY += transform.position.y - lastTransformY;

            if (distanceY > 0.3f)
            {
                collisionPrimed = true;
            }
        }

        switch (state)
        {
            case DiverState.Diving:
                {
                    if (buttonPressed)
                    {
                        // Low angular drag while a position is held lets the spin build up. The
                        // 0.7 below slows it once the button is released.
                        rigid.angularDrag = 0.05f;

                        inputReceived = true;

                        if (inTuck)
                        {
                            tuckTime += Time.deltaTime;
                        }

                        if (inPike)
                        {
                            pikeTime += Time.deltaTime;
                        }

                        totalTrickTime += Time.deltaTime;

                        // Turns around the local x axis, and performance.rotateDirection sets the
                        // direction.
                        rigid.AddRelativeTorque(new Vector3(rotationSpeed * Time.deltaTime * performance.rotateDirection, 0, 0));
                    }
                    else
                    {
                        rigid.angularDrag = 0.7f;
                    }
                }
                break;
        }

        // Angles are counted only after the first tuck or pike press. Each step adds the angle
        // between the old and new up vectors.
        if (state == DiverState.Diving && inputReceived)
        {
            if (previousRotation == Vector3.zero)
            {
                angle = Vector3.Angle(Vector3.zero, transform.up);
            }
            else
            {
                angle += Vector3.Angle(previousRotation, transform.up);
            }

            previousRotation = transform.up;
        }

        if (state == DiverState.Diving)
        {
            lastTransformY = transform.position.y;
        }
    }

    /// <summary>
    /// Pressing tuck moves on from tutorial page two, sets the spin speed to 75 and ends any pike.
    /// Releasing it stops the torque.
    /// </summary>
    public void TuckPressed( bool isPressed )
    {
        if (isPressed)
        {
            if (GUIInteraction.I.tuturialTwo.activeSelf)
            {
                Time.timeScale = 1f;
                GUIInteraction.I.tuturialTwo.SetActive(false);
                StartCoroutine(WaitToShowNextTutorial(3));
            }

            buttonPressed = true;
            Messenger.Broadcast( "TuckStarting" );
            rotationSpeed = 25f * 3.0f;
            twistSpeed = 0;
            inTuck = true;
            inPike = false;
        }
        else
        {
            inTuck = false;
            buttonPressed = false;
            Messenger.Broadcast( "TuckEnding" );
        }
    }

    /// <summary>
    /// Works like TuckPressed, but it times a pike.
    /// </summary>
    public void PikePressed( bool isPressed )
    {
        if (isPressed)
        {
            if (GUIInteraction.I.tuturialTwo.activeSelf)
            {
                Time.timeScale = 1f;
                GUIInteraction.I.tuturialTwo.SetActive(false);
                StartCoroutine(WaitToShowNextTutorial(3));
            }

            buttonPressed = true;
            Messenger.Broadcast( "PikeStarting" );
            rotationSpeed = 25f * 3.0f;
            twistSpeed = 0;
            inPike = true;
            inTuck = false;
        }
        else
        {
            buttonPressed = false;
            inPike = false;
            Messenger.Broadcast( "PikeEnding" );
        }
    }

    public void StartDivePressed( bool isPressed )
    {
        // so this moment is when you press that start dive button
        if (isPressed)
        {
            // The press both arms the advanced-mode power meter in Update and puts the diver into
            // the Diving state.
            jumpPressed = true;
            StartDive();
        }
        else
        {
            DiveMananger.I.hiddenJumpButton.SetActive(false);
            jumpPressed = false;
        }
    }

    /// <summary>
    /// Stores the planned performance and clears the rotation count ready for a new dive.
    /// </summary>
    void OnDiveReady( DiveMananger.Performance p )
    {
        state = DiverState.None;
        performance = p;
        feetFirstDive = p.feetFirst;
        angle = 0;
        previousRotation = Vector3.zero;
    }

    void OnGameComplete()
    {
        state = DiverState.NotReady;
        inputReceived = false;
    }

    public Vector3 spawnOffset;
    public Rigidbody[] ragdollParts;
    public Transform ragdollCameraTarget;
    public Transform cameraTarget;
    public static Diver I;

    /// <summary>
    /// A primed collision ends the dive as a ragdoll. The body collider is turned off, the camera
    /// follows the ragdoll target, the animator stops, and every part becomes physical. The hit
    /// sound is scaled by the impact force.
    /// </summary>
    void OnCollisionEnter(Collision c)
    {
        Debug.Log("Collisison?");

        // need to know if this is really the ground
        if (collisionPrimed)
        {
            state = DiverState.HitRocks;
            OnlineFeatures.UnlockAchievement("cliffDiving_HitRocks", 4);
            collider.enabled = false;
            DiveCamera.I.target = ragdollCameraTarget;
            previousRotation = Vector3.zero;
            animator.SetBool("IsRagdoll", true);
            animator.enabled = false;

            for (int i = 0; i < ragdollParts.Length; ++i)
            {
                ragdollParts[i].isKinematic = false;
            }

            SoundPlayer.PlayHitSound(c.impactForceSum.magnitude);
            angle = 0;
            previousRotation = Vector3.zero;
        }
    }

    /// <summary>
    /// The result sent with "DiveScored". jumpPower is the 0 to 1 jumpStrength.
    /// </summary>
    public class DiveScore
    {
        public float diveAccuracy;
        public float entryAngle;
        public bool mixedJump;
        public float jumpPower;

        public DiveScore( float acc, float entryang, bool mixed, float power )
        {
            diveAccuracy = acc;
            entryAngle = entryang;
            mixedJump = mixed;
            jumpPower = power;
        }
    }

    /// <summary>
    /// Only the first primed trigger contact scores a dive, because priming is cleared at once.
    /// </summary>
    void OnTriggerEnter(Collider c)
    {
        if (!collisionPrimed)
            return;

        collisionPrimed = false;

        // Folds the x euler angle, which runs from 0 to 360, into a tilt from 0 to 180, so 350
        // becomes 10.
        if (transform.rotation.eulerAngles.x < 180)
        {
            entryAngle = transform.rotation.eulerAngles.x;
        }
        else
        {
            entryAngle = 360 - transform.rotation.eulerAngles.x;
        }

        // Measures the tilt away from 5 degrees. For example, 10 gives 5 and 3 gives 2. The tilt
        // counts as a perfect entry when it truncates to 0, that is between 4 and 6 degrees.
        entryAngle -= 5;

        if (entryAngle < 0)
        {
            entryAngle = -entryAngle;
        }

        if ((int)entryAngle == 0)
        {
            OnlineFeatures.UnlockAchievement("cliffDiving_PerfectEntry", 1);
        }


        state = DiverState.DiveOver;

        // 90 degrees is taken off before the count is turned into rotations. For example, 810
        // degrees gives 2 rotations, and with a target of 2 the accuracy is 0.
        angle -= 90;

        actualRotations = angle / 360;

        diveAccuracy = Mathf.Abs(actualRotations - performance.targetRotations);

        bool mixedJump = false;

        // A mixed jump means both pike and tuck took more than 30% of the trick time. With no
        // trick time the ratios are NaN, and the test is false.
        if ((pikeTime / totalTrickTime) > 0.3f && (tuckTime / totalTrickTime) > 0.3f)
        {
            mixedJump = true;
        }

        DiveScore diveScore = new DiveScore(diveAccuracy, entryAngle, mixedJump, jumpStrength);

        Messenger.Broadcast( "DiveScored", diveScore );
        angle = 0;
        previousRotation = Vector3.zero;
    }
}
