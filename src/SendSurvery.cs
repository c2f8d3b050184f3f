/*
 * Submits the survey answers for the current voucher. DoSend turns the panel's rows into a
 * question-id array and a parallel 1/0 answer array. It then saves them locally for an offline
 * voucher or sends them through ServicesManager, whose reply DoEvent turns into a panel change or
 * an alert. A WWWError reply offers switching to offline mode through YesNoDialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SendSurvery : MonoBehaviour, IServiceSend,IEventListener , IYesNoDialogCallback
{

    public AlertDialog alertDialog;
    public YesNoDialog yesNoDialog;
	public TopBar topBar;
	public SurveryPanel surveryPanel;
	public LabelRefSurvery rowSurvery;

	void Start()
	{
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.Survery, this);
	}
	
	void OnDestroy()
	{
		ServicesManager.instance.RemoveEventListener (this);
	}
	
	public void DoEvent(ServicesManager.ServiceEventType serviceEventType, System.Object obj) {

		this.topBar.LoadingScript.ShowIndicator (false);
		topBar.ProceedButton.interactable = true;

		// Success, with or without a warning, advances; any other status shows the server's
		// description.
		if (serviceEventType == ServicesManager.ServiceEventType.Survery) {
			OCTOEMobile evviviaEMobile = (OCTOEMobile)obj;

			if (evviviaEMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK || evviviaEMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING) {
				UIUtil.GetMainPanelSwitch ().GotoNextPanel ();
			} else {
				alertDialog.message.text = evviviaEMobile.StatusDescription;
				alertDialog.ShowAlert ();
			}
		} else if (ServicesManager.ServiceEventType.WWWError ==  serviceEventType) {
            this.yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField("common", "goto_offline");
            this.yesNoDialog.AddListener(this.gameObject);
            this.yesNoDialog.ShowAlert(this.gameObject);
        }
	}
	
	/// <summary>
	/// No checks: every combination of answers is accepted.
	/// </summary>
	public bool IsValid() {
		return true;
	}
	
	/// <summary>
	/// Both arrays follow row order, so index i in each refers to the same question. A checked
	/// toggle becomes "1" and an unchecked one "0". For example, three rows with only the second
	/// unchecked give answers ["1","0","1"].
	/// </summary>
	public void DoSend() {

		int size = surveryPanel.rowsSurvery.Count;
		string[] questions = new string[size];
		string[] idAnswers = new string[size];

		for (int i = 0; i < size; i++) {

			LabelRefSurvery label = surveryPanel.rowsSurvery[i];
			questions[i] = label.idQuestion;

			idAnswers[i] = label.toggleAnswer.isOn.Equals(true) ? "1" : "0";

		}

        ServicesUtils servicesUtils = ServicesManager.instance.ServicesUtils;

		// Offline: the answers are saved locally and the flow advances without waiting for a
		// reply.
		if (ServicesManager.instance.evviviaMobileVoucher.isOffline) {
			ServicesManager.instance.SaveSurvery (
				ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, 
                servicesUtils.SplitArrayIntoString(questions),
                servicesUtils.SplitArrayIntoString(idAnswers)				
			);
			UIUtil.GetMainPanelSwitch ().GotoNextPanel ();
		} else {
			// Online: the spinner stays visible until DoEvent receives the reply.
			this.topBar.LoadingScript.ShowIndicator (true);
			ServicesManager.instance.SendSurvery (
				ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, 
				servicesUtils.SplitArrayIntoString (questions), 
                servicesUtils.SplitArrayIntoString (idAnswers),  
				this
			);
		}
	}

    /// <summary>
    /// YES marks the voucher offline and saves the voucher and login, so the next DoSend saves
    /// locally; NO leaves the voucher online.
    /// </summary>
    public void YesNoDialogPress(YesNoDialog.YesNoDialogButtonEnum yesNoButton)
    {
        this.yesNoDialog.RemoveListener(this.gameObject);
        switch (yesNoButton)
        {
            case YesNoDialog.YesNoDialogButtonEnum.YES:
                ServicesManager.instance.evviviaMobileVoucher.isOffline = true;
                ServicesManager.SQLStatementTypeEnum DBOperation;
                ServicesManager.instance.SaveVoucher(EVVIVIAVoucher.ToEvviviaVoucherDTO(ServicesManager.instance.evviviaMobileVoucher), out DBOperation);
                ServicesManager.instance.SaveLogin();
                break;

            case YesNoDialog.YesNoDialogButtonEnum.NO:
                break;
        }
    }
}
