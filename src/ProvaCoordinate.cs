/*
 * Each frame, converts this object's local position into pixel coordinates of an imgWidth by
 * imgHeight image, scaled by boxAuto's rect size with Y flipped, and logs them.
 */
using UnityEngine;

public class ProvaCoordinate : MonoBehaviour {

	public RectTransform boxAuto;

	public RectTransform panelRect;

	public float imgWidth = 756;
	public float imgHeight = 768;

	// Use this for initialization
	void Start () {
		panelRect = gameObject.GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () {
		float imageX = (transform.localPosition.x * imgWidth)/boxAuto.rect.width;
		float imageY = imgHeight - (transform.localPosition.y * imgHeight)/boxAuto.rect.height;
		Debug.Log("X: " + imageX + " Y: " + imageY);
	}
}
