/*
 * Enemy table row loaded from EnemyInfo JSON into GameDataManager.enemyInfoDic. If two rows share
 * an f_id, that load throws.
 */
using UnityEngine;

public class EnemyInfo
{
    public int f_id;
    public string f_Source_path;
    public string f_position;
    public int f_ailogic;
    public string f_skillid;
    public string f_dropThing;
    public int f_hp;
    public int f_atk;
    public int f_def;
    public int f_exp;
    public int f_speed;
    public int f_break_value;
    public int f_stun_value;
}
