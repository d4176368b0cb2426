/*
 * Drives one enemy: InitProperty fills its stats from the enemy table through EnemyProperty,
 * builds its AI and registers its skills, and Update then runs that AI, keeps a pooled HP bar over
 * the enemy and scales animation and velocity by timeFactor. A hit stops horizontal motion, holds
 * the isHit animator flag for the hit time and shows the HP bar, which a coroutine returns to the
 * pool after hideInvokeTime seconds with no further hit. Death spawns table-driven drops and
 * records the enemy id on the player. InitProperty has to run before the first Update, because
 * aiLogic is only created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class EnemyObject : RoleObject
{
    private float hitDuration = 0.25f; //受击时长
    /// <summary>
    /// Seconds after the latest hit before the HP bar goes back to the pool.
    /// </summary>
    private float hideInvokeTime = 2f; //血条隐藏时长
    [Header("受击参数")]
    private Coroutine hitCoroutine;
    //敌人id
    public int id;
    //敌人行为逻辑控制脚本
    private AILogic aiLogic;
    //敌人出生位置，仅限基类使用
    public Vector2 bornPos;
    //战斗UI的挂载对象，便于对于雜兵敌人血量UI进行实时收集
    [Header("血条显示相关")]
    public FightPanel fightPanel;
    //雜兵敌人的血量UI对象
    public GameObject enemyHP;
    //判断当前敌人是否初始化了敌人血量UI
    public bool isShowHP;
    //血量显示关闭的计时协程
    private Coroutine hideEnemyHPCoroutine;
    //超载模式下的时间流逝速率
    public float timeFactor = 1;
    //容器：死亡后的掉落物
    public List<int> enemyDropThings = new List<int>();

    public bool isTimeSlowDown;

    public AnimationEvent animationEvent;
    [Header("技能相关")]
    public EnemySkillManager enemySkillManager;

    protected override void Awake()
    {
        base.Awake();
        roleType = E_Role_Type.Enemy;
        enemySkillManager = GetComponent<EnemySkillManager>();
        animationEvent = GetComponentInChildren<AnimationEvent>();
        // The animation's check event calls AtkSkill, so the attack clip decides when the skill
        // spawns.
        animationEvent.checkCallBack += AtkSkill;
    }

    public override void InitProperty(int id)
    {
        property = new EnemyProperty(id);
        this.id = id;
        moveSpeed = property.speed;
        // Update calls aiLogic.UpdateAI every frame, so it fails until this line has run.
        aiLogic = new AILogic(this, ((EnemyProperty)property).aiLogicID);
        bornPos = new Vector2(((EnemyProperty)property).bornPosX, ((EnemyProperty)property).bornPosY);
        // Takes the property's list itself rather than a copy, so both fields refer to the same
        // list.
        enemyDropThings = ((EnemyProperty)property).enemyDropThings;

        foreach (int skillID in ((EnemyProperty)property).skillID)
        {
            // Each skill id must exist in the skill table, or the dictionary lookup throws.
            EnemySkillInfo info = GameDataManager.Instance.enemySkillInfoDic[skillID];
            enemySkillManager.Init(info);
        }
    }

    private void Start()
    {
        fightPanel = UIManager.Instance.GetPanel<FightPanel>();
    }

    protected override void Update()
    {
        base.Update();
        aiLogic.UpdateAI();

        //更新敌人血条显示位置
        if (isShowHP)
        {
            fightPanel.UpdateEnemyHPPosition(enemyHP, this);
        }

        //玩家超载模式影响
        if (roleAnimator != null)
        {
            roleAnimator.speed = timeFactor;
        }
        if (rb != null)
        {
            // This scaling is applied on every frame, so with timeFactor 0.5 a velocity of 8
            // becomes 4 and then 2, unless other code sets it again in between.
            rb.velocity *= timeFactor;
        }
    }

    /// <summary>
    /// Keeps only the sign of dir.x: (0.3, 5) gives moveDir.x = 1 and (0, -2) gives 0, so speed and
    /// the vertical part are dropped.
    /// </summary>
    public void EnemyMove(Vector2 dir)
    {
        if (dir.x > 0)
        {
            moveDir.x = 1;
        }
        else if (dir.x < 0)
        {
            moveDir.x = -1;
        }
        else
            moveDir.x = 0;
            
    }

    public override void HitRed()
    {
        roleAnimator.SetTrigger("redTrigger");
        //雜兵敌人血量UIL逻辑实现
        if (isShowHP == true)
        {
            //持续受击时重新计时
            StopCoroutine(hideEnemyHPCoroutine);
            // Restarting the timer keeps the bar up for hideInvokeTime seconds after the most
            // recent hit, not after the first one.
            hideEnemyHPCoroutine = StartCoroutine(HideEnemyHP(enemyHP));
            return;
        }

        // On the first hit, or once the bar has been hidden, a new bar is taken from the pool and
        // placed under the bottom UI layer.
        enemyHP = PoolMgr.Instance.GetObj("UI/Component/imgEnemyHP");
        enemyHP.transform.SetParent(UIManager.Instance.bottomLayer.transform);
        fightPanel.UpdateEnemyHPPosition(enemyHP, this);
        isShowHP = true; //用于判定当前敌人的血量信息已经被显示

        if (hideEnemyHPCoroutine != null)
        {
            StopCoroutine(hideEnemyHPCoroutine);
        }
        hideEnemyHPCoroutine = StartCoroutine(HideEnemyHP(enemyHP));
    }

    public override void Hit(float hitTime)
    {
        // Keeps vertical velocity so a hit in the air still falls.
        rb.velocity = new Vector2(0, rb.velocity.y); //受击的停顿感

        if (hitCoroutine != null)
        {
            StopCoroutine(hitCoroutine);
        }
        // Restarting the coroutine means a new hit extends the isHit state instead of being ended
        // early by an older timer.
        hitCoroutine = StartCoroutine(HitCoroutine(hitTime));

        HitRed();
    }

    //更标准的受击时间停顿
    private IEnumerator HitCoroutine(float hitTime)
    {
        roleAnimator.SetBool("isHit", true);

        yield return new WaitForSeconds(hitTime); //受击动作时间

        roleAnimator.SetBool("isHit", false);
    }

    //敌人的血量显示关闭
    private IEnumerator HideEnemyHP(GameObject enemyHP)
    {
        yield return new WaitForSeconds(hideInvokeTime);
        // The flag is cleared before the push, so the next HitRed fetches a new bar instead of
        // restarting a timer for a pooled one.
        isShowHP = false;
        PoolMgr.Instance.PushObj(enemyHP);
    }

    public override void Attack()
    {
        ChangeAction(E_Action_Type.Atk);
    }

    public void AtkSkill(int id)
    {
        // The id passed by the animation event is not used; the first entry of enemySkillDic is
        // spawned, and First throws if that dictionary is empty.
        enemySkillManager.GenerateSkill(enemySkillManager.enemySkillDic.First().Value);
    }

    public override void KnockBack(float xSpeed, float yForce)
    {
        rb.AddForce(new Vector2(xSpeed, yForce), ForceMode2D.Impulse);
    }

    public override void Dead()
    {
        isDead = true;
        roleAnimator.SetBool("isDead", true);
        //血条还在显示时才放回，并停止隐藏计时，避免重复放回
        if (isShowHP)
        {
            // Stopping the hide timer first keeps it from pushing the same bar to the pool a
            // second time.
            StopCoroutine(hideEnemyHPCoroutine);
            PoolMgr.Instance.PushObj(enemyHP);
        }
        isShowHP = false;

        foreach (int thingID in enemyDropThings)
        {
            // Each drop id is looked up in the chest table, spawned one unit above the enemy and
            // flung with a random impulse, x in [-5, 5] and y in [0, 4].
            InteractableChestInfo info = GameDataManager.Instance.chestInfoDic[thingID];
            GameObject obj = PoolMgr.Instance.GetObj(info.f_source_path);
            obj.transform.position = gameObject.transform.position + Vector3.up;
            obj.GetComponent<InteractableChest>().Init(info);
            obj.GetComponent<Rigidbody2D>().AddForce(new Vector2(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(0f, 4f)), ForceMode2D.Impulse);
        }

        // InteractableDoor.RecordPartPlayerData copies this list into the saved player data, and
        // MapManager.InitEnemyInfo then skips ids found there.
        PlayerObject.player.enemyHasDeadBeforeRefresh.Add(this.id);
    }

    public void TimeSlowDownRecovery()
    {
        // Sets back the factor that Update applies to animator speed and velocity.
        timeFactor = 1;
        isTimeSlowDown = false;
    }
}

/// <summary>
/// Stats for one enemy, read from its enemy table row and parsed in the constructor.
/// </summary>
public class EnemyProperty : BaseProperty
{
    //生成的位置判定
    public float bornPosX;
    public float bornPosY;
    //怪物逻辑行为
    public int aiLogicID;
    //掉落的经验值
    public int deadExp;
    //不同各怪物的破韧值与韧性值（内含）
    public int nowBreakValue;
    public int maxBreakValue;
    public int nowStunValue;
    public int maxStunValue;
    //技能ID数组
    public List<int> skillID = new List<int>();
    //掉落物ID组
    public List<int> enemyDropThings = new List<int>();

    public EnemyProperty(int infoID) : base(infoID)
    {
        EnemyInfo info = GameDataManager.Instance.enemyInfoDic[infoID];
        // For a row stored as null, an error is logged and every stat stays at its default of
        // zero.
        if (info == null)
        {
            Debug.LogError("怪物表为空，id：" + infoID);
            return;
        }
        atk = info.f_atk;
        def = info.f_def;
        maxHP = info.f_hp;
        deadExp = info.f_exp;
        speed = info.f_speed;
        maxBreakValue = info.f_break_value;
        maxStunValue = info.f_stun_value;
        aiLogicID = info.f_ailogic;

        // f_position holds "x,y", so "3.5,-2" gives bornPosX 3.5 and bornPosY -2.
        bornPosX = float.Parse(info.f_position.Split(',')[0]);
        bornPosY = float.Parse(info.f_position.Split(',')[1]);

        // Ids are comma separated and empty pieces are skipped, so "12,,7" gives [12, 7] and an
        // empty field gives no skills.
        foreach (string skillid in info.f_skillid.Split(','))
        {
            if (!string.IsNullOrEmpty(skillid))
            {
                skillID.Add(int.Parse(skillid));
            }
        }

        foreach (string dropThing in info.f_dropThing.Split(','))
        {
            if (!string.IsNullOrEmpty(dropThing))
            {
                enemyDropThings.Add(int.Parse(dropThing));
            }
        }

        // Current values start at their maximums.
        nowHP = maxHP;
        nowBreakValue = maxBreakValue;
        nowStunValue = maxStunValue;
    }
}
