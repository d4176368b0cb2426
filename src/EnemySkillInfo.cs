/*
 * Enemy skill table row, loaded into GameDataManager.enemySkillInfoDic keyed by f_id. Duplicate
 * ids make the load throw.
 */
using UnityEngine;

public class EnemySkillInfo
{
    public int f_id;
    public string f_prefabpath;
    public int f_skillDeployType;
    public float f_durationTime;
    public float f_before_atk_Time;
    public float f_atk_duration;
    public float f_atkInterval;
    public string f_check_Range;
    public int f_hurt_Type;
    public float f_hurt_Time;
    public float f_knock_xSpeed;
    public float f_knock_yForce;
}
