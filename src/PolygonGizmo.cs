using UnityEngine;

public class PolygonGizmo : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Quaternion angle) {
		return angle * ( point - pivot) + pivot;
	}

	/// <summary>
	/// Draws the collider outline in the editor. Each point is scaled by the parent and own scale,
	/// rotated about the local origin, then offset by the world position.
	/// </summary>
	void OnDrawGizmos() {
		PolygonCollider2D collider = GetComponent<PolygonCollider2D>();
		if (collider != null) {
			Gizmos.color = Color.red;
			Vector2[] points = collider.points;
			Vector2 position = new Vector2(transform.position.x, transform.position.y);

			for (int i = 0; i < points.Length; i++) {

				float scaleX = 1;
				float scaleY = 1;

				if (transform.parent != null) {
					scaleX = transform.parent.localScale.x;
					scaleY = transform.parent.localScale.y;
				}
			
				// Scaling comes before rotation, so scale is applied along the local axes.
				points[i] = new Vector2(points[i].x * scaleX * transform.localScale.x, points[i].y * scaleY * transform.localScale.y);

				points[i] = RotatePointAroundPivot(points[i], Vector3.zero, transform.rotation);
			}

			//draw last line
			Gizmos.DrawLine (position + points[points.Length-1], position + points[0]);
			
			//draw other lines
			for(int i=0; i<points.Length; i++) {
				// Keeps i+1 in range; the closing edge from the last point to the first is drawn
				// separately above.
				if(i+1<points.Length) {
					Gizmos.DrawLine(position + points[i] , position +  points[i+1]);
				}
			}
		}
	}
}
