/*
 * Run-end panel with three buttons: load a save, return to the main menu, or quit. Returning to
 * the menu shows the fade panel and clears the pause panel, sounds and the object pool. It then
 * loads the MainMenu scene, and once it is loaded hides the fight, fade and pause panels and shows
 * the begin panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinalPanel : BasePanel
{
    public Text txtTitle;
    public Button btnLoad;
    public Button btnToMainMenu;
    public Button btnExit;

    public override void Init()
    {
        //继续游戏
        btnLoad.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            //打开存档面板
            UIManager.Instance.ShowPanel<LoadPanel>(E_UILayer.Middle);
        });
        //打开主菜单
        btnToMainMenu.onClick.AddListener(() =>
        {
            UIManager.Instance.ShowPanel<FadePanel>(E_UILayer.System);

            //清空面板
            UIManager.Instance.CleanPanel<PauseMenuPanel>();

            //清空声音
            MusicManager.Instance.ClearSound();
            //清空对象池
            PoolMgr.Instance.ClearPool();
            // The pool and sounds are cleared in the same click, before the asynchronous scene
            // load begins.
            SceneMgr.Instance.LoadSceneAsyn("MainMenu", () =>
            {
                UIManager.Instance.HidePanel<FightPanel>(true);
                
                UIManager.Instance.HidePanel<FadePanel>(true);
                UIManager.Instance.ShowPanel<BeginPanel>(E_UILayer.Middle);
                UIManager.Instance.HidePanel<PauseMenuPanel>(true);
            });
            
        });
        //退出游戏
        btnExit.onClick.AddListener(() =>
        {
            Application.Quit();
        });
    }
}
