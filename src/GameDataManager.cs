/*
 * Loads every data table and save slot once and shares them through a single instance. The static
 * field is initialized before Instance is first read, so all JSON loading happens at that point.
 * An exception there surfaces as a TypeInitializationException and leaves the class unusable.
 * Table lists become dictionaries keyed by their id field, and save slots sit in playerDataDic
 * under keys 1 to 3. MusicManager reads musicData when it starts audio, and the Save methods write
 * the in-memory objects back through JsonManager.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class GameDataManager
{
    public MusicData musicData;
    private static GameDataManager instance = new GameDataManager();
    public static GameDataManager Instance
    {
        get 
        {
            return instance;
        }
    }

    public PlayerData playerData;
    /// <summary>
    /// Save slots keyed 1 to 3, each loaded from the file named PlayerData plus its key.
    /// </summary>
    public Dictionary<int, PlayerData> playerDataDic = new Dictionary<int, PlayerData>();
    public PlayerData currentPlayerData;
    /// <summary>
    /// Kept as a list, so finding a role by id means searching it.
    /// </summary>
    public List<RoleInfo> roleInfoList;
    //Dictionaries所需数据
    public Dictionary<int, AIInfo> aiInfoDic = new Dictionary<int, AIInfo>();
    public Dictionary<int, EnemySkillInfo> enemySkillInfoDic = new Dictionary<int, EnemySkillInfo>();
    public Dictionary<int, PlayerLevelInfo> playerLevelInfoDic = new Dictionary<int, PlayerLevelInfo>();
    public Dictionary<int, EnemyInfo> enemyInfoDic = new Dictionary<int, EnemyInfo>();
    public Dictionary<int, InteractableDoorInfo> doorInfoDic = new Dictionary<int, InteractableDoorInfo>();
    public Dictionary<int, InteractableChestInfo> chestInfoDic = new Dictionary<int, InteractableChestInfo>();
    public Dictionary<int, PickThingInfo> pickThingInfoDic = new Dictionary<int, PickThingInfo>();
    public Dictionary<int, MapMainInfo> mapInfoDic = new Dictionary<int, MapMainInfo>();
    public Dictionary<int, SkillInfo> skillInfoDic = new Dictionary<int, SkillInfo>();
    private GameDataManager()
    {
        musicData = JsonManager.Instance.LoadData<MusicData>("MusicData", JsonType.LitJson);
        playerDataDic[1] = JsonManager.Instance.LoadData<PlayerData>("PlayerData1", JsonType.LitJson);
        playerDataDic[2] = JsonManager.Instance.LoadData<PlayerData>("PlayerData2", JsonType.LitJson);
        playerDataDic[3] = JsonManager.Instance.LoadData<PlayerData>("PlayerData3", JsonType.LitJson);
        roleInfoList = JsonManager.Instance.LoadData<List<RoleInfo>>("RoleInfo", JsonType.LitJson);

        //读取AIInfo.json用字典装好
        aiInfoDic = JsonManager.Instance
            .LoadData<List<AIInfo>>("AIInfo", JsonType.LitJson)
            .ToDictionary(value => value.f_id);
        // ToDictionary throws ArgumentException when two rows share a key, so every table needs
        // unique ids.
        enemySkillInfoDic = JsonManager.Instance
            .LoadData<List<EnemySkillInfo>>("EnemySkillInfo", JsonType.LitJson)
            .ToDictionary(value => value.f_id);

        // Keyed by f_level rather than an id, so for example playerLevelInfoDic[3] holds the row
        // for level 3.
        playerLevelInfoDic = JsonManager.Instance
            .LoadData<List<PlayerLevelInfo>>("PlayerLevelInfo", JsonType.LitJson)
            .ToDictionary(value => value.f_level);
        
        enemyInfoDic = JsonManager.Instance
            .LoadData<List<EnemyInfo>>("EnemyInfo", JsonType.LitJson)
            .ToDictionary(value => value.f_id);

        doorInfoDic = JsonManager.Instance
            .LoadData<List<InteractableDoorInfo>>("InteractableDoorInfo", JsonType.LitJson)
            .ToDictionary(value => value.f_id);
        chestInfoDic = JsonManager.Instance
            .LoadData<List<InteractableChestInfo>>("InteractableChestInfo", JsonType.LitJson)
            .ToDictionary(value => value.f_id);
        pickThingInfoDic = JsonManager.Instance
            .LoadData<List<PickThingInfo>>("PickThingInfo", JsonType.LitJson)
            .ToDictionary(value => value.f_id);
        mapInfoDic = JsonManager.Instance
            .LoadData<List<MapMainInfo>>("MapMainInfo", JsonType.LitJson)
            .ToDictionary(value => value.f_id);
        skillInfoDic = JsonManager.Instance
            .LoadData<List<SkillInfo>>("SkillInfo", JsonType.LitJson)
            .ToDictionary(value => value.f_id);

    }

    /// <summary>
    /// 存储音乐数据
    /// </summary>
    public void SaveMusicData()
    {
        // Saves whatever musicData holds at this moment. MusicManager's volume and mute methods do
        // not change it on their own.
        JsonManager.Instance.SaveData(musicData, "MusicData", JsonType.LitJson);
    }

    /// <summary>
    /// 存储玩家数据
    /// </summary>
    public void SavePlayerData(int index)
    {
        // index must be 1, 2 or 3, otherwise the lookup throws KeyNotFoundException. For example,
        // index 2 writes playerDataDic[2] to the file PlayerData2.
        JsonManager.Instance.SaveData(playerDataDic[index], "PlayerData" + index, JsonType.LitJson);
    }

    /// <summary>
    /// 判断玩家存档是否存在
    /// </summary>
    /// <param name="filename">文件名</param>
    /// <returns>存在或者不存在</returns>
    public bool CheckPlayerDataExists(string filename)
    {
        // filename is passed without an extension; for example, "PlayerData1" checks
        // persistentDataPath/PlayerData1.json.
        if(!File.Exists(Application.persistentDataPath + "/" + filename + ".json"))
        {
            return false;
        }
        return true;
    }
}
