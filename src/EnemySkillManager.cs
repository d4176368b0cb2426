/*
 * Stores an enemy's skill definitions by id and keeps one pooled skill object active at a time.
 * GenerateSkill returns the previous object to the pool if its timer has not yet done so, then
 * fetches and deploys the new one. It then restarts a timer coroutine that sets tempSkill at once
 * and pushes skillObj back after f_durationTime. A non-null tempSkill marks that skillObj is still
 * out of the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EnemySkillManager : MonoBehaviour
{
    public Dictionary<int, EnemySkillInfo> enemySkillDic = new Dictionary<int, EnemySkillInfo>();

    public EnemySkillInfo tempSkill;
    public GameObject skillObj;
    private Coroutine skillCoroutine;

    public void Init(EnemySkillInfo info)
    {
        // Dictionary.Add throws ArgumentException if the same f_id is registered twice.
        enemySkillDic.Add(info.f_id, info);
    }

    public bool PrepareSkill()
    {
        return true;
    }

    public void GenerateSkill(EnemySkillInfo info)
    {
        //启动上一个技能的消亡
        if (tempSkill != null)
        {
            StoreSkillPrefab(tempSkill);
        }

        //创建技能
        skillObj = PoolMgr.Instance.GetObj(info.f_prefabpath);
        print("释放技能" + info.f_id);
        print("hello");
        EnemySkillDeployer skillDeployer = skillObj.GetComponent<EnemySkillDeployer>();
        skillDeployer.Init(info, this.gameObject);
        skillDeployer.DeploySkill();

        // The old timer must stop here, or it would later push the newly created skillObj early,
        // since StoreSkillPrefab pushes whatever skillObj currently holds.
        if (skillCoroutine != null)
        {
            StopCoroutine(skillCoroutine);
            skillCoroutine=null;
        }
        skillCoroutine = StartCoroutine(StoreSkillPrefabCoroutine(info, (EnemySkillInfo temp) => { this.tempSkill = temp; }));
    }

    public IEnumerator StoreSkillPrefabCoroutine(EnemySkillInfo info, UnityAction<EnemySkillInfo> callback = null)
    {
        callback?.Invoke(info);
        yield return new WaitForSeconds(info.f_durationTime);
        StoreSkillPrefab(info);
        //已放回对象池，下次创建技能时不再重复放回
        tempSkill = null;
    }

    public void StoreSkillPrefab(EnemySkillInfo info)
    {
        PoolMgr.Instance.PushObj(skillObj);
    }
}
