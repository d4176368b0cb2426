/*
 * Audio settings saved by GameDataManager.SaveMusicData. MusicManager applies them each time it
 * starts music or a sound.
 */
using UnityEngine;

public class MusicData
{
    public bool musicOpen = true;
    public bool soundOpen = true;
    public float musicValue = 0.5f;
    public float soundValue = 0.5f;
}
