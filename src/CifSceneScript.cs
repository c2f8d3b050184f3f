/*
 * Drives the CIF failure form. On the form step, DoSend checks the chosen cause, the no-show
 * timer, the photo, GPS and documents, then moves the animator to the signature panel. On the
 * signature step, DoSend starts an asynchronous signature capture, and ScreenShotCallback finishes
 * it by calling SendCifFailure. SendCifFailure saves the request locally when offline or sends it
 * through ServicesManager. DoEvent handles the reply with an alert, or on WWWError offers to go
 * offline. The private request fields are shared state, filled by the photo and note callbacks and
 * by DoSend, and read by SendCifFailure.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class CifSceneScript : MonoBehaviour, IAnimatorEventListener, IServiceSend, IEventListener, IUILineRenderer, INoteCallback, IPhotoCallback, IYesNoDialogCallback {

	/// <summary>
	/// This is the PanelNumber value of the signature panel. DoSend compares against it to tell the
	/// form step from the signature step.
	/// </summary>
	public const int PANEL_SIGNATURE_INDEX = 6;

	public const string PANEL_NUMBER = "PanelNumber"; //NB variabile watch dalla animator 'SceneAnimation' per mostrare  pannelli del CIF

	public const int ANIMATOR_INDEX = 0; //index of animators

	/// <summary>
	/// When true, DoSend pre-fills a fixed coordinate so the GPS check can pass without a fix. A
	/// live or last-known reading still overwrites it.
	/// </summary>
	public bool DEBUG = false;

	public YesNoDialog yesNoDialog;

	//********************************* REQUEST VARIABLES *************************************
	#region
	private string voucherID = string.Empty;
	
	/// <summary>
	/// Reset on every DoSend attempt to milliseconds since 1970.
	/// </summary>
	private string timeMs = string.Empty;
	
	/// <summary>
	/// Set by PhotoCallback and cleared by PhotoCallbackRemoved, never by DoSend's reset. A null or
	/// empty value fails validation.
	/// </summary>
	private string imageBase64;
	
	private string note = string.Empty;
	
	private int intType = 0;
	
	private int intImageType = 0;
	
	/// <summary>
	/// Stays null when no location source applies. Null or "0;0" fails validation.
	/// </summary>
	private string gpsCoordinate;
	
	/// <summary>
	/// Holds comma-separated DocCode names built by SetDocumentCodeValues.
	/// </summary>
	private string strDocCode = String.Empty;
	
	/// <summary>
	/// An empty string means the signature is not yet captured. ScreenShotCallback relies on this
	/// to tell which screenshot has arrived.
	/// </summary>
	private string dealerSign = String.Empty;
	
	private string clientSign = String.Empty;

	#endregion

	/// <summary>
	/// Each value is read from the CifType component of the selected cause toggle and sent as the
	/// request type.
	/// </summary>
	public enum Type {
		
		NoShow = 1,
		NoDocument = 2,
		VehicleTooDamaged = 3,
		VehicleModified = 4,
		ClientUnwilled = 5,
		EngineerRisk = 6,
		InstallationFail = 7
	};
	
	/// <summary>
	/// Read from a CifImageType component on the cause toggle or on the document-provider toggle.
	/// </summary>
	public enum ImageType {

		NoShow = 0,
		VehicleTooDamage = 1,
		ModifiedVehicle = 2,
		VehicleOSF = 3,
		VehicleOSR = 4,
		VehicleNSF = 5,
		VehicleNSR = 6,
		InstallationFail = 7,
		EngineerRisk = 8,
		ClientUnwilled = 9
	};

	/// <summary>
	/// The member names, not the numbers, go into the request, because SetDocumentCodeValues uses
	/// ToString.
	/// </summary>
	public enum DocCode {
		
		DL_COUNT_1 = 0,
		DL_COUNT_2 = 1,
		DL_COUNT_3 = 2,
		DL_COUNT_4 = 3,
		V_OSR = 4,
		V_OSF = 5,
		V_NSR = 6,
		V_NSF = 7,
		DL_PHOTOCARD = 8,
		DL_COUNT = 9,
		V_MOT = 10,
		NO_CLAIMS = 11,
		V5C_LOG = 12
	};
	
	//********************************* PANELS/TOGGLES VARIABLES *************************************
	#region
	public CanvasGroup canvasGroup;
	
	public AlertDialog alertDialog;

	public ToggleGroup checkSelectPanel;
	public ToggleGroup documentProviderToggleGroup;
	
	public Toggle rndNSF;
	public Toggle checkCounterpart;
	public Toggle checkPhotocard;
	public Toggle checkCounterpart_1;
	public Toggle checkCounterpart_2;
	public Toggle checkCounterpart_3;
	public Toggle checkCounterpart_4;
	public Toggle checkV5c;
	public Toggle checkProofNoClaim;
	public Toggle checkVehicleMot;

	public PanelToggleGroupScript panelToggleGroupScript;
	
	public LocationServiceScript locationService;
	#endregion
	
	public GameObject[] panels;

	public GameObject panelSignatureDealer;
	public GameObject panelSignatureClient;
	public Toggle toogleNoShow;
	
	//sign variables
	public Animator animator;
	public UILineRenderer dealerLineRenderer;
	public UILineRenderer clientLineRenderer;
	public PanelSwitch panelSwitch;
	public CifNoShowTimer cifTimer;

	public TopBar topBar;

	public TakePhoto[] photos;
	public TakeNote[] notes;

	// Use this for initialization
	void Start () {
		// OnDestroy removes this listener again.
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.CIFFailure, this);
	}

	void OnDestroy() {
		ServicesManager.instance.RemoveEventListener (this);
	}
	
	public void RemoveNote() {
		note = string.Empty;
	}
	
	/// <summary>
	/// Hides every panel, and for index 0 also disables the proceed button.
	/// </summary>
	public void AnimatorChangeCallback(int index) {

		TogglePanels (false);

		switch (index) {
		case ANIMATOR_INDEX:
			topBar.ProceedButton.interactable = false;
			break;
		}
	}

	public void TogglePanels(bool value) {
		foreach (GameObject panel in panels) {
			panel.SetActive(value);
		}
	}

	#region IEventListener implementation
	
	public void DoEvent (ServicesManager.ServiceEventType serviceEventType, object obj)
	{
		// Runs first for every event type, so the proceed button is usable again whatever the
		// reply.
		topBar.LoadingScript.ShowIndicator (false);

		topBar.ProceedButton.interactable = true;

		if (serviceEventType == ServicesManager.ServiceEventType.CIFFailure) {

			// The CIFFailure payload must be an OCTOEMobile, or this cast throws
			// InvalidCastException.
			OCTOEMobile eMobile = (OCTOEMobile)obj;

			if (eMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK) {
				panelSwitch.GotoSearchVoucherPanel();

				alertDialog.message.text = LanguageLoader.instance.GetWordByPageField("cif", "send_success");	

				alertDialog.ShowAlert ();
			} else { //transazioni fallita
				alertDialog.message.text = eMobile.StatusDescription;	

				alertDialog.ShowAlert ();
			}
		}
		
		//navigator offline
		if (serviceEventType == ServicesManager.ServiceEventType.WWWError) {
			// Registers this object and passes it as the sender. YesNoDialogPress removes the
			// registration again.
			yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField("common", "goto_offline");	

			//register yesNoDialog
			yesNoDialog.AddListener(this.gameObject);
			
			//show yesNoDialog
			yesNoDialog.ShowAlert(this.gameObject);

		}
	}
	#endregion
	
	#region IServiceSend
	
	/// <summary>
	/// This is the two-step proceed handler. Off the signature panel it validates the form and
	/// either shows all collected errors or opens the signature panel. On the signature panel it
	/// starts the dealer screenshot, and the result arrives in ScreenShotCallback.
	/// </summary>
	public void DoSend () {

		if (animator.GetInteger(PANEL_NUMBER) != PANEL_SIGNATURE_INDEX) {

			//the code is inside 'else' because the 'dealerLineRenderer.TakeScreenShot()' is async; indeed, the 'SendCifFailure()' method will call on screenShot callback
			canvasGroup.interactable = false;

			if (panelToggleGroupScript.toggleNoFailure.isOn == false) { //panel being sent is not default panel 
				
				string errorMessage = string.Empty;
				
				bool isValid = true;
				
				//reset request parameters
				voucherID = string.Empty;
				// The request fields are reset on each attempt. imageBase64 and note are kept
				// because the photo and note callbacks own them.
				timeMs = ServicesManager.instance.ServicesUtils.TimeIntervalSince1970Ms ().ToString ();
				intType = 0;
				intImageType = 0;
				strDocCode = string.Empty;
				dealerSign = string.Empty;
				clientSign = string.Empty;
				gpsCoordinate = null;
				voucherID = ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value;
				
				if(DEBUG)
					gpsCoordinate = "999;999";
				
				if (panelToggleGroupScript.toggleNoShow.isOn == true) {
					
					isValid = isValid && CheckTimerValid (out errorMessage);
				}
				
				// Short-circuiting keeps a timer error. CheckSelectedValid overwrites
				// errorMessage, but it runs only while everything so far is valid.
				isValid = isValid && CheckSelectedValid(out errorMessage);
				
				if (isValid == true) { //click from an available panel
					
					// From here messages are appended, so image, GPS and document problems are
					// reported together in one alert.
					if (imageBase64 == null || imageBase64.Equals(string.Empty)) {
						isValid = false;
						errorMessage = errorMessage + LanguageLoader.instance.GetWordByPageField("cif", "image_missing") + "\n";
					}
					
					//get GPS position
					if (locationService.GPSActive()) {
					
							// Live GPS is preferred. When offline without GPS, the last known
							// location is used. Otherwise gpsCoordinate keeps null or the DEBUG
							// value.
							gpsCoordinate = locationService.GPSLocation ();
							Debug.Log ("CifSceneScript - gpscoord: " + gpsCoordinate);
					
					} else if (ServicesManager.instance.evviviaMobileVoucher.isOffline) {
					
							gpsCoordinate = locationService.LastGPSLocation ();
					
					}
					
					// A "0;0" reading counts as no fix.
					if (gpsCoordinate == null || gpsCoordinate != null && gpsCoordinate.Equals ("0;0")) {
						isValid = false;
						errorMessage = errorMessage + LanguageLoader.instance.GetWordByPageField("cif", "gps_location_invalid") + "\n";
					}
					
					SetTypeAndImageType (out intType, out intImageType);
					
					// For the document cause, at least one mandatory document is required. The
					// image type is replaced by the document-provider one only while everything is
					// still valid.
					if (panelToggleGroupScript.toggleDocument.isOn == true) { //set iamge type/doccode relevant to documents
						
						bool isCorrect = SetDocumentCodeValues (out strDocCode, ref errorMessage);
						
						isValid = isValid && isCorrect;
						
						if (isValid == true) {
							
							SetDocumentImageType (out intImageType);
						}
					}
				}
				
				if (isValid == false) { //print error message
					

					topBar.ProceedButton.interactable = true;

					canvasGroup.interactable = true;

					alertDialog.message.text = errorMessage; 

					alertDialog.ShowAlert ();

				} else {


					topBar.ProceedButton.interactable = true;

					// The client signature panel is shown only when toogleNoShow is off.
					panelSignatureClient.SetActive(!(toogleNoShow.isOn));

					animator.SetInteger(PANEL_NUMBER, PANEL_SIGNATURE_INDEX);	
				}
			} else { //default panel has been clicked
				
				// The no-failure choice skips all validation. It marks the voucher's Cif as
				// "false" and moves to the next panel.
				ServicesManager.instance.evviviaMobileVoucher.Cif.Value = "false";
				
				panelSwitch.GotoNextPanel();
			}

		} else {
		
			//pannello conferma
			if (dealerLineRenderer.existsLine()) {
				// Clearing both signatures first makes ScreenShotCallback treat the next
				// screenshot as the dealer's. A drawn dealer line is mandatory.
				dealerSign = string.Empty;
				clientSign = string.Empty;
				dealerLineRenderer.TakeScreenShot ();
			} else {

				topBar.ProceedButton.interactable = true;

				alertDialog.message.text = LanguageLoader.instance.GetWordByPageField("cif", "signature_dealer_mandatory"); 

				alertDialog.ShowAlert ();
			}
		}
	}


	/// <summary>
	/// The lineRenderer argument is not checked; the order of arrival decides which signature is
	/// stored. The first call stores the dealer image and, if the client panel is shown, starts the
	/// client screenshot. With the client panel hidden, the request is sent right away. Otherwise
	/// nothing is sent until the second call stores the client image.
	/// </summary>
	public void ScreenShotCallback (UILineRenderer lineRenderer) {
		
		if (dealerSign.Equals(string.Empty)) { //take dealer screenshot

			dealerSign = lineRenderer.ImageBase64;
			
			if (panelSignatureClient.activeSelf && clientSign.Equals(string.Empty)) { //take client screenshot
				
				clientLineRenderer.TakeScreenShot ();
			}

		} else if (clientSign.Equals(string.Empty)) { //dealerSign has been set

			clientSign = lineRenderer.ImageBase64;
		} 

		//send the request after all signature have been taken
		if ((!dealerSign.Equals (string.Empty) && !panelSignatureClient.activeSelf)) {
			SendCifFailure ();
		} else if (!dealerSign.Equals (string.Empty) && !clientSign.Equals (string.Empty)) {

			SendCifFailure ();
		}
	
	}
	#endregion

	#region IAnimatorEventListener implementation
	//reset panel form
	public void AnimatorChangeCallback(bool value) { //ResetCIF
		// Called by the animator to clear the form; the bool shows or hides the cause toggle
		// panel.
		ResetCifForm ();
		panelToggleGroupScript.gameObject.SetActive (value); 
	}
	#endregion
	
	/// <summary>
	/// Offline, the request is stored locally with no listener and the app returns to voucher
	/// search. Online, the loading indicator is shown and the reply arrives in DoEvent.
	/// </summary>
	public void SendCifFailure() {
		
		//call CIFFailureService when needed
		if (ServicesManager.instance.evviviaMobileVoucher.isOffline) { //navigator offline
			
			ServicesManager.instance.SaveCifFailure(voucherID, intType.ToString(), intImageType.ToString(), imageBase64, gpsCoordinate, timeMs, strDocCode, dealerSign, clientSign, note);
			UIUtil.GetMainPanelSwitch().GotoSearchVoucherPanel(); //horizontal SWITCH
		} else {
		
		topBar.LoadingScript.ShowIndicator (true);

		ServicesManager.instance.SendCIFFailure(voucherID, intType.ToString(), intImageType.ToString(), imageBase64, gpsCoordinate, timeMs, strDocCode, dealerSign, clientSign, note, this);
		}

	}


	
	/// <summary>
	/// Returns the animator to panel 0 and clears the checkboxes, photos, notes, the stored note
	/// and both signature lines.
	/// </summary>
	private void ResetCifForm() {
		if (animator != null) {
			animator.SetInteger (PANEL_NUMBER, 0);
		}
		
		canvasGroup.interactable = true;
		
		rndNSF.isOn = true;
		checkCounterpart.isOn = false;
		checkPhotocard.isOn = false;
		checkCounterpart_1.isOn = false;
		checkCounterpart_2.isOn = false;
		checkCounterpart_3.isOn = false;
		checkCounterpart_4.isOn = false;
		checkV5c.isOn = false;
		checkProofNoClaim.isOn = false;
		checkVehicleMot.isOn = false;

		foreach (TakePhoto photo in photos) {
			photo.RemovePhoto();
		}

		foreach (TakeNote note in notes) {
			note.RemoveNote();
		}
		RemoveNote();

		// A ToggleGroup with allowSwitchOff false refuses to turn its last active toggle off. So
		// switch-off is allowed while clearing and then restored.
		panelToggleGroupScript.toggleDamage.group.allowSwitchOff = true;

		panelToggleGroupScript.toggleDamage.isOn = false;
		panelToggleGroupScript.toggleDocument.isOn = false;
		panelToggleGroupScript.toggleNoShow.isOn = false;
		panelToggleGroupScript.toggleTuning.isOn = false;
		panelToggleGroupScript.toggleNoFailure.isOn = false;

		panelToggleGroupScript.toggleDamage.group.allowSwitchOff = false;
		
		dealerLineRenderer.ClearLine ();
		clientLineRenderer.ClearLine();
	}

	/// <summary>
	/// Returns true with an empty message when at least one of the eight cause toggles is on;
	/// otherwise it returns the choose_invalid text.
	/// </summary>
	public bool CheckSelectedValid(out string errorMessage) {
		errorMessage = string.Empty;
	//CHECK IF ANY TOGGLE FROM THE DEFAULT PANEL IS SELECTED
	if (panelToggleGroupScript.toggleNoFailure.isOn == false && panelToggleGroupScript.toggleNoShow.isOn == false 
	    && panelToggleGroupScript.toggleDocument.isOn == false && panelToggleGroupScript.toggleTuning.isOn == false 
	    && panelToggleGroupScript.toggleDamage.isOn == false 
	    && panelToggleGroupScript.toggleInstallationFail.isOn == false 
	    && panelToggleGroupScript.toggleEngineerRisk.isOn == false 
	    && panelToggleGroupScript.toggleClientUnwilled.isOn == false) {
		
		errorMessage = LanguageLoader.instance.GetWordByPageField("cif", "choose_invalid") + "\n";
		
		}

	return errorMessage.Equals(string.Empty) ? true : false;
	}

	/// <summary>
	/// No-show can be claimed only after the countdown has run out. While it is running, this
	/// returns false with time_invalid.
	/// </summary>
	public bool CheckTimerValid(out string errorMessage) {
		errorMessage = string.Empty;

		if (panelToggleGroupScript.toggleNoShow.isOn == true && !(cifTimer.IsTimeEnded())) { //timer valid
			
			errorMessage = LanguageLoader.instance.GetWordByPageField("cif", "time_invalid") + "\n";
		}

		return errorMessage.Equals(string.Empty) ? true : false;
	}

	/// <summary>
	/// Uses the first active toggle of checkSelectPanel; both values stay 0 if none is on. Example:
	/// a toggle whose CifType is VehicleModified and whose CifImageType is ModifiedVehicle gives 4
	/// and 2. Without a CifImageType, the image type stays 0.
	/// </summary>
	public void SetTypeAndImageType(out int intType, out int intImageType) {
		intType = 0;
		intImageType = 0;
		
		foreach (Toggle toggle in checkSelectPanel.ActiveToggles ()) {
			
			if (toggle.isOn) {
				
				Type cifType = toggle.GetComponent<CifType>().type;
				
				intType = (int)cifType;
				
				CifImageType cifImageTypeComponent = toggle.GetComponent<CifImageType>();
				
				if (cifImageTypeComponent != null) { //already definited DOCUMENT case
					
					intImageType = (int)cifImageTypeComponent.imageType;
				}
				
				break;
			}
		}
	}

	/// <summary>
	/// Stays 0 when no document-provider toggle is on. The active toggle must carry a CifImageType,
	/// or the property access throws.
	/// </summary>
	public void SetDocumentImageType(out int intImageType) {
		intImageType = 0;
		
		foreach (Toggle toggle in documentProviderToggleGroup.ActiveToggles ()) {
			
			if (toggle.isOn) { //use documentProviderToggleGroup to define the imageType
				
				CifImageType cifImageTypeComponent = toggle.GetComponent<CifImageType>();
				intImageType = (int)cifImageTypeComponent.imageType;
				break;
			}
		}
	}

	/// <summary>
	/// Appends the DocCode names of ticked checkboxes in a fixed order and adds document_missing to
	/// errorMessage when needed. Only counterpart, photocard and V5C satisfy the mandatory check;
	/// the other checkboxes are appended but never make it pass. Example: photocard and MOT ticked,
	/// with DL_PHOTOCARD and V_MOT on their components, give "DL_PHOTOCARD,V_MOT" and true.
	/// </summary>
	public bool SetDocumentCodeValues(out string docCode, ref string errorMessage) {
		docCode = String.Empty;
		
		bool hasDocument = false;
		
		if (checkCounterpart.isOn == true) {
			
			docCode = docCode + checkCounterpart.GetComponent<CifDocCode>().docCode.ToString() + ",";
			hasDocument = true;
		}
		
		if (checkPhotocard.isOn == true) {
			
			docCode = docCode + checkPhotocard.GetComponent<CifDocCode>().docCode.ToString() + ",";
			hasDocument = true;
		}
		
		if (checkV5c.isOn == true) {
			
			docCode = docCode + checkV5c.GetComponent<CifDocCode>().docCode.ToString() + ",";
			hasDocument = true;
		}
		
		if (hasDocument == false) { //no doc selected - mandatory check
			errorMessage = errorMessage + LanguageLoader.instance.GetWordByPageField("cif", "document_missing") + "\n";
		}
		
		if (checkCounterpart_1.isOn == true) {
			
			docCode = docCode + checkCounterpart_1.GetComponent<CifDocCode>().docCode.ToString() + ",";
		}
		
		if (checkCounterpart_2.isOn == true) {
			
			docCode = docCode + checkCounterpart_2.GetComponent<CifDocCode>().docCode.ToString() + ",";
		}
		
		if (checkCounterpart_3.isOn == true) {
			
			docCode = docCode + checkCounterpart_3.GetComponent<CifDocCode>().docCode.ToString() + ",";
		}
		
		if (checkCounterpart_4.isOn == true) {
			
			docCode = docCode + checkCounterpart_4.GetComponent<CifDocCode>().docCode.ToString() + ",";
		}
		
		if (checkProofNoClaim.isOn == true) {
			
			docCode = docCode + checkProofNoClaim.GetComponent<CifDocCode>().docCode.ToString() + ",";
		}
		
		if (checkVehicleMot.isOn == true) {
			
			docCode = docCode + checkVehicleMot.GetComponent<CifDocCode>().docCode.ToString() + ",";
		}
		
		//remove the last comma
		if (!docCode.Equals(string.Empty)) {
			// Drops the trailing comma; an empty list stays empty.
			docCode = docCode.Substring(0, docCode.Length - 1);
		} 

		return hasDocument;
	}

	#region setSelectedCauses
	public void SelectRightCauses(EVVIVIAFailureCauses failureCauses) {
		panelToggleGroupScript.SelectRightCauses (failureCauses);
	}
	#endregion

	#region INoteCallback
	public void NoteCallbackShow(TakeNote takeNote) {
		
		// The stored note is cleared when a note is opened or removed and set only when one is
		// confirmed.
		note = string.Empty;
	}

	public void NoteCallback(TakeNote takeNote) {
		
		note = takeNote.Note;
		
	}

	public void NoteCallbackRemoved(TakeNote takeNote) {

		note = string.Empty;

	}
	#endregion

	#region IPhotoCallback

	public void PhotoCallback(TakePhoto takePhoto) {

		// Only the latest photo is kept, and removing any photo clears it.
		imageBase64 = takePhoto.ImageBase64;

	}

	public void PhotoCallbackRemoved(TakePhoto takePhoto) {

		imageBase64 = string.Empty;

	}

	#endregion

	#region IYesNoDialogCallback
	public void YesNoDialogPress(YesNoDialog.YesNoDialogButtonEnum yesNoButton) {

		// The dialog listener is removed on either button. Only YES switches to offline mode and
		// saves the current voucher and the login locally.
		yesNoDialog.RemoveListener (this.gameObject);

		switch (yesNoButton) {

		case YesNoDialog.YesNoDialogButtonEnum.YES :
			
			//navigator offline
			ServicesManager.instance.evviviaMobileVoucher.isOffline = true;

			//create local voucher if voucher does not exist
			ServicesManager.SQLStatementTypeEnum sqlType;
			ServicesManager.instance.SaveVoucher(EVVIVIAVoucher.ToEvviviaVoucherDTO(ServicesManager.instance.evviviaMobileVoucher), out sqlType);		

			ServicesManager.instance.SaveLogin();

			break;
		}


	}
	#endregion
}
