/*
 * Holds the instantiated maps by id. EnableMap reactivates a cached map or has InitMap load one
 * asynchronously. Either way, doors, chests and enemies are then spawned from the map row's
 * strings, each through its own async load, and every spawned object is tracked in
 * mapInteractObject. DisableMap destroys the tracked objects, except the one passed in, and
 * deactivates the current map. Chests and enemies whose ids are already in the saved player data
 * are not spawned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class MapManager : BaseManager<MapManager>
{
    public GameObject currentMap;

    private Dictionary<int, GameObject> mapDic = new Dictionary<int, GameObject>();
    private List<GameObject> mapInteractObject = new List<GameObject>();

    /// <summary>
    /// The private constructor means outside code reaches the manager only through Instance.
    /// </summary>
    private MapManager()
    {
    }

    /// <summary>
    /// 主角位置初始化，场景中交互对象的初始化
    /// </summary>
    /// <param name="id"></param>
    public void InitMap(int id)
    {
        MapMainInfo info = GameDataManager.Instance.mapInfoDic[id];
        //1.资源异步加载地图
        //2.主角位置初始化
        // 我可以给加载地图增加一个回调函数，在加载完地图之后，加载主角
        ResMgr.Instance.LoadAsync<GameObject>(info.f_source_map, (obj) =>
        {
            Debug.Log("Hello:" + obj);
            Object.Instantiate(obj);
            GameObject player = Object.Instantiate(Resources.Load<GameObject>("Role/Player1"));

            //设置主角位置
            string[] pos = info.f_player_bornPos.Split(',');
            player.transform.position = new Vector2(float.Parse(pos[0]), float.Parse(pos[1]));
        });
    }

    public void InitMap(int id, UnityAction callback)
    {
        MapMainInfo info = GameDataManager.Instance.mapInfoDic[id];
        //1.资源异步加载地图
        //2.主角位置初始化
        // 我可以给加载地图增加一个回调函数，在加载完地图之后，加载主角
        ResMgr.Instance.LoadAsync<GameObject>(info.f_source_map, (obj) =>
        {
            Debug.Log("Hello:" + obj);
            // currentMap is only set once the async load completes.
            currentMap = Object.Instantiate(obj); //加载地图

            //1.保存键值对，方便当前激活的地图进行缓存
            if (!mapDic.ContainsKey(id))
            {
                // The cache key is the row's f_id.
                mapDic.Add(info.f_id, currentMap);
            }

            //2.依据地图信息完成交互脚本的加载
            InitDoorInfo(info);
            InitChestInfo(info);
            InitEnemyInfo(info);

            // The callback runs once the spawn loads have been requested, but those loads are
            // async, so the objects may not exist yet.
            callback?.Invoke();
        });
    }

    public void EnableMap(int id, UnityAction callback = null)
    {
        if (!mapDic.ContainsKey(id))
        {
            InitMap(id, callback);
            return;
        }

        currentMap = mapDic[id]; //目前想到的监测方法
        currentMap.SetActive(true);

        MapMainInfo info = GameDataManager.Instance.mapInfoDic[id];
        InitDoorInfo(info);
        InitChestInfo(info);
        InitEnemyInfo(info);
        callback?.Invoke();
    }

    /// <summary>
    /// 地图中生成交互对象的管理
    /// </summary>
    /// <param name="id"></param>
    public void DisableMap(int id, GameObject userObject)
    {
        // Does nothing if no map has been loaded yet.
        if (currentMap != null)
        {
            //第一，在交互对象存储列表中先释放交互对象，发生场景转换的玩家除外
            foreach (GameObject item in mapInteractObject)
            {
                // The kept object is the door that is running its transition coroutine.
                if (item != userObject)
                {
                    Object.Destroy(item);
                }
            }

            // Clearing here means the next map's spawns are the only ones tracked.
            mapInteractObject.Clear();
            currentMap.SetActive(false); //从地图中剔除
        }
    }

    //当前存储的地图是否包含这个场景【为了节省多次地图对象销毁与重生的成本】
    public int GetMapKey(GameObject obj)
    {
        foreach (KeyValuePair<int, GameObject> kvp in mapDic)
        {
            if (kvp.Value == obj)
            {
                return kvp.Key;
            }
        }

        // Throws if the object is not one of the cached maps.
        throw new System.ArgumentException("Value not found in dictionary.");
    }


    public void MapDicClear()
    {
        mapDic.Clear();
    }

    private void InitDoorInfo(MapMainInfo info)
    {
        // Entries are split by ';' and each holds "doorId,x,y", so "2,10.5,-3;" spawns door 2 at
        // (10.5, -3) and skips the empty entry at the end.
        string[] items = info.f_door_info.Split(";");
        for (int i = 0; i < items.Length; i++)
        {
            // Declared inside the loop, so each load callback captures its own array and door, not
            // the last iteration's.
            string[] doorInfo;
            InteractableDoorInfo door;
            if (!string.IsNullOrEmpty(items[i]))
            {
                doorInfo = items[i].Split(",");
                door = GameDataManager.Instance.doorInfoDic[int.Parse(doorInfo[0])];

                ResMgr.Instance.LoadAsync<GameObject>(door.f_source_path, (obj) =>
                {
                    GameObject Door = Object.Instantiate(obj);
                    mapInteractObject.Add(Door);
                    Door.transform.position = new Vector2(float.Parse(doorInfo[1]), float.Parse(doorInfo[2]));

                    Door.GetComponent<InteractableDoor>().Init(door);
                });
            }
        }
    }

    private void InitChestInfo(MapMainInfo info)
    {
        // Chest ids are comma separated, and each chest's position comes from its own table row.
        string[] items = info.f_chest_info.Split(",");
        for (int i = 0; i < items.Length; i++)
        {
            string chestInfo = items[i];
            InteractableChestInfo chest;
            if (!string.IsNullOrEmpty(items[i]))
            {
                if (!GameDataManager.Instance.currentPlayerData.objectInteract.Contains(int.Parse(chestInfo)))
                {
                    chest = GameDataManager.Instance.chestInfoDic[int.Parse(chestInfo)];

                    ResMgr.Instance.LoadAsync<GameObject>(chest.f_source_path, (obj) =>
                    {
                        GameObject Chest = Object.Instantiate(obj);
                        mapInteractObject.Add(Chest);
                        string[] pos = chest.f_position.Split(",");
                        Chest.transform.position = new Vector2(float.Parse(pos[0]), float.Parse(pos[1]));

                        Chest.GetComponent<InteractableChest>().Init(chest);
                    });
                }
            }
        }
    }

    private void InitEnemyInfo(MapMainInfo info)
    {
        // Enemy ids are comma separated; each callback captures its own id string and passes it to
        // InitProperty, which reads the table row again.
        string[] items = info.f_enemy_info.Split(",");
        for (int i = 0; i < items.Length; i++)
        {
            string id = items[i];
            EnemyInfo enemyInfo;
            if (!string.IsNullOrEmpty(id))
            {
                if (!GameDataManager.Instance.currentPlayerData.enemyHasDeadBeforeRefresh.Contains(int.Parse(id)))
                {
                    enemyInfo = GameDataManager.Instance.enemyInfoDic[int.Parse(id)];

                    ResMgr.Instance.LoadAsync<GameObject>(enemyInfo.f_Source_path, (obj) =>
                    {
                        GameObject Enemy = Object.Instantiate(obj);
                        mapInteractObject.Add(Enemy);
                        string[] pos = enemyInfo.f_position.Split(",");
                        Enemy.transform.position = new Vector2(float.Parse(pos[0]), float.Parse(pos[1]));

                        Enemy.GetComponent<EnemyObject>().InitProperty(int.Parse(id));
                    });
                }
            }
        }
    }
}
