/*
 * A zone that registers itself with MusicManager on Awake; when the player leaves it, the exit
 * direction is used to pick between the left and right tracks.
 */
using UnityEngine;

public class MusicTrigger : MonoBehaviour
{
    public Collider2D coll;
    public string musicOnLeft;
    public string musicOnRight;

    void Awake()
    {
        coll = GetComponent<Collider2D>();

        MusicManager.Instance.InitMusicTrigger(this);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
        }
    }

    //触发动态BGM调度
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // The unit vector from the zone's centre to the player: leaving on the right gives a
            // positive x.
            Vector2 dir = (collision.transform.position - coll.bounds.center).normalized;

            MusicManager.Instance.SwapMusic(musicOnLeft, musicOnRight, dir);
        }
    }
}
