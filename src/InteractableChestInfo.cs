/*
 * Chest table row, loaded into GameDataManager.chestInfoDic keyed by f_id.
 */
using UnityEngine;

public class InteractableChestInfo
{
    public int f_id;
    public string f_source_path;
    public string f_position;
    public string f_reward;
}
