/*
 * Map table row, loaded into GameDataManager.mapInfoDic keyed by f_id.
 */
using UnityEngine;

public class MapMainInfo
{
    public int f_id;
    public string f_source_map;
    public string f_door_info;
    public string f_chest_info;
    public string f_enemy_info;
    public string f_player_bornPos;
}
