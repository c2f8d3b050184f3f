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
		float width = (transform.localPosition.x * imgWidth)/boxAuto.rect.width;
		float height = imgHeight - (transform.localPosition.y * imgHeight)/boxAuto.rect.height;
		Debug.Log("X: " + width + " Y: " + height);
	}
}
