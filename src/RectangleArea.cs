/*
 * Defines a width by height rectangle in the plane chosen by view. When followScale is set, it is
 * stretched by the transform's lossy scale. The random-point, containment and gizmo code all build
 * the same size in the same way.
 */
using UnityEngine;

public class RectangleArea : Area
{
    public View2D view;
    public bool followScale;
	public float width = 1f;
	public float height = 1f;

    public override Vector3 GetRandomPosition()
    {
        Vector3 scale = Vector3.one;

        if (followScale)
        {
            scale = this.transform.lossyScale;
        }

        // Each axis ranges over half the size on either side of the centre. With followScale, the
        // x scale always multiplies width and the y scale always multiplies height, whatever view
        // is.
        Vector2 random = new Vector2(Random.Range(-width / 2f, width / 2f) * scale.x, Random.Range(-height / 2f, height / 2f) * scale.y);
        return this.transform.position + random.ToVector3(view);
    }

    public override bool IsPointInsideArea(Vector3 point)
    {
        Vector3 scale = Vector3.one;

        if (followScale)
        {
            scale = this.transform.lossyScale;
        }

        // Bounds takes the full size, centred on the position. The 1e-06 added on every axis gives
        // the flat axis a small thickness, so Contains can accept points lying on the plane. For
        // example, width 4 at scale 1 accepts offsets up to about ±2 along the width.
        Bounds areaBounds = new Bounds(this.transform.position, ((new Vector2(width * scale.x, height * scale.y)).ToVector3(view) + new Vector3(1e-06f, 1e-06f, 1e-06f)));

        return areaBounds.Contains(point);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;

        Vector3 scale = Vector3.one;

        if (followScale)
        {
            scale = this.transform.lossyScale;
        }

        Gizmos.DrawWireCube(this.transform.position, (new Vector2(width * scale.x, height * scale.y)).ToVector3(view));
    }
}
