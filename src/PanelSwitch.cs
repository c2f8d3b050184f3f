/*
 * Walks a voucher through its installation steps. The voucher's bitmask list holds the steps and
 * BitmaskIndex points at the current one. GotoCurrentPanel reads that step's operation and picks
 * the animator panel number and title. It then writes the step state to memory and to the
 * database. GotoNextPanel advances the index, and steps that must be skipped advance by calling it
 * again from inside GotoCurrentPanel. The CIF step fetches failure causes asynchronously and is
 * shown only when ServicesManager calls DoEvent back. A network error offers to continue offline
 * through the yes/no dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The method name matches the message that SetAnimatorIndex broadcasts over the canvas.
/// </summary>
public interface IAnimatorEventListener {
	void AnimatorChangeCallback(int index);
}

public class PanelSwitch : MonoBehaviour, AlertDialogCallback, IEventListener, IYesNoDialogCallback {
	/// <summary>
	/// These integers are written into the animator's PanelNumber parameter and passed to
	/// gameObjectsEnabler. NotFound marks a step that was skipped rather than shown.
	/// </summary>
	public enum MainPanelNumberAnimatorEnum {
		NotFound = -1,
		CIF = 0,
		VoucherSearch = 1,
		OBUAssociation = 2,
		OBUPosition = 3,
		OBUDiagnostic = 4,
		Signature = 5,
		VehicleCheckDamages = 6,
		DocumentCheck = 7,
		VehicleCheckModifications=8,
		VehicleChangeData=9,
		Survery=10,
		CardRF=11,
		Disassembly=12,
		DisassemblyReport=13
	}

	public const string MAIN_PANEL_TAG = "MainPanelTag";
	public const string ANIMATOR_PANEL_NUMBER = "PanelNumber";
	private const int VOUCHER_PANEL_ANIMATOR_INDEX = 1;
	/// <summary>
	/// Seconds that Start waits before SendLoginNotifications runs through Invoke.
	/// </summary>
	private const float LOGIN_EVENT_DELAY = 3.0f;

	public TopBar topBar;
	public AlertDialog alertDialog;
	public LoadingScript loading;
	public Canvas canvas;
	public Text lblInstallerName;
	public SignaturePanel signaturePanel;

	private GameObject mainPanel;
	/// <summary>
	/// Cached in Awake. ProceedScript reads its PanelNumber parameter.
	/// </summary>
	[HideInInspector]
	public Animator mainPanelAnimator;
	public GameObject CIFPanel;
	public CifSceneScript cifSceneScript;
	/// <summary>
	/// Read by ToggleCifScene 0.2 seconds after SetActiveCIF, so the last value set before that
	/// delayed call wins.
	/// </summary>
	private bool cifEnabled;
	[HideInInspector]
	public BitMask.OperationEnum operation;
	[HideInInspector]
	public MainPanelNumberAnimatorEnum animatorNumber;
	/// <summary>
	/// getCurrentPanelIndex reads this name, while SetAnimatorIndex always writes
	/// ANIMATOR_PANEL_NUMBER, so the two agree only while this keeps its default.
	/// </summary>
	public string paramName = ANIMATOR_PANEL_NUMBER;
	public YesNoDialog yesNoDialog;

	/// <summary>
	/// Setting a voucher resets BitmaskIndex to 0, so a newly chosen voucher starts at its first
	/// step.
	/// </summary>
	public EVVIVIAVoucher EVVIVIAVoucher {
		get { return ServicesManager.instance.evviviaMobileVoucher;}
		set { BitmaskIndex = 0; ServicesManager.instance.evviviaMobileVoucher = value;} 
	}
	/// <summary>
	/// Reads through the current voucher with no null check, so a voucher must be set before this
	/// is used.
	/// </summary>
	public string[] BitmaskList {
		get { return ServicesManager.instance.evviviaMobileVoucher.BitmaskList.List;}
	}

	public int BitmaskIndex { get; set; }
	

	/// <summary>
	/// Needs an object tagged MainPanelTag with an Animator present before any panel switching
	/// happens.
	/// </summary>
	void Awake() {
		this.mainPanel = GameObject.FindGameObjectWithTag (MAIN_PANEL_TAG);
		this.mainPanelAnimator = mainPanel.GetComponent<Animator> ();
		
	}

	// Use this for initialization
	void Start () {
		// The login notifications go out after a delay, so they do not block the scene start.
		SceneManager.instance.loadingPrefab = loading.gameObject;
		Invoke ("SendLoginNotifications", LOGIN_EVENT_DELAY);
		if (ServicesManager.instance.evviviaMobileLogin.EVVIVIABody != null) { 
			string name = ServicesManager.instance.evviviaMobileLogin.EVVIVIABody.EVVIVIAUser.EVVIVIAInstallerName;
			// Names longer than 27 characters are cut to 26 and given "...". A 30-character name
			// shows as 29 characters, and a 27-character name is shown whole.
			this.lblInstallerName.text = name.Length > 27 ? name.Substring(0,26) + "..." : name;
		} else {
			this.lblInstallerName.text = "[AUTOLOGIN ENABLED! be careful!]";
		}
		
		
		System.Collections.IDictionary paramsDict = SceneManager.instance.getCurrentSceneParam ().ParamDictionary;
		// Only the key's presence is tested here. Its value is not read.
		if (paramsDict.Contains ("bitmaskIndex")) {
			
			if (ServicesManager.instance.evviviaMobileVoucher != null && ServicesManager.instance.evviviaMobileVoucher.IdVoucher!=null ) {
				// The step list is rebuilt from InstallationBitmask before GotoCurrentPanel reads
				// it.
				ServicesManager.instance.evviviaMobileVoucher.BitmaskList.GenerateBitmaskList(ServicesManager.instance.evviviaMobileVoucher.InstallationBitmask.Value);

				this.GotoCurrentPanel ();
				GameObject mainPanel = GameObject.FindGameObjectWithTag (PanelSwitch.MAIN_PANEL_TAG);
			} else {
				this.GotoSearchVoucherPanel ();
			}

		} else {
			BitmaskIndex = 0;
			this.GotoSearchVoucherPanel ();
		}

	}
	void OnDestroy() {
		// Unregisters so ServicesManager no longer delivers events to this destroyed component.
		ServicesManager.instance.RemoveEventListener (this);
	}
	private void SendLoginNotifications () {
		if (ServicesManager.instance.evviviaMobileLogin.EVVIVIABody != null) {
			ServicesManager.instance.SendLoginNotifications ();
		} else {
			Debug.LogWarning ("DEBUG AUTOLOGIN - Failed");
		}
	}

	/// <summary>
	/// The loading indicator is hidden for every event type. On a CIF success the causes are stored
	/// and the CIF panel is shown. On a failure the server's status text appears in an alert. A
	/// WWWError asks whether to go offline, and the answer comes back through YesNoDialogPress.
	/// </summary>
	public void DoEvent(ServicesManager.ServiceEventType serviceEventType, System.Object obj) {
		topBar.LoadingScript.ShowIndicator (false);
		if (serviceEventType == ServicesManager.ServiceEventType.CIFCauses) {
			OCTOEMobile evviviaEmobile = (OCTOEMobile) obj;

			if (evviviaEmobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK) {

				ServicesManager.instance.evviviaCifFailureCauses = evviviaEmobile.EVVIVIABody.EVVIVIAFailureCauses;
				cifSceneScript.SelectRightCauses(evviviaEmobile.EVVIVIABody.EVVIVIAFailureCauses);
				
				this.SetAnimatorIndex((int)MainPanelNumberAnimatorEnum.CIF);
				this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("cif", "cif_page_title");
				SetActiveCIF(true);
			} else {
				alertDialog.message.text = evviviaEmobile.StatusDescription; 
				alertDialog.ShowAlert ();
			}

		}
		if (serviceEventType == ServicesManager.ServiceEventType.WWWError) {
			this.yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField ("common", "goto_offline");
			this.yesNoDialog.AddListener(this.gameObject);
			this.yesNoDialog.ShowAlert(gameObject);
		}


	}

	public void PrintOperation () {
		if (this.EVVIVIAVoucher != null) {
			Debug.Log ("BitMaskOperation - Operation:" + ServicesManager.instance.ServicesUtils.BitMask.GetOperation (this.BitmaskList [this.BitmaskIndex]));
		} else {
			Debug.Log ("Set the evviviaEmobile before!!!");
		}
		
	}


	public void GotoSearchVoucherPanel() {
		// Clears the shared current voucher, so EVVIVIAVoucher reads null until a row is chosen
		// again.
		ServicesManager.instance.evviviaMobileVoucher = null;
		this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageSearchVoucher", "title_pageSearchVoucher");
		this.SetAnimatorIndex((int)MainPanelNumberAnimatorEnum.VoucherSearch);
		SetActiveCIF(false);
		// The search panel's objects are enabled one second later, after SetAnimatorIndex has
		// already switched the animator.
		Invoke("EnableGameobjectVoucherPanel",1f);
	}
	public void EnableGameobjectVoucherPanel() {
		ServicesManager.instance.ServicesUtils.gameObjectsEnabler.enableGameObject ((int)MainPanelNumberAnimatorEnum.VoucherSearch);
	}

	public void GotoDocumentCheckPanel() {
		// Restarts the voucher from its first step.
		BitmaskIndex = 0;
		this.GotoCurrentPanel ();
	}

	/// <summary>
	/// Only sends the request. The panel switches when the response reaches DoEvent, and that
	/// requires a voucher with an IdVoucher.
	/// </summary>
	public void GotoCIFPanel() {
		topBar.LoadingScript.ShowIndicator (true);
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.CIFCauses, this);
		ServicesManager.instance.DoFailureCausesRequest (ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, this);
	}
	private void SetActiveCIF() {
		SetActiveCIF(true);
	}
	/// <summary>
	/// The canvas-group change is delayed 0.2 seconds through Invoke, while the animator callback
	/// runs at once.
	/// </summary>
	private void SetActiveCIF(bool value) {
		this.cifEnabled = value;
		this.cifSceneScript.AnimatorChangeCallback (value);

		Invoke("ToggleCifScene",0.2f);
	}
	private void ToggleCifScene() {
		this.cifSceneScript.canvasGroup.alpha = this.cifEnabled ? 1 : 0;
		this.cifSceneScript.canvasGroup.blocksRaycasts = this.cifEnabled;
		this.cifSceneScript.canvasGroup.interactable = this.cifEnabled;
		if (this.cifEnabled) {
			// Panels are toggled only on enable. Disabling just hides the group and blocks its
			// input.
			this.cifSceneScript.TogglePanels(this.cifEnabled);
		}
	}

	/// <summary>
	/// Sends the current step, and the next step or null if this is the last, to the database.
	/// Example: with 3 steps, index 2 sends list[2] and null, and index 3 completes the voucher
	/// instead.
	/// </summary>
	public void UpdateEvviviaVoucherBitmask() {
		if (this.BitmaskIndex < this.BitmaskList.Length) {
			String processedBitmask = this.BitmaskList [this.BitmaskIndex];
			String nextProcessed = null;
			if (this.BitmaskIndex + 1 < this.BitmaskList.Length) {
                nextProcessed = this.BitmaskList[this.BitmaskIndex + 1];
            }
			if (!ServicesManager.instance.UpdateVoucherBitmaskOnDB(processedBitmask, nextProcessed)) {
				Debug.LogWarning("PanelSwitch - Unable to update voucher: " + this.EVVIVIAVoucher.IdVoucher.Value);
			}
		}	else {
			ServicesManager.instance.VoucherCompleted();
		}
	}
	/// <summary>
	/// Keeps the same pair in memory only, and does nothing once the index is past the end.
	/// </summary>
	public void UpdateEvviviaVoucherBitmaskOnRAM() {
		if (this.BitmaskIndex < this.BitmaskList.Length) {
			String processedBitmask = this.BitmaskList [this.BitmaskIndex];
			String nextProcessed = null;
			if (this.BitmaskIndex + 1 < this.BitmaskList.Length) {
                nextProcessed = this.BitmaskList[this.BitmaskIndex + 1];
            }
			ServicesManager.instance.UpdateVoucherBitmaskOnRAM(processedBitmask, nextProcessed);
		}
	}

	

	/// <summary>
	/// Can recurse: GotoCurrentPanel calls this for skipped steps, so several steps may be passed
	/// in one call chain.
	/// </summary>
	public void GotoNextPanel() {
		this.BitmaskIndex ++;
		this.GotoCurrentPanel ();
	}
	public void GotoCurrentPanel () {
		// Re-enables the proceed button that ProceedScript disables while validating and sending.
		this.topBar.ProceedButton.interactable = true;
		this.topBar.LoadingScript.ShowIndicator(false);
		// With no voucher selected nothing changes.
		if (this.EVVIVIAVoucher != null) {
			this.gameObject.SetActive(true);
			SetActiveCIF(false);
			// Default panel. An operation that matches no case below leaves this value and so
			// shows the search panel.
			this.animatorNumber = MainPanelNumberAnimatorEnum.VoucherSearch;
			topBar.btProceed.SetActive(true);
			topBar.btBackToSearchVoucher.SetActive(true);
			topBar.slider.SetActive(true);
			
			
			if (this.BitmaskIndex < this.BitmaskList.Length) {
				operation = this.GetOperation();
				this.topBar.slider.GetComponent<Slider>().value = BitMask.GetSliderProgression(this.BitmaskList[this.BitmaskIndex]);
				topBar.slider.SetActive(true);
				
				
				switch (operation) {
				   
					// A Start step is never shown. After the nested call returns, animatorNumber
					// holds what that call set, so the animator and bitmask updates below run
					// again for the already advanced index.
					case BitMask.OperationEnum.Start:
						this.GotoNextPanel();
						break;
					case BitMask.OperationEnum.Cif :
						GotoCIFPanel();
						// SetAnimatorIndex below shows CIF at once, and DoEvent sets it again when
						// the causes arrive.
						this.animatorNumber = MainPanelNumberAnimatorEnum.CIF;
						this.topBar.btProceed.SetActive(true);
						topBar.btBackToSearchVoucher.SetActive(true);
						break;
					case BitMask.OperationEnum.DocumentCheck :
						animatorNumber = MainPanelNumberAnimatorEnum.DocumentCheck;
						this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageDocuments", "title_pageDocuments");
						break;
					case BitMask.OperationEnum.VehicleCheckDamages:
						animatorNumber = MainPanelNumberAnimatorEnum.VehicleCheckDamages;
						this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageCheckVehicle", "title_pageCheckVehicle");
						break;
					case BitMask.OperationEnum.VehicleCheckModifications:
						animatorNumber = MainPanelNumberAnimatorEnum.VehicleCheckModifications;
						this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageChangeAuto", "title_pageChangeAuto");
						break;
					case BitMask.OperationEnum.OBUAssociation :
						animatorNumber = MainPanelNumberAnimatorEnum.OBUAssociation;
						this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageVoucherIMEI", "title_pageVoucherIMEI");
						break;
					case BitMask.OperationEnum.OBUPosition :
						animatorNumber = MainPanelNumberAnimatorEnum.OBUPosition;
						this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageOBUPosition", "title_pageOBUPosition");
						break;
					case BitMask.OperationEnum.OBUDiagnostic :
						// Diagnostics are skipped for offline vouchers by moving straight to the
						// next step.
						if (this.EVVIVIAVoucher.isOffline) {
							animatorNumber = MainPanelNumberAnimatorEnum.NotFound;
							this.GotoNextPanel();
						} else {
							animatorNumber = MainPanelNumberAnimatorEnum.OBUDiagnostic;
							this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageDiagnostic", "title_pageDiagnostic");
						}
						break;
					case BitMask.OperationEnum.SignatureVehicleCheck :
						animatorNumber = MainPanelNumberAnimatorEnum.Signature;
						this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageSignature", "title_pageSignature");
						this.signaturePanel.SignatureType = SignaturePanel.SignatureTypeEnum.SignatureVehicleModification;
						break;
					case BitMask.OperationEnum.SignatureReport:
						animatorNumber = MainPanelNumberAnimatorEnum.Signature;
						this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageSignature", "title_pageSignature");
						this.signaturePanel.SignatureType = SignaturePanel.SignatureTypeEnum.SignatureReport;
						break;
					case BitMask.OperationEnum.VehicleChangeData :
						animatorNumber = MainPanelNumberAnimatorEnum.VehicleChangeData;
						this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageUpdateKM", "title_pageUpdateKM");
						break;
				case BitMask.OperationEnum.CardRF :
						animatorNumber = MainPanelNumberAnimatorEnum.CardRF;
						this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageCardRF", "cardRF_page_title");
						break;
				case BitMask.OperationEnum.Disassembly :
					animatorNumber = MainPanelNumberAnimatorEnum.Disassembly;
					this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageDisassembly", "disassembly_page_title");
					break;
				case BitMask.OperationEnum.DisassemblyReport :
					animatorNumber = MainPanelNumberAnimatorEnum.DisassemblyReport;
					this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageSignature", "title_pageSignature");
					break;
				case BitMask.OperationEnum.Survey :
					// With no login body or no survey configured, the survey step is skipped as the
					// offline diagnostic is; as the last step, that ends the job.
					if ( ServicesManager.instance.evviviaMobileLogin.EVVIVIABody != null){
						EVVIVIASurvery[] surveries = ServicesManager.instance.evviviaMobileLogin.EVVIVIABody.EVVIVIAUser.EVVIVIASurvery;
						if (surveries != null && surveries.Length > 0) {
							animatorNumber = MainPanelNumberAnimatorEnum.Survery;
							this.topBar.title.GetComponent<Text>().text = LanguageLoader.instance.GetWordByPageField ("pageSurvey", "title_pageSurvey");
						} else {
							animatorNumber = MainPanelNumberAnimatorEnum.NotFound;
							this.GotoNextPanel();
						}
					} else {
						animatorNumber = MainPanelNumberAnimatorEnum.NotFound;
						this.GotoNextPanel();
					}
					break;
				}
				
				// NotFound means a nested GotoNextPanel has already shown and saved the following
				// step.
				if (!animatorNumber.Equals(MainPanelNumberAnimatorEnum.NotFound)) {
					this.SetAnimatorIndex((int) animatorNumber);
					
					this.UpdateEvviviaVoucherBitmaskOnRAM();
				}
				
				
			} else {
				// The index is past the last step. Pressing the alert calls AlertDialogPress,
				// which returns to voucher search.
				if (ServicesManager.instance.evviviaMobileVoucher.isOffline) {
					this.alertDialog.message.text = LanguageLoader.instance.GetWordByPageField("common", "voucher_offline_end");
					this.alertDialog.AddListener(this.gameObject);
					this.alertDialog.ShowAlert(this.gameObject);
				} else {
					this.alertDialog.message.text = LanguageLoader.instance.GetWordByPageField("common", "voucher_online_end");
					this.alertDialog.AddListener(this.gameObject);
					this.alertDialog.ShowAlert(this.gameObject);
				}
				
			}
			// Runs on both branches. When past the end, this marks the voucher completed.
			this.UpdateEvviviaVoucherBitmask();
			
		}
	}
	public void AlertDialogPress() {
		this.GotoSearchVoucherPanel();
	}
	/// <summary>
	/// Enables the panel's objects first, then sets the animator, then broadcasts the index to
	/// every component under the canvas that has AnimatorChangeCallback. Having no receiver is
	/// allowed.
	/// </summary>
	private void SetAnimatorIndex(int index) {
		ServicesManager.instance.ServicesUtils.gameObjectsEnabler.enableGameObject (index);
		mainPanelAnimator.SetInteger(ANIMATOR_PANEL_NUMBER,index);
		
		this.canvas.BroadcastMessage("AnimatorChangeCallback",index, SendMessageOptions.DontRequireReceiver);

	}
	
	public BitMask.OperationEnum GetOperation() {
		// Indexing throws if BitmaskIndex is at or past the end of the list, so callers must stay
		// within a valid step.
		BitMask.OperationEnum opEnum = ServicesManager.instance.ServicesUtils.BitMask.GetOperation (this.BitmaskList [this.BitmaskIndex]);
		if(ServicesManager.instance.DEBUG) {
			Debug.Log ("Panel Swith - GetOperation:" + opEnum);
		}
		return opEnum;
	}

	public int  getCurrentPanelIndex() {
		return mainPanelAnimator.GetInteger(paramName);
	}

	public void YesNoDialogPress (YesNoDialog.YesNoDialogButtonEnum yesNoButton) {
		// The listener is removed first, so the dialog does not call this object back again.
		this.yesNoDialog.RemoveListener (this.gameObject);
		switch (yesNoButton) {
			case YesNoDialog.YesNoDialogButtonEnum.YES :
			 	// YES marks the voucher offline and saves the voucher and the login locally. NO
			 	// leaves everything as it was.
			 	ServicesManager.instance.evviviaMobileVoucher.isOffline = true;
				ServicesManager.SQLStatementTypeEnum sqlStatementType;
				ServicesManager.instance.SaveVoucher(global::EVVIVIAVoucher.ToEvviviaVoucherDTO(ServicesManager.instance.evviviaMobileVoucher),out sqlStatementType);
				ServicesManager.instance.SaveLogin();
			break;
			case YesNoDialog.YesNoDialogButtonEnum.NO :
				break;

		}
	}
}
