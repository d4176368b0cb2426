/*
 * Lets the player pick one of three save slots to load. Init labels each slot button from the
 * stored data and wires the buttons. A click on a filled slot opens the load confirmation dialog
 * and hands it the slot number, and that dialog performs the actual load.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadPanel : BasePanel
{
    public Button btnClose;
    public Button btnSave1;
    public Button btnSave2;
    public Button btnSave3;

    private SecondConfirmForLoadPanel secondConfirmPanel;

    public override void Init()
    {
        ShowRecordSaveData(btnSave1, 1);
        ShowRecordSaveData(btnSave2, 2);
        ShowRecordSaveData(btnSave3, 3);

        btnClose.onClick.AddListener(() =>
        {
            UIManager.Instance.HidePanel<LoadPanel>();
        });

        btnSave1.onClick.AddListener(() =>
        {
            LoadDataLogic(1);
        });

        btnSave2.onClick.AddListener(() =>
        {
            LoadDataLogic(2);
        });

        btnSave3.onClick.AddListener(() =>
        {
            LoadDataLogic(3);
        });
    }

    /// <summary>
    /// The existence check uses the string key "PlayerData" plus the slot number, so slot 2 checks
    /// PlayerData2. An empty slot ignores the click, with no sound and no dialog.
    /// </summary>
    public void LoadDataLogic(int index)
    {
        if (GameDataManager.Instance.CheckPlayerDataExists("PlayerData" + index))
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);

            secondConfirmPanel = UIManager.Instance.ShowPanel<SecondConfirmForLoadPanel>(E_UILayer.Middle);
            secondConfirmPanel.gameObject.GetComponentInChildren<Text>().text = "是否从 存档" + index + " 开始游玩？";
            secondConfirmPanel.ProvideIndex(index);
        }
    }

    public void ShowRecordSaveData(Button button, int index)
    {
        Text txtPlayerData = button.transform.Find("txtSaveData").gameObject.GetComponent<Text>();

        if (GameDataManager.Instance.CheckPlayerDataExists("PlayerData" + index))
        {
            PlayerData pd = GameDataManager.Instance.playerDataDic[index];
            // The casts truncate toward zero, so a saved position of (12.7, -3.4) is shown as (12,
            // -3).
            int x = (int)pd.playerPositionX;
            int y = (int)pd.playerPositionY;
            int n = pd.keyNum;

            txtPlayerData.text = "玩家位置为: (" + x + ", " + y + ")\n当前钥匙数量: (" + n + "/3)";
        }
        else
        {
            txtPlayerData.text = "暂无存档";
        }
    }
}
