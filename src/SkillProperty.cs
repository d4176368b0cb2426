/*
 * Builds a runtime skill record from the table row for an id. It copies values and timings and
 * parses the effect string into three lists keyed by when each effect fires. owner and
 * attackTargets are not taken from the table; attackTargets starts empty and owner stays null
 * until a caller sets it. AttackSelector reads selectorType, checkRange and owner from this record
 * to find targets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SkillProperty
{
    // 技能基础信息
    public int id;
    public string name;

    public int damageRatio;
    public int stunValue;
    public int breakingValue;
    public int manaUse;
    public int manaGet;
    public int spGet;

    public string[] impactTotal;

    public List<E_Impact_Type> impactBegin = new List<E_Impact_Type>();
    public List<E_Impact_Type> impactHit = new List<E_Impact_Type>();
    public List<E_Impact_Type> impactEnd = new List<E_Impact_Type>();

    // 技能攻击的目标
    public List<RoleObject> attackTargets = new List<RoleObject>();

    // 技能效果时间信息
    public float durationTime;
    public float skillBeforeAtkTime;
    public float atkDurationTime;
    public float atkInterval;

    // 技能的owner
    public GameObject owner;

    public string prefabPath;

    // 技能范围检测器类型信息
    public E_Skill_Selector_Type selectorType;
    public string checkRange;

    // 技能的评判方式
    public E_Attack_Time_Type attackTimeType;
    public int hurtType;

    // 技能计数器
    public bool timerActivate = false;

    public SkillProperty(int infoID)
    {
        // An unknown id throws KeyNotFoundException from the indexer. A null entry logs an error
        // and leaves every field at its default.
        SkillInfo info = GameDataManager.Instance.skillInfoDic[infoID];
        if (info == null)
        {
            Debug.LogError("技能表为空，id：" + infoID);
            return;
        }
        
        id = info.f_id;
        name = info.f_name;

        damageRatio = info.f_damage;
        stunValue = info.f_stun;
        breakingValue = info.f_breaking;
        manaUse = info.f_mana;
        manaGet = info.f_get_mana;
        spGet = info.f_power;

        prefabPath = info.f_skill_source;

        // Cast without a range check: 0, 1 and 2 map to Line, Circle and Sector, and other values
        // reach CheckAttackSelector's throwing default.
        selectorType = (E_Skill_Selector_Type)info.f_skill_type;
        checkRange = info.f_skill_range;

        durationTime = info.f_duration_Time;
        skillBeforeAtkTime = info.f_before_atk_Time;
        atkDurationTime = info.f_atk_duration;
        atkInterval = info.f_atkInterval;

        // f_impact_Type is a semicolon-separated list of type,timing pairs. For example, "3,1;5,2"
        // puts type 3 in impactBegin and type 5 in impactHit.
        impactTotal = info.f_impact_Type.Split(';');

        foreach (var item in impactTotal)
        {
            // Empty segments, such as one after a trailing semicolon, are skipped; a pair without
            // a comma throws IndexOutOfRangeException.
            if(!string.IsNullOrEmpty(item))
            {
                int impactType = int.Parse(item.Split(",")[0]);
                E_Impact_Type type = (E_Impact_Type)impactType;

                int timing = int.Parse(item.Split(",")[1]);
                // Timing 1 fires at the start, 2 on hit and 3 at the end; any other timing drops
                // the effect silently.
                switch (timing)
                {
                    case 1:
                        impactBegin.Add(type);
                        break;
                    case 2:
                        impactHit.Add(type);
                        break;
                    case 3:
                        impactEnd.Add(type);
                        break;
                }
            }
        }

        attackTimeType = (E_Attack_Time_Type)info.f_attack_Time_Type;
        hurtType = info.f_hurt_Type;

        timerActivate = false;

    }
}

/// <summary>
/// 技能判定方式（技能表f_attack_Time_Type）：同一目标只受伤一次 / 可重复受伤
/// </summary>
public enum E_Attack_Time_Type
{
    /// <summary>
    /// Single is 0 and Mutiple is 1, matching the integers cast from f_attack_Time_Type.
    /// </summary>
    Single,
    Mutiple,
}

/// <summary>
/// 受击表现（技能表f_hurt_Type）
/// </summary>
public enum E_Attack_Hurt_Type
{
    Red,
    Camera_Shake,
}
