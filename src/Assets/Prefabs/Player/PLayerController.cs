/*
 * Drives a 2D runner character in Unity. Initialize must run first: it sets up the rigidbody,
 * abilities, buffs and event subscriptions, and FixedUpdate and Update return early until it sets
 * isInitialize. Each physics step adds the climbed height to the distance count, raises the
 * vertical speed every speedUpAfter cells, forces the upward velocity and pulls nearby coins while
 * the magnet boost is active. Keyboard and swipe input become lane moves, jumps and boost
 * activations through the IMovable behaviour and the three abilities. Die, Reincarnation, Pause
 * and Resume switch the rigidbody's kinematic flag and the isLock input lock, and the two
 * BoostStateController fields track the primary and additional boosts.
 */
using UnityEngine;
using System.Collections;
using Garmerel.Inputs.Mobile;
using Garmerel.Utils;

public class PlayerController : MonoBehaviour
{
    public delegate void MovementEnd();
    public delegate void OnTriggerEnterDelegate(Collider2D collider);
    public delegate void ReincarnationAction();
    public delegate void SpeedChange();

    /// <summary>
    /// Radius in world units of the circle searched for coins by the magnet pull;
    /// OnDrawGizmosSelected also draws it.
    /// </summary>
    private const float fieldRadius = 5f;
    /// <summary>
    /// Lane-change angle: it is passed as-is for left moves and negated for right moves.
    /// CheckMagnetArea also uses it as the coin pull-speed multiplier.
    /// </summary>
    private const float rotationAngle =  10f;    

    public IAbility specialAbility;
    public IAbility magnetAbility;
    public IAbility bubbleAbility;
    public IMovable movableBehaviour;
    [HideInInspector]
    public Animator animator;

    /// <summary>
    /// Copied from distance on every physics step; SpeedUp compares it against the next speed-up
    /// threshold.
    /// </summary>
    public float passDistance         { get; private set; }
    public SpriteRenderer Renderer    { get { return playerRenderer; } }
    public Vector3 DefaultShadowOffset { get { return defaultShadowOffset; } }
    public Vector3 DefaultShadowScale { get { return defaultShadowScale; } }

    public event MovementEnd onMovementEnd;
    public event OnTriggerEnterDelegate OnTriggerEnter;
    public event SpeedChange OnSpeedChange;
    public event ReincarnationAction OnReincarnation;        

    [Range(0, 1)]
    public float horizontalSpeed = 0.25f;
    public float jumpDuration = 0.1f;
    public float kickDuration = 0.1f;
    public float fallDownKickDuration = 0.05f;

    public float verticalSpeed;
    public float rotationSpeed;

    [HideInInspector]
    public float verticalMaxSpeed;

    public MovementState movementState;
    [HideInInspector]
    public MovementState prevMoveState;


    public float godDuration;
    public float speedUpAfter;

    /// <summary>
    /// While true, Update skips keyboard input and SwipeHandler ignores swipes. Die, Pause and
    /// SetInputLock set it; Resume, SetInputLock and the delayed part of Reincarnation clear it.
    /// </summary>
    public bool isLock;    

    public Animator[] boosts;

    public bool heartBuffAvailable;

    public GameObject shadow;

    /// <summary>
    /// Doubled once for each Coin entry in InitBuffs, so two Coin entries give a multiplier of 4.
    /// </summary>
    public int coinBuff = 1;
    public Sprite noFogFrame;
	
	[Header("Boost State Controllers ")]
	[Space(10)]
	public BoostStateController primaryBoost;
	public BoostStateController additionalBoost;

    public int currencySoftBeforeLevel;
    public int currencyHardBeforeLevel;

    #region privateParams    
    private Rigidbody2D charRigidbody;
    private Vector2 prevVelocity;
    private Vector3 startPos;

    private float distance;
    /// <summary>
    /// Next passDistance threshold for a speed increase; it starts at 0 and SpeedUp first sets it
    /// to speedUpAfter.
    /// </summary>
    private float speedUpDistance;

    private bool isFirstCollideDone;
    /// <summary>
    /// Blocks SetMovementState from taking another state until ResetMovementState clears this flag
    /// 0.5 s later.
    /// </summary>
    private bool isSetMovementState;

    private Collider2D[] magnetColliders;

    private Vector3 defaultScale;
    private Vector3 defaultShadowOffset;
    private Vector3 defaultShadowScale;

    private bool isPepperBuff;
    private SpriteRenderer playerRenderer;

    private bool isInitialize;
    /// <summary>
    /// Last whole-number distance already processed, so the per-5-cells reporting fires once per
    /// value and not on every frame that stays at that value.
    /// </summary>
    private int lastDistanceChecked;
    #endregion

    #region UnityMethods

    void FixedUpdate()
    {
        if (!isInitialize) return;
        // When the level is paused, distance, speed-up and movement are all skipped, so no
        // distance builds up while paused.
        if (Player.Contollers.level.isPause) return;
        
        CalculateDistance();
        SpeedUp();
        
        // Distance and speed-up keep running after death; only movement and the magnet pull stop.
        if(Player.Contollers.state.currentState != PlayerState.Die)
        {
            movableBehaviour.CheckLerping();
            MoveUp();
            CheckMagnetArea();
        }
    }

    void Update()
    {
        if (!isInitialize) return;
        if (Player.Contollers.level.isPause || isLock) return;

        HandleInput();
    }

    void OnTriggerEnter2D(Collider2D collider)
    {

        // Segment spawn triggers are recognised by their instantiated object name. The next
        // segment is spawned and the trigger's DestroyAfter component is switched on. Every
        // trigger, this one included, is then passed on to OnTriggerEnter subscribers.
        if (collider.name == "SpawnTrigger(Clone)")
        {
            Player.Contollers.level.SpawnSegment();            
            collider.GetComponent<DestroyAfter>().enabled = true;
        }
        if (OnTriggerEnter != null)
            OnTriggerEnter(collider);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.collider2D.bounds.center, transform.collider2D.bounds.size);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, fieldRadius);
    }

    void OnDestroy()
    {
        // Undoes the static-event subscriptions made in Initialize; otherwise the static events
        // would keep calling this destroyed instance.
        SwipeGestureRecognizer.Swipe           -= SwipeHandler;
        LevelController.OnPause                -= Pause;
        LevelController.OnResume               -= Resume;    

    }

    #endregion

    #region Character settings
    /// <summary>
    /// Must run before any other method that uses the rigidbody, animator, abilities or shadow
    /// defaults, because it is the only place they are assigned. Calling it twice would subscribe
    /// the handlers twice.
    /// </summary>
    public void Initialize()
    {    
        charRigidbody = GetComponent<Rigidbody2D>();
        animator = GetComponentInChildren<Animator>();
        playerRenderer = animator.gameObject.GetComponent<SpriteRenderer>();

        // Places the character at (0, 4, 0) and stores that as startPos, the baseline for the
        // first distance step.
        transform.position = Vector3.zero;
        transform.position += new Vector3(0, 4, 0);
        startPos = transform.position;
        defaultScale = charRigidbody.transform.localScale;

        // Shadow offset and scale are stored so the end of a jump can put the shadow back.
        defaultShadowOffset = shadow.transform.localPosition;
        defaultShadowScale = shadow.transform.localScale;

        //Create Abilities for character
        specialAbility = AbilitiesFactory.Create(
            ((Skins) UserData.instance.skins.GetCurrentSkin()),
            this
            );
        magnetAbility = AbilitiesFactory.Create(
            BoostState.WithMagnet,
            this
            );
        bubbleAbility = AbilitiesFactory.Create(
            BoostState.InBubble,
            this
            );

        // The multiplier applies on each call, so 0.25 becomes 0.3125 after one Initialize.
        horizontalSpeed *= 1.25f; //for normalize on screen sizes
        SwipeGestureRecognizer.Swipe += SwipeHandler;

        movableBehaviour = new PlayerMovement(charRigidbody); //Rotation over rb

        LevelController.OnPause                += Pause;
        LevelController.OnResume               += Resume;
        verticalSpeed = Player.Data.startSpeed;
        verticalMaxSpeed = Player.Data.maxSpeed;

        Player.Contollers.state.SetState(PlayerState.Run);
        animator.SetBool("isRunning", true);  

        // Buffs are applied after the abilities exist, because the gold horseshoe buff changes
        // their Duration.
        InitBuffs(LevelController.buffsID);

        isInitialize = true;

        // Records soft and hard currency (the first two PriceLibrary.CURRENCY entries) as they
        // were when the level started.
        currencySoftBeforeLevel = UserData.instance.money.GetCount(PriceLibrary.CURRENCY[0]);
        currencyHardBeforeLevel = UserData.instance.money.GetCount(PriceLibrary.CURRENCY[1]);
    }    

    /// <summary>
    /// A null array means no buffs. Each entry is cast to BuffLibrary.Buffs, values the switch does
    /// not handle are ignored, and repeated entries are each applied.
    /// </summary>
    public void InitBuffs(int[] buffArray)
    {
        if (buffArray == null)
            return;
        for (int i = 0; i < buffArray.Length; i++)
        {
            BuffLibrary.Buffs type = (BuffLibrary.Buffs)buffArray[i];
            switch (type)
            {
                case BuffLibrary.Buffs.Coin:
                    InitCoinBuff();
                    break;
                case BuffLibrary.Buffs.Heart:
                    InitHeartBuff();
                    break;
                case BuffLibrary.Buffs.Gold_Horseshoe:
                    InitGoldHorseshoeBuff();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Doubles coinBuff, takes one from the stored count of buff id 1, and logs it as a level
    /// purchase at that buff's price.
    /// </summary>
    void InitCoinBuff()
    {
        coinBuff *= 2;
        UserData.instance.buffs.AddCount(1, -1); 
        PFLogManager.Instance.AddBuyLevel(LevelController.id, 0, PFLogManager.CURRENCY_TYPE.HARD,
            PFLogManager.BUY_LEVEL_OBJECT_TYPE.BUFF, 1, BuffLibrary.instance.GetItem(1).price.count);
    }

    void InitHeartBuff()
    {
        heartBuffAvailable = true;
    }

    /// <summary>
    /// Takes one from the stored count of buff id 5 and adds 5 to the Duration of the special,
    /// magnet and bubble abilities.
    /// </summary>
    void InitGoldHorseshoeBuff()
    {        
        UserData.instance.buffs.AddCount(5, -1);
        specialAbility.Duration += 5;
        magnetAbility.Duration  += 5;
        bubbleAbility.Duration  += 5;
        PFLogManager.Instance.AddBuyLevel(LevelController.id, 0, PFLogManager.CURRENCY_TYPE.HARD,
            PFLogManager.BUY_LEVEL_OBJECT_TYPE.BUFF, 5, BuffLibrary.instance.GetItem(5).price.count);
    }

    /// <summary>
    /// Reverses Die. It restores the velocity Die saved, makes the body dynamic again, returns the
    /// player to Run and cancels the primary boost. Input and the collider come back only after a
    /// 0.5 s delay.
    /// </summary>
    public void Reincarnation(bool transformPlayer = false)
    {        
        playerRenderer.sortingLayerID = 1;

        if (transformPlayer)
            charRigidbody.position += new Vector2(0, 5);

        charRigidbody.velocity = prevVelocity;        
        charRigidbody.isKinematic = false;
        // Reset sets resetFlag so that PlayerStateController.SetState's Die guard lets the
        // following Run through.
        Player.Contollers.state.Reset();
        Player.Contollers.state.SetState(PlayerState.Run);
        CancelCurrentBoost();
        AudioManager.instance.PlayMusic();
        AudioManager.instance.PlayRun();

        if (OnReincarnation != null)
            OnReincarnation();

        this.Invoke(0.5f, () =>
        {
            isLock = false;
            gameObject.collider2D.enabled = true;
        });
    }

    /// <summary>
    /// Runs the primary boost's pending runtime actions first. It then disables the collider, saves
    /// the velocity for Reincarnation, freezes the body, locks input and changes the sprite's
    /// sorting layer.
    /// </summary>
    public void Die()
    {
         
        primaryBoost.PerformRuntimeActions();

        gameObject.collider2D.enabled = false;
        prevVelocity = charRigidbody.velocity;
        charRigidbody.isKinematic = true;
        isLock = true;
        playerRenderer.sortingLayerID = 7;

        Player.Contollers.character.rigidbody2D.velocity = Vector2.zero;
        AudioManager.instance.StopRun();

    }

    public void SetInputLock(bool lockState)
    {
        isLock = lockState;
    }
    #endregion

    void Pause()
    {
        charRigidbody.isKinematic = true;
        animator.speed = 0.0f;
        isLock = true; 
    }

    void Resume()
    {
        charRigidbody.isKinematic = false;
        animator.speed = 1.0f;
        isLock = false;
    }

    #region Movement

    /// <summary>
    /// While alive, if the body has a vertical component, the velocity keeps its direction but its
    /// length becomes verticalSpeed: (3, 4) with verticalSpeed 10 becomes (6, 8). If y is exactly
    /// 0, x is kept and y is set to verticalSpeed. In the Die branch the body is stopped and this
    /// component is disabled.
    /// </summary>
    void MoveUp()
    {
        if (Player.Contollers.state.currentState != PlayerState.Die)
        {
            if (charRigidbody.velocity.y != 0)
            {
                Vector3 velocity = charRigidbody.velocity;
                Vector3 speedVector = velocity.normalized * verticalSpeed;
                charRigidbody.velocity = speedVector;
            }
            else
                charRigidbody.velocity = new Vector2(charRigidbody.velocity.x , verticalSpeed);
        }
        else
        {
            charRigidbody.velocity = Vector2.zero;
            enabled = false;
        }
    }

    /// <summary>
    /// With speedUpAfter 50, the first threshold is 50. Once passDistance goes past it, the
    /// threshold moves to 100 and the speed rises by increaseSpeedOn. Raising stops once
    /// verticalSpeed reaches verticalMaxSpeed.
    /// </summary>
    void SpeedUp()
    {
        if (!isFirstCollideDone) return;

        if (speedUpDistance == 0)
            speedUpDistance = speedUpAfter;

        if (verticalSpeed < verticalMaxSpeed && passDistance > speedUpDistance)
        {
            // The threshold still advances during the Special boost, so a step skipped then is not
            // made up later.
            speedUpDistance += speedUpAfter;

            if (primaryBoost.currentState != BoostState.Special)
            {
                verticalSpeed += Player.Data.increaseSpeedOn;
                Player.Data.speed = verticalSpeed;

                SpeedChangeAction();
            }            
        }
    }

    public void SpeedChangeAction()
    {
        if (OnSpeedChange != null)
            OnSpeedChange();
    }

    /// <summary>
    /// Plays the dodge sound and spawns a kick effect 0.7 units above the player. It then pushes
    /// the player the opposite way from the given state: Left leads to a right move, Right to a
    /// left move. Any other state gets only the sound and the effect.
    /// </summary>
    public void ReturnToLine(MovementState movementState)
    {
        AudioManager.instance.PlaySound(AudioClips.Dodge);
        Instantiate(Resources.Load("FX/fx_playerKick"), transform.position + new Vector3(0, 0.7f, 0), Quaternion.identity);        
        switch (movementState)
        {
                case MovementState.Left:
                movableBehaviour.MoveRight(-rotationAngle, true);
                animator.Play("player_boomLeft");
                break;
                case MovementState.Right:
                movableBehaviour.MoveLeft(rotationAngle, true);
                animator.Play("player_boomRight");
                break;
        }             
    }

    /// <summary>
    /// Enters Kick and starts the base transition, which returns to Run after kickDuration.
    /// </summary>
    void Kick()
    {
        Player.Contollers.state.SetState(PlayerState.Kick);
        StartCoroutine(
            Player.Contollers.state.PerformTransition(
                kickDuration,
                PlayerState.Run
            ));
    }    

    #endregion

    #region Control

    /// <summary>
    /// Keyboard mapping: F, G and H trigger the bubble, magnet and special boosts; the arrow keys
    /// and Space match the swipe actions.
    /// </summary>
    void HandleInput()
    {
        if (Input.GetKeyDown(KeyCode.F)) BubbleMode();
        if (Input.GetKeyDown(KeyCode.G)) MagnetMode();
        if (Input.GetKeyDown(KeyCode.H)) SpecialMode();        
        if (Input.GetKeyDown(KeyCode.LeftArrow)) movableBehaviour.MoveLeft(rotationAngle, false, true);
        if (Input.GetKeyDown(KeyCode.RightArrow)) movableBehaviour.MoveRight(-rotationAngle, false, true);
        if (Input.GetKeyDown(KeyCode.Space)) JumpEnd();        
    }

    /// <summary>
    /// Tap and Up jump. Every swipe with a left component moves left and every swipe with a right
    /// component moves right; Down has no case and does nothing.
    /// </summary>
    void SwipeHandler(SwipeGestureRecognizer.Direction direction)
    {
        if (isLock) return;
        switch (direction)
        {
            case SwipeGestureRecognizer.Direction.Tap:
                JumpEnd();
                break;
            case SwipeGestureRecognizer.Direction.Up:
                JumpEnd();
                break;    
            case SwipeGestureRecognizer.Direction.Left:
                movableBehaviour.MoveLeft(rotationAngle, false, true);
                break;
            case SwipeGestureRecognizer.Direction.Right:
                movableBehaviour.MoveRight(-rotationAngle, false, true);
                break;
            case SwipeGestureRecognizer.Direction.UpLeft:
                movableBehaviour.MoveLeft(rotationAngle, false, true);
                break;
            case SwipeGestureRecognizer.Direction.UpRight:
                movableBehaviour.MoveRight(-rotationAngle, false, true);
                break;
            case SwipeGestureRecognizer.Direction.DownLeft:
                movableBehaviour.MoveLeft(rotationAngle, false, true);
                break;
            case SwipeGestureRecognizer.Direction.DownRight:
                movableBehaviour.MoveRight(-rotationAngle, false, true);
                break;
        }    
    }

    /// <summary>
    /// A jump is allowed only from Run and not during the Special or InBubble boosts.
    /// </summary>
    void JumpEnd()
    {
        if (Player.Contollers.state.currentState != PlayerState.Run)
        {
            return;
        }
        if (primaryBoost.currentState == BoostState.Special ||
            primaryBoost.currentState == BoostState.InBubble)
        {   
            return;
        }

        AudioManager.instance.StopRun();
        AudioManager.instance.PlaySound(AudioClips.Jump);
        // This handler is added before the jump starts. PerformOnMovement runs it once and then
        // clears the event. It restores scale, shadow offset and the animations, then sets Run
        // again.
        onMovementEnd += () =>
        {
            charRigidbody.transform.localScale = defaultScale;
            shadow.transform.localPosition = defaultShadowOffset;
            if (additionalBoost.currentState == BoostState.WithMagnet)
                Player.Contollers.character.GetBoostAnim("magnet").SetBool("isJumping", false);
            animator.SetBool("isJumping", false);
            Player.Contollers.state.SetState(PlayerState.Run);
            AudioManager.instance.PlayRun();
        };

        movableBehaviour.Jump(false, true);
    }

    /// <summary>
    /// On a held or moving first touch, the x position moves 80% of the way to the touch's world x
    /// on each call; y and z stay the same.
    /// </summary>
    void MoveByFinger()
    {
        if (Input.touchCount > 0)
        {
            Vector3 touchPosition = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
            {
                Vector3 convertedTouchPos= Camera.main.ScreenToWorldPoint(touchPosition);
                Vector3 target = transform.position;
                target.x = convertedTouchPos.x;
                transform.position = Vector3.Lerp(transform.position, target, 0.8f);
            }
        }
    }    

    /// <summary>
    /// Sets the primary boost to Empty, with a zero-length transition into Empty.
    /// </summary>
    public void CancelCurrentBoost()
    {
        primaryBoost.SetState(
                     BoostState.Empty,
                     primaryBoost.PerformTransition(0, BoostState.Empty)
                 );
    }

    public void BubbleMode()
    {
        AchievementsManager.instance.WriteAchievemetProgress("Boosts", "activate", "none", "bubble", 1);
        bubbleAbility.Activate(); LevelStatistics.Instance.BoostPickUp(5);
    }

    public void MagnetMode()
    {
        AchievementsManager.instance.WriteAchievemetProgress("Boosts", "activate", "none", "4", 1);
        magnetAbility.Activate(); LevelStatistics.Instance.BoostPickUp(4);
    }

    public void SpecialMode()
    {
        AchievementsManager.instance.WriteAchievemetProgress("Boosts", "activate", "none", "3", 1);
        specialAbility.Activate(); LevelStatistics.Instance.BoostPickUp(3);
        Debug.Log("START SPECIAL MODE");
    }

    /// <summary>
    /// Invokes every queued end-of-movement handler, then clears the event so each handler runs for
    /// only one movement.
    /// </summary>
    public void PerformOnMovement()
    {
        if (onMovementEnd != null)
        {
            onMovementEnd();
            onMovementEnd = null;
        }
    }
    #endregion

    /// <summary>
    /// Pull velocity is the unit vector toward the player times the distance times 10. A coin 3
    /// units away moves at 30 units/s and slows as it gets closer. Only colliders on the Coin layer
    /// inside fieldRadius are affected.
    /// </summary>
    void CheckMagnetArea()
    {
        if (additionalBoost.currentState == BoostState.WithMagnet)
        {
            magnetColliders = Physics2D.OverlapCircleAll(this.transform.position, fieldRadius);
             for (int i = 0; i < magnetColliders.Length; i++)
             {
                 if (magnetColliders[i].gameObject.layer == LayerMask.NameToLayer("Coin"))
                 {
                     Vector2 direction = (transform.position - magnetColliders[i].transform.position).normalized;
                     float dist = Vector2.Distance(transform.position, magnetColliders[i].transform.position);
                     magnetColliders[i].rigidbody2D.velocity = direction * dist * rotationAngle;
                 }
             }
        }
    }

    /// <summary>
    /// Adds the vertical movement since the last step, in cells: rising 1.5 units with cellHeight
    /// 0.5 adds 3. Moving down subtracts. startPos is then reset so each step counts only its own
    /// change.
    /// </summary>
    void CalculateDistance()
    {
        isFirstCollideDone = true;
        distance += (transform.position.y - startPos.y) / Player.Contollers.level.cellHeight;        
        startPos = transform.position;
        passDistance = distance;
        // Forced fix on distance>200 (as a bug fix - when pepper is on and player is not die)
        if (isFirstCollideDone)
        {
            if (isPepperBuff && distance > 200)
            {                
                isPepperBuff = false;
                CancelCurrentBoost();
            }                

            Player.Contollers.ui.SetScore((int) distance);
                // Quest and achievement progress is reported in blocks of 5 only when the
                // whole-number distance lands exactly on a multiple of 5. Going from 9 straight to
                // 11 reports nothing.
                if (lastDistanceChecked != (int) distance)
                {
                    lastDistanceChecked = (int) distance;
                    if ((int) distance % 5 == 0)
                    {
                        //Log distance into quests
                        LevelStatistics.Instance.distanceInfo.distance += 5;
                        LevelStatistics.Instance.distanceInfo.withoutCoinsDistance += 5;
                        LevelStatistics.Instance.distanceInfo.withoutObstacleDistance += 5;
                        LevelStatistics.Instance.distanceInfo.withoutCabageDistance += 5;
                        LevelStatistics.Instance.ReportDistanceQuest(true);
                        //Achievements Log distance
                        AchievementsManager.instance.WriteAchievemetProgress("Distance", "none", "none", string.Empty, 5);
                    }
                }
        }
    }

    #region MovementStateSetup
    /// <summary>
    /// The first call within a 0.5 s window stores the state in both fields. Later calls in that
    /// window are ignored. After the window, movementState goes back to Null while prevMoveState
    /// keeps the value.
    /// </summary>
    public void SetMovementState(MovementState state)
    {
        if (isSetMovementState) return;
        movementState = state;
        prevMoveState = state;
        isSetMovementState = true;
        StartCoroutine(ResetMovementState(0.5f));
    }

    IEnumerator ResetMovementState(float duration, MovementState state = MovementState.Null)
    {
        yield return new WaitForSeconds(duration);
        movementState = state;
        isSetMovementState = false;
    }
    #endregion

    /// <summary>
    /// Scans every boost animator and returns the last one whose GameObject name matches, or null
    /// if none matches.
    /// </summary>
    public Animator GetBoostAnim(string goName)
    {
        Animator boostAnim = null;
        for (int i = 0; i < boosts.Length; i++)
        {
            if (boosts[i].name == goName)
                boostAnim = boosts[i];
        }

        return boostAnim;      
    }
}
