/*
 * Obstacle cell that settles what a player trigger contact does. The outcome depends on the
 * player's state, the active boost and the obstacle's properties. The player may crash, be sent
 * back to the previous line, or have the obstacle destroyed with a currency drop, and a bubble or
 * shield boost gets its own handling. Properties come from the cell library by id on Awake.
 * Per-enable flags keep the contact-stay effects to one firing each. The virtual hooks let
 * subclasses change single reactions without touching the decision tree.
 */
using UnityEngine;

public class Obstacle : Cell
{
    /// <summary>
    /// Width and height greater than one select the multi-cell branches of OnTriggerEnter2D.
    /// </summary>
    public int cost = 0;
    public int width;
    public int height;
    public ObstacleProperty properties;
    public Animator animator;
    public GameObject shadow;
    public AudioSources audioSources;

    public GameObject destroyEffectPrefab;
    public GameObject dropEffectPrefab;

    /// <summary>
    /// Template and line are stored in the user's location data when the player crashes here.
    /// </summary>
    public int template;
    public int line;

    private void Awake()
    {
        // Runs once per instance, before any OnEnable-driven reuse.
        InitProperties();
    }

    /// <summary>
    /// These flags let OnTriggerStay2D fire each effect once while contact lasts.
    /// </summary>
    private bool crashDirtyFlag;
    private bool destroyDirtyFlag;
    private bool jumpDirtyFlag;

    private void OnEnable()
    {
        // Resetting on every enable lets an object that was recycled and enabled again react from
        // scratch.
        crashDirtyFlag = false;
        destroyDirtyFlag = false;
        jumpDirtyFlag = false;

        OnEnableAction();
    }

    /// <summary>
    /// Called every physics step during contact. The checks run in order: bubble first, then
    /// running (pit crash and breakable destruction, each guarded by its flag), then jumping.
    /// </summary>
    private void OnTriggerStay2D(Collider2D collider)
    {
        if (collider.tag == "Player")
        {
            if (Player.Contollers.state.currentState != PlayerState.Jump)
            {
                // Clearing the flag whenever the player is not jumping allows OnPlayerJump to fire
                // again on the next jump over this obstacle.
                jumpDirtyFlag = false;
            }

            if (Player.Contollers.character.primaryBoost.currentState == BoostState.InBubble)
            {
                this.InBubble();
            }
            else if (Player.Contollers.state.currentState == PlayerState.Run)
            {
                if (properties.isPit && !crashDirtyFlag)
                {
                    crashDirtyFlag = true;
                    // The default deactive true means the obstacle is also recycled with a drop.
                    this.OnCrash();
                }

                if (properties.isBreakable && !destroyDirtyFlag)
                {
                    destroyDirtyFlag = true;
                    this.DestroyEffect();
                }
            }
            else if (Player.Contollers.state.currentState == PlayerState.Jump && !jumpDirtyFlag)
            {
                jumpDirtyFlag = true;
                this.OnPlayerJump();
            }
        }
    }

    /// <summary>
    /// The checks run in priority order: shield, jump, fall-down kick, Special boost, bubble, run.
    /// Only the first match runs.
    /// </summary>
    protected virtual void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "Player")
        {
            if (Player.Contollers.character.primaryBoost.currentState == BoostState.InShield)
            {
                InShield();
            }
            else if (Player.Contollers.state.currentState == PlayerState.Jump)
            {
                if (properties.isJumpable)
                {
                    this.OnJump();
                }
                else if (!properties.isBreakable)
                {
                    if (width > 1)
                    {
                        // For a wide obstacle, the truncated x of obstacle plus cell width is
                        // compared with the player's truncated x. With obstacle x 2.0 and cell
                        // width 1.5 both give 3 when the player is at 3.2, and that counts as a
                        // head-on crash. A different value counts as side contact.
                        if ((int)(transform.position.x + Player.Contollers.level.cellWidth) != (int)collider.transform.position.x)
                        {
                            if (collider.transform.position.y >= transform.position.y)
                            {
                                // Side contact from level or above sends the player back to the
                                // previous move state instead of crashing.
                                Player.Contollers.character.ReturnToLine(Player.Contollers.character.prevMoveState);
                            }
                            else
                            {
                                this.OnCrash(false);
                            }
                        }
                        else
                        {
                            this.OnCrash(false);
                        }
                    }
                    else 
                    {
                        this.OnCrash(false);
                    }
                    
                }
                else
                {
                    this.DestroyEffect();
                }
            }
            else if (Player.Contollers.state.currentState == PlayerState.FallDownKick)
            {
                // These two checks are independent, so an obstacle that is neither jumpable nor
                // kick-destroyable only crashes, and one that is destroyable and not jumpable does
                // both.
                if (!properties.isJumpable)
                {
                    this.OnCrash(false);
                }

                if (properties.isDestroyableByJump)
                {
                    this.OnKick();
                }
            }
            else if (Player.Contollers.character.primaryBoost.currentState == BoostState.Special)
            {
                this.OnRocket();
            }
            else if (Player.Contollers.character.primaryBoost.currentState == BoostState.InBubble)
            {
                InBubble();
            }
            else if (Player.Contollers.state.currentState == PlayerState.Run)
            {
                // Tall obstacles compare raw float x, while the single-height branch below
                // truncates both positions to int first.
                if (height > 1)
                {
                    if (collider.transform.position.x != transform.position.x)
                    {
                        if (!properties.isJumpable)
                        {
                            // Side contact from level or above returns the player to the line
                            // unless the obstacle is breakable, in which case it is destroyed.
                            if (collider.transform.position.y >= transform.position.y)
                            {
                                if (!properties.isBreakable)
                                {
                                    Player.Contollers.character.ReturnToLine(Player.Contollers.character.prevMoveState);
                                }
                                else
                                {
                                    this.DestroyEffect();
                                }
                            }
                            else if (properties.isBreakable)
                            {
                                this.DestroyEffect();
                            }
                            else
                            {
                                this.OnCrash(false);
                            }
                        }
                        else if (properties.isBreakable)
                        {
                            this.DestroyEffect();
                        }
                        else
                        {
                            this.OnCrash(false);
                        }
                    }
                    else if (properties.isBreakable)
                    {
                        this.DestroyEffect();
                    }
                    else
                    {
                        this.OnCrash(false);
                    }
                    
                }
                else
                {
                    // A breakable low obstacle is destroyed whatever the contact direction.
                    if (properties.isBreakable)
                    {
                        this.DestroyEffect();
                    }
                    else if ((int)collider.transform.position.x != (int)transform.position.x)
                    {
                        if (collider.transform.position.y >= transform.position.y)
                        {
                            Player.Contollers.character.ReturnToLine(Player.Contollers.character.prevMoveState);
                        }
                        else
                        {
                            OnCrash(false);
                        }
                    }
                    else
                    {
                        this.OnCrash(false);
                    }
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Draws the collider bounds in red in the editor.
        Gizmos.DrawWireCube(transform.collider2D.bounds.center, transform.collider2D.bounds.size);
    }

    /// <summary>
    /// When the library has no item for this id, the serialized properties stay as they are.
    /// </summary>
    protected virtual void InitProperties()
    {
        CellLibItem item = CellLibrary.instance.GetItem(id);
        if (item != null)
        {
            properties = item.obstacleProperty;
        }
    }

    protected virtual void OnJump()
    {
        
    }

    /// <summary>
    /// Kick and rocket both destroy the obstacle with the default drop.
    /// </summary>
    protected virtual void OnKick()
    {
        this.DestroyEffect();
    }

    protected virtual void OnRocket()
    {
        this.DestroyEffect();
    }

    /// <summary>
    /// Pits are ignored in a bubble. Any other obstacle is destroyed, but an unbreakable one also
    /// cancels the bubble boost first.
    /// </summary>
    protected virtual void InBubble()
    {
        if (properties.isPit)
        {
            return;
        }

        if (Player.Contollers.character.primaryBoost.currentState == BoostState.InBubble && !properties.isBreakable)
        {
            Player.Contollers.character.CancelCurrentBoost();
        }

        DestroyEffect();
    }

    /// <summary>
    /// Unlike the bubble, a shield has no pit exception, and unbreakable obstacles still cost the
    /// shield.
    /// </summary>
    protected virtual void InShield()
    {
        if (Player.Contollers.character.primaryBoost.currentState == BoostState.InShield && !properties.isBreakable)
        {
            Player.Contollers.character.CancelCurrentBoost();
        }

        DestroyEffect();
    }

    protected virtual void OnCrash(bool deactive = true)
    {
        // Special and bubble boosts make the player immune to crashing.
        if (Player.Contollers.character.primaryBoost.currentState == BoostState.Special)
        {
            return;
        }

        if (Player.Contollers.character.primaryBoost.currentState == BoostState.InBubble)
        {
            return;
        }

        Player.Contollers.state.SetState(PlayerState.Crash);

        // OnTriggerEnter2D passes false, so only the destroy sound plays and the obstacle stays in
        // place; OnTriggerStay2D's pit crash passes true.
        this.DestroyEffect(deactive);
        this.CrashAnim();
        AudioManager.instance.PlaySound(AudioClips.Crash);

        // The current level id, template and line are written to user data for the crash location.
        UserData.instance.locations.lastLocation = LevelController.id;
        UserData.instance.locations.lastTemplate = template;
        UserData.instance.locations.lastLine = line;
    }

    protected virtual void CrashAnim()
    {
        Player.Contollers.camera.PerformShake(0.3f);
        Player.Contollers.character.animator.SetBool("isRunning", false);

        // The magnet boost animator is stopped too, but only when its object is active.
        if (Player.Contollers.character.GetBoostAnim("magnet").gameObject.activeSelf)
        {
            Player.Contollers.character.GetBoostAnim("magnet").SetBool("isRunning", false);
        }
    }

    public virtual void DestroyEffect(bool deactive = true, bool activateDrop = true)
    {
        // The sound plays even when deactive is false, and then nothing else happens.
        PlayDestroySound();

        if (deactive)
        {
            if (activateDrop)
            {
                Drop();
            }

            Player.Contollers.camera.PerformShake();
            // The effect is created after Recycle, still at this transform's position, raised 1
            // unit or 0.7 for the fallback smoke.
            gameObject.Recycle();

            if (destroyEffectPrefab != null)
            {
                Instantiate(destroyEffectPrefab, transform.position + new Vector3(0, 1, 0), Quaternion.identity);
            }
            else
            {
                // Without an assigned prefab, the smoke effect is loaded from Resources.
                Instantiate(Resources.Load("FX/smoke"), transform.position + new Vector3(0, 0.7f, 0), Quaternion.identity);
            }
        }
    }

    protected virtual void Drop()
    {
        Vector3 dropOffsetY;

        if (properties.isBreakable)
        {
            // Integer Random.Range excludes its upper bound, so the +1 makes the maximum
            // reachable: a max of 3 gives 1 to 3 of the first currency.
            int count = UnityEngine.Random.Range(1, Controls.instance.maxDropBreakable + 1);
            UserData.instance.money.AddCount(PriceLibrary.CURRENCY[0], count);

            dropOffsetY = new Vector3(0, 1, 0);
            Player.Contollers.level.ShowCoinDropText(count, transform.position);
        }
        else
        {
            // Unbreakable obstacles pay the second currency and also add the same count to the
            // collect-dollars achievement progress.
            int count = UnityEngine.Random.Range(1, Controls.instance.maxDropUnbreakable + 1);
            UserData.instance.money.AddCount(PriceLibrary.CURRENCY[1], count);
            
            AchievementsManager.instance.WriteAchievemetProgress("Collect", "dollars", "none", "", count);

            // The drop effect sits 4 units below the obstacle here and 1 above for breakable ones.
            dropOffsetY = new Vector3(0, -4, 0);
            Player.Contollers.level.ShowMoneyDropText(count, transform.position);
        }

        if (dropEffectPrefab != null)
        {
            Instantiate(dropEffectPrefab, transform.position + dropOffsetY, Quaternion.identity);
        }
    }

    protected virtual void OnPlayerJump()
    {

    }

    protected virtual void DecreasePlayerSpeed()
    {

    }

    protected virtual void OnEnableAction()
    {

    }

    protected void PlayDestroySound()
    {
        // Maps the obstacle's sound type to a clip, and a value with no case plays nothing.
        switch (audioSources)
        {
            case AudioSources.Bucket:
                {
                    AudioManager.instance.PlaySound(AudioClips.Bucket);
                    break;
                }
            case AudioSources.Chiken:
                {
                    AudioManager.instance.PlaySound(AudioClips.Chiсken);
                    break;
                }

            case AudioSources.Duck:
                {
                    AudioManager.instance.PlaySound(AudioClips.Duck);
                    break;
                }

            case AudioSources.Farmer:
                {
                    AudioManager.instance.PlaySound(AudioClips.Farmer);
                    break;
                }

            case AudioSources.House:
                {
                    AudioManager.instance.PlaySound(AudioClips.House);
                    break;
                }

            case AudioSources.Leaves:
                {
                    AudioManager.instance.PlaySound(AudioClips.Leaves);
                    break;
                }

            case AudioSources.Pig:
                {
                    AudioManager.instance.PlaySound(AudioClips.Pig);
                    break;
                }

            case AudioSources.Stone:
                {
                    AudioManager.instance.PlaySound(AudioClips.Stone);
                    break;
                }

            case AudioSources.Wood:
                {
                    AudioManager.instance.PlaySound(AudioClips.Wood);
                    break;
                }

            case AudioSources.Tractor:
                {
                    AudioManager.instance.PlaySound(AudioClips.Tractor);
                    break;
                }
                
            case AudioSources.Pit:
                {
                    AudioManager.instance.PlaySound(AudioClips.PitFall);
                    break;
                }
        }
    }
}
