/*
 * Player-side skill controller on the same object as PlayerObject. Awake creates SkillProperty ids
 * 1 to 12 and makes this object their owner. PrepareSkill reports whether a skill may start;
 * GenerateSkill takes its prefab from the pool, hands it the data and calls DeploySkill. After the
 * skill's durationTime the object goes back to the pool and the casting state is cleared. Only one
 * instance is tracked, so a new cast first returns the previous one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;

public class SkillManager : MonoBehaviour
{
    //技能数量
    int skillNum = 12;
    //技能容器
    public Dictionary<int, SkillProperty> skills = new Dictionary<int, SkillProperty>();
    //预留
    public SkillProperty skillTest;
    public GameObject skillObj;
    //技能对应对象
    public PlayerObject playerObject;

    private Coroutine skillCoroutine;
    private SkillProperty tempSkill;
    private void Awake()
    {
        playerObject = GetComponent<PlayerObject>();

        //初始化所有技能，加入管理器
        for (int i = 1; i <= skillNum; i++)
        {
            // skillTest is overwritten on each pass and ends up holding skill 12.
            skillTest = new SkillProperty(i);
            skills.Add(i, skillTest);
            InitSkill(skills[i]);
        }
    }

    /// <summary>
    /// 对应主角色行为对象添加技能所有者
    /// </summary>
    /// <param name="info"></param>
    public void InitSkill(SkillProperty info)
    {
        info.owner = this.gameObject;
    }

    public bool PrepareSkill(SkillProperty info)
    {
        // The cast is refused while a skill is still active.
        if (playerObject.isSkill)
        {
            print("释放技能中，无法释放！");
            return false;
        }
        float useMana = info.manaUse;
        PlayerProperty playerProperty = playerObject.property as PlayerProperty;
        // Equal mana is enough: 20 mana pays a cost of 20.
        if (playerProperty.nowMana < useMana)
        {
            print("蓝量不足，无法释放技能！");
            return false;
        }
        return true;
    }

    /// <summary>
    /// 创建技能
    /// </summary>
    /// <param name="info"></param>
    public void GenerateSkill(SkillProperty info)
    {
        //若有上次技能件，则清空
        if (tempSkill != null)
        {
            // skillObj still refers to the previous instance here, so that instance is returned
            // before being replaced.
            StoreSkillPrefab(tempSkill);
        }

        //初始化技能
        skillObj = PoolMgr.Instance.GetObj(info.prefabPath);

        print("释放技能" + info.id);
        SkillDeployer deployer = skillObj.GetComponent<SkillDeployer>();
        deployer.skillData = info;
        deployer.DeploySkill();

        //存储预制
        if (skillCoroutine != null)
        {
            // StoreSkillPrefab pushes whatever skillObj holds, so an old timer left running would
            // return the new skill early.
            StopCoroutine(skillCoroutine);
            skillCoroutine = null;
        }
        skillCoroutine = StartCoroutine(StoreSkillPrefabCoroutine(info,
            (SkillProperty temp) =>
            {
                tempSkill = temp;//传入上一次技能给函数，用于取出
            }));
    }

    public IEnumerator StoreSkillPrefabCoroutine(SkillProperty info, UnityAction<SkillProperty> callback = null)
    {
        // Setting tempSkill at once marks a live instance that the next GenerateSkill must return
        // first.
        callback?.Invoke(info);

        //时间段
        yield return new WaitForSeconds(info.durationTime);


        StoreSkillPrefab(info);
        //已放回对象池，下次创建技能时不再重复放回
        tempSkill = null;
    }


    /// <summary>
    /// 技能结束后放回对象池
    /// </summary>
    public void StoreSkillPrefab(SkillProperty info)
    {
        // Pushes the current skillObj whatever info is passed, then ends the casting state and
        // hides the skill icon.
        PoolMgr.Instance.PushObj(skillObj);

        //结束技能状态
        playerObject.isSkill = false;
        UIManager.Instance.GetPanel<FightPanel>().UpdateIsSkill(false);
    }
}
