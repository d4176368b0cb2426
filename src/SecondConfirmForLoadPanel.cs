/*
 * This confirmation dialog turns a save slot into a running game when the player answers yes. The
 * caller sets the slot with ProvideIndex before the player can answer. Yes hides the dialog's
 * visuals, shows a fade and waits one real-time second. It then loads the game scene, rebuilds the
 * saved map and spawns the player with the stored position, nowHP, mana, nowSP, keys and climbing
 * flags, and leaves the game at time scale 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.EventSystems.EventTrigger;

// 从主界面点加载时弹出，确认是否开始游戏
public class SecondConfirmForLoadPanel : BasePanel
{
    public Image img;
    public Image imgBound2;
    public Image imgBound;
    public Text txtTitle;

    public Button btnClose;
    public Button btnYes;
    public Button btnNo;

    public int index;

    public override void Init()
    {
        btnClose.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            UIManager.Instance.HidePanel<SecondConfirmForLoadPanel>();
        });

        btnYes.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);

            StartCoroutine(WaitForLoad());
        });

        btnNo.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            UIManager.Instance.HidePanel<SecondConfirmForLoadPanel>();
        });
    }

    public void ProvideIndex(int index)
    {
        this.index = index;
    }

    private IEnumerator WaitForLoad()
    {
        // Only the visuals are switched off; the panel object must stay active, because Unity
        // stops coroutines on an inactive object. WaitForSecondsRealtime lets the delay elapse
        // even when the load starts from the paused menu with timeScale 0.
        img.enabled = false;

        imgBound2.gameObject.SetActive(false);
        imgBound.gameObject.SetActive(false);
        txtTitle.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
        btnYes.gameObject.SetActive(false);
        btnNo.gameObject.SetActive(false);

        UIManager.Instance.ShowPanel<FadePanel>(E_UILayer.System);
       
        yield return new WaitForSecondsRealtime(1);
        LoadSceneAndData();
    }

    public void LoadSceneAndData()
    {
        UIManager.Instance.CleanPanel<SecondConfirmForLoadPanel>();
        MusicManager.Instance.ClearSound();
        PoolMgr.Instance.ClearPool();

        // 加载场景 TestScene，隐藏主菜单界面
        SceneMgr.Instance.LoadSceneAsyn("TestScene", () =>
        {
            UIManager.Instance.HidePanel<BeginPanel>();
            // The slot is read through the index stored by ProvideIndex, which relies on LoadPanel
            // opening this dialog only for slots that exist.
            MapManager.Instance.MapDicClear();
            // 加载存档属性
            PlayerData playerData = GameDataManager.Instance.playerDataDic[index];
            GameDataManager.Instance.currentPlayerData = playerData;
            // 在目标地点读档
            print("加载场景");
            // Everything below waits for InitMap's callback, so the player spawns only after the
            // saved map is built. The null checks avoid a second FightPanel or InfoPanel when one
            // already exists.
            MapManager.Instance.InitMap(playerData.saveMap, () =>
            {
                if (UIManager.Instance.GetPanel<FightPanel>() == null)
                {
                    UIManager.Instance.ShowPanel<FightPanel>(E_UILayer.Middle);
                }

                if (UIManager.Instance.GetPanel<InfoPanel>() == null)
                {
                    UIManager.Instance.ShowPanel<InfoPanel>(E_UILayer.System);
                }

                Debug.Log("加载关卡");

                // 设置玩家位置
                GameObject obj = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Role/Player1"));
                obj.transform.position = new Vector3(playerData.playerPositionX, playerData.playerPositionY, playerData.playerPositionZ);

                PlayerObject player = obj.GetComponent<PlayerObject>();
                // 玩家角色相关
                player.objectHasBeenInteract = playerData.objectInteract;
                player.enemyHasDeadBeforeRefresh = playerData.enemyHasDeadBeforeRefresh;
                // The casts require the player's property to be a PlayerProperty; otherwise as
                // yields null and the mana and SP assignments throw.
                player.property.nowHP = playerData.nowHP;
                (player.property as PlayerProperty).nowMana = playerData.nowMP;
                (player.property as PlayerProperty).nowSP = playerData.nowSP;

                // The three bars receive the restored values against their maximums, so the fight
                // panel matches the loaded save.
                UIManager.Instance.GetPanel<FightPanel>().UpdatePlayerHP(player.property.nowHP, player.property.maxHP);
                UIManager.Instance.GetPanel<FightPanel>().UpdatePlayerMP((player.property as PlayerProperty).nowMana, (player.property as PlayerProperty).maxMana);
                UIManager.Instance.GetPanel<FightPanel>().UpdatePlayerSP((player.property as PlayerProperty).nowSP, (player.property as PlayerProperty).maxSP);

                player.keyNum = playerData.keyNum;
                player.canChangeClimbState = playerData.canChangeClimbState;
                player.CanOnWall = playerData.canOnWall;

                // 摄像机跟随
                CameraManager.Instance.InitVirtualCamera("FollowCamera", obj);

                Debug.Log("时间为0");
                // The loaded game starts paused with timeScale 0. The fade and this dialog are
                // hidden only after everything else is in place.
                Time.timeScale = 0;

                UIManager.Instance.HidePanel<FadePanel>(true);
                UIManager.Instance.HidePanel<SecondConfirmForLoadPanel>();
            });
        });
    }

    private void LoadPlayerData()
    {

    }
}
