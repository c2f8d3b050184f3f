/*
 * Outlines the attached camera's orthographic view in the editor: height is 2 × orthographicSize
 * and width is height × aspect, so size 5 at 16:9 gives 17.78 × 10.
 */
using UnityEngine;

public class CameraGizmo : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnDrawGizmos()
	{
		Camera camera = base.GetComponent<Camera>();
		Gizmos.color = Color.blue;
		float height = 2f * camera.orthographicSize;
		float width = height * camera.aspect;
		Gizmos.DrawWireCube(base.transform.position, new Vector3(width, height, 0f));
	}
}
