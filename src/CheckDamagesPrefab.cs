/*
 * A damage marker placed on a vehicle image. While fully visible, it maps its local position into
 * a 756 by 768 image space each frame, and when x or y leaves a threshold band it moves the
 * popup's pivot and the circle's anchors. DoOk, EditCircle and DoRemove set the shared
 * vehicleCheckDamagesPanel.popupIsOpen flag and the Proceed button, then broadcast one of the
 * ICheckDamagesCallback method names to every target. The photo callbacks store or clear a base64
 * image. The hidden references must be assigned before Start, which uses circle and topBar.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The method names match the strings given to SendEvents, so implementers are reached by
/// BroadcastMessage rather than by interface calls.
/// </summary>
public interface ICheckDamagesCallback {
	void PointCallback(CheckDamagesPrefab damagesPrefab);
	void PointCallbackEdited(CheckDamagesPrefab damagesPrefab);
	void PointCallbackRemoved(CheckDamagesPrefab damagesPrefab);
}

public class CheckDamagesPrefab : MonoBehaviour, IPhotoCallback {

	/// <summary>
	/// In image space, x above 450 moves the pivot and anchors to 1 and x below 300 moves them to
	/// 0; in between, the previous values stay.
	/// </summary>
	private const int X_MIN = 300;
	private const int X_MAX = 450;

	/// <summary>
	/// y above 380 sets the y pivot and anchors to 0, and y below 370 sets them to 1; the 370–380
	/// band keeps them unchanged.
	/// </summary>
	private const int Y_MIN = 370;
	private const int Y_MAX = 380;

	[HideInInspector]
	public string imageBase64 = string.Empty;
	public const float IMG_WIDTH = 756f;
	public const float IMG_HEIGHT = 768f;
	[HideInInspector]
	public GameObject popup;
	public GameObject circle;
	public GameObject[] targetGameObjects;
	public CanvasGroup canvasGroup;
	[HideInInspector]
	public float x;
	[HideInInspector]
	public float y;
	[HideInInspector]
	public AlertDialog alertDialog;
	[HideInInspector]
	public RectTransform circleRectTransform;
	[HideInInspector]
	public RectTransform boxAuto;
	[HideInInspector]
	public VehicleCheckDamagesPanel vehicleCheckDamagesPanel;
	[HideInInspector]
	public TopBar topBar;

	/// <summary>
	/// Set every frame that x or y is outside its band, so the RectTransforms are rewritten only on
	/// those frames.
	/// </summary>
	private bool changed = false;
	private float newPivotx = 0.08f;
	private float newPivoty = 1f;
	private float anchorMinx;
	private float anchorMaxx;
	private float anchorMiny = 1f;
	private float anchorMaxy = 1f;

	void Start () {
		circleRectTransform = circle.GetComponent<RectTransform> ();
		topBar.ProceedButton.interactable = false;
	}

	void Update () {
		if (canvasGroup.alpha == 1f) {
			// Example: with a box width of 378 and a local x of 189, x = 189*756/378 = 378, which
			// is inside 300–450, so the x pivot stays as it was.
			x = (this.transform.localPosition.x * IMG_WIDTH) / boxAuto.rect.width; 
			// y is inverted: a local y of 0 maps to 768, and a local y equal to the box height
			// maps to 0.
			y = IMG_HEIGHT - (this.transform.localPosition.y * IMG_HEIGHT) / boxAuto.rect.height;

			if (x > X_MAX) {
				newPivotx = 1f;
				anchorMinx = 1f;
				anchorMaxx = 1f;
				changed = true;
			} else if (x < X_MIN) {
				newPivotx = 0f;
				anchorMinx = 0f;
				anchorMaxx = 0f;
				changed = true;
			}
			if (y > Y_MAX) {
				newPivoty = 0f;
				anchorMiny = 0f;
				anchorMaxy = 0f;
				changed = true;
			} else if (y < Y_MIN) {
				newPivoty = 1f;
				anchorMiny = 1f;
				anchorMaxy = 1f;
				changed = true;
			}
			if (changed) {
				popup.GetComponent<RectTransform> ().pivot = new Vector2 (newPivotx, newPivoty);
				circleRectTransform.anchorMin = new Vector2 (anchorMinx, anchorMiny);
				circleRectTransform.anchorMax = new Vector2 (anchorMaxx, anchorMaxy);
				// Puts the circle back on its new anchor point after the anchors move.
				circleRectTransform.anchoredPosition = new Vector2 (0f, 0f);
				changed = false;
			}
		}
	}

	public void PhotoCallback (TakePhoto takePhoto) {
		imageBase64 = takePhoto.ImageBase64;
	}

	public void PhotoCallbackRemoved (TakePhoto takePhoto) {
		imageBase64 = string.Empty;
	}

	public void DoOk () {
		// Recomputed here because Update refreshes x and y only while alpha is 1.
		x = (this.transform.localPosition.x * IMG_WIDTH) / boxAuto.rect.width;
		y = IMG_HEIGHT - (this.transform.localPosition.y * IMG_HEIGHT) / boxAuto.rect.height;
		vehicleCheckDamagesPanel.popupIsOpen = false;
		topBar.ProceedButton.interactable = true;
		SendEvents ("PointCallback");
	}

	public void EditCircle () {
		if (!vehicleCheckDamagesPanel.popupIsOpen) {
			circle.transform.SetParent (popup.transform);
			vehicleCheckDamagesPanel.popupIsOpen = true;
			topBar.ProceedButton.interactable = false;
			SendEvents ("PointCallbackEdited");
		}
	}

	public void DoRemove () {
		vehicleCheckDamagesPanel.popupIsOpen = false;
		topBar.ProceedButton.interactable = true;
		// Destroy takes effect at the end of the frame, so the broadcast below still passes a live
		// component.
		Destroy (gameObject);
		SendEvents ("PointCallbackRemoved");
	}

	/// <summary>
	/// BroadcastMessage reaches each target and all of its children. DontRequireReceiver skips
	/// objects without the method and logs no error.
	/// </summary>
	private void SendEvents (string methodName) {
		foreach (GameObject gameObject in targetGameObjects) {
			gameObject.BroadcastMessage (methodName, this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
