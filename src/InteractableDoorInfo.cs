/*
 * Door table row, loaded into GameDataManager.doorInfoDic keyed by f_id.
 */
using UnityEngine;

public class InteractableDoorInfo
{
    public int f_id;
    public string f_source_path;
    public int f_inDoor_map;
    public int f_outDoor_map;
    public string f_outDoor_position;
    public string f_finalDoor;
}
