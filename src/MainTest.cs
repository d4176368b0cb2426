/*
 * Entry behaviour for the start scene: on Start it shows the begin panel and plays the MainMenu
 * background music.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class MainTest : MonoBehaviour
{
    AudioSource source;

    AIInfo aiInfo;
    private void Awake()
    {

    }

    private void Start()
    {
        UIManager.Instance.ShowPanel<BeginPanel>(E_UILayer.Middle);
		MusicManager.Instance.PlayBGMusic("MainMenu");
    }

    private void Update()
    {
    }
}
