/*
 * Player skill table row, loaded into GameDataManager.skillInfoDic keyed by f_id. Columns such as
 * f_skill_range and f_impact_Type stay as strings, so any parsing is left to the code that uses
 * them.
 */
using UnityEngine;

public class SkillInfo
{
    public int f_id;
    public string f_name;
    public string f_description;
    public int f_damage;
    public int f_stun;
    public int f_breaking;
    public int f_mana;
    public int f_get_mana;
    public int f_power;
    public string f_skill_source;
    public int f_skill_type;
    public string f_skill_range;
    public float f_duration_Time;
    public float f_before_atk_Time;
    public float f_atk_duration;
    public float f_atkInterval;
    public string f_impact_Type;
    public int f_attack_Time_Type;
    public int f_hurt_Type;
}
