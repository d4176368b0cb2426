/*
 * This confirmation dialog saves into the slot passed through ProvideIndex. Yes copies the live
 * player's state into that slot's PlayerData and then asks GameDataManager to persist the slot;
 * close and no simply hide the dialog.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.EventSystems.EventTrigger;

public class SecondConfirmForSavePanel : BasePanel
{
    public Button btnClose;
    public Button btnYes;
    public Button btnNo;

    public int index;

    public override void Init()
    {
        btnClose.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            UIManager.Instance.HidePanel<SecondConfirmForSavePanel>();
        });

        btnYes.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            // 记录当前玩家属性到 PlayerData类型的playerDataDic中，再由游戏数据方法保存
            RecordPlayerData(index);
            // Saving must come after RecordPlayerData, otherwise the slot would be written with
            // its previous contents.
            GameDataManager.Instance.SavePlayerData(index);
            UIManager.Instance.HidePanel<SecondConfirmForSavePanel>();
        });

        btnNo.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            UIManager.Instance.HidePanel<SecondConfirmForSavePanel>();
        });
    }

    public void ProvideIndex(int index)
    {
        this.index = index;
    }

    /// <summary>
    /// Reads from the static PlayerObject.player, so a player must exist in the scene, and the
    /// slot's entry must already be present in playerDataDic. The map is stored as the key
    /// MapManager returns for the current map, and InitMap receives that key again on load.
    /// </summary>
    private void RecordPlayerData(int index)
    {
        PlayerData data = GameDataManager.Instance.playerDataDic[index];
        data.playerPositionX = PlayerObject.player.transform.position.x;
        data.playerPositionY = PlayerObject.player.transform.position.y;

        data.saveMap = MapManager.Instance.GetMapKey(MapManager.Instance.currentMap);
        data.objectInteract = PlayerObject.player.objectHasBeenInteract;
        data.enemyHasDeadBeforeRefresh = PlayerObject.player.enemyHasDeadBeforeRefresh;

        data.nowHP = PlayerObject.player.property.nowHP;
        data.nowMP = (PlayerObject.player.property as PlayerProperty).nowMana;
        data.nowSP = (PlayerObject.player.property as PlayerProperty).nowSP;

        data.keyNum = PlayerObject.player.keyNum;
        data.canOnWall = PlayerObject.player.CanOnWall;
        data.canChangeClimbState = PlayerObject.player.canChangeClimbState;
    }
}
