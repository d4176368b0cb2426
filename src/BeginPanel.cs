/*
 * Wires the main-menu buttons: each plays the click sound and opens a panel, except exit, which
 * quits. Starting a new game shows the fade panel, waits one real-time second, clears sounds and
 * the object pool, then loads the scene asynchronously. Once the scene is loaded it resets map and
 * player data and builds map 1001. It then opens the fight and info panels, spawns the player at
 * the map's birth position and gives it to the follow camera. Time is frozen last, and hiding the
 * fade panel starts its ramp back to normal speed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BeginPanel : BasePanel
{
    public Button btnStart;
    public Button btnContinue;
    public Button btnSetting;
    public Button btnPrompt;
    public Button btnExit;
    public override void Init()
    {
        //新游戏
        btnStart.onClick.AddListener(() =>
        {
            //按钮音效
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            StartCoroutine(WaitForNew());
            
        });

        //继续游戏
        btnContinue.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            //打开面板--存档查看
            UIManager.Instance.ShowPanel<LoadPanel>(E_UILayer.Middle);
        });

        //设置面板
        btnSetting.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            //打开面板--游戏设置
            UIManager.Instance.ShowPanel<SettingPanel>(E_UILayer.Middle);
        });
        
        //提示面板
        btnPrompt.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            //打开面板--提示
            UIManager.Instance.ShowPanel<PromptPanel>(E_UILayer.Middle);
        });

        //退出游戏
        btnExit.onClick.AddListener(() =>
        {
            Application.Quit();
        });
    }

    /// <summary>
    /// 等待黑屏
    /// </summary>
    IEnumerator WaitForNew()
    {
        UIManager.Instance.ShowPanel<FadePanel>(E_UILayer.System);
        // A realtime wait keeps the one-second delay independent of Time.timeScale.
        yield return new WaitForSecondsRealtime(1);
        LoadNewSceneAndData();
    }

    /// <summary>
    /// 创建新游戏
    /// </summary>
    public void LoadNewSceneAndData()
    {

        //清空声音
        MusicManager.Instance.ClearSound();
        //清空对象池
        PoolMgr.Instance.ClearPool();

        // The scene name and map id 1001 are fixed here, so every new game starts on the same
        // scene and map.
        SceneMgr.Instance.LoadSceneAsyn("TestScene", () =>
        {
            print("切换场景");
            UIManager.Instance.HidePanel<BeginPanel>(true);

            //清空地图管理器
            MapManager.Instance.MapDicClear();
            //清空当前游戏数据
            GameDataManager.Instance.currentPlayerData = new PlayerData();

            //初始化地图
            MapManager.Instance.InitMap(1001, () =>
            {
                //打开战斗面板
                if (UIManager.Instance.GetPanel<FightPanel>() == null)
                {
                    // GetPanel guards against showing a second copy of a panel that already
                    // exists.
                    UIManager.Instance.ShowPanel<FightPanel>(E_UILayer.Middle);
                }
                //打开信息面板
                if (UIManager.Instance.GetPanel<InfoPanel>() == null)
                {
                    UIManager.Instance.ShowPanel<InfoPanel>(E_UILayer.System);
                }

                //初始化主角色
                Debug.Log("加载关卡");
                MapMainInfo mapMainInfo = GameDataManager.Instance.mapInfoDic[1001];
                GameObject player = Instantiate(Resources.Load<GameObject>("Role/Player1"));

                // f_player_bornPos is read as "x,y": "3.5,-2" places the player at (3.5, -2).
                // float.Parse uses the current culture and throws on a malformed part.
                string[] posStr = mapMainInfo.f_player_bornPos.Split(',');
                player.transform.position = new Vector2(float.Parse(posStr[0]), float.Parse(posStr[1]));

                //更新虚拟相机，更新玩家，跟随对象
                CameraManager.Instance.InitVirtualCamera("FollowCamera", player);

                //暂停时间，等待黑幕隐藏后恢复
                Debug.Log("时间为0");
                // Time stays at 0 until FadePanel.HideMe, called just below, eases it back to 1
                // over one real-time second.
                Time.timeScale = 0;

                //隐藏黑幕
                UIManager.Instance.HidePanel<FadePanel>(true);
            });
        });
    }
}
