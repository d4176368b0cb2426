/*
 * Lets the player write the current game into one of three slots. Each slot button shows a summary
 * of what it holds. Clicking a slot opens the save confirmation dialog with the slot number, and
 * once that dialog has closed the button's summary is redrawn so a new save shows up at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SavePanel : BasePanel
{
    public Button btnClose;
    public Button btnSave1;
    public Button btnSave2;
    public Button btnSave3;

    private SecondConfirmForSavePanel secondConfirmPanel;

    public override void Init()
    {
        ShowRecordSaveData(btnSave1, 1);
        ShowRecordSaveData(btnSave2, 2);
        ShowRecordSaveData(btnSave3, 3);

        btnClose.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            UIManager.Instance.HidePanel<SavePanel>();
        });

        btnSave1.onClick.AddListener(() =>
        {
            SaveDataLogic(btnSave1, 1);
        });

        btnSave2.onClick.AddListener(() =>
        {
            SaveDataLogic(btnSave2, 2);
        });

        btnSave3.onClick.AddListener(() =>
        {
            SaveDataLogic(btnSave3, 3);
        });
    }

    /// <summary>
    /// The prompt asks to overwrite when the slot already has data and asks to record otherwise, so
    /// slot 3 with data asks about overwriting save 3. The dialog also opens for empty slots,
    /// unlike the load side.
    /// </summary>
    public void SaveDataLogic(Button button, int index)
    {
        MusicManager.Instance.PlaySound("Click - Activate 5", false);

        secondConfirmPanel = UIManager.Instance.ShowPanel<SecondConfirmForSavePanel>(E_UILayer.Middle);
        Text txtStart = secondConfirmPanel.gameObject.GetComponentInChildren<Text>();
        if (GameDataManager.Instance.CheckPlayerDataExists("PlayerData" + index))
        {
            txtStart.text = "是否覆盖 存档" + index + " 中的内容？";
        }
        else
        {
            txtStart.text = "是否在 存档" + index + " 中进行记录？";
        }
        secondConfirmPanel.ProvideIndex(index);
        
        // The refresh runs whether the player confirmed or cancelled; a cancel just redraws the
        // unchanged summary.
        StartCoroutine(WaitSecondConfirmCoroutine<SecondConfirmForSavePanel>(button, index));
    }

    public void ShowRecordSaveData(Button button, int index)
    {
        Text txtPlayerData = button.transform.Find("txtSaveData").gameObject.GetComponent<Text>();

        if (GameDataManager.Instance.CheckPlayerDataExists("PlayerData" + index))
        {
            PlayerData pd = GameDataManager.Instance.playerDataDic[index];
            // Positions are truncated toward zero for display, so 5.9 shows as 5.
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

    // 等待界面消失
    private IEnumerator WaitSecondConfirmCoroutine<T>(Button button, int index) where T : BasePanel
    {
        yield return new WaitUntil(() => UIManager.Instance.GetPanel<T>() == null);
        ShowRecordSaveData(button, index);
    }
}
