/*
 * Player level row. GameDataManager keys these by f_level, not by an id.
 */
using UnityEngine;

public class PlayerLevelInfo
{
    public int f_level;
    public int f_hp;
    public int f_atk;
    public int f_def;
    public int f_exp_need;
    public int f_speed;
}
