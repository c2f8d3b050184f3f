/*
 * Draws a freehand green line while the left mouse button is held. Pressing clears the previous
 * stroke. Each frame while the button is held, the pointer is converted to a world point flattened
 * to z = 0 and appended to the LineRenderer if that point is not already in the list. The list and
 * the vertex count stay the same length.
 */
using UnityEngine;
using System.Collections.Generic;

public class Signature : MonoBehaviour
{
	struct myLine
	{
		public Vector3 StartPoint;
		public Vector3 EndPoint;
	}

    LineRenderer line;
    bool isPressed;
    List<Vector3> pointsList;
    Vector3 mousePos;

    void Awake()
    {
        // The LineRenderer is created here, so the object needs none assigned beforehand;
        // useWorldSpace matches the world points added in Update.
        line = gameObject.AddComponent<LineRenderer>();
        line.material = new Material(Shader.Find("Particles/Additive"));
        line.SetVertexCount(0);
        line.SetWidth(0.1f, 0.1f);
        line.SetColors(Color.green, Color.green);
        line.useWorldSpace = true;
        isPressed = false;
        pointsList = new List<Vector3>();
        
    }

    void Update()
    {

        if (Input.GetMouseButtonDown(0))
        {
            isPressed = true;
            line.SetVertexCount(0);
            // Removing the whole count empties the list, matching the vertex count just reset to
            // zero.
            pointsList.RemoveRange(0, pointsList.Count);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            isPressed = false;
        }



        if (isPressed)
        {
            mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Setting z to 0 flattens every point onto one plane, regardless of the camera's
            // depth.
            mousePos.z = 0;

            // Repeated points are skipped: a pointer held still for three frames adds one vertex,
            // not three. Contains scans the whole list each frame.
            if (!pointsList.Contains(mousePos))
            {
                pointsList.Add(mousePos);
                line.SetVertexCount(pointsList.Count);
                // Only the newest vertex is set, because the earlier positions are kept when the
                // vertex count grows.
                line.SetPosition(pointsList.Count - 1, pointsList[pointsList.Count - 1]);
            }

        }
        
    }
}
