/*
 * Shows timed notices on the bottom UI layer for three event-center events: item pickups, a locked
 * final door and important interactions. Pickups are queued and drained by one coroutine, so items
 * picked up together appear one after another. Every notice is a pooled object that a timed
 * coroutine pushes back to the pool. Listeners are added in Awake and removed in OnDestroy with
 * the same method groups.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InfoPanel : BasePanel
{
    private Queue<PickThingObject> pickupQueue = new Queue<PickThingObject>();
    private float displayInterval = 0.2f; // 每个弹窗显示的间隔时间
    /// <summary>
    /// True while ProcessPickupQueue runs, which keeps a second drain from starting. Items that
    /// arrive meanwhile are only enqueued, and the running loop still picks them up because it
    /// re-checks Count on every pass.
    /// </summary>
    private bool isProcessing = false; // 是否正在处理队列

    protected override void Awake()
    {
        base.Awake();
        EventCenter.Instance.AddEventListener<PickThingObject>(E_EventType.E_Pick_Thing, PickThingPopUpLogic);
        EventCenter.Instance.AddEventListener<int>(E_EventType.E_Final_Door_Logic, FinalDoorShowPanel);
        EventCenter.Instance.AddEventListener<int>(E_EventType.E_Important_Interactable, InteractableShowLogic);
    }

    private void OnDestroy()
    {
        EventCenter.Instance.RemoveEventListener<PickThingObject>(E_EventType.E_Pick_Thing, PickThingPopUpLogic);
        EventCenter.Instance.RemoveEventListener<int>(E_EventType.E_Final_Door_Logic, FinalDoorShowPanel);
        EventCenter.Instance.RemoveEventListener<int>(E_EventType.E_Important_Interactable, InteractableShowLogic);
    }

    public override void Init()
    {

    }

    public void PickThingPopUpLogic(PickThingObject pickThingObject)
    {
        pickupQueue.Enqueue(pickThingObject); // 将物品加入队列
        if (!isProcessing)
        {
            StartCoroutine(ProcessPickupQueue()); // 开始处理队列
        }
    }

    /// <summary>
    /// Popups start 0.2 s apart and each is removed 1.5 s after it appears. For example, three
    /// pickups in one frame show at 0, 0.2 and 0.4 s and leave at 1.5, 1.7 and 1.9 s. Both waits
    /// use scaled time, so while Time.timeScale is 0 the popups freeze on screen.
    /// </summary>
    private System.Collections.IEnumerator ProcessPickupQueue()
    {
        isProcessing = true;

        while (pickupQueue.Count > 0)
        {
            PickThingObject nextItem = pickupQueue.Dequeue();
            GameObject pickupObj = PoolMgr.Instance.GetObj("UI/Component/imgPopUp");

            pickupObj.transform.SetParent(UIManager.Instance.bottomLayer.transform, false);
            SetupPopupUI(pickupObj, nextItem);
            StartCoroutine(RestorePopUp(pickupObj));

            yield return new WaitForSeconds(displayInterval); // 每个弹窗显示的间隔时间
        }

        isProcessing = false;
    }


    /// <summary>
    /// The prefab needs children named txtPopUp and imgObject, and the picked object needs a
    /// SpriteRenderer, or these lookups throw.
    /// </summary>
    private void SetupPopupUI(GameObject obj, PickThingObject data)
    {
        Text txt = obj.transform.Find("txtPopUp").GetComponent<Text>();
        Image img = obj.transform.Find("imgObject").GetComponent<Image>();
        txt.text = data.objName;
        img.sprite = data.GetComponent<SpriteRenderer>().sprite;
    }

    private System.Collections.IEnumerator RestorePopUp(GameObject obj)
    {
        yield return new WaitForSeconds(1.5f);
        PoolMgr.Instance.PushObj(obj);
    }

    /// <summary>
    /// Shows the key count out of 3, so keyNum 2 gives (2/3), and removes the notice after 3 s.
    /// </summary>
    public void FinalDoorShowPanel(int keyNum)
    {
        GameObject panelObj = PoolMgr.Instance.GetObj("UI/Component/imgFinalDoor");
        panelObj.transform.position = new Vector3(0, 0, 0);
        panelObj.transform.SetParent(UIManager.Instance.bottomLayer.transform, false);
        Text txt = panelObj.transform.Find("txtCurrentKeyNum").GetComponent<Text>();
        txt.text = "寻找三把钥匙吧。你的钥匙不足 (" + keyNum.ToString() + "/3)";
        StartCoroutine(RestoreFinalDoorPanel(panelObj, 3f));
    }

    private System.Collections.IEnumerator RestoreFinalDoorPanel(GameObject obj, float time)
    {
        yield return new WaitForSeconds(time);
        PoolMgr.Instance.PushObj(obj);
    }

    /// <summary>
    /// Both handled ids reuse the final-door prefab and change only its text and lifetime: 104
    /// shows the player's key count for 3 s, and 105 shows a skill message for 6 s. Any other id
    /// shows nothing.
    /// </summary>
    public void InteractableShowLogic(int id)
    {
        // 获得钥匙碰撞存档物或拾取物
        if (id == 104)
        {
            GameObject pickupObj = PoolMgr.Instance.GetObj("UI/Component/imgFinalDoor");
            pickupObj.transform.position = new Vector3(0, 0, 0);
            pickupObj.transform.SetParent(UIManager.Instance.bottomLayer.transform, false);
            Text txt = pickupObj.transform.Find("txtCurrentKeyNum").GetComponent<Text>();
            txt.text = "已获得钥匙 (" + PlayerObject.player.keyNum + "/3)";
            StartCoroutine(RestoreFinalDoorPanel(pickupObj, 3f));
        }
        else if (id == 105)
        {
            GameObject pickupObj = PoolMgr.Instance.GetObj("UI/Component/imgFinalDoor");
            pickupObj.transform.position = new Vector3(0, 0, 0);
            pickupObj.transform.SetParent(UIManager.Instance.bottomLayer.transform, false);
            Text txt = pickupObj.transform.Find("txtCurrentKeyNum").GetComponent<Text>();
            txt.text = "已习得技能 攀爬和墙跳。起跳后对墙可附在墙上。可通过 按E 选择开启或关闭能力";
            StartCoroutine(RestoreFinalDoorPanel(pickupObj, 6f));
        }
    }


}
