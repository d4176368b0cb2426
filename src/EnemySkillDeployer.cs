/*
 * Runs an enemy's melee attack on a pooled skill object. Init copies the skill data and owner, and
 * DeploySkill starts a coroutine only for deploy type 1. The coroutine shows a pooled warning icon
 * during the wind-up. It then probes a rectangle every interval for the attack duration and
 * damages the first living non-enemy role it finds, at most once per cast. isRunning and
 * deactivationRequested let SafeDeactivate put off hiding the object until the coroutine finishes.
 */
using System;
using System.Collections;
using UnityEngine;

public class EnemySkillDeployer : MonoBehaviour
{
    public EnemySkillInfo skillInfo;
    public GameObject owner;
    /// <summary>
    /// Copied from f_skillDeployType in Init; only the value 1 leads to any action.
    /// </summary>
    public int skillDeployerType;

    private bool isRunning;
    private bool deactivationRequested;

    public void Init(EnemySkillInfo info, GameObject owner)
    {
        skillInfo = info;
        this.owner = owner;
        skillDeployerType = info.f_skillDeployType;
    }

    public void DeploySkill()
    {
        switch (skillDeployerType)
        {
            case 1:
                MeleeDeploy();
                break;
            // Other deploy types do nothing, so no coroutine starts and isRunning stays false.
            default:
                break;
        }
    }
    
    public void MeleeDeploy()
    {
        StartCoroutine(RepeatButSingleTime());
    }

    private IEnumerator RepeatButSingleTime()
    {
        isRunning = true;
        try
        {
            float atkTime = 0;
            // Keeps damage to one hit per cast even though the range is probed repeatedly.
            bool alreadyHitPlayer = false;
            GameObject warningObj = PoolMgr.Instance.GetObj("Enemy/WarningIcon");
            // The icon sits one unit above the owner and goes back to the pool after
            // f_before_atk_Time seconds.
            warningObj.transform.position = owner.transform.position + Vector3.up;
            yield return new WaitForSeconds(skillInfo.f_before_atk_Time);
            PoolMgr.Instance.PushObj(warningObj);
            // atkTime advances by one interval after each wait. For example, a duration of 0.5
            // with an interval of 0.2 probes at about 0, 0.2 and 0.4 seconds after the wind-up.
            while (atkTime < skillInfo.f_atk_duration)
            {
                PlayerObject player = RectangleCheckRange();
                if (player != null && !alreadyHitPlayer)
                {
                    OnceDamage(player);
                    alreadyHitPlayer = true;
                }
                yield return new WaitForSeconds(skillInfo.f_atkInterval);
                atkTime += skillInfo.f_atkInterval;
            }
        }
        finally
        {
            // Runs once the loop completes, so a deactivation requested mid-attack happens only
            // after the last probe.
            isRunning = false;
            if (deactivationRequested)
            {
                deactivationRequested = false;
                this.gameObject.SetActive(false);
            }
        }

        
    }

    public PlayerObject RectangleCheckRange()
    {
        // Uses the same offsetX,offsetY,width,height layout as the player's rectangle check, with
        // x mirrored when the owner's sprite is flipped.
        string[] rangeData = skillInfo.f_check_Range.Split(',');

        float offsetX = float.Parse(rangeData[0]) * (owner.GetComponentInChildren<SpriteRenderer>().flipX ? -1 : 1);
        float offsetY = float.Parse(rangeData[1]);
        float rectW = float.Parse(rangeData[2]);
        float rectH = float.Parse(rangeData[3]);

        //拥有者的坐标+偏移量
        Vector2 center = new Vector2(owner.transform.position.x + this.transform.position.x + offsetX, owner.transform.position.y + this.transform.position.y +offsetY);
        //范围大小
        Vector2 size = new Vector2(rectW, rectH);

        //检测范围内的碰撞体
        Collider2D[] objectsInRange = Physics2D.OverlapBoxAll(center, size, 0);
        DebugDraw(center, rectW, rectH);
        //遍历碰撞到的物体
        foreach (var obj in objectsInRange)
        {
            if (CheckLegalTarget(obj))
            {
                Debug.Log(obj.name);
                // Returns on the first legal collider, so one target at most is taken per probe.
                // GetComponent can return null here if the parent has a RoleObject but no
                // PlayerObject, and the caller checks for that.
                return obj.transform.parent.GetComponent<PlayerObject>();
            }
        }

        return null;
    }

    /// <summary>
    /// Same tests as AttackSelector.CheckLegalTarget, except that Enemy roles are rejected, so any
    /// living role of another type passes.
    /// </summary>
    public bool CheckLegalTarget(Collider2D obj)
    {
        //当父对象还是空时
        if (obj.transform.parent == null)
        {
            return false;
        }
        RoleObject playerObject = obj.transform.parent.GetComponent<RoleObject>();
        //当父物体Script为空时
        if (playerObject == null)
        {
            return false;
        }
        //没死
        if(playerObject.isDead)
        {
            return false;
        }
        //不是自己
        if(playerObject.roleType == E_Role_Type.Enemy)
        {
            return false;
        }

        return true;
    }

    public void DebugDraw(Vector2 center, float rectW, float rectH)
    {
        Debug.DrawLine(new Vector3(center.x - rectW / 2, center.y + rectH / 2, 0), new Vector3(center.x + rectW / 2, center.y + rectH / 2, 0), Color.red, 1f); //左上到右上
        Debug.DrawLine(new Vector3(center.x - rectW / 2, center.y - rectH / 2, 0), new Vector3(center.x + rectW / 2, center.y - rectH / 2, 0), Color.red, 1f); //左下到右下
        Debug.DrawLine(new Vector3(center.x - rectW / 2, center.y + rectH / 2, 0), new Vector3(center.x - rectW / 2, center.y - rectH / 2, 0), Color.red, 1f); //左上到左下
        Debug.DrawLine(new Vector3(center.x + rectW / 2, center.y + rectH / 2, 0), new Vector3(center.x + rectW / 2, center.y - rectH / 2, 0), Color.red, 1f); //右上到右下
    }

    private void OnceDamage(PlayerObject playerObj)
    {
        // A perfect defend or dodge plays its effect and skips every later step: reaction, hit
        // effect, sound and HP change. Defend is checked first when both flags are set.
        if(playerObj.isPerfectDefend)
        {
            playerObj.PerfectDefendEffect();
            return;
        }
        if(playerObj.isPerfectDodge)
        {
            playerObj.PerfectDodgeEffect();
            return;
        }

        //受击表现
        switch (skillInfo.f_hurt_Type)
        {
            case 1:
                playerObj.HitRed();
                break;
            case 2:
                playerObj.Hit(skillInfo.f_hurt_Time);
                break;
            case 3:
                // The knockback x speed points away from the enemy: positive when the player is at
                // or to the right of the owner, negative otherwise.
                playerObj.KnockBack(
                    skillInfo.f_knock_xSpeed * ((playerObj.transform.position.x >= owner.transform.position.x) ? 1 : -1),
                    skillInfo.f_knock_yForce);
                break;
        }

        GameObject hitEff = PoolMgr.Instance.GetObj("Effect/PlayerHitEff");
        hitEff.transform.position = playerObj.transform.position + Vector3.up * 0.75f;
        hitEff.GetComponent<ParticleSystem>().Play();

        MusicManager.Instance.PlaySound("Sword Impact Hit 2", false, false);

        // Damage is attack minus defence, raised to at least 1. For example, atk 10 against def 12
        // still deals 1.
        int damage = owner.GetComponent<EnemyObject>().property.atk - playerObj.property.def;
        if (damage <= 0)
        {
            damage = 1;
        }
        playerObj.property.nowHP -= damage;

        //播放伤害动画
        UIManager.Instance.GetPanel<FightPanel>().DamageNumber(playerObj, damage);
        //玩家UI改变
        UIManager.Instance.GetPanel<FightPanel>().UpdatePlayerHP(playerObj.property.nowHP, playerObj.property.maxHP);
        //判断人物是否死亡
        if (playerObj.property.nowHP <= 0)
        {
            // nowHP is not clamped, so it can drop below zero before Dead is called.
            playerObj.Dead();
        }
    }

    /// <summary>
    /// Stands in for a direct SetActive(false). Deactivating a GameObject stops its coroutines, so
    /// while one runs the request is deferred to its finally block.
    /// </summary>
    public void SafeDeactivate()
    {
        if(isRunning)
        {
            deactivationRequested = true;
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
