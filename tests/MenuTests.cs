// The menus, panels, saves and settings, driven by clicks and keys.
using System.IO;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Reads a save slot button's summary from its txtSaveData child.
    /// </summary>
    static string Summary(Button slot) => slot.transform.Find("txtSaveData").GetComponent<Text>().text;
    /// <summary>
    /// Path of a save file, persistentDataPath plus name and .json, the same place SaveData wrote
    /// Probe.json in the framework test.
    /// </summary>
    static string Saved(string file) => Path.Combine(Application.persistentDataPath, file + ".json");

    /// <summary>
    /// Start opens BeginPanel and plays the MainMenu clip.
    /// </summary>
    [Fact]
    public void StartShowsBeginPanelAndMenuMusic()
    {
        if (Play.Fresh(this)) return;
        Play.Start();
        Assert.NotNull(Play.Panel<BeginPanel>());
        Assert.Equal("MainMenu", Play.Music.clip.name);
        Assert.True(Play.Music.isPlaying);
        Play.NoErrors();
    }

    /// <summary>
    /// Clicking btnStart shows FadePanel, and 3.5 s later Map1001 and its game are fully built.
    /// </summary>
    [Fact]
    public void NewGameBuildsMap1001WithPlayerHudAndFollowCamera()
    {
        if (Play.Fresh(this)) return;
        Play.Start();
        Play.Click("btnStart");
        Assert.NotNull(Play.Panel<FadePanel>());
        Play.Run(3.5f);
        GameObject map = MapManager.Instance.currentMap;
        Assert.Equal("Map1001(Clone)", map.name);
        // Map1001 holds two doors, chests 101 and 105, and enemies 1 to 3. The player stands at x
        // 0 to two decimals and y 0 to one.
        Assert.Equal(2, Play.All<InteractableDoor>().Count());
        Assert.Equal(new[] { 101, 105 }, Play.All<InteractableChest>().Select(c => c.id).OrderBy(i => i));
        Assert.Equal(new[] { 1, 2, 3 }, Play.All<EnemyObject>().Select(e => e.id).OrderBy(i => i));
        PlayerObject player = PlayerObject.player;
        Assert.Equal(0, player.transform.position.x, 2);
        Assert.Equal(0, player.transform.position.y, 1);
        Assert.NotNull(Play.Panel<FightPanel>());
        Assert.NotNull(Play.Panel<InfoPanel>());
        Assert.Null(Play.Panel<BeginPanel>());
        Assert.Null(Play.Panel<FadePanel>());
        // The follow camera tracks the player and is confined by the map's CameraBoundary
        // composite collider, and time runs at normal speed.
        CinemachineVirtualCamera cam = Play.Camera;
        Assert.Equal("FollowCamera", cam.name);
        Assert.Same(player.transform, cam.Follow);
        Assert.Same(map.transform.Find("CameraBoundary").GetComponent<CompositeCollider2D>(), cam.GetComponent<CinemachineConfiner2D>().m_BoundingShape2D);
        Assert.Equal(1, Time.timeScale);
        Play.NoErrors();
    }

    /// <summary>
    /// A save file written before Start shows as a slot summary, and loading it through the confirm
    /// panel rebuilds the saved position, stats, abilities, chests and enemies.
    /// </summary>
    [Fact]
    public void LoadShowsSlotsAndRebuildsTheSavedGame()
    {
        if (Play.Fresh(this)) return;
        // Slot 2 is written directly: x 5.5 on map 1001, chest 101 in objectInteract and enemy 1
        // in enemyHasDeadBeforeRefresh.
        JsonManager.Instance.SaveData(new PlayerData
        {
            playerPositionX = 5.5f, saveMap = 1001, nowHP = 40, nowMP = 20, nowSP = 50, keyNum = 2,
            canOnWall = true, canChangeClimbState = true, objectInteract = { 101 }, enemyHasDeadBeforeRefresh = { 1 },
        }, "PlayerData2");
        Play.Start();
        Play.Click("btnContinue");
        LoadPanel load = Play.Panel<LoadPanel>();
        Assert.Equal("暂无存档", Summary(load.btnSave1));
        // x 5.5 shows as 5, cut to a whole number rather than rounded to 6, and keys show out of
        // 3.
        Assert.Equal("玩家位置为: (5, 0)\n当前钥匙数量: (2/3)", Summary(load.btnSave2));
        // An empty slot opens no confirm panel.
        Play.Click("btnSave1");
        Assert.Null(Play.Panel<SecondConfirmForLoadPanel>());
        // The confirm title names slot 2. Both btnNo and btnClose dismiss it and leave LoadPanel
        // open.
        Play.Click("btnSave2");
        Assert.Equal("是否从 存档2 开始游玩？", Play.Panel<SecondConfirmForLoadPanel>().txtTitle.text);
        Play.Click("btnNo");
        Assert.Null(Play.Panel<SecondConfirmForLoadPanel>());
        Play.Click("btnSave2");
        Play.Click("btnClose");
        Assert.Null(Play.Panel<SecondConfirmForLoadPanel>());
        Assert.NotNull(Play.Panel<LoadPanel>());

        // After btnYes and 3.5 s, the saved HP, MP, SP and keys are restored, and the HP bar fill
        // is 40 / 100 = 0.4.
        Play.Click("btnSave2");
        Play.Click("btnYes");
        Play.Run(3.5f);
        PlayerObject player = PlayerObject.player;
        Assert.Equal("Map1001(Clone)", MapManager.Instance.currentMap.name);
        Assert.Equal(5.5f, player.transform.position.x, 2);
        Assert.Equal((40, 20, 50, 2), (Play.Stats.nowHP, Play.Stats.nowMana, Play.Stats.nowSP, player.keyNum));
        Assert.True(player.CanOnWall && player.canChangeClimbState);
        // Chest 101 and enemy 1 stay absent, as listed in the save.
        Assert.Equal(new[] { 105 }, Play.All<InteractableChest>().Select(c => c.id));
        Assert.Equal(new[] { 2, 3 }, Play.All<EnemyObject>().Select(e => e.id).OrderBy(i => i));
        Assert.Equal(0.4f, Play.Panel<FightPanel>().imgHPTop.fillAmount, 3);
        Assert.Null(Play.Panel<LoadPanel>());
        Assert.Null(Play.Panel<BeginPanel>());
        Assert.Equal("FollowCamera", Play.Camera.name);
        Assert.Equal(1, Time.timeScale);
        Play.NoErrors();
    }

    /// <summary>
    /// Sound and music settings take effect while the panel is open, are written to MusicData.json
    /// only when it closes, and are read back on the next start.
    /// </summary>
    [Fact]
    public void SettingsApplyAtOnceAndTheNextStartReadsThemBack()
    {
        if (Play.Fresh(this)) return;
        Play.Start();
        Play.Click("btnSetting");
        // Each setter is asserted true before its effect on the music source is checked.
        Assert.True(Host.SetToggle("togMusic", false));
        Assert.True(Play.Music.mute);
        Assert.True(Host.SetSlider("sliderMusic", 0.2f));
        Assert.Equal(0.2f, Play.Music.volume, 3);
        Assert.True(Host.SetToggle("togSound", false));
        Assert.True(Host.SetSlider("sliderSound", 0.3f));
        Play.Run(0.05f);
        // The sound settings show on the source playing the Open - Close Bag 4 clip, which must be
        // muted at volume 0.3.
        AudioSource preview = Play.All<AudioSource>().Single(s => s.clip?.name == "Open - Close Bag 4");
        Assert.True(preview.mute);
        Assert.Equal(0.3f, preview.volume, 3);
        // MusicData.json must not exist until btnClose is clicked.
        Assert.False(File.Exists(Saved("MusicData")));
        Play.Click("btnClose");
        Assert.Null(Play.Panel<SettingPanel>());
        Assert.True(File.Exists(Saved("MusicData")));
        Play.NoErrors();
        Play.Restart(this, nameof(SettingsReadBack));
    }

    /// <summary>
    /// Run after a restart: the menu music must come back muted at 0.2, and the settings panel must
    /// show both toggles off and the sliders at 0.2 and 0.3.
    /// </summary>
    void SettingsReadBack()
    {
        Play.Start();
        Assert.True(Play.Music.mute);
        Assert.Equal(0.2f, Play.Music.volume, 3);
        Play.Click("btnSetting");
        SettingPanel settings = Play.Panel<SettingPanel>();
        Assert.False(settings.togMusic.isOn);
        Assert.False(settings.togSound.isOn);
        Assert.Equal(0.2f, settings.sliderMusic.value, 3);
        Assert.Equal(0.3f, settings.sliderSound.value, 3);
        Play.NoErrors();
    }

    /// <summary>
    /// btnPrompt opens PromptPanel, and btnClose must leave no PromptPanel object behind.
    /// </summary>
    [Fact]
    public void PromptPanelOpensAndCloses()
    {
        if (Play.Fresh(this)) return;
        Play.Start();
        Play.Click("btnPrompt");
        Assert.NotNull(Play.Panel<PromptPanel>());
        Play.Click("btnClose");
        Assert.Null(Play.Panel<PromptPanel>());
        Assert.Empty(Play.All<PromptPanel>());
        Play.NoErrors();
    }

    /// <summary>
    /// btnExit calls quit from each panel named in the data.
    /// </summary>
    [Theory]
    [InlineData("BeginPanel")]
    [InlineData("PauseMenuPanel")]
    [InlineData("FinalPanel")]
    public void ExitButtonsQuit(string panel)
    {
        if (Play.Fresh(this, panel)) return;
        // The final panel is reached by giving the player 3 keys and pressing F at x -6.
        if (panel == "BeginPanel") Play.Start();
        else if (panel == "PauseMenuPanel") { Play.NewGame(); Play.Press(KeyCode.Escape); }
        else { Play.NewGame().keyNum = 3; Play.Place(-6); Play.Press(KeyCode.F); }
        Assert.Contains(Host.Objects(), g => g.name == panel + "(Clone)");
        Assert.False(Host.QuitCalled);
        Play.Click("btnExit");
        Assert.True(Host.QuitCalled);
    }

    /// <summary>
    /// Escape pauses and resumes the game, and each button on the pause menu opens or closes the
    /// right panel.
    /// </summary>
    [Fact]
    public void PauseMenuStopsTimeAndItsButtonsWork()
    {
        if (Play.Fresh(this)) return;
        Play.NewGame();
        // Open, the pause menu sets timeScale to 0; a second Escape closes it and restores 1.
        Play.Press(KeyCode.Escape, 0.5f);
        Assert.NotNull(Play.Panel<PauseMenuPanel>());
        Assert.Equal(0, Time.timeScale);
        Play.Press(KeyCode.Escape);
        Assert.Null(Play.Panel<PauseMenuPanel>());
        Assert.Equal(1, Time.timeScale);
        // Two Escape presses in quick succession must still leave time running.
        Play.Press(KeyCode.Escape, 0.12f);
        Play.Press(KeyCode.Escape, 0.3f);
        Assert.Equal(1, Time.timeScale);

        // btnClose and btnContinue must each close the menu and restore time.
        foreach (string close in new[] { "btnClose", "btnContinue" })
        {
            Play.Press(KeyCode.Escape, 0.5f);
            Play.Click(close);
            Assert.Null(Play.Panel<PauseMenuPanel>());
            Assert.Equal(1, Time.timeScale);
        }

        // The backpack button opens PromptPanel over the pause menu, and closing it keeps the
        // pause menu.
        Play.Press(KeyCode.Escape, 0.5f);
        Play.Click("btnBackPack");
        Assert.NotNull(Play.Panel<PromptPanel>());
        Play.Click("btnClose");
        Assert.Null(Play.Panel<PromptPanel>());
        Assert.NotNull(Play.Panel<PauseMenuPanel>());

        // Save, Load and Setting each open their panel from the pause menu.
        Play.Click("btnSave");
        Assert.NotNull(Play.Panel<SavePanel>());
        Play.Click("btnClose");
        Play.Click("btnLoad");
        Assert.NotNull(Play.Panel<LoadPanel>());
        Play.Click("btnClose");
        Play.Click("btnSetting");
        Assert.NotNull(Play.Panel<SettingPanel>());
        // Escape with SettingPanel open must keep PauseMenuPanel; SettingPanel closes only through
        // its own button, and then Escape closes the pause menu.
        Play.Press(KeyCode.Escape);
        Assert.NotNull(Play.Panel<PauseMenuPanel>());
        Play.Click("btnClose");
        Assert.Null(Play.Panel<SettingPanel>());
        Play.Press(KeyCode.Escape);
        Assert.Null(Play.Panel<PauseMenuPanel>());

        // btnToMainMenu must, within 2 s, bring back BeginPanel and remove the HUD, the pause menu
        // and the player.
        Play.Press(KeyCode.Escape, 0.5f);
        Play.Click("btnToMainMenu");
        Play.Run(2);
        Assert.NotNull(Play.Panel<BeginPanel>());
        Assert.Null(Play.Panel<FightPanel>());
        Assert.Null(Play.Panel<PauseMenuPanel>());
        Assert.Empty(Play.All<PlayerObject>());
        Play.NoErrors();
    }

    /// <summary>
    /// Saving into a slot writes its file, refreshes its summary and asks to overwrite next time.
    /// </summary>
    [Fact]
    public void SaveWritesTheSlotAndRefreshesItsSummary()
    {
        if (Play.Fresh(this)) return;
        Play.NewGame();
        Play.Walk(KeyCode.D, 0.5f);
        Play.Press(KeyCode.Escape, 0.5f);
        Play.Click("btnSave");
        SavePanel save = Play.Panel<SavePanel>();
        // All three slots start empty.
        Assert.All(new[] { save.btnSave1, save.btnSave2, save.btnSave3 }, b => Assert.Equal("暂无存档", Summary(b)));
        Play.Click("btnSave1");
        // The confirm text names slot 1, and btnYes closes it and writes PlayerData1.json.
        Assert.Equal("是否在 存档1 中进行记录？", Play.Panel<SecondConfirmForSavePanel>().GetComponentInChildren<Text>().text);
        Play.Click("btnYes");
        Assert.Null(Play.Panel<SecondConfirmForSavePanel>());
        Assert.True(File.Exists(Saved("PlayerData1")));
        // The cast cuts toward zero as the summary does, so an x of 3.4 shows as 3. After half a
        // second of walking right it must be 2 to 4.
        int x = (int)PlayerObject.player.transform.position.x;
        Assert.InRange(x, 2, 4);
        // Slot 1 summary shows that x, y 0 and 0 of 3 keys; slot 2 stays empty.
        Assert.Equal("玩家位置为: (" + x + ", 0)\n当前钥匙数量: (0/3)", Summary(save.btnSave1));
        Assert.Equal("暂无存档", Summary(save.btnSave2));
        // A second click on the filled slot asks to overwrite it.
        Play.Click("btnSave1");
        Assert.Equal("是否覆盖 存档1 中的内容？", Play.Panel<SecondConfirmForSavePanel>().GetComponentInChildren<Text>().text);
        Play.NoErrors();
    }
}
