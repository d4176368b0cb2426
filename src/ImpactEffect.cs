/*
 * Carries out the individual effects a skill has on its owner and targets. The constructor maps
 * each E_Impact_Type to a method, and SkillDeployer calls Execute for the types listed in a
 * skill's begin, hit and end phases. Every method reads the deployer's current skillData, so the
 * owner and attackTargets at call time decide who is affected, and results are pushed to the
 * FightPanel. Timed states such as the defend, dodge and perfect flags and the slow-down are set
 * at once and cleared by coroutines on the deployer after atkDurationTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ImpactEffect {

    /// <summary>
    /// Supplies skillData and hosts the timed coroutines, which run on it and stop if its object is
    /// deactivated.
    /// </summary>
    private SkillDeployer deployer;

    //字典映射：攻击行为与对应方法
    private Dictionary<E_Impact_Type,UnityAction> impactDic = new Dictionary<E_Impact_Type,UnityAction>();
    public ImpactEffect(SkillDeployer deployer)
    {
        this.deployer = deployer;

        // Every enum member is registered exactly once here, so Execute's error branch only sees
        // values outside the enum.
        impactDic.Add(E_Impact_Type.Cost_Mana, CostMana);
        impactDic.Add(E_Impact_Type.Get_Mana, GetMana);
        impactDic.Add(E_Impact_Type.Make_Damage, OnceDamage);
        impactDic.Add(E_Impact_Type.Get_SP, GetSP);
        impactDic.Add(E_Impact_Type.Defend, Defend);
        impactDic.Add(E_Impact_Type.Dodge, Dodge);
        impactDic.Add(E_Impact_Type.Max_Crit, MaxCrit);
        impactDic.Add(E_Impact_Type.Time_SlowDown, TimeSlowDown);
    }
    /// <summary>
    /// 攻击行为执行器
    /// </summary>
    public void Execute(E_Impact_Type type)
    {
        //调用前检查攻击行为有没有
        if (impactDic.ContainsKey(type))
        {
            impactDic[type].Invoke();
        }
        else
        {
            Debug.LogError($"没有对应{type.ToString()}的实现");
        }
    }
    //---------------------实现细节-------------------------
    /// <summary>
    /// 消耗蓝量
    /// </summary>
    public void CostMana()
    {
        // Mana is subtracted and then clamped to 0, and the log runs before the clamp: with 10
        // mana and a cost of 15 it logs -5 and stores 0.
        PlayerProperty playerProperty = deployer.skillData.owner.GetComponent<PlayerObject>().property as PlayerProperty;
        playerProperty.nowMana -= deployer.skillData.manaUse;
        Debug.Log($"当前蓝量：{playerProperty.nowMana}/{playerProperty.maxMana}");
        if(playerProperty.nowMana < 0)
        {
            playerProperty.nowMana= 0;
        }
        UIManager.Instance.GetPanel<FightPanel>().UpdatePlayerMP(playerProperty.nowMana, playerProperty.maxMana);
    }

    /// <summary>
    /// 获得蓝量
    /// </summary>
    public void GetMana()
    {
        PlayerProperty playerProperty = deployer.skillData.owner.GetComponent<PlayerObject>().property as PlayerProperty;
        // The gain scales with the number of targets: manaGet 5 with 3 targets adds 15, capped at
        // maxMana. With no targets it adds nothing.
        playerProperty.nowMana += deployer.skillData.manaGet * deployer.skillData.attackTargets.Count;
        if (playerProperty.nowMana > playerProperty.maxMana)
        {
            playerProperty.nowMana = playerProperty.maxMana;
        }
        UIManager.Instance.GetPanel<FightPanel>().UpdatePlayerMP(playerProperty.nowMana, playerProperty.maxMana);
    }

    /// <summary>
    /// 获得能量
    /// </summary>
    public void GetSP()
    {
        PlayerProperty playerProperty = deployer.skillData.owner.GetComponent<PlayerObject>().property as PlayerProperty;
        // A flat gain per call, capped at maxSP.
        playerProperty.nowSP += deployer.skillData.spGet;
        Debug.Log($"当前能量：{playerProperty.nowSP}/{playerProperty.maxSP}");
        if (playerProperty.nowSP > playerProperty.maxSP)
        {
            playerProperty.nowSP = playerProperty.maxSP;
        }
       UIManager.Instance.GetPanel<FightPanel>().UpdatePlayerSP(playerProperty.nowSP, playerProperty.maxSP);
    }


    /// <summary>
    /// 一次性造成伤害
    /// </summary>
    private void OnceDamage()
    {
        //初始伤害
        float damage = deployer.skillData.owner.GetComponent<PlayerObject>().property.atk * deployer.skillData.damageRatio / 100f;
        // Base damage is the owner's atk times damageRatio percent: atk 40 and ratio 150 give 60.
        // Each target takes the ceiling minus its def, but at least 1: def 25 gives 35 and def 70
        // gives 1.
        foreach (RoleObject enemy in deployer.skillData.attackTargets)
        {
            //受伤特效
            if (deployer.skillData.hurtType == (int)E_Attack_Hurt_Type.Red)
            {
                enemy.HitRed();
            }
            if (deployer.skillData.hurtType == (int)E_Attack_Hurt_Type.Camera_Shake)
            {
                enemy.Hit(0.3f);
            }
            MusicManager.Instance.PlaySound("Light Torch 1", false);

            //实际伤害
            int realDamage = Mathf.CeilToInt(damage) - enemy.property.def;
            if (realDamage <= 0)
            {
                realDamage = 1;
            }
            // HP is not clamped. It can go below 0, and any value at or below 0 calls Dead() after
            // the UI update.
            enemy.property.nowHP -= realDamage;

            //显示数字
            UIManager.Instance.GetPanel<FightPanel>().DamageNumber(enemy, realDamage);
            //更新HP UI
            if (enemy.roleType == E_Role_Type.Player)
            {
                // A target with the Player role updates the player HUD bars; every other target
                // updates its own enemy bar.
                UIManager.Instance.GetPanel<FightPanel>().UpdatePlayerHP(enemy.property.nowHP, enemy.property.maxHP);
            }
            else
            {
                UIManager.Instance.GetPanel<FightPanel>().UpdateEnemyHP(enemy);
            }

            if(enemy.property.nowHP <= 0)
            {
                enemy.Dead();
            }
            Debug.Log($"{enemy.property.nowHP}/{enemy.property.maxHP}");
        }   
    }

    /// <summary>
    /// 防御状态
    /// </summary>
    private void Defend()
    {
        // isPerfectDefend stays true for atkDurationTime scaled seconds.
        deployer.skillData.owner.GetComponent<PlayerObject>().isPerfectDefend = true;
        deployer.StartCoroutine(PerfectDefendCoroutine());
    }

    IEnumerator PerfectDefendCoroutine()
    {
        yield return new WaitForSeconds(deployer.skillData.atkDurationTime);
        deployer.skillData.owner.GetComponent<PlayerObject>().isPerfectDefend = false;   
    }

    /// <summary>
    /// 完美防御
    /// </summary>
    private void MaxCrit()
    {
        // Shows the "Defend" icon and sets activePerfectDefend for atkDurationTime.
        UIManager.Instance.GetPanel<FightPanel>().UpdatePerfect("Defend",deployer.skillData);
        deployer.skillData.owner.GetComponent<PlayerObject>().activePerfectDefend = true;
        deployer.StartCoroutine(MaxCritRecovery());
    }

    IEnumerator MaxCritRecovery()
    {
         yield return new WaitForSeconds(deployer.skillData.atkDurationTime);

        deployer.skillData.owner.GetComponent<PlayerObject>().activePerfectDefend = false;
    }

    /// <summary>
    /// 闪避或无敌
    /// </summary>
    private void Dodge()
    {
        deployer.skillData.owner.GetComponent<PlayerObject>().isPerfectDodge = true;
        deployer.StartCoroutine(PerfectDodgeCoroutine());
    }

    IEnumerator PerfectDodgeCoroutine()
    {
        yield return new WaitForSeconds(deployer.skillData.atkDurationTime);
        deployer.skillData.owner.GetComponent<PlayerObject>().isPerfectDodge = false;
    }

    /// <summary>
    /// 时间减缓
    /// </summary>
    public void TimeSlowDown()
    {
        // Shows the "Dodge" icon, sets activePerfectDodge and starts two coroutines: the slow-down
        // ramp and its timed recovery.
        UIManager.Instance.GetPanel<FightPanel>().UpdatePerfect("Dodge",deployer.skillData);
        deployer.skillData.owner.GetComponent<PlayerObject>().activePerfectDodge= true;
        deployer.StartCoroutine(SlowDownCoroutine());
        deployer.StartCoroutine(TimeSlowDownRecovery());
    }

    IEnumerator TimeSlowDownRecovery()
    {
        yield return new WaitForSeconds(deployer.skillData.atkDurationTime);
        // After the wait, it resets timeFactor and the slow-down flag on whatever list
        // attackTargets holds at that moment.
        foreach(var enemy in deployer.skillData.attackTargets)
        {
            (enemy as EnemyObject).timeFactor = 1;
            (enemy as EnemyObject).isTimeSlowDown = false;
        }
        deployer.skillData.owner.GetComponent<PlayerObject>().activePerfectDodge = false;
    }

    IEnumerator SlowDownCoroutine()
    {
        float t = 0;
        while(t < 1)
        {
            // Ramps timeFactor from 1 to 0.5 over 0.5 scaled seconds: at t = 0.5 it is 0.75.
            t += Time.deltaTime/0.5f;
            foreach (var enemy in deployer.skillData.attackTargets)
            {
                (enemy as EnemyObject).timeFactor = Mathf.Lerp(1, 0.5f, t);
                (enemy as EnemyObject).isTimeSlowDown = true;
            }
            yield return null;
        }
    }
}

/// <summary>
/// 技能攻击行为类型（技能表f_impact_Type中的编号从0开始）
/// </summary>
public enum E_Impact_Type
{
    /// <summary>
    /// Cost_Mana is 0 and Time_SlowDown is 7, so inserting or reordering members changes what
    /// stored numbers mean.
    /// </summary>
    Cost_Mana,
    Get_Mana,
    Make_Damage,
    Get_SP,
    Defend,
    Dodge,
    Max_Crit,
    Time_SlowDown,
}
