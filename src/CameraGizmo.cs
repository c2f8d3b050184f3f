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
		Camera component = base.GetComponent<Camera>();
		Gizmos.color = Color.blue;
		// Orthographic view height is twice orthographicSize, and width is height times aspect.
		// For example, size 5 and aspect 16/9 give 10 by about 17.8.
		float num = 2f * component.orthographicSize;
		float num2 = num * component.aspect;
		Gizmos.DrawWireCube(base.transform.position, new Vector3(num2, num, 0f));
	}
}
