/*
 * Base for interactables. When a Player-tagged collider enters, it takes an icon from the pool and
 * adds itself to the player's interactableObjectList; on exit it returns the icon and removes
 * itself. Interaction returns the icon, turns off canInteractable and calls the subclass's
 * InteractionImpact. While canInteractable is false both triggers do nothing, and a canRepeat
 * object is armed again when the player leaves.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

public abstract class InteractableObject : MonoBehaviour
{
    /// <summary>
    /// When false, triggers are ignored, so an object that was used shows no icon again.
    /// </summary>
    public bool canInteractable = true; //用于表示对象的生命周期，没有交互的对象会被摧毁

    //动态交互图标
    public GameObject interactableIcon;
    //是否可以反复交互
    public bool canRepeat;
    public bool isCollide;

    //交互对象的优先级
    public int priority;

    //出生地
    public Vector2 bornPos;
    //战斗UI的挂载对象，便于对于动态信息进行实时显示
    public FightPanel fightPanel;

    //触发交互效果
    public abstract void InteractionImpact(PlayerObject player);

    //拆分Awake函数，便于其他类继承
    protected virtual void Awake()
    {
    }

    private void Start()
    {
        fightPanel = UIManager.Instance.GetPanel<FightPanel>();
    }

    private void Update()
    {
        //交互对象图标实时更新UI
        if (isCollide == true)
        {
            // Moves the screen icon each frame to follow the object.
            fightPanel.UpdateItemPosition(interactableIcon, this); //假设有多个交互图标，如果用场景中的图标，那么其他图标此时会被销毁
        }
    }

    public virtual void Interaction(PlayerObject player)
    {
        isCollide = false;
        canInteractable = false;
        // The icon goes back to the pool before the subclass's effect runs.
        PoolMgr.Instance.PushObj(interactableIcon);
        InteractionImpact(player);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!canInteractable)//解决多对象重叠导致的交互图标重叠，【交互图标不会因为交互对象的摧毁而消失】
        {
            return;
        }


        //交互图片的状态与玩家对象是否检测到状态的交互对象接触有关
        if (other.CompareTag("Player"))
        {
            interactableIcon = PoolMgr.Instance.GetObj("UI/Component/imgInteractableIcon");
            interactableIcon.transform.SetParent(UIManager.Instance.bottomLayer.transform);
            fightPanel.UpdateItemPosition(interactableIcon, this);
            isCollide = true;

            //将当前对象加入检测碰撞盒中
            PlayerObject playerObject = other.gameObject.GetComponentInParent<PlayerObject>();
            playerObject.interactableObjectList.Add(this);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!canInteractable) //此状态是解决多重叠对象退出交互范围之后，图标关闭的bug
        {
            // A repeatable object is armed again only after the player leaves, so the next entry
            // brings the icon back.
            if (canRepeat)
            {
                canInteractable = true;
            }
            return;
        }

        if (other.CompareTag("Player"))
        {
            isCollide = false;
            PoolMgr.Instance.PushObj(interactableIcon);
            //将当前对象移出检测碰撞盒中
            PlayerObject playerObject = other.gameObject.GetComponentInParent<PlayerObject>();
            playerObject.interactableObjectList.Remove(this);
        }
    }
}
