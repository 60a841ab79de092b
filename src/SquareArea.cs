/*
 * Defines an axis-aligned square of side size in the plane chosen by view. It ignores transform
 * scale in the random-point, containment and gizmo code.
 */
using UnityEngine;

public class SquareArea : Area
{
    public View2D view;
    public float size = 1f;

    public override Vector3 GetRandomPosition()
    {
        // The unit-square sample is scaled by half of size, measured from the centre.
        Vector2 random = RandomEx.insideUnitSquare * size / 2;
        return this.transform.position + random.ToVector3(view);
    }

    public override bool IsPointInsideArea(Vector3 point)
    {
        // Uses the same 1e-06 padding as RectangleArea, so points lying on the flat plane can pass
        // Contains.
        Bounds areaBounds = new Bounds(this.transform.position, ((new Vector2(size, size)).ToVector3(view) + new Vector3(1e-06f, 1e-06f, 1e-06f)));
        return areaBounds.Contains(point);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(this.transform.position, (new Vector2(size, size)).ToVector3(view));
    }
}
