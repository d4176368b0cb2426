/*
 * Pickup table row, loaded into GameDataManager.pickThingInfoDic keyed by f_id.
 */
using UnityEngine;

public class PickThingInfo
{
    public int f_id;
    public string f_source_path;
    public string f_name;
    public int f_thing_Type;
    public int f_value;
}
