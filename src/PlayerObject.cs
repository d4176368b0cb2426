/*
 * Drives the player character: axis and key events from EventCenter fill moveDir or call actions
 * such as attack, defend, jump, dodge, wall jump, interaction and skill release. Most actions
 * first check the Animator bools isAttack, isDefend, isHit, isKnockBack and isDodge, plus isSkill,
 * so that they cannot overlap. Update runs the base movement, then the knockback landing check,
 * then WallIdle and WallMove, which between them set rb.gravityScale and the wall flags. Incoming
 * damage arrives as Hit or KnockBack, which cancel dodges and wall holds and start coroutines that
 * clear the Animator flags over time. Every skill, whether from keys 1-4 or from animation
 * callbacks, must pass SkillManager.PrepareSkill before GenerateSkill runs.
 */
using UnityEngine;
using Cinemachine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.Audio;


public class PlayerObject : RoleObject
{
    #region 跳跃参数
    [Header("跳跃参数")]
    public float g = 9.8f;
    /// <summary>
    /// Size of the upward impulse that Jump applies along transform.up.
    /// </summary>
    public float jumpForce;
    /// <summary>
    /// Seconds since the knockback began; Update ignores ground contact for the first 0.2 s, so the
    /// upward impulse can lift the player before landing ends the knockback.
    /// </summary>
    public float knockTimer = 0;
    #endregion

    #region 击倒参数
    [Header("击倒参数")]
    private float knockXSpeed = 7f;
    private float knockYForce = 9f;
    /// <summary>
    /// Upper limit in seconds that KnockBackCoroutine waits before it swaps isKnockBack for
    /// isKnockUp.
    /// </summary>
    private float knockBackDuration = 1f;
    /// <summary>
    /// Kept so that a new Hit can stop the previous timer; an older coroutine would otherwise clear
    /// isHit early.
    /// </summary>
    Coroutine hitCoroutine;
    bool isKnock = false;
    #endregion
    #region 闪避参数
    [Header("闪避参数")]
    private float dodgeXDistance = 3f;
    /// <summary>
    /// Works out to 0.625 seconds of dodge motion.
    /// </summary>
    private float dodgeDuration = 0.375f * 10f / 6f;
    Vector2 dodgeDirection;
    /// <summary>
    /// Kept so that Hit can stop a dodge partway and clear isDodge, which otherwise only
    /// DodgeCoroutine resets.
    /// </summary>
    Coroutine dodgeCoroutine;
    #endregion

    #region 爬墙参数
    [Header("爬墙参数")]
    public bool CanOnWall;
    /// <summary>
    /// True while the player holds a wall; WallIdle sets it, and hits, wall jumps, landing and loss
    /// of wall contact clear it.
    /// </summary>
    [SerializeField] private bool isOnWall;
    [SerializeField] private float wallJumpXSpeed = 7f;
    /// <summary>
    /// Either 1 or -1, pointing away from the wall, taken from the facing at the moment of the
    /// jump.
    /// </summary>
    private float wallJumpXDirection;
    [SerializeField] private float wallJumpDuration = 0.3f;
    [SerializeField] private float wallJumpYForce = 10f;
    public float wallJumpTimer = 0;
    private bool isWallJump = false;
    /// <summary>
    /// When true, WallMove sets gravity to 0 instead of 4 whenever the player is not holding a
    /// wall.
    /// </summary>
    public bool otherCase;
    #endregion

    #region 物品相关
    [Header("物品相关")]
    public List<InteractableObject> interactableObjectList = new List<InteractableObject>();
    public List<int> objectHasBeenInteract = new List<int>();
    public List<int> enemyHasDeadBeforeRefresh = new List<int>();
    #endregion
    /// <summary>
    /// Static handle to the player, set in Awake; if several players exist, the last one to wake
    /// wins.
    /// </summary>
    public static PlayerObject player;

    #region 技能相关
    [Header("技能相关")]
    public SkillManager skillManager;
    public bool isSkill;
    public AnimationEvent animationEvent;
    #endregion

    #region 精防精闪相关
    [Header("精防精闪相关")]
    public bool isPerfectDefend;
    public bool activePerfectDefend;
    public bool isPerfectDodge;
    public bool activePerfectDodge;
    #endregion

    #region 流程相关
    [Header("流程相关")]
    public int keyNum;
    /// <summary>
    /// Gates the E key; without it ChangeClimbState cannot be reached from input.
    /// </summary>
    public bool canChangeClimbState;
    #endregion


    /// <summary>
    /// base.Awake runs first so rb, roleAnimator and physicCheck exist before anything here uses
    /// them. Input is enabled and listeners are registered, then stats are built from level 1.
    /// SwordAtkEffect is hooked to the animation event so attack frames can spawn skills.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        InputManager.Instance.StartOrCloseInputManager(true);
        GetController();
        player = this;

        roleType = E_Role_Type.Player;
        InitProperty(1);
        // Movement speed comes from the level data and replaces the inspector default.
        moveSpeed = property.speed;

        skillManager = GetComponent<SkillManager>();
        animationEvent = GetComponentInChildren<AnimationEvent>();
        animationEvent.checkCallBack += SwordAtkEffect;

    }

    void Start()
    {

    }

    /// <summary>
    /// Order matters: base movement first, then the knockback override of x velocity, then WallIdle
    /// before WallMove, because WallMove reads the isOnWall value that WallIdle decides.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        roleAnimator.SetBool("isGround", physicCheck.isGround);

        // Landing restores normal gravity after a wall hold has set it to 0.
        if (physicCheck.isGround) rb.gravityScale = 4;
        // For example, if knocked at t = 0 and the player lands at t = 0.5, x velocity is forced
        // until then; it is zeroed on landing, and KnockBackCoroutine then decides when
        // isKnockBack ends.
        if (isKnock)
        {
            rb.velocity = new Vector2(knockXSpeed, rb.velocity.y);
            knockTimer += Time.deltaTime;
            if (physicCheck.isGround && knockTimer > 0.2f)
            {
                rb.velocity = Vector2.zero;
                knockTimer = 0;
                isKnock = false;
                StartCoroutine(KnockBackCoroutine());
            }
        }
        WallIdle();
        WallMove();
    }
    /// <summary>
    /// Unsubscribing keeps EventCenter from calling back into a destroyed player.
    /// </summary>
    private void OnDestroy()
    {
        RemoveController();
    }

    /// <summary>
    /// Picks the interactable with the highest priority among those that allow interaction; ties
    /// keep the earlier list entry because the comparison is strictly greater. The object is
    /// removed afterwards so the next F press moves on.
    /// </summary>
    public void InteractionItem()
    {
        InteractableObject closeObject = null;
        if (interactableObjectList.Count > 0)
        {
            foreach (InteractableObject item in interactableObjectList)
            {
                if (item.canInteractable)
                {
                    if (closeObject == null || item.priority > closeObject.priority)
                    {
                        closeObject = item;
                    }
                }
            }
            if (closeObject != null)
            {
                closeObject.Interaction(this);
                interactableObjectList.Remove(closeObject);
            }
        }
    }

    /// <summary>
    /// Adds the pickup amount to HP, mana or SP, caps it at the maximum and refreshes the bar. For
    /// example, nowHP 90, maxHP 100 and num 20 give 110, which is capped to 100. The casts rely on
    /// InitProperty having created a PlayerProperty.
    /// </summary>
    public void PickThingLogic(PickThingObject pickThingObject)
    {
        switch (pickThingObject.pickThingType)
        {
            case E_Pick_Thing_Type.RecoverHP:
                property.nowHP += pickThingObject.num;
                if (property.nowHP > property.maxHP) property.nowHP = property.maxHP;
                UIManager.Instance.GetPanel<FightPanel>().UpdatePlayerHP(property.nowHP, property.maxHP);
                break;
            case E_Pick_Thing_Type.RecoverMP:
                (property as PlayerProperty).nowMana += pickThingObject.num;
                if ((property as PlayerProperty).nowMana > (property as PlayerProperty).maxMana) (property as PlayerProperty).nowMana = (property as PlayerProperty).maxMana;
                UIManager.Instance.GetPanel<FightPanel>().UpdatePlayerMP((property as PlayerProperty).nowMana, (property as PlayerProperty).maxMana);
                break;
            case E_Pick_Thing_Type.RecoverSP:
                (property as PlayerProperty).nowSP += pickThingObject.num;
                if ((property as PlayerProperty).nowSP > (property as PlayerProperty).maxSP) (property as PlayerProperty).nowSP = (property as PlayerProperty).maxSP;
                UIManager.Instance.GetPanel<FightPanel>().UpdatePlayerSP((property as PlayerProperty).nowSP, (property as PlayerProperty).maxSP);
                break;
        }
        Debug.Log(pickThingObject.name);
    }

    /// <summary>
    /// Turning climbing off also drops any current hold; turning it on does not attach at once,
    /// since WallIdle attaches on a later frame if its conditions hold.
    /// </summary>
    public void ChangeClimbState()
    {
        if (CanOnWall)
        {
            CanOnWall = false;
            isOnWall = false;
        }
        else CanOnWall = true;

    }

    public override void InitProperty(int id)
    {
        property = new PlayerProperty(id);
    }

    /// <summary>
    /// Only allowed when grounded and not defending, hit, knocked, dodging or casting; the jump
    /// effect is taken from the pool and placed at the player's position.
    /// </summary>
    void Jump()
    {
        if (!physicCheck.isGround || roleAnimator.GetBool("isDefend") || roleAnimator.GetBool("isHit") || roleAnimator.GetBool("isKnockBack") || roleAnimator.GetBool("isKnockUp") || roleAnimator.GetBool("isDodge") || isSkill)
            return;
        roleAnimator.SetTrigger("jumpTrigger");
        rb.AddForce(transform.up * jumpForce, ForceMode2D.Impulse);
        GameObject obj = PoolMgr.Instance.GetObj("Effect/JumpEff");
        obj.transform.position = transform.position;
        obj.GetComponent<ParticleSystem>().Play();
        
    }

    /// <summary>
    /// There is no ground check, since only the airborne branch of the J key calls this; the
    /// trigger is skipped while layer 1 already plays SwordJumpAttack, so repeated presses do not
    /// queue extra attacks.
    /// </summary>
    void JumpAttack()
    {
        if (roleAnimator.GetBool("isDefend") || roleAnimator.GetBool("isHit") || roleAnimator.GetBool("isKnockBack") || roleAnimator.GetBool("isDodge") || isSkill)
            return;
        if (!roleAnimator.GetCurrentAnimatorStateInfo(1).IsName("SwordJumpAttack"))
            roleAnimator.SetTrigger("jumpAtkTrigger");
    }

    /// <summary>
    /// Stops horizontal motion, and the isAttack flag also makes CanMoving false; nothing in this
    /// method clears isAttack again.
    /// </summary>
    public override void Attack()
    {
        if (roleAnimator.GetBool("isDefend") || roleAnimator.GetBool("isHit") || roleAnimator.GetBool("isKnockBack") || roleAnimator.GetBool("isDodge") || isSkill)
            return;
        rb.velocity = new Vector2(0, rb.velocity.y);
        roleAnimator.SetTrigger("atkTrigger");
        roleAnimator.SetBool("isAttack", true);
    }

    /// <summary>
    /// Ground-only; zeroes x velocity and sets isDefend, which both blocks movement and lets later
    /// hits clear it.
    /// </summary>
    void Defend()
    {
        if (!physicCheck.isGround || roleAnimator.GetBool("isAttack") || roleAnimator.GetBool("isHit") || roleAnimator.GetBool("isKnockBack") || roleAnimator.GetBool("isDodge") || isSkill)
            return;
        rb.velocity = new Vector2(0, rb.velocity.y);
        roleAnimator.SetBool("isDefend", true);
    }

    public override void HitRed()
    {
        roleAnimator.SetTrigger("redTrigger");
    }
    /// <summary>
    /// Ignored during knockback so that a lighter hit cannot interrupt it. Cancels any dodge, drops
    /// the wall hold, stops movement and restarts the isHit timer for hitTime seconds.
    /// </summary>
    public override void Hit(float hitTime)
    {
        if (roleAnimator.GetBool("isKnockBack") || roleAnimator.GetBool("isKnockUp"))
            return;
        if (isOnWall)
        {
            isOnWall = false;
        }

        if (dodgeCoroutine != null)
        {
            StopCoroutine(dodgeCoroutine);
            dodgeCoroutine = null;
            roleAnimator.SetBool("isDodge", false);
        }

        rb.velocity = new Vector2(0, rb.velocity.y);
        roleAnimator.SetBool("isDefend", false);
        roleAnimator.SetBool("isAttack", false);
        HitRed();
        // Restores normal gravity in case the hit landed during a wall hold that had set it to 0.
        rb.gravityScale = 4f;
        if (hitCoroutine != null)
        {
            StopCoroutine(hitCoroutine);
        }
        hitCoroutine = StartCoroutine(HitCoroutine(hitTime));
    }
    IEnumerator HitCoroutine(float hitTime)
    {
        roleAnimator.SetBool("isHit", true);
        yield return new WaitForSeconds(hitTime);
        roleAnimator.SetBool("isHit", false);
    }

    /// <summary>
    /// When the player is on a wall, the push direction comes from facing instead of the attacker:
    /// holding a left wall faces left (flipX), so xSpeed 7 becomes +7, away from the wall.
    /// </summary>
    public override void KnockBack(float xSpeed, float yForce)
    {
        if (roleAnimator.GetBool("isKnockBack") || roleAnimator.GetBool("isKnockUp"))
            return;
        if (isOnWall)
        {
            if (roleSprite.flipX) knockXSpeed = Mathf.Abs(xSpeed);
            else knockXSpeed = -Mathf.Abs(xSpeed);
            isOnWall = false;
        }
        else knockXSpeed = xSpeed;

        isKnock = true;
        knockYForce = yForce;
        roleAnimator.SetBool("isKnockBack", true);
        HitRed();
        roleAnimator.SetBool("isDefend", false);
        roleAnimator.SetBool("isAttack", false);
        // The upward impulse lifts the player off the ground; Update then keeps forcing
        // knockXSpeed until landing.
        rb.AddForce(transform.up * knockYForce, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Runs after landing and ends the knockback after knockBackDuration (1 s), or after 0.3 s if
    /// the player holds a horizontal direction, by swapping isKnockBack for isKnockUp; the loop
    /// exits once isKnockBack is false.
    /// </summary>
    IEnumerator KnockBackCoroutine()
    {
        float timer = 0f;

        // 当角色正在被击飞时
        while (roleAnimator.GetBool("isKnockBack"))
        {
            timer += Time.deltaTime;
            if (moveDir.x != 0 && timer >= 0.3f)
            {
                roleAnimator.SetBool("isKnockBack", false);
                roleAnimator.SetBool("isKnockUp", true);
            }
            if (timer >= knockBackDuration)
            {
                roleAnimator.SetBool("isKnockBack", false);
                roleAnimator.SetBool("isKnockUp", true);
            }

            // 继续下一帧
            yield return null;
        }
    }
    /// <summary>
    /// Ground-only. With no horizontal input the player dodges away from the facing direction using
    /// dodge1Trigger; otherwise the player dodges toward the input.
    /// </summary>
    void Dodge()
    {
        if (!physicCheck.isGround || roleAnimator.GetBool("isAttack") || roleAnimator.GetBool("isDefend") || roleAnimator.GetBool("isHit") || roleAnimator.GetBool("isKnockBack") || roleAnimator.GetBool("isDodge") || isSkill)
            return;

        // 获得闪避方向
        if (Mathf.Abs(moveDir.x) < 0.01)
        {
            // 没有输入，向背侧闪避
            if (roleSprite.flipX)
            {
                dodgeDirection = new Vector2(1f, 0);
            }
            else
            {
                dodgeDirection = new Vector2(-1f, 0);
            }
            roleAnimator.SetTrigger("dodge1Trigger");
        }
        else
        {
            // 有输入，向输入方向闪避
            dodgeDirection = new Vector2(moveDir.x, 0);
            roleAnimator.SetTrigger("dodgeTrigger");
        }

        MusicManager.Instance.PlaySound("Slide - Swoosh 2", false);

        roleAnimator.SetBool("isDodge", true);

        dodgeCoroutine = StartCoroutine(DodgeCoroutine());
    }

    /// <summary>
    /// Each physics step moves from the current position toward the target with a smoothstep factor
    /// over 0.625 s. Because each Lerp starts from the current position, the body closes in on the
    /// target step by step. Leaving the ground ends the motion early, and isDodge is cleared in
    /// every case.
    /// </summary>
    IEnumerator DodgeCoroutine()
    {
        // 开始闪避位移
        float elapsedTime = 0;
        Vector2 targetPosition = rb.position + dodgeDirection * dodgeXDistance;
        Vector2 startPos = rb.position;
        while (elapsedTime < dodgeDuration)
        {
            float t = Mathf.SmoothStep(0, 1, elapsedTime / dodgeDuration);
            Vector2 standardPosition = Vector2.Lerp(rb.position, targetPosition, t);
            rb.MovePosition(standardPosition);

            if (!physicCheck.isGround)
                break;

            elapsedTime += Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }


        roleAnimator.SetBool("isDodge", false);
    }

    /// <summary>
    /// Attaches only while airborne, with climbing enabled, not mid wall jump, and while pressing
    /// toward a wall that PhysicCheck reports. Releasing the input does not detach; grounding or
    /// disabling climbing does.
    /// </summary>
    void WallIdle()
    {
        if (physicCheck.isGround == false && CanOnWall)
        {
            // 开始攀墙
            if (!isWallJump && (
                    (physicCheck.isLeftWall && moveDir.x < 0) ||
                    (physicCheck.isRightWall && moveDir.x > 0)))
            {
                isOnWall = true;
            }
        }
        else
        {
            isOnWall = false;
        }
        roleAnimator.SetBool("isOnWall", isOnWall);

        // A wall jump forces x velocity for wallJumpDuration, for example 7 units/s for 0.3 s,
        // which is about 2.1 units, then zeroes it.
        if (isWallJump)
        {
            rb.velocity = new Vector2(wallJumpXDirection * wallJumpXSpeed, rb.velocity.y);
            wallJumpTimer += Time.deltaTime;
            if (wallJumpTimer > wallJumpDuration)
            {
                rb.velocity = new Vector2(0, rb.velocity.y);
                wallJumpTimer = 0;
                isWallJump = false;
                roleAnimator.SetBool("isWallJump", false);
            }
        }
    }

    /// <summary>
    /// Holding needs both the isOnWall flag and actual wall contact from PhysicCheck; gravity is
    /// off while holding. With moveSpeed 10, sliding down runs at 8 units/s and climbing up at 5;
    /// no vertical input pins the player in place.
    /// </summary>
    void WallMove()
    {
        // 生成攀墙状态
        if (isOnWall && physicCheck.isOnWall && CanOnWall)
        {
            rb.gravityScale = 0;
            if (Mathf.Abs(moveDir.y) > 0)
            {
                if (moveDir.y < 0)
                {
                    roleAnimator.SetBool("isOnWallSlide", true);
                    rb.velocity = new Vector2(rb.velocity.x, moveDir.y * moveSpeed * 0.8f);
                }
                else if (moveDir.y > 0)
                {
                    roleAnimator.SetBool("isOnWallClimb", true);
                    rb.velocity = new Vector2(rb.velocity.x, moveDir.y * moveSpeed * 0.5f);
                }
            }
            else
            {
                rb.velocity = new Vector2(rb.velocity.x, 0);
                roleAnimator.SetBool("isOnWallClimb", false);
                roleAnimator.SetBool("isOnWallSlide", false);
            }
        }
        else
        {
            // Leaving the wall restores gravity, unless otherCase asks for zero, and clears the
            // climb and slide animations.
            if (otherCase) rb.gravityScale = 0;
            else rb.gravityScale = 4;
            isOnWall = false;
            roleAnimator.SetBool("isOnWallClimb", false);
            roleAnimator.SetBool("isOnWallSlide", false);
        }
    }

    /// <summary>
    /// Jumps away from the wall based on facing. Clearing isOnWall while isWallJump is set stops
    /// WallIdle from re-attaching until the timer runs out.
    /// </summary>
    void WallJump()
    {
        if (roleSprite.flipX == true) wallJumpXDirection = 1;
        else wallJumpXDirection = -1;
        isOnWall = false;
        isWallJump = true;
        roleAnimator.SetBool("isWallJump", true);
        rb.AddForce(transform.up * wallJumpYForce, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Disables the input manager so no further actions arrive, then shows the end panel.
    /// </summary>
    public override void Dead()
    {
        isDead = true;
        InputManager.Instance.StartOrCloseInputManager(false);

        UIManager.Instance.ShowPanel<FinalPanel>(E_UILayer.Middle);
    }

    /// <summary>
    /// Keys 1-4 map straight to indices in skillManager.skills. Casting needs the same idle,
    /// grounded state as the other actions and sets isSkill, which blocks most actions. Skill 1
    /// also dashes the player forward through Flash.
    /// </summary>
    public void ReleaseSkill(int id)
    {
        if (id < 1 || id > 4) return;

        if (!physicCheck.isGround || roleAnimator.GetBool("isAttack") || roleAnimator.GetBool("isDefend") || roleAnimator.GetBool("isHit") || roleAnimator.GetBool("isKnockBack") || roleAnimator.GetBool("isDodge") || isSkill)
            return;

        print("释放技能 " + id);


        if (skillManager.PrepareSkill(skillManager.skills[id])) // 技能可以释放
        {
            skillManager.GenerateSkill(skillManager.skills[id]);
            isSkill = true;
            UIManager.Instance.GetPanel<FightPanel>().UpdateIsSkill(true);
            if (id == 1) StartCoroutine(Flash());
        }

    }

    /// <summary>
    /// Same smoothstep motion as a dodge over 0.625 s and 3 units, but in the facing direction and
    /// without stopping when the player leaves the ground.
    /// </summary>
    IEnumerator Flash()
    {
        float elapsedTime = 0;
        Vector2 localDir = new Vector2(roleSprite.flipX ? -1 : 1, 0);
        Vector2 targetPosition = rb.position + localDir * dodgeXDistance;
        Vector2 startPos = rb.position;
        while (elapsedTime < dodgeDuration)
        {
            float t = Mathf.SmoothStep(0, 1, elapsedTime / dodgeDuration);
            Vector2 standardPosition = Vector2.Lerp(rb.position, targetPosition, t);
            rb.MovePosition(standardPosition);

            elapsedTime += Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Animation callback: count 5 to 10 is used directly as a skill index, with 5, 6 and 7 also
    /// playing their sword sound. Values outside that range are ignored.
    /// </summary>
    public void SwordAtkEffect(int count)
    {
        if (count < 5 || count > 10) return;


        print("释放技能 " + count);

        if (skillManager.PrepareSkill(skillManager.skills[count])) // 技能可以释放
        {
            switch (count)
            {
                case 5:
                    MusicManager.Instance.PlaySound("Sword Attack 1", false);
                    break;
                case 6:
                    MusicManager.Instance.PlaySound("Sword Attack 2", false);
                    break;
                case 7:
                    MusicManager.Instance.PlaySound("Sword Attack 3", false);
                    break;
                default:
                    break;
            }
            skillManager.GenerateSkill(skillManager.skills[count]);
        }
    }

    /// <summary>
    /// A repeat trigger while the effect is active only spawns a defend effect 0.6 units above the
    /// player; otherwise skill 11 is prepared and generated.
    /// </summary>
    public void PerfectDefendEffect()
    {
        if (activePerfectDefend)
        {
            Debug.Log("已触发 瞬防，不可再次触发");
            GameObject obj = PoolMgr.Instance.GetObj("Effect/DefendEff");
            obj.transform.position = transform.position + Vector3.up * 0.6f;
        }
        else
        {
            print("释放技能 11 瞬防");
            if (skillManager.PrepareSkill(skillManager.skills[11])) // 技能可以释放
            {
                MusicManager.Instance.PlaySound("Sword Blocked 1", false);
                skillManager.GenerateSkill(skillManager.skills[11]);
            }
        }
    }

    /// <summary>
    /// The same pattern as perfect defend, using skill 12 and no effect on a repeat trigger.
    /// </summary>
    public void PerfectDodgeEffect()
    {
        if (activePerfectDodge)
        {
            Debug.Log("已触发 瞬闪，不可再次触发");
        }
        else
        {
            print("释放技能 12 瞬闪");
            if (skillManager.PrepareSkill(skillManager.skills[12])) // 技能可以释放
            {
                MusicManager.Instance.PlaySound("Sword Unsheath 2", false);
                skillManager.GenerateSkill(skillManager.skills[12]);
            }
        }
    }
    #region 输入处理
    /// <summary>
    /// RemoveController must unregister exactly these handlers, or EventCenter keeps calling a
    /// destroyed object.
    /// </summary>
    public void GetController()
    {
        EventCenter.Instance.AddEventListener<float>(E_EventType.E_Input_Horizontal, CheckX);
        EventCenter.Instance.AddEventListener<float>(E_EventType.E_Input_Vertical, CheckY);
        EventCenter.Instance.AddEventListener<KeyCode>(E_EventType.E_Keyboard_Down, CheckKeyDown);
        EventCenter.Instance.AddEventListener<PickThingObject>(E_EventType.E_Pick_Thing, PickThingLogic);
    }
    public void RemoveController()
    {
        EventCenter.Instance.RemoveEventListener<float>(E_EventType.E_Input_Horizontal, CheckX);
        EventCenter.Instance.RemoveEventListener<float>(E_EventType.E_Input_Vertical, CheckY);
        EventCenter.Instance.RemoveEventListener<KeyCode>(E_EventType.E_Keyboard_Down, CheckKeyDown);
        EventCenter.Instance.RemoveEventListener<PickThingObject>(E_EventType.E_Pick_Thing, PickThingLogic);
    }

    public void CheckX(float value)
    {
        moveDir.x = value;
    }
    public void CheckY(float value)
    {
        moveDir.y = value;
    }

    /// <summary>
    /// J depends on ground contact (an air attack when airborne), and Space on the wall hold (wall
    /// jump or jump). Escape toggles the pause panel depending on whether GetPanel finds one.
    /// </summary>
    public void CheckKeyDown(KeyCode key)
    {
        switch (key)
        {
            // j键 攻击
            case KeyCode.J:
                if (!physicCheck.isGround) JumpAttack();
                else Attack();

                print("J键");
                break;

            // k键 防御
            case KeyCode.K:
                Defend();
                break;

            // 空格键 跳跃
            case KeyCode.Space:
                if (isOnWall) WallJump();
                else Jump();
                break;

            // 左Shift键 闪避
            case KeyCode.LeftShift:
                Dodge();
                break;

            // 测试键
            case KeyCode.N:
                HitRed();
                break;

            // f键 交互
            case KeyCode.F:
                InteractionItem();
                break;

            case KeyCode.Alpha1:
                ReleaseSkill(1);
                break;
            case KeyCode.Alpha2:
                ReleaseSkill(2);
                break;
            case KeyCode.Alpha3:
                ReleaseSkill(3);
                break;
            case KeyCode.Alpha4:
                ReleaseSkill(4);
                break;
            case KeyCode.E:
                if (canChangeClimbState)
                {
                    ChangeClimbState();
                }
                break;
            case KeyCode.Escape:
                if (UIManager.Instance.GetPanel<PauseMenuPanel>() == null)
                    UIManager.Instance.ShowPanel<PauseMenuPanel>(E_UILayer.Middle);
                else
                    UIManager.Instance.HidePanel<PauseMenuPanel>(true);
                break;
        }

    }
    #endregion
}
