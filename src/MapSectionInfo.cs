/*
 * Map section row whose public fields match its JSON columns.
 */
using UnityEngine;

public class MapSectionInfo
{
    public int f_id;
    public string f_enemy_info;
    public string f_range;
    public string f_thing_Info;
}
