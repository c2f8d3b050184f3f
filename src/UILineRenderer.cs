/*
 * Signature pad drawn as a UI graphic. Update records mouse positions while the button is held
 * over the rect, adding each to the current stroke; a release, or leaving the rect mid-stroke,
 * opens a new stroke. OnFillVBO turns each pair of consecutive points into a quad of
 * LineThickness, and redraws are throttled to every 0.05 s. TakeScreenShot hides imgBoxFirma,
 * reads the screen pixels under the rect at end of frame, encodes them as JPEG Base64 and
 * broadcasts ScreenShotCallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public interface IUILineRenderer {
	void ScreenShotCallback(UILineRenderer lineRenderer);
}

public class UILineRenderer : MaskableGraphic
{
	public bool relativeSize;

	public Image imgBoxFirma;

	[SerializeField]
	private Texture m_Texture;
	
	[SerializeField]
	private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
	
	public float LineThickness = 5;

	public bool allowEditing = true;

	public GameObject[] targetGameObjects;

	public string ImageBase64 { get; set; }

	public int jpgQuality = 80;

	/// <summary>
	/// Each inner list is one stroke, and tmpVertex is always its last element, set up by the
	/// constructor and by ClearLine.
	/// </summary>
	private List<List<Vector2>> containerVectorList = new List<List<Vector2>>();
	private List<Vector2> tmpVertex = new List<Vector2>();
	private bool mouseDown;

	private float lastVrtxCleanSec;
	private const float CLEAR_VRTX_STEP_SEC = 0.05f;
	private const float MIN_DISTANCE_BETWEEN_VERTICES = 6;

	public UILineRenderer() {
		containerVectorList.Add(tmpVertex);
	}

	void Start() {
	}	

	public Rect uvRect {
		get {
			return m_UVRect;
		}
		set {
			// Vertices are marked dirty only when the rect actually changes.
			if (m_UVRect == value)
				return;
			m_UVRect = value;
			SetVerticesDirty();
		}
	}

	protected override void OnFillVBO(List<UIVertex> vbo){
		
		if(!Application.isPlaying)
			return;

		float width = rectTransform.rect.width;
		float height = rectTransform.rect.height;
		//offset pivot
		float offsetX = -rectTransform.pivot.x * rectTransform.rect.width;
		float offsetY = -rectTransform.pivot.y * rectTransform.rect.height;
		
		// Without relativeSize, points are used as stored and only shifted by the pivot offset;
		// with it, they are scaled by the rect size: a 200 by 100 rect with a centred pivot maps
		// (0.25, 0.5) to (-50, 0).
		if (!relativeSize) {
			width = 1;
			height = 1;
		}

		foreach (List<Vector2> points in containerVectorList) {
			for (int i = 1; i < points.Count; i++)
			{
				Vector2 start = points[i - 1];
				Vector2 end = points[i];
				start = new Vector2(start.x * width + offsetX, start.y * height + offsetY); 
				end = new Vector2(end.x * width + offsetX, end.y * height + offsetY); 
				
				float angle = Mathf.Atan2(end.y - start.y, end.x - start.x) * 180 / Mathf.PI;
				// Offsets half the thickness across the segment and then rotates by its angle: for
				// (0,0) to (10,0) with thickness 5 the angle is 0, giving (0,-2.5), (0,2.5),
				// (10,2.5) and (10,-2.5).
				Vector2 v0 = start + new Vector2(0, -LineThickness/2);
				Vector2 v1 = start + new Vector2(0, LineThickness/2);
				Vector2 v2 = end + new Vector2(0, LineThickness/2);
				Vector2 v3 = end + new Vector2(0, -LineThickness/2);
				v0 = RotatePointAroundPivot(v0, start, new Vector3(0,0,angle));
				v1 = RotatePointAroundPivot(v1, start, new Vector3(0,0,angle));
				v2 = RotatePointAroundPivot(v2, end, new Vector3(0,0,angle));
				v3 = RotatePointAroundPivot(v3, end, new Vector3(0,0,angle));
				
				// Every U is 0.5, so each quad samples only the centre column of the texture.
				Vector2 uvTopLeft = new Vector2(0.5f, 1);
				Vector2 uvTopRight = new Vector2(0.5f, 1);
				Vector2 uvBottomRight = new Vector2(0.5f, 0);
				Vector2 uvBottomLeft = new Vector2(0.5f, 0);
				
				Vector2[] vertices = new Vector2[]{v0, v1, v2, v3};
				Vector2[] uvs = new Vector2[]{uvBottomLeft, uvTopLeft, uvTopRight, uvBottomRight};
				
				SetVbo(vbo, vertices, uvs, color);
			}

		}
	}

	protected void SetVbo(List<UIVertex> vbo ,Vector2[] vertices, Vector2[] uvs, Color cColor){
		for(int i = 1; i <= vertices.Length; i++){
			UIVertex vert = UIVertex.simpleVert;
			vert.color = cColor;
			vert.position = vertices[i-1];
			vert.uv0 = uvs[i-1];
			vbo.Add(vert);
		}
	}

	public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles) {
		Vector3 dir = point - pivot; // get point direction relative to pivot
		dir = Quaternion.Euler(angles) * dir; // rotate it
		point = dir + pivot; // calculate rotated point
		return point; // return it
	}

	void Update() {
		if (!allowEditing)
			return;
		Vector2 localPos;
		// Local positions come from InverseTransformPoint, so the test and the stored points are
		// in this rect's space.
		if (AreCoordsWithinUiObject(Input.mousePosition, gameObject, out localPos)) {			
			if (Input.GetMouseButtonDown(0)) {
				mouseDown = true;
			}
			if (Input.GetMouseButtonUp(0)) {
				mouseDown = false;

				tmpVertex = new List<Vector2>();				
				containerVectorList.Add(tmpVertex);

				SetVerticesDirty();
			}
			if (mouseDown) {				
				tmpVertex.Add(localPos);
				UpdateSignatureVertex();
			}		
		}
		else {
			// Leaving mid-stroke closes the stroke but keeps mouseDown, so re-entering continues
			// in a fresh stroke; the Count check stops an empty list from being added every frame.
			if (mouseDown && tmpVertex.Count > 0) {
				tmpVertex = new List<Vector2>();				
				containerVectorList.Add(tmpVertex);
				SetVerticesDirty();
			}
			if (Input.GetMouseButtonUp(0)) {
				mouseDown = false;
			}
		}
	}

	private void UpdateSignatureVertex() {
		lastVrtxCleanSec += Time.deltaTime;
		// Time builds up across frames: at a deltaTime of about 0.0167 s the third or fourth frame
		// crosses 0.05 s and triggers one redraw.
		if (lastVrtxCleanSec > CLEAR_VRTX_STEP_SEC) {
			SetVerticesDirty();
			lastVrtxCleanSec = 0;
		}
	}

	private void PrintSign() {
		if (tmpVertex != null)
		for (int i = 0; i < tmpVertex.Count - 1; i++ ) {
			Debug.Log(Vector2.Distance(tmpVertex[i], tmpVertex[i+1]));
		}
	}

	private void InsertVertexInList(Vector2 vertex) {
		if (Vector2.Distance(tmpVertex[tmpVertex.Count - 1], vertex) >= MIN_DISTANCE_BETWEEN_VERTICES)
			tmpVertex.Add(vertex);
	}

	private bool AreCoordsWithinUiObject(Vector2 coords, GameObject gameObj, out Vector2 pos) {
		pos = gameObj.transform.InverseTransformPoint(coords);
		return  ((RectTransform) gameObj.transform).rect.Contains(pos);
	}

	public void TakeScreenShot() {
		StartCoroutine(ScreenshotCoroutine());
	}
	
	IEnumerator<object> ScreenshotCoroutine() {
		// Hidden so that it does not appear in the captured pixels; it is shown again after
		// encoding.
		imgBoxFirma.gameObject.SetActive(false);
		RectTransform rTrans = rectTransform;
		// ReadPixels needs the finished frame, so capturing waits until the end of the frame.
		yield return new WaitForEndOfFrame();
		//Image Capture : Example Code

		int x = (int)transform.position.x;
		int y = (int)transform.position.y;
		// xMax and yMax are measured from the pivot, so they equal the width and height only with
		// a bottom-left pivot; a 300-wide rect at scaleFactor 2 reads 600 pixels.
		int width = (int)(rTrans.rect.xMax * canvas.scaleFactor);
		int height = (int)(rTrans.rect.yMax * canvas.scaleFactor);

		Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(x, y, width, height),0 , 0);
		texture.Apply();

		byte[] bytes = texture.EncodeToJPG(jpgQuality);
		ImageBase64 = Convert.ToBase64String(bytes);

		PostMessageScreenShotArrived();

		DestroyObject(texture);
		imgBoxFirma.gameObject.SetActive(true);
	}

	public void ClearLine() {
		// Keeps the invariant of one open, empty stroke.
		containerVectorList.Clear();
		tmpVertex = new List<Vector2> ();
		containerVectorList.Add(tmpVertex);
		SetVerticesDirty();
	}

	private void PostMessageScreenShotArrived() {
		foreach (GameObject go in targetGameObjects) {
			go.BroadcastMessage("ScreenShotCallback", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	public bool existsLine() {
		// True once at least one stroke has been closed; a stroke still being drawn does not
		// count.
		return containerVectorList.Count - 1 > 0;
	}

	public void BlockLineRenderer(bool value) {
		// Passing true both clears the drawing and stops input; false clears and re-enables it.
		ClearLine();
		allowEditing = !value;
	}
}
