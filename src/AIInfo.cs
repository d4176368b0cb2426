/*
 * AI table row loaded from AIInfo JSON into GameDataManager.aiInfoDic, keyed by f_id.
 * f_atk_CDWaitTime is the one field read as a string.
 */
using UnityEngine;

public class AIInfo
{
    public int f_id;
    public float f_patrol_range_x;
    public float f_patrol_waitTime;
    public float f_move_range_x;
    public float f_move_range_y;
    public float f_move_waitTime;
    public float f_move_range_max_x;
    public float f_move_Distance_max_x;
    public float f_atk_range_x;
    public float f_atk_firstWaitTime;
    public string f_atk_CDWaitTime;
    public float f_back_waitTime;
}
