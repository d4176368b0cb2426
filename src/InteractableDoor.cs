/*
 * A door interactable. Init either marks it as the final door or reads the indoor map, outdoor map
 * and outdoor position. Using the final door checks how many keys the player has. Using any other
 * door saves the player's interaction and kill lists, fades the screen, stops the follow camera,
 * and then in a real-time coroutine disables the indoor map, moves the player, enables the outdoor
 * map, rebinds the camera, hides the fade and destroys the door.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractableDoor : InteractableObject
{
    //此交互对象的ID
    public int id;
    //门的目的场景ID，包含室内与室外
    private int indoorMap;
    private int outdoorMap;

    [SerializeField] private Vector2 outdoorPos;

    //是否最终门
    public bool isFinalDoor;
    
    protected override void Awake()
    {
        base.Awake();
        priority = 0; //指代三个交互对象的优先级
    }

    //门的编码
    public void Init(InteractableDoorInfo info)
    {
        //isFinalDoor
        if (info.f_finalDoor == "finalDoor")
        {
            isFinalDoor = true;
            // A final door returns here, so its maps and position keep their default values.
            return;
        }

        indoorMap = info.f_inDoor_map;
        outdoorMap = info.f_outDoor_map;

        // f_outDoor_position holds "x,y", for example "12,-4".
        string[] pos = info.f_outDoor_position.Split(',');
        outdoorPos = new Vector2(float.Parse(pos[0]), float.Parse(pos[1]));
    }

    //触发条件不再有关键词控制，交互对象统一激活
    public override void InteractionImpact(PlayerObject player)
    {
        if(isFinalDoor)
        {
            FinalDoorLogic(player);
            return;
        }
        DoorChangeMap(player.gameObject);
    }


    //提供功能接口
    public void DoorChangeMap(GameObject obj)
    {
        // Has to run before the map switch, because EnableMap's chest and enemy spawns skip the
        // ids that are in currentPlayerData.
        RecordPartPlayerData();

        MusicManager.Instance.PlaySound("Door Open 1", false);

        UIManager.Instance.ShowPanel<FadePanel>(E_UILayer.Middle);

        //防止进入车门动画途中会被玩家强行调整视角，从而导致镜头位置更新
        CameraManager.Instance.StopCamera("FollowCamera");  
        
        //传送动画及部分逻辑，因为进入门动画只需要针对玩家即可
        //场景卸载
        //场景加载，更新摄像机锚点
        StartCoroutine(WaitRecovery(obj));
    }

    private IEnumerator WaitRecovery(GameObject obj) //理解协程的执行逻缉，小于Update函数更新速率
    {
        // Realtime waits ignore Time.timeScale, so the transition still moves on if time is
        // slowed.
        yield return new WaitForSecondsRealtime(1f);

        //场景卸载
        MapManager.Instance.DisableMap(indoorMap, gameObject);
        //场景加载，更新摄像机锚点
        obj.transform.position = outdoorPos;
        // An uncached map loads asynchronously, so its objects can show up after the waits below.
        MapManager.Instance.EnableMap(outdoorMap);

        //切换动画更平滑
        yield return new WaitForSecondsRealtime(0.5f);

        CameraManager.Instance.InitVirtualCamera("FollowCamera", obj);

        yield return new WaitForSecondsRealtime(0.5f);
        UIManager.Instance.HidePanel<FadePanel>(true);

        // The door removes itself last, after the move has finished.
        Destroy(gameObject);
    }

    //记录部分持久性的玩家数据
    private void RecordPartPlayerData()
    {
        PlayerData data = GameDataManager.Instance.currentPlayerData;

        //处理交互对象ID
        List<int> objectIDList = PlayerObject.player.objectHasBeenInteract;
        // Adds only ids that are not yet saved, so the saved lists hold no duplicates across trips
        // through doors.
        foreach (var objectID in objectIDList)
        {
            if (!data.objectInteract.Contains(objectID))
            {
                data.objectInteract.Add(objectID);
            }
        }

        //处理敌人ID
        List<int> enemyIDList = PlayerObject.player.enemyHasDeadBeforeRefresh;
        foreach (var enemyID in enemyIDList)
        {
            if (!data.enemyHasDeadBeforeRefresh.Contains(enemyID))
            {
                data.enemyHasDeadBeforeRefresh.Add(enemyID);
            }
        }
    }

    /// <summary>
    /// 最终门的逻辑
    /// </summary>
    /// <param name="player"></param>
    public void FinalDoorLogic(PlayerObject player)
    {
        // Three or more keys end the game and turn off input; fewer play a refusal sound and send
        // the current key count as an event.
        if (player.keyNum >= 3)//游戏通关，界面显示
        {
            FinalPanel panel = UIManager.Instance.ShowPanel<FinalPanel>(E_UILayer.Middle);
            InputManager.Instance.StartOrCloseInputManager(false);
            panel.txtTitle.text = "拿下！后面没活了";
            MusicManager.Instance.PlaySound("Achievement - Trophy 3", false);
        }
        else
        {
            MusicManager.Instance.PlaySound("Disable Sound 2", false);
            EventCenter.Instance.EventTrigger(E_EventType.E_Final_Door_Logic, player.keyNum);
        }
    }

}
