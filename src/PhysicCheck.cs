/*
 * Probes ground, walls and ledge edges every frame with small circles against groundLayer and
 * exposes the results as public flags. Check combines the raw probes: wall contact counts as
 * on-wall while airborne and as wall-side while grounded, and an edge means exactly one edge probe
 * hits while grounded. OnDrawGizmosSelected draws each probe with the same offsets and radius for
 * tuning in the editor.
 */
using UnityEngine;

public class PhysicCheck : MonoBehaviour
{
    /// <summary>
    /// Shared radius for every probe; offsets are added to the object's position.
    /// </summary>
    public float checkRaduis;
    public LayerMask groundLayer;

    public bool isGround;

    [Header("墙壁检测")]
    public bool isOnWall;
    public bool isWallSide;
    public bool isLeftWall;
    public bool isRightWall;
    public Vector2 leftWallOffset;
    public Vector2 rightWallOffset;

    [Header("悬崖边缘检测")]
    public bool isEdge;
    public bool isLeftEdge;
    public bool isRightEdge;
    public Vector2 leftEdgeOffset;
    public Vector2 rightEdgeOffset;

    public bool isTest;
    public LayerMask testLayer;
    public Vector2 testOffset;
    public Vector2 testSize;

    private void Start() {
        
    }
    private void Update() {
        Check();   
    }

    public void Check()
    {
        //检查地面
        isGround = Physics2D.OverlapCircle(transform.position, checkRaduis, groundLayer);
        //墙壁检查
        isLeftWall = Physics2D.OverlapCircle((Vector2)transform.position + leftWallOffset, checkRaduis, groundLayer);
        isRightWall = Physics2D.OverlapCircle((Vector2)transform.position + rightWallOffset, checkRaduis, groundLayer);

        // With the same wall hits, isGround alone decides which of these two flags is set, so they
        // are never both true.
        isOnWall = (isLeftWall || isRightWall) && !isGround;
        isWallSide = (isLeftWall || isRightWall) && isGround;

        //悬崖边缘检测
        isLeftEdge = Physics2D.OverlapCircle((Vector2)transform.position + leftEdgeOffset, checkRaduis, groundLayer);
        isRightEdge = Physics2D.OverlapCircle((Vector2)transform.position + rightEdgeOffset, checkRaduis, groundLayer);

        // Acts as an exclusive or of the two edge probes. Left hit with right missed marks an
        // edge; both hitting is solid ground, and both missing is not an edge either.
        isEdge = ((!isLeftEdge && isRightEdge) || (isLeftEdge && !isRightEdge)) && isGround;

    }

    private void OnDrawGizmosSelected() {
        //检测地面的
        Gizmos.DrawWireSphere(transform.position, checkRaduis);
        //检测墙壁的
        Gizmos.DrawWireSphere((Vector2)transform.position + leftWallOffset, checkRaduis);
        Gizmos.DrawWireSphere((Vector2)transform.position + rightWallOffset, checkRaduis);
        //悬崖边缘的
        Gizmos.DrawWireSphere((Vector2)transform.position + leftEdgeOffset, checkRaduis);
        Gizmos.DrawWireSphere((Vector2)transform.position + rightEdgeOffset, checkRaduis);

        //测试区域
        Gizmos.DrawWireCube((Vector2)transform.position + testOffset, testSize);
    }

}
