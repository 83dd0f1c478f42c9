/*
 * Two Obstacle-derived bots that start acting shortly after they become visible and then run up
 * the screen in FixedUpdate, passing lane changes to an IMovable. RunawayBot steers around
 * obstacles found by an upward raycast. Each DestroyEffect costs it a life, pays coins and knocks
 * it upward; the last life pays the second currency, switches FixedUpdate to a spinning fly-off
 * and recycles the object. TransportBot follows the player's vertical speed, drifts between lanes,
 * and steers toward the player's lane to throw prefabs until its ammunition runs out. Both post
 * localized lines to one shared level text, with the <color> span swapped for a highlighted name.
 */
using UnityEngine;
using Garmerel.Extension;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;

/// <summary>
/// Class describe logic of action, which one do bot of runaway. 
/// </summary>
public class RunawayBot : Obstacle
{
    /// <summary>
    /// Knockback height in cells: a hit sets targetPosY to y + cellHeight * 6, so with a cellHeight
    /// of 1.5 a bot at y = 10 is pushed until it passes y = 19.
    /// </summary>
    private const int bounce = 6;
    /// <summary>
    /// Lane-change angle, passed as-is to MoveLeft and negated for MoveRight.
    /// </summary>
    private const float rotationAngle = 30f;

    /// <summary>
    /// Created in Awake as a BotMovement around the bot's Rigidbody2D. CheckObstacle requests lane
    /// changes through it, and FixedUpdate calls CheckLerping on it on every active step that is
    /// not part of the death clip.
    /// </summary>
    public IMovable movableBehaviour;

    // velocity for stop 
    public Vector2 hitVelocity;

    // maximulm distance for decreasing of movement
    [Range(0f, 1f)]
    public float horizontalSpeed = 0.05f;
    public float brainRadius = 5f;
    /// <summary>
    /// Scaled by the obstacle's height to give the evasion range: with 3 and a two-cell obstacle,
    /// CheckObstacle reacts once obstacle y minus bot y drops below 6.
    /// </summary>
    public float evasionNear = 3f;
    // count of lifes for runaway bot
    int life = 3;

    // drop prefab
    public GameObject lastDropEffectPrefab;

    // color text for localization
    [SerializeField]
    private Color textHighlighting;


    // current speed for moving
    private float speed;
    /// <summary>
    /// Set by ActivateAfter and cleared by OnBecameInvisible. FixedUpdate moves the bot only while
    /// this is true, and Resume turns physics back on only for an active bot.
    /// </summary>
    private bool isActive;
    // component for moving character
    private Rigidbody2D charRigidbody;
    // colliders of visible obstacles and enemies
    private Collider2D[] obstacleColliders;
    // clip die speed for influence of curve
    private float dieClipSpeed = 2.8f;
    // max speed runaway bot
    private float maxSpeed;
    // flag of play close to death
    private bool isDieClipPlay;
    // velocity for curve animation simulation
    private Vector2 velocityVector = Vector2.zero;
    // die rotation
    private float dieTorque = 0;
    // flag of start jump animation
    private bool isJump;
    /// <summary>
    /// The y the knockback climbs to. Zero means no knockback is in progress, and while it is
    /// non-zero DestroyEffect ignores further hits.
    /// </summary>
    private float targetPosY;

    /// <summary>
    /// Popup strings filled by InitPopupText during Awake and shown through the level's
    /// runawayBotText.
    /// </summary>
    string catchText = string.Empty;
    string escapedText = string.Empty;
    string hitText = string.Empty;
    string caughtText = string.Empty;

    #region Unity_API

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;

    }
    /// <summary>
    /// InitPopupText reads LocaleManager and Player.Contollers.level, so both must exist before
    /// this object wakes. The animator stays off until ActivateAfter runs, and the pause handlers
    /// added here are removed in OnDestroy.
    /// </summary>
    void Awake()
    {
        InitPopupText();
        charRigidbody = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();

        animator.enabled = false;
        // horizontalSpeed is passed by value as it stands at Awake, so later changes to the field
        // do not reach this BotMovement.
        movableBehaviour = new BotMovement(charRigidbody, horizontalSpeed);

        LevelController.OnPause += Pause;
        LevelController.OnResume += Resume;
    }

    /// <summary>
    /// Initalize values
    /// </summary>
    void OnEnable()
    {
        // Resets the per-run state whenever the object is enabled: three lives, inactive, no death
        // clip, and an upright body that stays kinematic until Resume or SimulateCurveAnim turns
        // kinematic off.
        life = 3;
        isActive = false;
        isDieClipPlay = false;
        animator.SetBool("isTransition", false);
        charRigidbody.angularVelocity = 0f;
        charRigidbody.rotation = 0f;
        charRigidbody.isKinematic = true;
    }

    void Start()
    {
        // Start runs once per object, so the 10% margin is applied once: a configured
        // maxSpeedRunawayBot of 10 gives 11.
        maxSpeed = Controls.instance.maxSpeedRunawayBot;
        maxSpeed *= 1.1f;
    }
    /// <summary>
    /// Condition of activation.
    /// </summary>
    void OnBecameVisible()
    {
        // A bot that is already active ignores becoming visible again; otherwise activation waits
        // 0.4 seconds.
        if (isActive) return;
        StartCoroutine(ActivateAfter(0.4f));
    }

    /// <summary>
    /// The escaped line is shown only while lives remain, so a caught bot leaving the screen does
    /// not overwrite the caught text. Either way the bot then stops moving in FixedUpdate.
    /// </summary>
    void OnBecameInvisible()
    {
        // deactivate after patrol
        if (life > 0)
        {
            Player.Contollers.level.runawayBotText.gameObject.SetActive(true);
            Player.Contollers.level.runawayBotText.text = escapedText;
        }
        isActive = false;
    }

    /// <summary>
    /// Activate bot after some time.
    /// </summary>
    /// <param name="time">Time.</param>
    IEnumerator ActivateAfter(float time)
    {
        // After the delay the catch line is shown, the animator starts and speed goes back to
        // maxSpeed, undoing reductions from earlier hits, before the bot is marked active.
        yield return new WaitForSeconds(time);

        // add text on visible viewpoint
        Player.Contollers.level.runawayBotText.gameObject.SetActive(true);
        Player.Contollers.level.runawayBotText.text = catchText;

        // run animation for frame
        animator.enabled = true;

        //set speed in start
        speed = maxSpeed;
        isActive = true;
    }

    void FixedUpdate()
    {
        // Nothing moves while the level is paused or before activation. Once isDieClipPlay is set,
        // every step goes to SimulateCurveAnim instead of the normal run.
        if (!Player.Contollers.level.isPause && isActive)
        {
            if (!isDieClipPlay)
            {
                if (targetPosY != 0)
                {
                    // Knockback: while the body is at or below targetPosY it is shifted by
                    // hitVelocity each physics step. Once it is above, targetPosY returns to 0,
                    // which lets DestroyEffect count hits again.
                    if (charRigidbody.position.y <= targetPosY)
                    {
                        charRigidbody.MovePosition(charRigidbody.position + hitVelocity);
                    }
                    else
                    {

                        targetPosY = 0;
                    }
                }



                // Keeps the run at speed. A velocity with a vertical part is rescaled along its
                // direction, so (3, 4) at speed 10 becomes (6, 8). A purely horizontal one keeps
                // its x and takes speed as its y, so (2, 0) becomes (2, 10).
                if (charRigidbody.velocity.y != 0)
                {

                    charRigidbody.velocity = charRigidbody.velocity.normalized * speed;
                }
                else
                {
                    charRigidbody.velocity = new Vector2(charRigidbody.velocity.x, speed);

                }


                // Lets the movement object advance any lane change in progress before
                // CheckObstacle may request a new one.
                movableBehaviour.CheckLerping();

                // evasion beside stopper in left or right side
                CheckObstacle();


            }
            // if speed is to low, then play curve jump simulation for die animation
            else
            {
                SimulateCurveAnim();
            }
        }
    }

    void OnDestroy()
    {
        LevelController.OnPause -= Pause;
        LevelController.OnResume -= Resume;
    }

    /// <summary>
    /// Freezes the animator and the physics. Resume restores physics only for an active bot, so a
    /// bot paused before activation stays kinematic.
    /// </summary>
    void Pause()
    {
        animator.speed = 0;
        charRigidbody.isKinematic = true;
    }

    void Resume()
    {
        animator.speed = 1;
        if (isActive) charRigidbody.isKinematic = false;
    }

    #endregion

    /// <summary>
    /// Destroys the effect, when character collider for stopper if true.
    /// </summary>
    /// <param name="deactive">If set to <c>true</c> deactive.</param>
    public override void DestroyEffect(bool deactive = true, bool activateDrop = true)
    {

        // Hits that land during a knockback are ignored entirely: no life is lost and nothing is
        // paid out.
        if (targetPosY != 0) return;

        // when special boost, then killer one hit
        if (Player.Contollers.character.primaryBoost.currentState == BoostState.Special ||
            Player.Contollers.character.primaryBoost.currentState == BoostState.InBubble)
        {
            // A special or in-bubble boost takes all remaining lives at once, so the death branch
            // below runs on the first such hit.
            life = 0;
        }
        else
        {
            // Otherwise each hit takes one life: starting from 3, the first two hits take the
            // reward branch and the third takes the death branch.
            life--;
        }

        // Offset for the drop effect: zero for a plain hit, and 4 units below the bot on death.
        Vector3 loc = Vector3.zero;
        if (life > 0)
        {
            Player.Contollers.level.runawayBotText.gameObject.SetActive(true);
            Player.Contollers.level.runawayBotText.text = hitText;

            // coins drop from bot when hit
            int coinDrop = Random.Range(1, Controls.instance.maxDropRunawayBot + 1);
            // The coin count above comes from Random.Range with int bounds, whose upper bound is
            // exclusive, hence the + 1. With maxDropRunawayBot 5 the player gets 1 to 5 of the
            // first currency.
            UserData.instance.money.AddCount(PriceLibrary.CURRENCY[0], coinDrop);

            // effect of kick of bot
            Instantiate(Resources.Load("FX/fx_playerKick"), transform.position + new Vector3(0f, -0.2f, 0f), Quaternion.identity);

            // dropEffectPrefab comes from the base Obstacle class; loc is still zero here, so the
            // effect spawns at the bot's position.
            Instantiate(dropEffectPrefab, transform.position + loc, Quaternion.identity);

            Player.Contollers.level.ShowCoinDropText(coinDrop, transform.position);

            // isTransition stays set until EndJumpAnim clears it one second later.
            animator.SetBool("isTransition", true);

            animator.Play("jump");
            StartCoroutine(EndJumpAnim());

            // Starts the knockback that FixedUpdate carries out and that blocks further hits until
            // it ends.
            targetPosY = charRigidbody.position.y + Player.Contollers.level.cellHeight * bounce;

            // Each hit slows the bot until its next activation: with maxSpeed 11 and a
            // deltaSpeedRunawayBot of 2, two hits leave it at 7.
            speed -= Controls.instance.deltaSpeedRunawayBot;
        }
        else
        {
            Player.Contollers.level.runawayBotText.gameObject.SetActive(true);
            Player.Contollers.level.runawayBotText.text = caughtText;

            // money drop from bot when die
            int moneyDrop = Random.Range(1, Controls.instance.maxDropUnbreakable + 1);
            // The death reward uses the second currency and the maxDropUnbreakable limit, with the
            // same inclusive range of 1 to the maximum.
            UserData.instance.money.AddCount(PriceLibrary.CURRENCY[1], moneyDrop);

            loc = new Vector3(0f, -4f, 0f);

            // Effect for last drop from bot when die
            Instantiate(lastDropEffectPrefab, transform.position + loc, Quaternion.identity);

            Player.Contollers.level.ShowMoneyDropText(moneyDrop, transform.position);

            // Hides the inherited shadow and starts the death clip. Setting isDieClipPlay makes
            // FixedUpdate hand every later step to SimulateCurveAnim.
            shadow.SetActive(false);
            animator.SetBool("isDie", true);
            isDieClipPlay = true;

            // Started by name; ParticlesEffect recycles the object one second later.
            StartCoroutine("ParticlesEffect");

            //play farmer dies
            AudioManager.instance.PlaySound(AudioClips.Farmer, false);
        }
    }

    /// <summary>
    /// Death sequence: a kick effect at once, the fly-off velocity halved after 0.5 s, and the
    /// object recycled after another 0.5 s. The halved velocityVector persists because
    /// SimulateCurveAnim recomputes it only while it is zero.
    /// </summary>
    IEnumerator ParticlesEffect()
    {


        // effect of kick of bot, which one was destroyed
        Instantiate(Resources.Load("FX/fx_playerKick"), transform.position + new Vector3(0f, -0.2f, 0f), Quaternion.identity);

        yield return new WaitForSeconds(0.5f);

        // reduce velocity for die effect
        velocityVector /= 2f;

        yield return new WaitForSeconds(0.5f);

        ObjectPoolExtensions.Recycle(gameObject);
    }

    /// <summary>
    /// Check location obstacle.
    /// </summary>
    void CheckObstacle()
    {
        // Casts 5 units straight up and keeps the hits on the Obstacle layer in the order
        // RaycastAll returns them. The index i pairs each obstacle with the next one in that list;
        // nextObst stays null for the last.
        int i = 0;
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, Vector3.up, 5);
        List<Obstacle> ostList = new List<Obstacle>();
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Obstacle"))
            {
                ostList.Add(hit.transform.GetComponent<Obstacle>());
            }
        }

        foreach (Obstacle hit in ostList)
        {
            Obstacle still = hit;
            Collider2D hitCollider = hit.GetComponent<Collider2D>();
            Obstacle nextObst = null;
            // if hit occur on obstacle which one exist current count, then take next one
            if (i < ostList.Count - 1)
            {
                nextObst = ostList[i + 1];
            }


            // Positive when the obstacle lies above the bot, that is, ahead of it.
            float hDistance = hitCollider.transform.position.y - charRigidbody.transform.position.y;

            if (hDistance < evasionNear * still.height)
            {
                // && binds tighter than ||, so this means a one-cell obstacle that is breakable or
                // a pit. Such a cell is dodged only when the next listed obstacle sits in the same
                // column further up; otherwise the bot plays its jump unless a jump is already
                // running.
                if (still.height == 1 && still.properties.isBreakable || (still.height == 1 && still.properties.isPit))
                {
                    bool isEvaded = false;
                    if (nextObst != null)
                    {
                        if (still.transform.position.x == nextObst.transform.position.x)
                        {
                            if (still.transform.position.y < nextObst.transform.position.y)
                            {
                                // Obstacle x plus its full collider width: for x = 1 and a width
                                // of 1.2 this is 2.2. A bot left of that point turns left, and one
                                // at or right of it turns right. Obstacles at negative x always
                                // send the bot right.
                                float rightEndPoint = hitCollider.transform.position.x + hitCollider.bounds.size.x;

                                if (still.transform.position.x >= 0)
                                {
                                    if (charRigidbody.transform.position.x < rightEndPoint)
                                    {
                                        movableBehaviour.MoveLeft(rotationAngle, false, true);
                                    }
                                    else
                                    {
                                        movableBehaviour.MoveRight(-rotationAngle, false, true);
                                    }
                                }
                                else
                                {

                                    movableBehaviour.MoveRight(-rotationAngle, false, true);
                                }

                                isEvaded = true;
                            }
                        }
                    }




                    // isJump keeps the jump from restarting on every physics step during
                    // EndJumpAnim's one-second window.
                    if (!isEvaded && !isJump)
                    {
                        animator.Play("jump");
                        StartCoroutine(EndJumpAnim());
                    }

                }
                else if (still.height > 1 || !still.properties.isBreakable)
                {
                    // Taller or unbreakable obstacles are always dodged by the same side rule. The
                    // request is repeated once per unit of width, so a two-wide obstacle issues
                    // two lane-change calls in one step.
                    float rightEndPoint = hitCollider.transform.position.x + hitCollider.bounds.size.x;
                    for (int k = 0; k < still.width; k++)
                    {
                        if (still.transform.position.x >= 0)
                        {
                            if (charRigidbody.transform.position.x < rightEndPoint)
                            {
                                movableBehaviour.MoveLeft(rotationAngle, false, true);

                            }
                            else
                            {
                                movableBehaviour.MoveRight(-rotationAngle, false, true);

                            }
                        }
                        else
                        {

                            movableBehaviour.MoveRight(-rotationAngle, false, true);

                        }

                    }

                }
            }

            // Checked for every listed obstacle, whatever its distance. An obstacle whose name
            // contains "enter" pulls the bot toward middleCell, and a bot standing exactly on
            // middleCell does not move.
            if (still.name.Contains("enter"))
            {//dialog enterBranch
                if (charRigidbody.transform.position.x < Player.Contollers.level.middleCell)
                {

                    movableBehaviour.MoveRight(-rotationAngle, false, true);
                }
                else
                {
                    if (charRigidbody.transform.position.x > Player.Contollers.level.middleCell)
                    {

                        movableBehaviour.MoveLeft(rotationAngle, false, true);
                    }
                }
            }
            i++;
        }
    }

    /// <summary>
    /// Animation of bot jump, when find obstacle before in move direction
    /// </summary>
    /// <returns>The jump animation.</returns>
    IEnumerator EndJumpAnim()
    {
        // isJump stays true for one second, the window in which CheckObstacle will not start
        // another jump. After that the transition flag set by DestroyEffect is cleared.
        isJump = true;
        yield return new WaitForSeconds(1f);
        animator.SetBool("isTransition", false);
        isJump = false;
    }

    /// <summary>
    /// Create curve jump simulation.
    /// </summary>
    void SimulateCurveAnim()
    {
        // Called every physics step while the bot is dying. A side is drawn on each call, but
        // velocityVector and dieTorque are set only while they are still zero, so only the first
        // draw counts. Example: left gives offset -2 and rise 10, so distance is about 10.2 and
        // velocityVector = distance * direction * 2.8 = (-2, 10) * 2.8 = (-5.6, 28), with torque
        // +15.
        float horizontalTorque = 0;
        float endPointOffset = 0;
        float verticalVelocity = 10f;

        int horizontalMove = Random.Range(0, 2); // left - rigth

        if (horizontalMove == 0)
        {
            horizontalTorque = +15f;
            endPointOffset = -2f;
        }
        else
        {

            horizontalTorque = -15f;
            endPointOffset = +2f;
        }

        if (velocityVector == Vector2.zero)
        {
            // way to end of jump, which one was defined before run
            Vector2 end = new Vector2(transform.position.x + endPointOffset, transform.position.y + verticalVelocity);
            // direction of move 
            Vector2 direction = (end - new Vector2(transform.position.x, transform.position.y)).normalized;
            // distance of move
            float distance = Vector2.Distance(transform.position, end);

            // velocity of object move in x:y, multiply next to dirention of vector drection and velocity
            velocityVector = distance * direction * dieClipSpeed;
        }



        // create torque jump effect around z - axis
        if (dieTorque == 0)
            dieTorque = horizontalTorque;

        // Kinematic is turned off here because OnEnable and Pause leave the body kinematic. The
        // stored velocity is re-applied every step while AddTorque adds the same torque again each
        // step, so the spin grows while the linear velocity stays fixed until ParticlesEffect
        // halves it.
        rigidbody2D.isKinematic = false;
        rigidbody2D.velocity = velocityVector;
        rigidbody2D.AddTorque(dieTorque);



    }

    #region ObstacleMethods

    /// <summary>
    /// Decreases the player speed.
    /// </summary>
    protected override void DecreasePlayerSpeed()
    {
    }

    /// <summary>
    /// Runs when player jumps this object.
    /// </summary>
    protected override void OnPlayerJump()
    {
        // Jumping over the bot counts as a hit, using DestroyEffect's default arguments.
        DestroyEffect();
    }

    #endregion

    /// <summary>
    /// Inits the localize text.
    /// </summary>
    void InitPopupText()
    {
        // The catch and caught lines embed the enemyTitleVP name, and the escaped line embeds the
        // plain enemyTitle. hitText is used as loaded, with no highlighting.
        catchText = LocaleManager.instance.GetItem("RunawayText1");
        escapedText = LocaleManager.instance.GetItem("RunawayText2");
        caughtText = LocaleManager.instance.GetItem("RunawayText4");
        hitText = LocaleManager.instance.GetItem("RunawayText3");

        string enemyTitleText = LocaleManager.instance.GetItem(Player.Contollers.level.locationItem.enemyTitle);

        string enemyTitleVPText = LocaleManager.instance.GetItem(Player.Contollers.level.locationItem.enemyTitleVP);
        Debug.Log(enemyTitleText + " " + enemyTitleVPText);

        catchText = ConvertToRichText(catchText, "color", textHighlighting, enemyTitleVPText);
        escapedText = ConvertToRichText(escapedText, "color", textHighlighting, enemyTitleText);
        caughtText = ConvertToRichText(caughtText, "color", textHighlighting, enemyTitleVPText);
    }

    /// <summary>
    /// The greedy (.*) spans from the first opening tag to the last closing tag, so "RUN
    /// &lt;color&gt;x&lt;/color&gt;!" yields "x". Without a match, Groups[1] is an empty string.
    /// </summary>
    string ExtractByTag(string source, string tag)
    {
        string insertText = string.Empty;
        // define expression
        Regex rx = new Regex("<" + tag + ">(.*)</" + tag + ">");
        // match expessions
        Match match = rx.Match(source);
        // castin match on string
        insertText = match.Groups[1].ToString();
        return insertText;
    }
    /// <summary>
    /// Wraps source in a Unity rich-text color tag, using the ToHex extension for the color value.
    /// </summary>
    string InsertColorTag(string source, Color color)
    {
        return "<color=" + color.ToHex() + ">" + source + "</color>";
    }
    /// <summary>
    /// Replaces the whole tagged span with botName in the highlight color, then upper-cases the
    /// entire result, inserted tag included. "Catch &lt;color&gt;him&lt;/color&gt;" with botName
    /// "Fox" becomes "CATCH &lt;COLOR=…&gt;FOX&lt;/COLOR&gt;". A source without the tag comes back
    /// only upper-cased.
    /// </summary>
    string ConvertToRichText(string source, string tag, Color color, string botName)
    {
        string result = string.Empty;

        // extract text from tags
        string textFrTag = ExtractByTag(source, tag);
        // insert new expression for localization
        result = source.Replace("<" + tag + ">" + textFrTag + "</" + tag + ">", InsertColorTag(botName, color)).ToUpper();

        return result;
    }



}



/// <summary>
/// Class describe logic of action, which one do transport bot. 
/// </summary>
public class TransportBot : Obstacle
{

    /// <summary>
    /// Same lane-change angle as in RunawayBot: positive for MoveLeft, negated for MoveRight.
    /// </summary>
    private const float rotationAngle = 30f;

    // value of accurency to stop bot for evade collision
    private const float speedCoeffLimit = .97f;
    /// <summary>
    /// Built in Awake as a TransportBotMovement. ActivateAfter casts it back to that type, so
    /// assigning any other IMovable would make that cast throw.
    /// </summary>
    public IMovable movableBehaviour;

    // velocity for stop 
    public Vector2 hitVelocity;

    /// <summary>
    /// The two prefabs SpawnObstacle throws, chosen 50/50 for each throw.
    /// </summary>
    public GameObject ammunitionPrefab;
    public GameObject cabagePrefab;

    /// <summary>
    /// Its localPosition is added directly to the bot's world position to place each thrown prefab.
    /// </summary>
    public Transform spawnPoint;

    // maximulm distance for decreasing of movement
    [Range(0f, 1f)]
    public float horizontalSpeed = 0.05f;
    public float brainRadius = 5f;

    public float evasionNear = 3f;
    int life = 3;

    // color text for localization
    [SerializeField]
    private Color textHighlighting;

    // current speed for moving
    private float speed;
    /// <summary>
    /// Set at the end of ActivateAfter and cleared when the bot leaves the screen. It gates
    /// FixedUpdate, speed updates from the player, and physics on Resume.
    /// </summary>
    private bool isActive;
    // component for moving character
    private Rigidbody2D charRigidbody;
    // colliders of visible obstacles and enemies
    private Collider2D[] obstacleColliders;
    // clip die speed for influence of curve
    private float dieClipSpeed = 2.8f;
    // flag of play close to death
    private bool isDieClipPlay;
    // die rotation
    private float dieTorque = 0;
    private float targetPosY;

    /// <summary>
    /// Filled by InitPopupText in Awake; only dodgeText gets highlighting.
    /// </summary>
    string dodgeText;
    string escapedText;

    /// <summary>
    /// Throws left. Refilled from Controls in Awake and OnEnable, and decremented only by throws
    /// that actually happen.
    /// </summary>
    private int ammunition;
    /// <summary>
    /// Seconds SpawnObstacle waits before each throw.
    /// </summary>
    private float spawnfrequency;
    /// <summary>
    /// Raised and lowered within one SpawnObstacle iteration with no yield in between;
    /// RandomMovement loops while it is false.
    /// </summary>
    private bool isObstacleSpawning;
    /// <summary>
    /// Set by Pause and cleared by Resume; SpawnObstacle skips throwing while it is set.
    /// </summary>
    private bool isPause;


    #region Unity_API

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;

    }

    /// <summary>
    /// Reads the ammunition count and spawn frequency before the popup text and movement setup.
    /// Besides pause and resume it subscribes to the player's OnSpeedChange, and OnDestroy removes
    /// all three handlers.
    /// </summary>
    void Awake()
    {
        ammunition = Controls.instance.transportBotAmmunitionCount;
        spawnfrequency = Controls.instance.transportBotSpawnFrequency;
        InitPopupText();
        charRigidbody = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();

        animator.enabled = false;
        movableBehaviour = new TransportBotMovement(charRigidbody, horizontalSpeed);

        LevelController.OnPause += Pause;
        LevelController.OnResume += Resume;
        Player.Contollers.character.OnSpeedChange += OnPlayerSpeedChange;

    }

    /// <summary>
    /// Initalize values
    /// </summary>
    void OnEnable()
    {

        // Resets on each enable: inactive, speed matched to the player's vertical speed (undoing
        // the doubling at the end of SpawnObstacle), vertical velocity cleared and ammunition
        // refilled.
        isActive = false;
        isDieClipPlay = false;
        speed = Player.Contollers.character.verticalSpeed;
        charRigidbody.velocity = new Vector2(charRigidbody.velocity.x, 0f);
        ammunition = Controls.instance.transportBotAmmunitionCount;


    }

    void Start()
    {
        // Repeats the speed assignment from OnEnable.
        speed = Player.Contollers.character.verticalSpeed;
    }
    /// <summary>
    /// Condition of activation.
    /// </summary>
    void OnBecameVisible()
    {
        if (isActive) return;

        // Activation waits half a second; a bot that is already active ignores this.
        StartCoroutine(ActivateAfter(.5f));

    }

    /// <summary>
    /// Activate bot after some time.
    /// </summary>
    /// <param name="time">Time.</param>
    IEnumerator ActivateAfter(float time)
    {
        yield return new WaitForSeconds(time);

        // add text on visible viewpoint
        Player.Contollers.level.runawayBotText.gameObject.SetActive(true);
        Player.Contollers.level.runawayBotText.text = dodgeText;

        // run animation for frame
        animator.enabled = true;


        // The delta is bot y minus player y, so a bot at 12 and a player at 4 give 8.
        TransportBotMovement botMovement = (TransportBotMovement)movableBehaviour;
        // set movement directon for brain to player position
        botMovement.SetDeltaDistance(charRigidbody.position.y - Player.Contollers.character.transform.position.y);

        // Marked active before the two coroutines start, so OnPlayerSpeedChange begins following
        // the player from this point.
        isActive = true;

        StartCoroutine(RandomMovement());
        StartCoroutine(SpawnObstacle());

    }

    /// <summary>
    /// Unlike RunawayBot, this bot always shows the escaped line and recycles itself right away
    /// when it leaves the screen.
    /// </summary>
    void OnBecameInvisible()
    {
        // write text at viewpoint
        Player.Contollers.level.runawayBotText.gameObject.SetActive(true);
        Player.Contollers.level.runawayBotText.text = escapedText;

        isActive = false;
        ObjectPoolExtensions.Recycle(gameObject);
    }

    void FixedUpdate()
    {
        // The bot runs only while the level is unpaused, the bot is active and no death clip is
        // flagged.
        if (!Player.Contollers.level.isPause && isActive && !isDieClipPlay)
        {

            // With speed 10, any velocity above 9.7 is cut back to 9.7 along its direction.
            // Otherwise a velocity with a vertical part is scaled to 10, and a purely horizontal
            // one keeps its x and gets 10 as its y.
            if (charRigidbody.velocity.magnitude > speed * speedCoeffLimit)
            {

                charRigidbody.velocity = charRigidbody.velocity.normalized * speed * speedCoeffLimit;
            }
            else
            {
                if (charRigidbody.velocity.y != 0)
                {

                    charRigidbody.velocity = charRigidbody.velocity.normalized * speed;
                }
                else
                {
                    charRigidbody.velocity = new Vector2(charRigidbody.velocity.x, speed);

                }
            }

            // Advances the TransportBotMovement lane change each step.
            movableBehaviour.CheckLerping();
        }
    }

    void OnDestroy()
    {
        LevelController.OnPause -= Pause;
        LevelController.OnResume -= Resume;
        Player.Contollers.character.OnSpeedChange -= OnPlayerSpeedChange;

    }

    /// <summary>
    /// Also sets isPause, which stops SpawnObstacle from throwing while the level is paused.
    /// </summary>
    void Pause()
    {
        isPause = true;
        animator.speed = 0;
        charRigidbody.isKinematic = true;
    }

    void Resume()
    {
        animator.speed = 1;
        if (isActive) charRigidbody.isKinematic = false;
        isPause = false;
    }

    /// <summary>
    /// Raises the collision event.
    /// </summary>
    /// <param name="collider">Collider.</param>
    protected override void OnTriggerEnter2D(Collider2D collider)
    {

        Obstacle obstacle = collider.GetComponent<Obstacle>();

        if (obstacle != null && obstacle.gameObject.layer != LayerMask.NameToLayer("ammunition"))
            obstacle.DestroyEffect(true, false);
    }


    #endregion

    /// <summary>
    /// React on player speed change
    /// </summary>
    void OnPlayerSpeedChange()
    {
        // Only an active bot follows the player's speed changes; OnEnable and Start set the
        // starting value.
        if (isActive)
            speed = Player.Contollers.character.verticalSpeed;
    }

    /// <summary>
    /// Every 2 seconds this picks left or right at random, turning the other way at the edge lanes:
    /// a left pick at leftCell becomes a move right, and a right pick at rightCell becomes a move
    /// left.
    /// </summary>
    IEnumerator RandomMovement()
    {
        while (!isObstacleSpawning)
        {

            yield return new WaitForSeconds(2f);
            int random = Random.Range(0, 2);
            if (random == 0)
            {
                if (transform.position.x <= Player.Contollers.level.leftCell)
                {
                    movableBehaviour.MoveRight(-rotationAngle, false, true);
                }
                else
                {

                    movableBehaviour.MoveLeft(rotationAngle, false, true);
                }
            }
            else
            {

                if (transform.position.x >= Player.Contollers.level.rightCell)
                {
                    movableBehaviour.MoveLeft(rotationAngle, false, true);
                }
                else
                {
                    movableBehaviour.MoveRight(-rotationAngle, false, true);

                }

            }
        }

    }

    /// <summary>
    /// Each round waits spawnfrequency seconds, steers toward the player's lane, then throws one
    /// prefab unless paused. The lane tests compare x for exact equality with leftCell, middleCell
    /// and rightCell, so a player between lanes, or one sharing the bot's x, causes no steering.
    /// The second Move argument is true only when the bot starts on the far side from the player.
    /// </summary>
    IEnumerator SpawnObstacle()
    {

        while (ammunition > 0)
        {


            yield return new WaitForSeconds(spawnfrequency);
            isObstacleSpawning = true;


            {

                if (Player.Contollers.character.transform.position.x != charRigidbody.position.x)
                {
                    if (Player.Contollers.character.transform.position.x == Player.Contollers.level.leftCell)
                    {
                        if (charRigidbody.position.x >= Player.Contollers.level.rightCell)
                        {
                            movableBehaviour.MoveLeft(rotationAngle, true, true);
                        }
                        else
                        {
                            movableBehaviour.MoveLeft(rotationAngle, false, true);

                        }
                    }
                    else if (Player.Contollers.character.transform.position.x == Player.Contollers.level.middleCell)
                    {

                        if (charRigidbody.position.x < Player.Contollers.level.middleCell)
                        {
                            movableBehaviour.MoveRight(-rotationAngle, false, true);
                        }
                        else
                        {
                            movableBehaviour.MoveLeft(rotationAngle, false, true);
                        }

                    }
                    else if (Player.Contollers.character.transform.position.x == Player.Contollers.level.rightCell)
                    {

                        if (charRigidbody.position.x < Player.Contollers.level.middleCell)
                        {
                            movableBehaviour.MoveRight(-rotationAngle, true, true);

                        }
                        else
                        {
                            movableBehaviour.MoveRight(-rotationAngle, false, true);
                        }



                    }

                }


                if (!isPause)
                {

                    int random = Random.Range(0, 2);
                    if (random == 0)
                    {
                        Instantiate(ammunitionPrefab, transform.position + spawnPoint.localPosition, Quaternion.identity);
                    }
                    else
                    {
                        Instantiate(cabagePrefab, transform.position + spawnPoint.localPosition, Quaternion.identity);

                    }
                    // Counted only when a prefab was thrown, so paused rounds do not use up
                    // ammunition.
                    ammunition--;
                }
            }

            isObstacleSpawning = false;
        }
        StopCoroutine("RandomMovement");
        // Once ammunition runs out the bot doubles its speed, so 8 becomes 16, until
        // OnPlayerSpeedChange or the next OnEnable replaces it.
        speed *= 2;
    }

    IEnumerator ParticlesEffect()
    {
        // effect of kick of bot, which one was destroyed
        Instantiate(Resources.Load("FX/fx_playerKick"), transform.position + new Vector3(0f, -0.2f, 0f), Quaternion.identity);


        yield return new WaitForSeconds(0.5f);


        yield return new WaitForSeconds(0.5f);

        ObjectPoolExtensions.Recycle(gameObject);
    }


    /// <summary>
    /// Check location obstacle.
    /// </summary>
    void CheckObstacle()
    {
        int i = 0;
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, Vector3.up, 5);
        List<Obstacle> ostList = new List<Obstacle>();
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Obstacle"))
            {
                ostList.Add(hit.transform.GetComponent<Obstacle>());
            }
        }

        foreach (Obstacle hit in ostList)
        {
            Obstacle still = hit;
            Collider2D hitCollider = hit.GetComponent<Collider2D>();
            Obstacle nextObst = null;
            // if hit occur on obstacle which one exist current count, then take next one
            if (i < ostList.Count - 1)
            {
                nextObst = ostList[i + 1];
            }



            float hDistance = hitCollider.transform.position.y - charRigidbody.transform.position.y;

            if (hDistance < evasionNear * still.height)
            {
                if (still.height == 1 && still.properties.isBreakable || (still.height == 1 && still.properties.isPit))
                {
                    if (nextObst != null)
                    {
                        if (still.transform.position.x == nextObst.transform.position.x)
                        {
                            if (still.transform.position.y < nextObst.transform.position.y)
                            {
                                float rightEndPoint = hitCollider.transform.position.x + hitCollider.bounds.size.x;

                                if (still.transform.position.x >= 0)
                                {
                                    if (charRigidbody.transform.position.x < rightEndPoint)
                                    {
                                        movableBehaviour.MoveLeft(rotationAngle, false, true);
                                    }
                                    else
                                    {
                                        movableBehaviour.MoveRight(-rotationAngle, false, true);
                                    }
                                }
                                else
                                {

                                    movableBehaviour.MoveRight(-rotationAngle, false, true);
                                }

                            }
                        }
                    }



                }
                else if (still.height > 1 || !still.properties.isBreakable)
                {
                    float rightEndPoint = hitCollider.transform.position.x + hitCollider.bounds.size.x;
                    for (int k = 0; k < still.width; k++)
                    {
                        if (still.transform.position.x >= 0)
                        {
                            if (charRigidbody.transform.position.x < rightEndPoint)
                            {
                                movableBehaviour.MoveLeft(rotationAngle, false, true);
                            }
                            else
                            {
                                movableBehaviour.MoveRight(-rotationAngle, false, true);
                            }
                        }
                        else
                        {

                            movableBehaviour.MoveRight(-rotationAngle, false, true);
                        }

                    }

                }
            }

            if (still.name.Contains("enter"))
            {//dialog enterBranch
                if (charRigidbody.transform.position.x < Player.Contollers.level.middleCell)
                {

                    movableBehaviour.MoveRight(-rotationAngle, false, true);
                }
                else
                {
                    if (charRigidbody.transform.position.x > Player.Contollers.level.middleCell)
                    {

                        movableBehaviour.MoveLeft(rotationAngle, false, true);
                    }
                }
            }
            i++;
        }
    }

    /// <summary>
    /// Inits the localize text.
    /// </summary>
    void InitPopupText()
    {
        // Only dodgeText is highlighted, using the location's throwObjectRP name; escapedText is
        // shown as loaded.
        dodgeText = LocaleManager.instance.GetItem("TransportBotText1");
        escapedText = LocaleManager.instance.GetItem("TransportBotText2");

        string throwObjectText = LocaleManager.instance.GetItem(Player.Contollers.level.locationItem.throwObjectRP);

        dodgeText = ConvertToRichText(dodgeText, "color", textHighlighting, throwObjectText);
    }

    /// <summary>
    /// Same tag extraction as in RunawayBot: a greedy match, and an empty string when the tag is
    /// absent.
    /// </summary>
    string ExtractByTag(string source, string tag)
    {
        string insertText = string.Empty;
        // define expression
        Regex rx = new Regex("<" + tag + ">(.*)</" + tag + ">");
        // match expessions
        Match match = rx.Match(source);
        // castin match on string
        insertText = match.Groups[1].ToString();
        return insertText;
    }
    string InsertColorTag(string source, Color color)
    {
        return "<color=" + color.ToHex() + ">" + source + "</color>";
    }
    /// <summary>
    /// Replaces the tagged span with the colored name and upper-cases everything, as in RunawayBot.
    /// </summary>
    string ConvertToRichText(string source, string tag, Color color, string botName)
    {
        string result = string.Empty;

        // extract text from tags
        string textFrTag = ExtractByTag(source, tag);
        // insert new expression for localization
        result = source.Replace("<" + tag + ">" + textFrTag + "</" + tag + ">", InsertColorTag(botName, color)).ToUpper();

        return result;
    }
}
