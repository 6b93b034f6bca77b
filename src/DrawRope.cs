/*
 * Each frame while canDraw is set, stretches a sliced rope sprite from this object toward the hook
 * unit along the axis that dir names. The rope is drawn one sort order above the hook.
 */
using UnityEngine;
using DG.Tweening;

public class DrawRope : MonoBehaviour {

    public tk2dSlicedSprite rope;
    public tk2dSprite hook;
    public Unit hookUnit;
    public bool canDraw = false;
    public string dir;

    void Update()
    {
        if (canDraw)
        {
            rope.SortingOrder = hook.SortingOrder + 1;

            float dist = 0f;

            if (dir == "up" || dir == "down")
                dist = hookUnit.transform.position.y - transform.position.y;
            else
                dist = hookUnit.transform.position.x - transform.position.x;

            // Fixed offsets lengthen or shorten the rope per direction. For example, "right" with
            // the hook 300 units to the right gives a width of 420, and "down" with the hook 300
            // units below gives -390.
            if (dir == "right" || dir == "up")            
                dist += 120f;
            
            if (dir == "left")
                dist -= 120f;

            if (dir == "down")
                dist -= 90f;

            rope.dimensions = new Vector2(dist, rope.dimensions.y);
        }
    }
}
