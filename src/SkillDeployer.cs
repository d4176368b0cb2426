/*
 * Base for skill objects that run a skill's timeline. StartSkill waits skillBeforeAtkTime seconds,
 * then ImpactProcess starts one of two coroutines chosen by attackTimeType. Both run the begin
 * impacts once, then every atkInterval recompute targets and apply the hit impacts until
 * atkDurationTime has passed, then run the end impacts. The multiple-hit version hits every target
 * on each tick, while the single-hit version hits each target only the first time it appears.
 * SafeDeactivate defers hiding the object while a coroutine runs, using the isRunning and
 * deactivationRequested flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 技能抽象基类
/// </summary>
public abstract class SkillDeployer : MonoBehaviour
{
    //技能数据
    public SkillProperty skillData;
    //攻击行为
    protected ImpactEffect impactEffect;

    //协程管理
    private Coroutine currentCoroutine;
    /// <summary>
    /// True from a coroutine's start until its finally block runs.
    /// </summary>
    private bool isRunning = false;
    private bool deactivationRequested = false;
    //攻击对象选择
    protected AttackSelector attackSelector = new AttackSelector();

    public abstract void DeploySkill();
    protected virtual void Awake()
    {
        // Subclasses that override Awake must call this, or impactEffect stays null.
        impactEffect = new ImpactEffect(this);
    }
    public void StartSkill()
    {
        // Invoke calls ImpactProcess by name after the delay, measured in scaled time.
        Invoke(nameof(ImpactProcess),skillData.skillBeforeAtkTime);
    }
    /// <summary>
    ///计算攻击目标列表
    /// </summary>
    public void CalculateTargets()
    {
        // Replaces the target list on every call; impacts read it from skillData.
        skillData.attackTargets = attackSelector.CheckAttackSelector(skillData, transform);
    }

    /// <summary>
    ///攻击目标执行技能攻击行为（执行时间触发）
    /// </summary>
    public void ImpactTargets(List<E_Impact_Type> impactType)
    {
        foreach (var type in impactType)
        {
            impactEffect.Execute(type);
        }
    }


    /// <summary>
    ///攻击流程控制（攻击持续时间与频率控制）
    /// </summary>
    public void ImpactProcess()
    {
        // Any other attackTimeType starts no coroutine.
        switch (skillData.attackTimeType)
        {
            case E_Attack_Time_Type.Single:
                currentCoroutine = StartCoroutine(RepeatButSingleTime());                
                break;
            case E_Attack_Time_Type.Mutiple:
                currentCoroutine = StartCoroutine(RepeatMultipleTime());
                break;
        }
    }
    /// <summary>
    /// 一个敌人可重复造成伤害
    /// </summary>
    /// <returns></returns>
    IEnumerator RepeatMultipleTime()
    {
        isRunning = true;
        try
        {
            //技能动作开始
            ImpactTargets(skillData.impactBegin);

            //检测攻击行为
            float atkTime = 0;
            // With atkDurationTime 1 and atkInterval 0.3, hits happen at 0, 0.3, 0.6 and 0.9, four
            // ticks, before the end impacts. atkInterval must be above 0 or atkTime never grows.
            while (atkTime < skillData.atkDurationTime)
            {
                //计算攻击目标
                CalculateTargets();
                //伤害
                ImpactTargets(skillData.impactHit);
                //间隔
                yield return new WaitForSeconds(skillData.atkInterval);
                atkTime += skillData.atkInterval;
            }
            //技能动作结束
            ImpactTargets(skillData.impactEnd);
        }
        finally
        {
            isRunning = false;
            // A SafeDeactivate call made while the skill was running takes effect here.
            if (deactivationRequested)
            {
                deactivationRequested = false;
                 gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// 一个敌人仅受伤一次
    /// </summary>
    /// <returns></returns>
    IEnumerator RepeatButSingleTime()
    {
        isRunning = true;
        try
        {
            //技能动作开始
            ImpactTargets(skillData.impactBegin);
            //检测攻击行为
            float atkTime = 0;

            // The set lasts for one run, so a target that leaves and re-enters range is not hit
            // again.
            HashSet<RoleObject> alreadyHitEnemy = new HashSet<RoleObject>();
            while (atkTime < skillData.atkDurationTime)
            {
                //计算攻击目标
                CalculateTargets();
                List<RoleObject> targets = skillData.attackTargets;
                foreach (var enemy in targets)
                {
                    if (!alreadyHitEnemy.Contains(enemy))
                    {
                        //伤害（只对这个新进入范围的敌人）
                        skillData.attackTargets = new List<RoleObject> { enemy };
                        ImpactTargets(skillData.impactHit);
                        alreadyHitEnemy.Add(enemy);
                    }
                }
                // Restores the full list so the end impacts and later readers see every target.
                skillData.attackTargets = targets;

                //间隔
                yield return new WaitForSeconds(skillData.atkInterval);
                atkTime += skillData.atkInterval;
            }
            //技能动作结束
            ImpactTargets(skillData.impactEnd);
        }
        finally
        {
            isRunning = false;
            if (deactivationRequested)
            {
                deactivationRequested = false;
                gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// 安全隐藏函数
    /// </summary>
    public void SafeDeactivate()
    {
        // While a coroutine runs, deactivation is only flagged; its finally block performs it.
        if (isRunning)
        {
            deactivationRequested = true;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
