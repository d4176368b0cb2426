/*
 * Animation-event helpers on a child animator: they change the parent Rigidbody2D's gravity and
 * clear the animator's attack, defend and knock-up flags.
 */
using UnityEngine;

public class GetParent : MonoBehaviour
{
    private Rigidbody2D rb;
    private Animator roleAnimator;

    private void Awake()
    {
        // Needs a parent that has a Rigidbody2D.
        rb = transform.parent.GetComponent<Rigidbody2D>();
        roleAnimator = GetComponent<Animator>();
    }

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    //用于调整
    public void ChangeGravityScale(int state)
    {
        // State 1 zeroes vertical speed and sets gravity to 0.3 for a slow drift; any other value
        // sets gravity back to 4.
        if (state == 1)
        {
            rb.velocity = new Vector2(rb.velocity.x, 0);
            rb.gravityScale = 0.3f;
        }
        else
        {
            rb.gravityScale = 4;
        }
    }

    //用于还原动画bool
    public void ChangeAttackState()
    {
        roleAnimator.SetBool("isAttack", false);
    }

    public void ChangeDefendState()
    {
        roleAnimator.SetBool("isDefend", false);
    }

    public void ChangeKnockUpState()
    {
        roleAnimator.SetBool("isKnockUp", false);
    }
}
