/*
 * Lets the user take a photo through the Android plugin and reports it to targetGameObjects.
 * PromptTakePhoto records this component as the static instance, shows the loading indicator and
 * opens the camera. The chooser-success event then reaches every subscribed TakePhoto, but only
 * the recorded instance encodes the image and a preview-sized thumbnail. A coroutine turns the
 * thumbnail into a square sprite, marks photoTaken, swaps the icon to trashSprite and a frame
 * later broadcasts PhotoCallback. Prompting again while a photo is shown clears it instead and
 * broadcasts PhotoCallbackRemoved.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public interface IPhotoCallback {
	void PhotoCallback(TakePhoto takePhoto);
	void PhotoCallbackRemoved(TakePhoto takePhoto);
}

public class TakePhoto : MonoBehaviour { 
		
	public GameObject[] targetGameObjects;

	public bool photoTaken;

	public string ImageBase64 { get; set; }

	private RectTransform rTransform;

	public Button previewButton;

	public Button iconButton;

	public Sprite trashSprite;

	public Image previewImage;

	private Vector2 imageSize;

	private float aspectRatioPortrait;
	private float aspectRatioLandscape;

	public LoadingScript loadingScript;

	[HideInInspector]
	public int jpgQualityIOS = 30;
	[HideInInspector]
	public int jpgQualityAndroid = 15;

	private TakePhoto() {}

	/// <summary>
	/// Set by PromptTakePhoto so that the shared chooser events, which every TakePhoto subscribes
	/// to, are handled only by the component that opened the camera.
	/// </summary>
	public static TakePhoto instance = null;
		
	void Start() {
		rTransform = previewImage.transform as RectTransform;

		EtceteraAndroid.setAlertDialogTheme(3);
		EtceteraAndroidManager.photoChooserSucceededEvent += ImageLoaded;
		EtceteraAndroidManager.photoChooserCancelledEvent += ImageCancelled;
	}

	void OnDestroy() {
		EtceteraAndroidManager.photoChooserSucceededEvent -= ImageLoaded;
		EtceteraAndroidManager.photoChooserCancelledEvent -= ImageCancelled;
	}

	public void PromptTakePhoto() {
		if (!photoTaken) {
			TakePhoto.instance = this;
			File.Delete(Application.persistentDataPath + "/tempPreview.jpg");
			SetInteractable(false);
			EtceteraAndroid.promptToTakePhoto("tempPreview.jpg");
		}
		else {
			photoTaken = false;
			SwitchSprite();
		}
	}

	public void RemovePhoto() {
		if (photoTaken) {
			photoTaken = false;
			SwitchSprite();
		}
	}

	private void SwitchSprite() {
		if (photoTaken) {
			iconButton.image.overrideSprite = trashSprite;
		}
		else {
			// Clearing also broadcasts PhotoCallbackRemoved, so both PromptTakePhoto on a shown
			// photo and RemovePhoto notify targets.
			ImageBase64 = string.Empty;
			previewImage.color = Color.white;
			PostMessagePhotoRemoved();
			iconButton.image.overrideSprite = null;
			previewImage.overrideSprite = null;
		}
	}

	public void ImageCancelled() {
		SetInteractable(true);
	}

	//---Begin Android---
	public void ImageLoaded(string imagePath) {
		// A result meant for another TakePhoto is ignored here.
		if (TakePhoto.instance != this)
			return;

		// ImageBase64 comes from the call with -1 sizes; the thumbnail is requested at the preview
		// rect's width and height, both at jpgQualityAndroid.
		ImageBase64 = EtceteraAndroid.getScaledImageBase64AtPath(imagePath, -1, -1, jpgQualityAndroid);
		string thumbImageBase64 = EtceteraAndroid.getScaledImageBase64AtPath(imagePath, (int)rTransform.rect.width, (int)rTransform.rect.height, jpgQualityAndroid);

		// File.Delete does not throw when the file is absent, so the first photo is written
		// without error.
		File.Delete(Application.persistentDataPath + "/temp.txt");
		File.WriteAllText(Application.persistentDataPath + "/temp.txt", ImageBase64);

		StartCoroutine(ImageLoadedCoroutine(thumbImageBase64));
	}

	//--End Android--

	//--Begin IOS--

	public void IOSTextureLoaded(Texture2D texture2d) {
	}

	private IEnumerator ImageLoadedCoroutine(string imageBASE64) {
		
		byte[] thumbImageBytes = Convert.FromBase64String(imageBASE64);
		Texture2D texture2d = new Texture2D(1, 1);
		texture2d.LoadImage(thumbImageBytes);
		texture2d.Apply(); //NON SOPPORTATA IN IOS
		
		CreateThumbImage(texture2d, (int)rTransform.rect.width, (int)rTransform.rect.height);		
		// PhotoCallback is broadcast one frame after the sprite is applied.
		yield return 0;
		PostMessagePhotoArrived();
	}

	public void IOSTextureFailed(string error) {
	}
	
	private void TextureLoaded(Texture2D texture2d) {
		//Scale Texture
		
		//mantenere aspect Ratio
		float width = rTransform.rect.width;
		float height = rTransform.rect.height;
		
		if (imageSize.y > imageSize.x) {
			width *= aspectRatioPortrait;
		} else {
			height *= aspectRatioLandscape;
		}
		
		ImageBase64 = Convert.ToBase64String(texture2d.EncodeToJPG(jpgQualityIOS));
		PostMessagePhotoArrived();
		
		int thumbWidth = (int)width;
		int thumbHeight = (int)height;
		
		//Se si scala l'immagine a questo punto bisogna andare a scalare anche la firma (UILineRenderer) !
		TextureScale.Bilinear(texture2d, thumbWidth, thumbHeight);
		CreateThumbImage(texture2d, thumbWidth, thumbHeight);
	}
	//--End IOS--

	private void CreateThumbImage(Texture2D texture2d, int width, int height) {

		//Prevents image squeezing on screen
		int dimension = Mathf.Min(width, height);

		// The sprite takes a square of the smaller side from the texture's lower-left corner:
		// width 200 and height 150 give a 150 by 150 region.
		Sprite sprite = 
			Sprite.Create(texture2d, new Rect(0.0f, 0.0f, dimension, dimension), new Vector2(0.5f, 0.5f));

		// Unity's bool conversion is false for a null or destroyed sprite, which leads to the
		// toast.
		if ((bool)sprite) {
			previewImage.overrideSprite = sprite;			
			photoTaken = true;
			SwitchSprite();
		} 
		else {
			EtceteraAndroid.showToast("Unable to get saved image", false);
		}
	}

	private void PostMessagePhotoArrived() {
		SetInteractable(true);
		foreach (GameObject go in targetGameObjects) {
			go.BroadcastMessage("PhotoCallback", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void PostMessagePhotoRemoved() {
		SetInteractable(true);
		foreach (GameObject go in targetGameObjects) {
			go.BroadcastMessage("PhotoCallbackRemoved", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Update () {
	}

	private bool AreCoordsWithinUiObject(Vector2 coords, GameObject gameObj) {
		Vector2 pos = gameObj.transform.InverseTransformPoint(coords);
		return  ((RectTransform) gameObj.transform).rect.Contains(pos);
	}

	/// <summary>
	/// The loading indicator is shown exactly while both buttons are disabled.
	/// </summary>
	private void SetInteractable(bool isInteractable) {
		loadingScript.gameObject.SetActive(!isInteractable);
		loadingScript.ShowIndicator(!isInteractable);
		previewButton.interactable = isInteractable;
		iconButton.interactable = isInteractable;
	}
}
