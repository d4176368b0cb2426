/*
 * A chest interactable. Ids 104 and 105 are special items, a key and a skill book, that skip
 * reward parsing and change player state when used. Every other chest parses its reward string
 * into item id → percent chance and, when opened, rolls a single random value against each entry
 * to spawn pickups.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using UnityEngine;

public class InteractableChest : InteractableObject
{
    public int id;
    //动画组件
    public Animator animator;
    //物品奖池，存储所有物品的ID
    public Dictionary<int, float> rewardDic = new Dictionary<int, float>();


    protected override void Awake()
    {
        base.Awake();
        animator = GetComponent<Animator>();
        // Chests use priority 1 and doors priority 0.
        priority = 1; //指代三个交互对象的优先级
    }

    //宝箱的编码
    public void Init(InteractableChestInfo info)
    {
        id = info.f_id;
        if (id == 104)//钥匙
        {
            return;
        }
        else if (id == 105)//技能书
        {
            return;
        }

        // f_reward holds "itemId,percent" pairs split by ';', so "3,50;7,20" gives {3: 50, 7: 20};
        // each piece has to hold both values, and a repeated item id makes Add throw.
        foreach (string reward in info.f_reward.Split(';'))
        {
            string[] rewardInfo = reward.Split(',');
            rewardDic.Add(int.Parse(rewardInfo[0]), float.Parse(rewardInfo[1]));
        }
    }

    public void OnEnable()
    {
        // The key chest is made interactable again whenever it is enabled, which covers it being
        // reused from the pool.
        if (id == 104)
        {
            canInteractable = true;
            return;
        }
    }

    //特殊宝箱效果触发
    public override void InteractionImpact(PlayerObject player)
    {
        if (id == 104)
        {
            KeyNumEffect(player);
            return;
        }
        else if(id == 105)
        {
            SkillBookEffect(player);
            return;
        }

        animator.SetTrigger("interactableTrigger");
        MusicManager.Instance.PlaySound("Chest Open 1", false);

        //模拟宝箱掉落逻辑
        var rand = UnityEngine.Random.value;
        foreach (var value in rewardDic) //打开值类型的数据进行操作
        {
            if (rand <= value.Value / 100)
            {
                PickThingInfo pickThingInfo = GameDataManager.Instance.pickThingInfoDic[value.Key];
                GameObject obj = PoolMgr.Instance.GetObj(pickThingInfo.f_source_path);
                obj.transform.position = gameObject.transform.position + Vector3.up;
                obj.GetComponent<PickThingObject>().Init(pickThingInfo);
            }
        }

        // Saved later by the door's RecordPartPlayerData, so MapManager.InitChestInfo stops
        // spawning this chest.
        player.objectHasBeenInteract.Add(id); //存储本关卡已经交互的对象
    }

    public void KeyNumEffect(PlayerObject player)
    {
        player.keyNum++;
        MusicManager.Instance.PlaySound("Achievement - Trophy 1", false);
        // The item is pooled right away, so listeners get only its id.
        EventCenter.Instance.EventTrigger(E_EventType.E_Important_Interactable, id);
        PoolMgr.Instance.PushObj(this.gameObject);
    }

    //用这个方式解锁技能
    public void SkillBookEffect(PlayerObject player)
    {
        // The skill book turns on wall contact and climb-state switching for the player.
        player.CanOnWall = true; //解锁跳跃功能
        player.canChangeClimbState = true;
        MusicManager.Instance.PlaySound("Achievement - Trophy 3", false);
        EventCenter.Instance.EventTrigger(E_EventType.E_Important_Interactable, id);
        PoolMgr.Instance.PushObj(this.gameObject);
    }
}
