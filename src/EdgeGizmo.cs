/*
 * Draws the attached EdgeCollider2D's edges in the editor as cyan lines. Each local point is
 * rotated by the object's rotation about the local origin, scaled by its own and its immediate
 * parent's local scale, and offset by its world position. Consecutive points are then joined.
 */
using UnityEngine;

public class EdgeGizmo : MonoBehaviour
{
	private EdgeCollider2D edgeCollider2D;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Quaternion angle)
	{
		return angle * (point - pivot) + pivot;
	}

	private void OnDrawGizmos()
	{
		this.edgeCollider2D = base.GetComponent<EdgeCollider2D>();
		if (this.edgeCollider2D != null)
		{
			Gizmos.color = Color.cyan;
			Vector2[] points = this.edgeCollider2D.points;
			Vector2 origin = new Vector2(base.transform.position.x, base.transform.position.y);
			for (int i = 0; i < points.Length; i++)
			{
				float parentScaleX = 1f;
				float parentScaleY = 1f;
				if (base.transform.parent != null)
				{
					parentScaleX = base.transform.parent.localScale.x;
					parentScaleY = base.transform.parent.localScale.y;
				}
				points[i] = this.RotatePointAroundPivot(points[i], Vector2.zero, base.transform.rotation);
				points[i] = new Vector2(points[i].x * parentScaleX * base.transform.localScale.x, points[i].y * parentScaleY * base.transform.localScale.y);
			}
			for (int j = 0; j < points.Length; j++)
			{
				// The last point has no successor, so n points give n − 1 lines, and a single
				// point draws nothing.
				if (j + 1 < points.Length)
				{
					Gizmos.DrawLine(origin + points[j], origin + points[j + 1]);
				}
			}
		}
	}
}
