/*
 * Draws an editor wire box of the given size and color, centred at center offset by the object's
 * position.
 */
using UnityEngine;

public class BoundsGizmo : MonoBehaviour
{
	public Vector3 center;

	public Vector3 size;

	public Color color = Color.blue;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = this.color;
		Gizmos.DrawWireCube(this.center + base.transform.position, this.size);
	}
}
