/*
 * Each physics step, tests whether a box the size of this object's BoxCollider2D overlaps any
 * collider on GroundMask, and stores the result in IsGrounded.
 */
using UnityEngine;

public class GroundChecker : MonoBehaviour
{
    private BoxCollider2D boxCollider;

    [field: SerializeField]
    public LayerMask GroundMask { get; set; }

    [field:SerializeField]
    public bool IsGrounded { get; private set; }

    public void Awake()
    {
        boxCollider = GetComponent<BoxCollider2D>();
    }

    public void FixedUpdate()
    {
        IsGrounded = Check();
    }

    private bool Check()
    {
        // The box is centred on the transform position with no rotation, not on the collider's
        // offset; any hit Collider2D converts to true, none to false.
        return Physics2D.OverlapBox(transform.position, boxCollider.size, 0, GroundMask);
    }
}
