/*
 * Holds the position and severity of one damage marker and responds to callbacks from its
 * CheckDamagesPrefab. When a point is placed, the circle moves under the circle container and the
 * prefab under the vehicle box. The coordinates are copied, the circle sprite is chosen from
 * severity, and the popup is hidden. Editing shows the popup again.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetDamageInformation : MonoBehaviour, ICheckDamagesCallback
{
    public TargetNotePhoto targetNotePhoto;
	public float x;
	public float y;
	public string severity;
    public string damage;
    public GameObject point;
	public Sprite high;
	public Sprite medium;
	public Sprite low;
	[HideInInspector]
    public Transform CircleContainerTranform;
	[HideInInspector]
	public Transform BoxAutoTransform;

    // Use this for initialization
    void Start()
    {
        // BoxAutoTransform is assigned by VehicleCheckDamagesPanel right after Instantiate, before
        // Start runs; the cast yields null if it is not a RectTransform.
        targetNotePhoto.parentTransform = BoxAutoTransform as RectTransform;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PointCallback(CheckDamagesPrefab damagesPrefab)
    {
        point.transform.SetParent(CircleContainerTranform);
        damagesPrefab.transform.SetParent(BoxAutoTransform);
		x = damagesPrefab.x;
		y = damagesPrefab.y;
		// These strings match the tags of the severity rows that setSeverity copies into severity;
		// any other value leaves the sprite unchanged.
		if (severity.Equals ("High")) {
			point.GetComponent<Image> ().overrideSprite = high;
		} else if (severity.Equals ("Medium")) {
			point.GetComponent<Image> ().overrideSprite = medium;
		} else if (severity.Equals ("Low")) {
			point.GetComponent<Image> ().overrideSprite = low;
		}
		// Alpha 0 with raycasts off hides the popup and lets clicks pass through it, while the
		// object stays alive for a later edit.
		damagesPrefab.canvasGroup.alpha = 0;
        damagesPrefab.canvasGroup.blocksRaycasts = false;
    }

    public void PointCallbackRemoved(CheckDamagesPrefab damagesPrefab)
    {

    }

    public void PointCallbackEdited(CheckDamagesPrefab damagesPrefab)
    {
        damagesPrefab.canvasGroup.alpha = 1;
        damagesPrefab.canvasGroup.blocksRaycasts = true;
    }
}
