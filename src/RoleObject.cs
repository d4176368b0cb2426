/*
 * Shared base for player and enemy characters. Awake caches components and subscribes CheckDamage
 * to the child DamageCheck. Update moves the body from moveDir whenever the Animator allows it.
 * Subclasses supply the reactions (Hit, KnockBack, Dead, HitRed, Attack) and the stats.
 * CheckDamage turns a skill id into a box overlap around this role and applies hit or knockback,
 * effects, damage and UI updates to each opposing role it finds.
 */
using UnityEngine;

public abstract class RoleObject : MonoBehaviour
{
    public PhysicCheck physicCheck;
    public Rigidbody2D rb;
    public SpriteRenderer roleSprite;
    protected Animator roleAnimator;
    protected AnimatorStateInfo layerinfo1;
    protected AnimatorStateInfo layerinfo2;
    protected DamageCheck damageCheck;
    /// <summary>
    /// x drives horizontal velocity and facing; subclasses fill it from input or AI.
    /// </summary>
    [SerializeField] protected Vector2 moveDir = Vector2.zero;
    public int moveSpeed = 10;


    public E_Role_Type roleType;

    public BaseProperty property;

    public bool isDead;


    #region 抽象方法
    #region 角色动作
    public abstract void HitRed();
    public abstract void Attack();
    public abstract void Hit(float hitTime);
    public abstract void Dead();
    public abstract void KnockBack(float xSpeed, float yForce);

    #endregion

    public abstract void InitProperty(int id);
    #endregion


    /// <summary>
    /// Expects a child named "Role" with a SpriteRenderer and a child DamageCheck; if either is
    /// missing, Awake throws a NullReferenceException.
    /// </summary>
    protected virtual void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        roleSprite = transform.Find("Role").GetComponent<SpriteRenderer>();
        roleAnimator = GetComponentInChildren<Animator>();
        physicCheck = GetComponent<PhysicCheck>();
        damageCheck = GetComponentInChildren<DamageCheck>();
        damageCheck.checkCallBack += CheckDamage;
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        Move();
    }

    /// <summary>
    /// When CanMoving is false, velocity is left untouched, so knockback, dodge and wall velocities
    /// set elsewhere carry on; facing also updates only while movement is allowed.
    /// </summary>
    protected void Move()
    {
        if (CanMoving)
        {
            rb.velocity = new Vector2(moveDir.x * moveSpeed, rb.velocity.y);
            if (moveDir.x == 0)
            {
                ChangeAction(E_Action_Type.Idle);
            }
            else
            {
                ChangeAction(E_Action_Type.Move);
            }

            CheckBodyDir();
        }
    }

    // 角色面朝方向检测
    protected virtual void CheckBodyDir()
    {
        if (moveDir.x > 0)
        {
            roleSprite.flipX = false;

        }
        else if (moveDir.x < 0)
        {
            roleSprite.flipX = true;
        }
    }


    // 角色动作切换
    protected void ChangeAction(E_Action_Type type)
    {
        switch (type)
        {
            case E_Action_Type.Idle:
                roleAnimator.SetBool("isMoving", false);
                break;
            case E_Action_Type.Move:
                roleAnimator.SetBool("isMoving", true);
                break;
            case E_Action_Type.Atk:
                roleAnimator.SetTrigger("atkTrigger");
                break;
            case E_Action_Type.Dead:
                roleAnimator.SetBool("isDead", true);
                break;
            default:
                break;
        }
    }

    #region 角色状态判断

    /// <summary>
    /// False while animation layer 1 is in any attack, defend, hit, knockback, dodge, wall jump or
    /// death state, or while isAttack or isDefend is set.
    /// </summary>
    protected bool CanMoving
    {
        get
        {
            layerinfo1 = roleAnimator.GetCurrentAnimatorStateInfo(0);
            layerinfo2 = roleAnimator.GetCurrentAnimatorStateInfo(1);
            if (layerinfo2.IsName("SwordAtk1") || layerinfo2.IsName("SwordAtk2") || layerinfo2.IsName("SwordAtk3") ||
                layerinfo2.IsName("Defend") || layerinfo2.IsName("Hit") || layerinfo2.IsName("KnockBack") || layerinfo2.IsName("KnockBackUp") ||
                layerinfo2.IsName("Dodge") || layerinfo2.IsName("WallJump") || layerinfo2.IsName("Dead") || layerinfo2.IsName("Attack") ||
                roleAnimator.GetBool("isAttack") || roleAnimator.GetBool("isDefend"))
                return false;
            return true;
        }
    }

    public bool BodyIsRight
    {
        get
        {
            return roleSprite.flipX == false;
        }
    }

    public bool BodyIsLeft
    {
        get
        {
            return roleSprite.flipX == true;
        }
    }
    #endregion

    /// <summary>
    /// Reads the box as "x,y,w,h" and mirrors x by facing. For example, "1,0.5,2,1" on a
    /// left-facing role gives center (pos.x - 1, pos.y + 0.5) and a 2 by 1 box. Hit colliders must
    /// sit under a parent carrying a RoleObject, and dead or same-type roles are skipped.
    /// </summary>
    protected void CheckDamage(int id)
    {
        print("伤害检测");
        EnemySkillInfo info = GameDataManager.Instance.enemySkillInfoDic[id];
        if (info == null) return;

        string[] range = info.f_check_Range.Split(',');
        float offsetX = float.Parse(range[0]) * (roleSprite.flipX ? -1 : 1);
        float offsetY = float.Parse(range[1]);
        float rectW = float.Parse(range[2]);
        float rectH = float.Parse(range[3]);
        Vector2 center = new Vector2(transform.position.x + offsetX, transform.position.y + offsetY);
        Vector2 size = new Vector2(rectW, rectH);
        Collider2D[] colliders = Physics2D.OverlapBoxAll(center, size, 0);

        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].transform.parent == null) continue;
            RoleObject role = colliders[i].transform.parent.GetComponent<RoleObject>();
            if (role == null || role.isDead || role.roleType == roleType) continue;

            // Perfect defend takes precedence over perfect dodge, and either one takes the place
            // of all damage.
            if (role is PlayerObject && (role as PlayerObject).isPerfectDefend) //瞬防状态，只触发瞬防
            {
                (role as PlayerObject).PerfectDefendEffect();
                continue;
            }
            else if (role is PlayerObject && (role as PlayerObject).isPerfectDodge) //瞬闪状态，只触发瞬闪
            {
                (role as PlayerObject).PerfectDodgeEffect();
                continue;
            }
            else
            {
                // A nonzero hurt time means a stagger; otherwise the target is knocked back, away
                // from this role along x.
                if (info.f_hurt_Time != 0)
                {
                    role.Hit(info.f_hurt_Time);
                }
                else
                {
                    role.KnockBack(info.f_knock_xSpeed * (role.transform.position.x >= this.transform.position.x ? 1 : -1), info.f_knock_yForce);
                }

                GameObject obj = PoolMgr.Instance.GetObj("Effect/PlayerHitEff");
                obj.transform.position = role.transform.position + Vector3.up * 0.75f;
                obj.GetComponent<ParticleSystem>().Play();

                // Damage has a floor of 1: atk 10 against def 12 gives -2, which becomes 1. HP can
                // drop below zero, and Dead fires at 0 or less.
                int damage = property.atk - role.property.def;
                if (damage <= 0) damage = 1;

                role.property.nowHP -= damage;
                UIManager.Instance.GetPanel<FightPanel>().DamageNumber(role, damage);
                if (role.roleType == E_Role_Type.Player) UIManager.Instance.GetPanel<FightPanel>().UpdatePlayerHP(role.property.nowHP, role.property.maxHP);
                else UIManager.Instance.GetPanel<FightPanel>().UpdateEnemyHP(role);
                if (role.property.nowHP <= 0)
                {
                    role.Dead();
                }


                print(role.property.nowHP + "/" + role.property.maxHP);

            }
        }
    }

    /// <summary>
    /// Draws the four edges of a w by h rectangle centered at the offset from this role, in red for
    /// one second, matching the box layout CheckDamage uses before mirroring.
    /// </summary>
    public void DebugDraw(float offsetX, float offsetY, float rectW, float rectH)
    {
        Debug.DrawLine(new Vector3(transform.position.x + offsetX - rectW / 2f, transform.position.y + offsetY + rectH / 2f, 0),
                        new Vector3(transform.position.x + offsetX + rectW / 2f, transform.position.y + offsetY + rectH / 2f, 0),
                        Color.red, 1);
        Debug.DrawLine(new Vector3(transform.position.x + offsetX - rectW / 2f, transform.position.y + offsetY - rectH / 2f, 0),
                        new Vector3(transform.position.x + offsetX + rectW / 2f, transform.position.y + offsetY - rectH / 2f, 0),
                        Color.red, 1);
        Debug.DrawLine(new Vector3(transform.position.x + offsetX - rectW / 2f, transform.position.y + offsetY + rectH / 2f, 0),
                        new Vector3(transform.position.x + offsetX - rectW / 2f, transform.position.y + offsetY - rectH / 2f, 0),
                        Color.red, 1);
        Debug.DrawLine(new Vector3(transform.position.x + offsetX + rectW / 2f, transform.position.y + offsetY + rectH / 2f, 0),
                        new Vector3(transform.position.x + offsetX + rectW / 2f, transform.position.y + offsetY - rectH / 2f, 0),
                        Color.red, 1);
    }

}

/// <summary>
/// 角色类型
/// </summary>
public enum E_Role_Type
{
    Player,
    Enemy,
}

/// <summary>
/// 角色动作类型
/// </summary>
public enum E_Action_Type
{
    Idle,
    Move,
    Atk,
    Dead,
}
