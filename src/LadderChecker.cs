using UnityEngine;

public class LadderChecker : MonoBehaviour
{

    bool ladderCheckerUp = false;
    bool ladderCheckerDown = false;

    /// <summary>
    /// The properties read these flags, so they reflect the last physics step, not the current
    /// frame.
    /// </summary>
    protected void FixedUpdate()
    {
        ladderCheckerUp = Physics2D.OverlapPoint(new Vector2(transform.position.x, transform.position.y) - new Vector2(0, .45f), LayerMask.GetMask("Ladder"));
        // The probes sit 0.1 apart. When neither hits, IsUp, IsMiddle and IsDown all return false.
        ladderCheckerDown = Physics2D.OverlapPoint(new Vector2(transform.position.x, transform.position.y) - new Vector2(0, .55f), LayerMask.GetMask("Ladder"));
    }

    // Ladder is on the bottom
    public bool IsUp
    {
        get
        {
            return !ladderCheckerUp && ladderCheckerDown;
        }
    }

    // Ladder is on the middle (player is on the very middle of the ladder)
    public bool IsMiddle
    {
        get
        {
            return ladderCheckerUp && ladderCheckerDown;
        }
    }

    // Ladder is on the top
    public bool IsDown
    {
        get
        {
            return ladderCheckerUp && !ladderCheckerDown;
        }
    }
}
