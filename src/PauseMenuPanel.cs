/*
 * Showing the pause menu freezes game time after a short delay, and hiding it restores normal
 * speed. Its buttons open the prompt, save, load and settings panels on the middle layer, return
 * to the main menu, or quit. For save, load and settings, player input is switched off while the
 * sub-panel is open, and a coroutine switches it back on once that panel is gone.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenuPanel : BasePanel
{
    public Button btnClose;
    public Button btnContinue;
    public Button btnBackPack;
    public Button btnSave;
    public Button btnLoad;
    public Button btnSetting;
    public Button btnToMainMenu;
    public Button btnExit;

    public override void Init()
    {
        btnClose.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            UIManager.Instance.HidePanel<PauseMenuPanel>();
        });

        btnContinue.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            UIManager.Instance.HidePanel<PauseMenuPanel>();
        });

        btnBackPack.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            UIManager.Instance.ShowPanel<PromptPanel>(E_UILayer.Middle);
        });

        btnSave.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            UIManager.Instance.ShowPanel<SavePanel>(E_UILayer.Middle);
            InputManager.Instance.StartOrCloseInputManager(false);
            StartCoroutine(InteractableRecoveryCoroutine<SavePanel>());
        });

        btnLoad.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            UIManager.Instance.ShowPanel<LoadPanel>(E_UILayer.Middle);
            InputManager.Instance.StartOrCloseInputManager(false);
            StartCoroutine(InteractableRecoveryCoroutine<LoadPanel>());
        });

        btnSetting.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            UIManager.Instance.ShowPanel<SettingPanel>(E_UILayer.Middle);
            InputManager.Instance.StartOrCloseInputManager(false);
            StartCoroutine(InteractableRecoveryCoroutine<SettingPanel>());
        });

        // Sound and the object pool are cleared before the asynchronous scene load. Once MainMenu
        // has loaded, the callback swaps the fight panel for the start panel and hides the fade
        // panel that covered the switch.
        btnToMainMenu.onClick.AddListener(() =>
        {
            UIManager.Instance.ShowPanel<FadePanel>(E_UILayer.System);
            UIManager.Instance.CleanPanel<PauseMenuPanel>();
            MusicManager.Instance.ClearSound();
            PoolMgr.Instance.ClearPool();
            
            // 主菜单 加载场景，隐藏战斗画面
            SceneMgr.Instance.LoadSceneAsyn("MainMenu", () =>
            {
                UIManager.Instance.HidePanel<FightPanel>(true);
                UIManager.Instance.HidePanel<FadePanel>(true);
                UIManager.Instance.ShowPanel<BeginPanel>(E_UILayer.Middle);
                UIManager.Instance.HidePanel<PauseMenuPanel>(true);
            });

        });

        btnExit.onClick.AddListener(() =>
        {
            Application.Quit();
        });
    }

    public void PausePanel()
    {
        Time.timeScale = 0;
    }

    /// <summary>
    /// The pause is deferred with Invoke, which counts scaled time, so the game keeps running for
    /// 0.2 s after the menu appears before Time.timeScale drops to 0.
    /// </summary>
    public override void ShowMe()
    {
        base.ShowMe();
        Invoke("PausePanel", 0.2f);
    }

    /// <summary>
    /// Resetting timeScale to 1 here resumes gameplay when the menu is hidden; a pause still
    /// pending from ShowMe is cancelled first.
    /// </summary>
    public override void HideMe(UnityEngine.Events.UnityAction callBack)
    {
        base.HideMe(callBack);
        CancelInvoke("PausePanel");
        Time.timeScale = 1;
    }

    /// <summary>
    /// WaitUntil is polled every frame regardless of timeScale, so it still completes while the
    /// game is paused. The coroutine runs on this panel, and Unity stops coroutines on inactive
    /// objects, so the pause menu must stay active until T is closed.
    /// </summary>
    private IEnumerator InteractableRecoveryCoroutine<T>() where T : BasePanel
    {
        yield return new WaitUntil(() => UIManager.Instance.GetPanel<T>() == null);
        InputManager.Instance.StartOrCloseInputManager(true);
    }
}
