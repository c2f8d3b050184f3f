/*
 * Drives the voucher search screen. It validates the name, surname, plate, voucher-ID and VIN
 * inputs, then either asks ServicesManager for an online search or queries locally stored
 * vouchers, and fills a list with one row per result. Online replies arrive later in DoEvent,
 * which unlocks the canvas, hides the loading indicator and then builds rows or shows an error.
 * Two status codes open a yes/no dialog; a Yes in YesNoDialogPress hands this component to the
 * disassembly form. Each time the animator reaches this panel, the form and list are reset, and in
 * offline mode a stored-voucher search is forced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SearchVoucher : MonoBehaviour, IAnimatorEventListener, IEventListener, IYesNoDialogCallback
{
    /// <summary>
    /// DoEvent treats these status codes as a case the user can confirm, not as a plain error.
    /// </summary>
    public const int DISASSEMBLY_OTHER_INSTALLER = 110;
    public const int DISASSEMBLY_NOT_AUTHORIZED = 120;
    /// <summary>
    /// This panel registers under this index with the game-objects enabler, and
    /// AnimatorChangeCallback compares against it.
    /// </summary>
    private const int VOUCHER_PANEL_ANIMATOR_INDEX = 1;
    public InputField txtName;
    public InputField txtSurname;
    public InputField txtVoucherID;
    public InputField txtPlate;
    public InputField txtVin;
    public Toggle toggleChangeOfVehicle;
    public Toggle toggleSearchVoucherSaved;
    public GameObject prefabResultRow;
    public GameObject ContentPanel;
    public CanvasGroup canvasGroup;
    public SearchVoucherToDisassembly searchVoucherToDisassembly;
    public LoadingScript loading;
    public AlertDialog alertDialog;
    public YesNoDialog yesNoDialog;
    public TopBar topBar;
    public PanelSwitch panelSwitch;
    [HideInInspector]
    public string voucherID;
    [HideInInspector]
    public int transactionStatusCode;

    /// <summary>
    /// Holds the instantiated result rows. UIUtil.DestroyRows is called on this list before each
    /// search and on panel reset, so results do not pile up.
    /// </summary>
    private List<GameObject> rows = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        topBar.slider.SetActive(false);
        topBar.btProceed.SetActive(false);
        topBar.btBackToSearchVoucher.SetActive(false);
        ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.SearchVoucher, this);
        ServicesManager.instance.ServicesUtils.gameObjectsEnabler.addGameObjectIfNotExits(VOUCHER_PANEL_ANIMATOR_INDEX, this.gameObject);
    }

    void OnDestroy()
    {
        ServicesManager.instance.RemoveEventListener(this);
    }
    /// <summary>
    /// Only this panel's index triggers the reset. In offline mode both toggles are locked, saved
    /// search is forced on, and the search runs at once with the just-cleared fields.
    /// </summary>
    public void AnimatorChangeCallback(int index)
    {
        if (index == VOUCHER_PANEL_ANIMATOR_INDEX)
        {
            txtName.text = string.Empty;
            txtSurname.text = string.Empty;
            txtVoucherID.text = string.Empty;
            txtPlate.text = string.Empty;
            txtVin.text = string.Empty;
            UIUtil.DestroyRows(rows);
            if (ServicesManager.instance.IsOfflineMode == true)
            {
                toggleChangeOfVehicle.isOn = false;
                toggleChangeOfVehicle.interactable = false;
                toggleSearchVoucherSaved.isOn = true;
                toggleSearchVoucherSaved.interactable = false;
                DoSearchVoucher();
            }
            else
            {
                toggleChangeOfVehicle.interactable = true;
                toggleSearchVoucherSaved.interactable = true;
            }
        }
    }
    /// <summary>
    /// Runs for every reply this listener receives. It first re-enables the canvas and hides the
    /// spinner that DoSearchVoucher set, whichever branch follows.
    /// </summary>
    public void DoEvent(ServicesManager.ServiceEventType serviceEventType, System.Object obj)
    {
        canvasGroup.interactable = true;
        loading.ShowIndicator(false);
        if (serviceEventType == ServicesManager.ServiceEventType.SearchVoucher)
        {
            OCTOEMobile EvviviaResult = (OCTOEMobile)obj;
            if (EvviviaResult.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK)
            {
                EVVIVIAVoucher[] vouchers = EvviviaResult.EVVIVIABody.EVVIVIAVoucher;
                // An OK reply with zero vouchers adds no rows and shows no message.
                if (vouchers.Length > 0)
                {
                    FillVoucherList(vouchers, toggleChangeOfVehicle.isOn, false);
                }
            }
            else
            {
                // For these two codes the voucher ID and status are kept on this component, and
                // the user is asked whether to continue. The answer arrives in YesNoDialogPress.
                if (EvviviaResult.TransactionStatus == DISASSEMBLY_NOT_AUTHORIZED || EvviviaResult.TransactionStatus == DISASSEMBLY_OTHER_INSTALLER)
                {
                    this.voucherID = EvviviaResult.vocuherID;
                    this.transactionStatusCode = EvviviaResult.TransactionStatus;
                    this.yesNoDialog.message.text = EvviviaResult.StatusDescription + "\n" + LanguageLoader.instance.GetWordByPageField("common", "mess_continue");
                    this.yesNoDialog.AddListener(this.gameObject);
                    this.yesNoDialog.ShowAlert(this.gameObject);
                }
                else
                {
                    alertDialog.message.text = EvviviaResult.StatusDescription;
                    alertDialog.ShowAlert();
                }
            }
        }
        else if (serviceEventType == ServicesManager.ServiceEventType.WWWError)
        {
            alertDialog.message.text = obj.ToString();
            alertDialog.ShowAlert();
        }
    }
    /// <summary>
    /// Creates one row per voucher under ContentPanel and wires each row back to this component and
    /// the shared yes/no dialog. The change-of-vehicle flag is read from the toggle when the reply
    /// arrives, not when the request was sent.
    /// </summary>
    void FillVoucherList(EVVIVIAVoucher[] vouchers, Boolean isCOV, Boolean isDisassembly)
    {
        foreach (EVVIVIAVoucher voucher in vouchers)
        {
            voucher.isCOV = isCOV;
            voucher.IsDisassembly = isDisassembly;
            GameObject myRow = (GameObject)GameObject.Instantiate(this.prefabResultRow);
            myRow.transform.SetParent(this.ContentPanel.transform);
            // SetParent keeps the world transform by default, which can change local scale;
            // forcing 1,1,1 makes the row follow the content panel's scale.
            myRow.transform.localScale = new Vector3(1f, 1f, 1f);
            ResultRowSearchVoucher resultRowScript = myRow.GetComponent<ResultRowSearchVoucher>();
            resultRowScript.labelName.text = voucher.Name.Value;
            resultRowScript.labelSurname.text = voucher.Surname.Value;
            resultRowScript.labelPlate.text = voucher.Plate.Value;
            resultRowScript.labelVoucherId.text = voucher.IdVoucher.Value;
            resultRowScript.labelMake.text = voucher.VehicleMake.Value;
            resultRowScript.labelModel.text = voucher.VehicleModel.Value;
            resultRowScript.labelColour.text = voucher.VehicleColor.Value;
            resultRowScript.labelVin.text = voucher.Vin.Value;
            resultRowScript.labelContract.text = voucher.Contract.Value;
            resultRowScript.EvviviaVoucher = voucher;
            resultRowScript.searchVoucher = this;
            resultRowScript.yesNoDialog = this.yesNoDialog;
            this.rows.Add(myRow);
            panelSwitch.topBar = topBar;
        }
    }

    /// <summary>
    /// Uses the same row layout for locally stored DTOs, whose fields are plain strings except
    /// IdVoucher. Each row is marked as saved and carries a voucher converted back from the DTO.
    /// </summary>
    void FillVoucherSavedList(IList<EVVIVIAVoucherDTO> vouchers)
    {
        foreach (EVVIVIAVoucherDTO voucher in vouchers)
        {
            GameObject myRow = (GameObject)GameObject.Instantiate(this.prefabResultRow);
            myRow.transform.SetParent(this.ContentPanel.transform);
            myRow.transform.localScale = new Vector3(1f, 1f, 1f);
            ResultRowSearchVoucher resultRowScript = myRow.GetComponent<ResultRowSearchVoucher>();
            resultRowScript.labelName.text = voucher.Name;
            resultRowScript.labelSurname.text = voucher.Surname;
            resultRowScript.labelPlate.text = voucher.Plate;
            resultRowScript.labelVoucherId.text = voucher.IdVoucher.ToString();
            resultRowScript.labelMake.text = voucher.VehicleMake;
            resultRowScript.labelModel.text = voucher.VehicleModel;
            resultRowScript.labelColour.text = voucher.VehicleColor;
            resultRowScript.labelVin.text = voucher.Vin;
            resultRowScript.labelContract.text = voucher.Contract;
            resultRowScript.EvviviaVoucher = EVVIVIAVoucherDTO.ToEvviviaVoucher(voucher);
            resultRowScript.SetIsVoucherSaved(true);
            resultRowScript.saveArrowAnimator.enabled = false; // hack so the arrow doesn`t turn green
            resultRowScript.searchVoucher = this;
            resultRowScript.yesNoDialog = this.yesNoDialog;
            this.rows.Add(myRow);
            panelSwitch.topBar = topBar;
        }
    }

    public void DoSearchVoucher()
    {
        // Clears the voucher currently selected on ServicesManager, then the old rows, before
        // either search path runs.
        ServicesManager.instance.evviviaMobileVoucher = null;
        UIUtil.DestroyRows(rows);
        if (!toggleSearchVoucherSaved.isOn)
        {
            String sMandatory = LanguageLoader.instance.GetWordByPageField("common","mandatory");
            string error = string.Empty;
            bool isValid = false;
            bool isNameBlank = txtName.text.Trim().Equals(string.Empty);
            bool isSurnantBlank = txtSurname.text.Trim().Equals(string.Empty);
            // Name and surname must be given together. If neither is given, at least one of plate,
            // voucher ID or VIN is needed. Name alone gives the surname-mandatory error, even if a
            // plate is filled. Name plus surname is enough. Both blank with a plate is valid. All
            // five blank shows the insert-search-parameter message.
            if (!isNameBlank && isSurnantBlank) 
            {
                error += string.Format("{0} {1}",LanguageLoader.instance.GetWordByPageField("common","fld_surname"), sMandatory);
            } 
            else if (isNameBlank && !isSurnantBlank)
            {
                error += string.Format("{0} {1}",LanguageLoader.instance.GetWordByPageField("common","fld_name"), sMandatory);
            } 
            else if (!isNameBlank && !isSurnantBlank) {
                isValid = true;
            }
            if (error.Equals(string.Empty) && txtPlate.text.Trim().Equals(string.Empty) && txtVoucherID.text.Trim().Equals(string.Empty) && txtVin.text.Trim().Equals(string.Empty)) {
                if (!isValid) {
                    isValid = false;
                    error = LanguageLoader.instance.GetWordByPageField ("pageSearchVoucher", "mess_insert_search_param");
                }
            } else if (error.Equals(string.Empty)) {
                isValid = true;
            }
            
            
            if (!isValid)
            {
                canvasGroup.interactable = true;
                loading.ShowIndicator(false);
                alertDialog.message.text = error;
                alertDialog.ShowAlert();
            }
            else
            {
                // The canvas stays locked and the spinner shown until DoEvent handles the
                // SearchVoucher or WWWError reply.
                canvasGroup.interactable = false;
                loading.ShowIndicator(true);
                ServicesManager.instance.SearchVoucher
                    (txtName.text.Trim(), txtSurname.text.Trim(), txtPlate.text.Trim(), txtVoucherID.text.Trim(), txtVin.text.Trim(), toggleChangeOfVehicle.isOn, false, this);
            }
        }
        else 
        {
            // The stored search returns directly, so rows are built straight away with no loading
            // state.
            IList<EVVIVIAVoucherDTO> resultList = ServicesManager.instance.SearchVoucherStored
                (txtName.text.Trim(), txtSurname.text.Trim(), txtPlate.text.Trim(), txtVoucherID.text.Trim(), txtVin.text.Trim());
            FillVoucherSavedList(resultList);
        }
    }
    public void ClearForm()
    {
        txtName.text = string.Empty;
        txtPlate.text = string.Empty;
        txtSurname.text = string.Empty;
        txtVin.text = string.Empty;
        txtVoucherID.text = string.Empty;
    }
    /// <summary>
    /// Only the voucher-ID field is overwritten. The other fields keep their text and still take
    /// part in validation, so a lone name still blocks the search.
    /// </summary>
    public void SearchVoucherToDisassembly(String voucherID)
    {
        txtVoucherID.text = voucherID;
        DoSearchVoucher();
    }
    /// <summary>
    /// Detaches from the shared dialog before acting on the answer. Yes opens the disassembly form
    /// with this component, which holds the stored voucher ID and status; No clears both.
    /// </summary>
    public void YesNoDialogPress(YesNoDialog.YesNoDialogButtonEnum yesNoButton)
    {
        this.yesNoDialog.RemoveListener(this.gameObject);
        switch (yesNoButton)
        {
            case YesNoDialog.YesNoDialogButtonEnum.YES:
                this.searchVoucherToDisassembly.ShowForm(this);
                break;

            case YesNoDialog.YesNoDialogButtonEnum.NO:
                this.voucherID = string.Empty;
                this.transactionStatusCode = -1;
                break;

            default:
                break;
        }
    }

}
