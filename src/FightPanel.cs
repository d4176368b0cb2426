/*
 * Drives the combat HUD. Player HP and MP and each enemy's HP use two images: the top bar jumps to
 * the new ratio at once, and a coroutine eases the middle bar to it within buffTime. That
 * coroutine restarts whenever a new update arrives. The MP bar is scaled to half fill.
 * Perfect-defend and dodge icons drain over the skill's attack duration. Damage numbers come from
 * the object pool, sit above the target in screen space and are returned after half a second. The
 * remaining helpers place HUD objects above world objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FightPanel : BasePanel
{
    //HP
    public Image imgHPTop;
    public Image imgHPMiddle;
    /// <summary>
    /// Each handle lets a new update stop only the previous easing it started; enemy bars share one
    /// handle.
    /// </summary>
    private Coroutine updateCoroutine;
    private Coroutine updateMPCoroutine;
    private Coroutine updateEnemyHPCoroutine;

    //MP
    public Image imgMPTop;
    public Image imgMPMiddle;

    //SP
    public Image imgSPTop;

    //是否开启技能
    public Image imgIsSkill;

    //完美防御
    public Image imgPerfectDefend;
    //闪避
    public Image imgPerfectDodge;
    /// <summary>
    /// Seconds the middle bar takes to catch up with the top bar.
    /// </summary>
    public float buffTime = 0.5f;
    private Coroutine perfectDefendCoroutine;
    private Coroutine perfectDodgeCoroutine;

    //伤害数字
    private Coroutine DamageValueCoroutine;
    /// <summary>
    /// Pooled damage number from the last call while it is still shown; set back to null once it
    /// has been returned.
    /// </summary>
    private GameObject tempDamageValue;

    protected override void Awake()
    {
        base.Awake();
        imgHPTop.fillAmount = 1;
        // MP images start at 0.5, which is the full-mana fill because UpdatePlayerMP scales by
        // half.
        imgMPMiddle.fillAmount = 0.5f;
        imgMPTop.fillAmount = 0.5f;
        imgSPTop.fillAmount = 0;
        imgIsSkill.gameObject.SetActive(false);
        imgPerfectDefend.gameObject.SetActive(false);
        imgPerfectDodge.gameObject.SetActive(false);
    }
    public override void Init()
    {

    }

    /// <summary>
    /// 更新主角HP状态
    /// </summary>
    /// <param name="nowHP"></param>
    /// <param name="maxHP"></param>
    public void UpdatePlayerHP(int nowHP,int maxHP)
    {
        // Fill is the plain ratio: 30 of 120 HP gives 0.25.
        imgHPTop.fillAmount = (float)nowHP/maxHP;
        //启动协程缓冲
        if (updateCoroutine != null) { StopCoroutine(updateCoroutine); }
        updateCoroutine = StartCoroutine(UpdateHpEffect(imgHPMiddle, imgHPTop));
    }

    /// <summary>
    /// 更新主角MP状态
    /// </summary>
    /// <param name="nowMP"></param>
    /// <param name="maxMP"></param>
    public void UpdatePlayerMP(int nowMP, int maxMP)
    {
        // At full mana the image is only half filled: 40 of 80 gives 0.5 * 40 / 80 = 0.25. The
        // float factor comes first, so the division is not integer division.
        imgMPTop.fillAmount = 0.5f * nowMP / maxMP;
        //启动协程缓冲
        if (updateMPCoroutine != null) { StopCoroutine(updateMPCoroutine); }
        updateMPCoroutine = StartCoroutine(UpdateHpEffect(imgMPMiddle, imgMPTop));
    }

    /// <summary>
    /// 更新主角SP状态
    /// </summary>
    /// <param name="nowSP"></param>
    /// <param name="maxSP"></param>
    public void UpdatePlayerSP(int nowSP, int maxSP)
    {
        // SP uses the whole image: 25 of 100 gives 0.25.
        imgSPTop.fillAmount = (float)nowSP / maxSP;
    }


    /// <summary>
    /// 更新完美闪避/防御图标状态
    /// </summary>
    public void UpdatePerfect(string perfectType,SkillProperty info)
    {
        // Only "Defend" and "Dodge" are handled, and any other string does nothing. Each type
        // restarts only its own icon timer.
        switch(perfectType)
        {
            case "Defend":
                if (perfectDefendCoroutine != null) { StopCoroutine(perfectDefendCoroutine); }
                perfectDefendCoroutine = StartCoroutine(UpdatePerfectDefend(info));
                break;
            case "Dodge":
                if (perfectDodgeCoroutine != null) { StopCoroutine(perfectDodgeCoroutine); }
                perfectDodgeCoroutine = StartCoroutine(UpdatePerfectDodge(info));
                break;
        }
    }


    public IEnumerator UpdatePerfectDefend(SkillProperty info)
    {
        imgPerfectDefend.gameObject.SetActive(true);
        imgPerfectDefend.fillAmount = 1;
        float t = 0;
        while( t < 1)
        {
            // t reaches 1 after info.atkDurationTime scaled seconds, so the icon drains in step
            // with the effect it shows and pauses when timeScale is 0.
            t += Time.deltaTime / info.atkDurationTime;
            imgPerfectDefend.fillAmount = Mathf.Lerp(1,0,t);
            yield return null;
        }
        imgPerfectDefend.gameObject.SetActive(false);
    }
    public IEnumerator UpdatePerfectDodge(SkillProperty info) {
        imgPerfectDodge.gameObject.SetActive(true);
        imgPerfectDodge.fillAmount = 1;
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / info.atkDurationTime;
            imgPerfectDodge.fillAmount = Mathf.Lerp(1, 0, t);
            yield return null;
        }
        imgPerfectDodge.gameObject.SetActive(false);
    }

    /// <summary>
    /// 更新敌人HP状态
    /// </summary>
    /// <param name="enemyObject"></param>
    public void UpdateEnemyHP(RoleObject enemyObject)
    {
        // The object must be an EnemyObject whose enemyHP has children named imgHPTop and
        // imgHPMiddle; those two images are found by name on every call.
        GameObject enemyHP = (enemyObject as EnemyObject).enemyHP;
        Image topImg = enemyHP.transform.Find("imgHPTop").GetComponent<Image>();
        Image middleImg = enemyHP.transform.Find("imgHPMiddle").GetComponent<Image>();
        topImg.fillAmount = (float)enemyObject.property.nowHP / enemyObject.property.maxHP;
        //启动协程缓冲
        if (updateEnemyHPCoroutine != null) { StopCoroutine(updateEnemyHPCoroutine); }
        updateEnemyHPCoroutine = StartCoroutine(UpdateHpEffect(middleImg, topImg));
    }

    /// <summary>
    /// 更新敌人HP状态UI
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="enemyObject"></param>
    public void UpdateEnemyHPPosition(GameObject obj, EnemyObject enemyObject)
    {
        // Moves the given UI object to the screen point one world unit above the enemy, as seen by
        // Camera.main.
        Vector3 screenpoint = Camera.main.WorldToScreenPoint(enemyObject.transform.position + Vector3.up * 1);
        obj.GetComponent<RectTransform>().position = screenpoint;
    }
    /// <summary>
    /// effectLength is the gap at the start, e.g. middle 0.8 and top 0.5 give 0.3. The middle bar
    /// then moves from top+0.3 to top over buffTime and follows the top bar if it changes
    /// meanwhile. A zero gap skips the loop, and the last line snaps the middle bar to the exact
    /// value.
    /// </summary>
    private IEnumerator UpdateHpEffect(Image middleBar, Image topBar)
    {
        // 计算平滑过渡的目标值
        float effectLength = middleBar.fillAmount - topBar.fillAmount;

        // 在 bufferTime 秒内平滑过渡到目标值
        float elapsedTime = 0f;
        while (elapsedTime < buffTime&&effectLength!=0)
        {
            elapsedTime += Time.deltaTime;
            middleBar.fillAmount = Mathf.Lerp(topBar.fillAmount+effectLength,topBar.fillAmount, elapsedTime/buffTime);
            yield return null;
        }
        middleBar.fillAmount = topBar.fillAmount; // 确保最终值与结束值相等
    }

    /// <summary>
    /// 更新允许技能UI
    /// </summary>
    /// <param name="isSkill"></param>
    public void UpdateIsSkill(bool isSkill)
    {
        imgIsSkill.gameObject.SetActive(isSkill);
    }

    /// <summary>
    /// 伤害数值实例化
    /// </summary>
    /// <param name="damageValue"></param>
    public void DamageNumber(RoleObject obj, int damageValue)
    {
        // Before a new number is shown, the one still on screen is returned to the pool. Several
        // hits in one frame therefore leave only the latest number visible.
        if (tempDamageValue != null) {
            PoolMgr.Instance.PushObj(tempDamageValue);
        }
        GameObject damageText = PoolMgr.Instance.GetObj("UI/Component/txtDamageNumber");
        // Parented to the UI bottom layer so its RectTransform position is set in screen space.
        damageText.transform.SetParent(UIManager.Instance.bottomLayer.transform);

        Vector3 screenpoint = Camera.main.WorldToScreenPoint(obj.transform.position + Vector3.up * 1);
        damageText.GetComponent<RectTransform>().position = screenpoint;
        damageText.GetComponentInChildren<Text>().text = damageValue.ToString();

        // Stopping the old coroutine keeps it from pushing the object already returned above a
        // second time.
        if (DamageValueCoroutine != null)
        {
            StopCoroutine(DamageValueCoroutine);
            DamageValueCoroutine = null;
        }
        DamageValueCoroutine = StartCoroutine(RestoreDamageNumber(damageText,
            (GameObject temp) =>
            {
                tempDamageValue = temp;//传入上一次伤害数字给函数，用于取出
            }));
    }

    /// <summary>
    /// 恢复创建的伤害数字（防止中途丢失）
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    IEnumerator RestoreDamageNumber(GameObject obj,UnityAction<GameObject> callback = null)
    {
        // The callback stores obj in tempDamageValue at once, so a later DamageNumber can return
        // it early. Otherwise it goes back to the pool after 0.5 scaled seconds and the field is
        // cleared.
        callback?.Invoke(obj);
        yield return new WaitForSeconds(0.5f);
        PoolMgr.Instance.PushObj(obj);
        //已放回对象池，下次显示时不再重复放回
        tempDamageValue = null;
    }

    /// <summary>
    /// Works like the enemy HP placement, but 1.5 units above the item.
    /// </summary>
    public void UpdateItemPosition(GameObject obj, InteractableObject item)
    {
        Vector3 screenpoint = Camera.main.WorldToScreenPoint(item.transform.position + Vector3.up * 1.5f);
        obj.GetComponent<RectTransform>().position = screenpoint;
    }
}
