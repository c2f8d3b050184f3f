/*
 * Converts this item's on-screen position into coordinates on a 768 x 530 image every frame and
 * reports whether the item is placed validly. On entering or leaving a collider named
 * ColliderInside or ColliderOutside, it builds an OBUValidationParameters and sends it to the
 * position panel by message. Enter sends isValid true and exit sends false. The OBU item type is
 * chosen from this GameObject's own name. The circle starts red and turns green or red only when
 * SwitchSprite is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class OBU_Items : MonoBehaviour {
	public const string COLLIDER_INSIDE =  "ColliderInside";
	public const string COLLIDER_OUTSIDE=  "ColliderOutside";

	public const string OBU_TERMINAL      = "Obu_Terminal";
	public const string OBU_ACCELEROMETER = "Obu_Accelerometer";
	public const string OBU_GSM           = "Obu_GSM";
	public const string OBU_GPS           = "Obu_GPS";

	/// <summary>
	/// Size of the image space that x and y are expressed in, independent of how large boxAuto is
	/// drawn.
	/// </summary>
	public const float IMG_HEIGHT = 530;
	public const float IMG_WIDTH = 768;

	public Image validCircle;
	
	public float x;
	public float y;

	public RectTransform boxAuto;
	public GameObject OBUPositionPanel;
	
	void Start () {
		validCircle.color = Color.red;
	}

	void Update() {
		// Scales by the ratio of image size to box size, and flips y so it grows downward from the
		// top. Example: box 384 x 265 and local position (100, 100) give x = 100*768/384 = 200 and
		// y = 530 - 100*530/265 = 330.
		this.x = this.transform.localPosition.x * IMG_WIDTH / boxAuto.rect.width;
		this.y = IMG_HEIGHT - this.transform.localPosition.y * IMG_HEIGHT / this.boxAuto.rect.height;

	}

	public void SwitchSprite(bool isValid) {
		
		if (isValid) {
			this.validCircle.color = Color.green;
			
		}
		else {
			this.validCircle.color = Color.red;
		}


	}

	void OnTriggerEnter2D(Collider2D collider) {
		// Triggers from any other object are ignored, so only these two zones count as a valid
		// placement.
		if (collider.gameObject.name.Equals(OBU_Items.COLLIDER_INSIDE) || collider.gameObject.name.Equals(OBU_Items.COLLIDER_OUTSIDE)) {
			OBUValidationParameters obuValidationParameters = new OBUValidationParameters();
			obuValidationParameters.isValid = true;

			// The literal cases match the OBU_* constants. An object with any other name sends
			// nothing.
			switch (this.gameObject.name) {
			case "Obu_Terminal":
				obuValidationParameters.item = SendOBUPosition.OBUItem.Terminal;
				// SendMessage calls ValidateOBUInstallation on every component of the panel
				// object. Unity logs an error if none of them has it.
				this.OBUPositionPanel.SendMessage ("ValidateOBUInstallation", obuValidationParameters);
				break;
			case "Obu_Accelerometer":
				obuValidationParameters.item = SendOBUPosition.OBUItem.Accelerometer;
				this.OBUPositionPanel.SendMessage ("ValidateOBUInstallation", obuValidationParameters);
				break;
			case "Obu_GSM":
				obuValidationParameters.item = SendOBUPosition.OBUItem.GSM;
				this.OBUPositionPanel.SendMessage ("ValidateOBUInstallation", obuValidationParameters);
				break;
			case "Obu_GPS":
				obuValidationParameters.item = SendOBUPosition.OBUItem.GPS;
				this.OBUPositionPanel.SendMessage ("ValidateOBUInstallation", obuValidationParameters);
				break;

			}
		}
	}

	void OnTriggerExit2D(Collider2D collider){
		if (collider.gameObject.name.Equals(OBU_Items.COLLIDER_INSIDE) || collider.gameObject.name.Equals(OBU_Items.COLLIDER_OUTSIDE)) {
			OBUValidationParameters obuValidationParameters = new OBUValidationParameters();
			// Each exit reports invalid even if the item still overlaps the other zone. Entering
			// inside, entering outside, then leaving inside ends with false.
			obuValidationParameters.isValid = false;
			switch (this.gameObject.name) {
			case "Obu_Terminal":
				obuValidationParameters.item = SendOBUPosition.OBUItem.Terminal;

				this.OBUPositionPanel.SendMessage ("ValidateOBUInstallation", obuValidationParameters);
				break;
			case "Obu_Accelerometer":
				obuValidationParameters.item = SendOBUPosition.OBUItem.Accelerometer;
				this.OBUPositionPanel.SendMessage ("ValidateOBUInstallation", obuValidationParameters);
				break;
			case "Obu_GSM":
				obuValidationParameters.item = SendOBUPosition.OBUItem.GSM;
				this.OBUPositionPanel.SendMessage ("ValidateOBUInstallation", obuValidationParameters);
				break;
			case "Obu_GPS":
				obuValidationParameters.item = SendOBUPosition.OBUItem.GPS;
				this.OBUPositionPanel.SendMessage ("ValidateOBUInstallation", obuValidationParameters);
				break;
				
			}

		}
	}
}
