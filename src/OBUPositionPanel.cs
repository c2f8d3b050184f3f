/*
 * Shows where the OBU items (terminal, accelerometer, GPS, GSM) sit on a car image, and lets the
 * user switch between inside and outside views and between drive sides. Awake records the items'
 * starting positions. Each time index 3 is reported, the items are shown or hidden from the
 * voucher's fields and moved back to those positions. setBackgroundImage picks one of four sprites
 * from insideView and rightDrive and enables the matching collider. Notes from TakeNote are kept
 * in the note field through the INoteCallback methods.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class OBUPositionPanel : MonoBehaviour, IAnimatorEventListener, INoteCallback {

	public const int OBU_POSITION_PANEL_ANIMATOR_INDEX = 3;
	
	private const string OBU_ITEM_VALID			= "true";
	private const string OBU_ITEM_TERMINAL 		= "terminal";
	private const string OBU_ITEM_ACCELEROMETER = "accelerometer";
	private const string OBU_ITEM_GPS			= "gps";
	private const string OBU_ITEM_GSM			= "gsm";
	
	public TakeNote takeNote;
	
	public RectTransform noteContainerTransform;
	
	[HideInInspector]
	public bool rightDrive;
	
	[HideInInspector] 
	public bool insideView = true;
	public Sprite outside_sx;
	public Sprite outside_dx;
	public Sprite inside_sx;
	public Sprite inside_dx;
	public Image background_img;
	public RectTransform background_rt;
	
	[HideInInspector] public string note;
	
	/// <summary>
	/// Filled in Awake, before any item can move, so later shows can put the items back at their
	/// recorded positions.
	/// </summary>
	private IDictionary<string, Vector3> OBUItemsPositionDict;
	
	public OBU_Items 		obu_terminal;
	public OBU_Items 		obu_accelerometer;
	public OBU_Items 		obu_gps;
	public OBU_Items 		obu_gsm;
	
	public Button btChangeView;
	public Button btChangeDrive;
	public Button btNotePreview;
	public Button btNoteIcon;
	
	public BoxCollider2D insideCollider2D;
	public BoxCollider2D outsideCollider2D;
	
	void Awake()
	{
		OBUItemsPositionDict = new Dictionary<string, Vector3>();
		OBUItemsPositionDict[OBU_ITEM_TERMINAL] = obu_terminal.transform.localPosition;
		OBUItemsPositionDict[OBU_ITEM_ACCELEROMETER] = obu_accelerometer.transform.localPosition;
		OBUItemsPositionDict[OBU_ITEM_GPS] = obu_gps.transform.localPosition;
		OBUItemsPositionDict[OBU_ITEM_GSM] = obu_gsm.transform.localPosition;
	}
	
	// Use this for initialization
	void Start () 
	{
		ServicesManager.instance.ServicesUtils.gameObjectsEnabler.addGameObjectIfNotExits(OBU_POSITION_PANEL_ANIMATOR_INDEX, this.gameObject);
		takeNote.parentTransform = noteContainerTransform;
		// Start always begins in the inside view; the background sprite is not set here.
		insideView = true;
		ChangeCollider(insideView);
	}
	
	/// <summary>
	/// Null is invalid. Empty or whitespace counts as valid, as does "true" in any case. For
	/// example, " TRUE " gives true and "false" gives false.
	/// </summary>
	public bool CheckOBUItemValid(string item)
	{
		if (item != null && item.Trim().Equals(string.Empty))
		{
			return true;
		}
		
		if (item != null && item.Trim().ToLower().Equals(OBU_ITEM_VALID))
		{
			return true;
		}
		
		return false;
	}
	
	#region IAnimatorEventListener implementation
	public void AnimatorChangeCallback (int index)
	{
		if (index == OBU_POSITION_PANEL_ANIMATOR_INDEX)
		{
			EVVIVIAVoucher voucher = ServicesManager.instance.evviviaMobileVoucher;
			
			obu_accelerometer.gameObject.SetActive(CheckOBUItemValid(voucher.Acc.Value));
			obu_terminal.gameObject.SetActive(CheckOBUItemValid(voucher.Bb.Value));
			obu_gps.gameObject.SetActive(CheckOBUItemValid(voucher.Gps.Value));
			obu_gsm.gameObject.SetActive(CheckOBUItemValid(voucher.Gsm.Value));
			
			// changeDrive toggles the flag, so the !rightDrive guard makes "EN" force right drive
			// without flipping it back on a later show.
			if (LanguageLoader.instance.GetPrefLanguage().Equals("EN") && !rightDrive)
			{
				this.changeDrive();
			}
			
			// Positions are restored after the drive change, so the items start from their
			// recorded places on every show.
			obu_terminal.transform.localPosition = OBUItemsPositionDict[OBU_ITEM_TERMINAL];
			obu_accelerometer.transform.localPosition = OBUItemsPositionDict[OBU_ITEM_ACCELEROMETER];
			obu_gps.transform.localPosition = OBUItemsPositionDict[OBU_ITEM_GPS];
			obu_gsm.transform.localPosition = OBUItemsPositionDict[OBU_ITEM_GSM];
		}
	}
	#endregion
	
	public void changeView()
	{
		insideView = !insideView;
		setBackgroundImage();
	}
	
	public void changeDrive()
	{
		rightDrive = !rightDrive;
		setBackgroundImage();
	}
	
	public void setBackgroundImage()
	{
		// The outside view uses outside_dx when rightDrive is set and outside_sx otherwise; the
		// inside view picks inside_dx or inside_sx the same way.
		if (!insideView)
		{
			ChangeCollider(false);
			if (rightDrive)
			{
				background_img.overrideSprite = outside_dx;
			}
			else
			{
				background_img.overrideSprite = outside_sx;
			}
		}
		else
		{
			ChangeCollider(true);
			if (rightDrive)
			{
				background_img.overrideSprite = inside_dx;
			}
			else
			{
				background_img.overrideSprite = inside_sx;
			}
		}
	}
	
	/// <summary>
	/// Maps each SendOBUPosition.OBUItem value to its item and forwards the validity to
	/// SwitchSprite.
	/// </summary>
	public void SwitchItemSprite(SendOBUPosition.OBUItem item, bool isValid)
	{
		switch (item) {
			case SendOBUPosition.OBUItem.Terminal:
				obu_terminal.SwitchSprite(isValid);
				break;
			case SendOBUPosition.OBUItem.Accelerometer:
				obu_accelerometer.SwitchSprite(isValid);
				break;
			case SendOBUPosition.OBUItem.GSM:
				obu_gsm.SwitchSprite(isValid);
				break;
			case SendOBUPosition.OBUItem.GPS:
				obu_gps.SwitchSprite(isValid);
				break;
		}
	}
	
	/// <summary>
	/// Enables exactly one collider, the inside one while insideView is set.
	/// </summary>
	public void ChangeCollider(bool isInsideView)
	{
		insideCollider2D.enabled = insideView;
		outsideCollider2D.enabled = !insideView;
	}
	
	#region INoteCallback implementation
	public void NoteCallbackShow (TakeNote takeNote)
	{
		
	}

	public void NoteCallback (TakeNote takeNote)
	{
		note = takeNote.Note;
	}

	public void NoteCallbackRemoved (TakeNote takeNote)
	{
		note = string.Empty;
	}
	#endregion
}
