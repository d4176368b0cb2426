/*
 * Init copies the stored music data into the toggles and sliders. Each control then applies its
 * change to MusicManager and writes it into GameDataManager's music data at once. The data is
 * persisted by SaveMusicData only when the close button is used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SettingPanel : BasePanel
{
    public Button btnClose;
    public Toggle togMusic;
    public Toggle togSound;
    public Slider sliderMusic;
    public Slider sliderSound;

    public override void Init()
    {
        // 从游戏数据中获取游戏状态
        MusicData musicData = GameDataManager.Instance.musicData;
        // The controls are filled before any listener is added, so these assignments fire no
        // handler and play no preview sound.
        togMusic.isOn = musicData.musicOpen;
        togSound.isOn = musicData.soundOpen;
        sliderMusic.value = musicData.musicValue;
        sliderSound.value = musicData.soundValue;

        // Shared by the two sound handlers to remember the last preview's source. A new preview
        // starts only when there is none or its object is inactive, so dragging the slider does
        // not stack one sound per change.
        AudioSource soundTest = null;

        btnClose.onClick.AddListener(() =>
        {
            MusicManager.Instance.PlaySound("Click - Activate 5", false);
            GameDataManager.Instance.SaveMusicData();
            UIManager.Instance.HidePanel<SettingPanel>();
        });

        togMusic.onValueChanged.AddListener((bool v) =>
        {
            MusicManager.Instance.SetBGMusicOpen(v);
            GameDataManager.Instance.musicData.musicOpen = v;
            Debug.Log(soundTest);
            if (soundTest != null)
                Debug.Log(soundTest.gameObject.activeSelf);
        });

        togSound.onValueChanged.AddListener((bool v) =>
        {
            if (soundTest == null || !soundTest.gameObject.activeSelf)
            {
                MusicManager.Instance.PlaySound("Open - Close Bag 4", false, false, (AudioSource res) =>
                {
                    soundTest = res;
                });
            }

            MusicManager.Instance.SetSoundOpen(v);
            GameDataManager.Instance.musicData.soundOpen = v;
        });

        sliderMusic.onValueChanged.AddListener((float v) =>
        {
            MusicManager.Instance.ChangeBGMusicValue(v);
            GameDataManager.Instance.musicData.musicValue = v;
        });

        sliderSound.onValueChanged.AddListener((float v) =>
        {
            if (soundTest == null || !soundTest.gameObject.activeSelf)
            {
                MusicManager.Instance.PlaySound("Open - Close Bag 4", false, false, (AudioSource res) =>
                {
                    soundTest = res;
                });
            }

            MusicManager.Instance.ChangeSoundValue(v);
            GameDataManager.Instance.musicData.soundValue = v;
        });
    }
}
