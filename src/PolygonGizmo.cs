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
			Vector2[] v = collider.points;
			Vector2 position = new Vector2(transform.position.x, transform.position.y);

			for (int i = 0; i < v.Length; i++) {

				float scaleX = 1;
				float scaleY = 1;

				if (transform.parent != null) {
					scaleX = transform.parent.localScale.x;
					scaleY = transform.parent.localScale.y;
				}
			
				// Scaling comes before rotation, so scale is applied along the local axes.
				v[i] = new Vector2(v[i].x * scaleX * transform.localScale.x, v[i].y * scaleY * transform.localScale.y);

				v[i] = RotatePointAroundPivot(v[i], Vector3.zero, transform.rotation);
			}

			//draw last line
			Gizmos.DrawLine (position + v[v.Length-1], position + v[0]);
			
			//draw other lines
			for(int i=0; i<v.Length; i++) {
				// Keeps i+1 in range; the closing edge from the last point to the first is drawn
				// separately above.
				if(i+1<v.Length) {
					Gizmos.DrawLine(position + v[i] , position +  v[i+1]);
				}
			}
		}
	}
}
