/*
 * Uploads locally stored records to the server in the background, one installer at a time, from a
 * single persistent Daemon object. SendRecords loops forever: it fills installerQueue from the
 * database, logs in as the installer at the head, and after a successful login starts
 * SendInstallerDocuments, which queues each completed voucher's records and sends them one per
 * step. Replies arrive in DoEvent, which moves loginDaemonState and documentDaemonState, dequeues
 * and deletes sent records, and adjusts timeoutSec and retry. The coroutines are never called back
 * directly: they read those fields after each wait. Progress and skipped vouchers are pushed to
 * the listener GameObject with SendMessage.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class Daemon : MonoBehaviour, IEventListener
{
	/// <summary>
	/// Shared by both state fields. Idle or Failed lets the next request go out. Started marks a
	/// login awaiting its reply and Completed a login that succeeded; both are set only on
	/// loginDaemonState. Process means documents are being sent for the installer (login) or a
	/// record request is in flight (documents). Skip marks a voucher given up on and is set only on
	/// documentDaemonState.
	/// </summary>
	public enum DaemonState
	{
		Idle,
		Started,
		Completed,
		Failed,
		Process,
		Skip
	}

	/// <summary>
	/// Fixed pause after each step of SendRecords' inner loop and after each full pass, added to
	/// any timeoutSec wait.
	/// </summary>
	public const int BREAK_TIMEOUT_SEC = 5;
	/// <summary>
	/// Cap used when DoEvent doubles timeoutSec after a network error or a failed record reply.
	/// </summary>
	public const int MAX_TIMEOUT_SEC = 60;
	/// <summary>
	/// Value timeoutSec returns to after any login reply and after a record is delivered.
	/// </summary>
	public const int START_TIMEOUT_SEC = 2;

    /// <summary>
    /// Delay before SendRecords' first pass.
    /// </summary>
    public const int MAX_WAIT_SEC = 10;


    /// <summary>
    /// Dictionary.Add throws if the key is already present, so an installer's entry must be removed
    /// (in SendInstallerDocuments, or when its login is refused) before PopulateInstallerQueue runs again.
    /// </summary>
    private Dictionary<EVVIVIAInstallerDTO, IList<EVVIVIAVoucherDTO>> installer2voucher;
	/// <summary>
	/// The head is the installer being logged in or served; only SendInstallerDocuments or a
	/// refused login dequeues it.
	/// </summary>
	private Queue<EVVIVIAInstallerDTO> installerQueue;
	/// <summary>
	/// Records of the voucher being sent, rebuilt for each voucher by SendInstallerDocuments. The
	/// head is the record in flight, and DoEvent dequeues it on success, so both sides depend on
	/// the same order.
	/// </summary>
	private Queue<EVVIVIABaseDTO> voucherDocumentsQueueToSend;

	/// <summary>
	/// Seconds each coroutine step waits; it starts at the inspector value and grows on failures,
	/// for example 2, 4, 8, 16, 32, then 60.
	/// </summary>
	public int timeoutSec;
	/// <summary>
	/// Consecutive failed record replies or send exceptions for the current voucher, compared with
	/// MAX_RETRY.
	/// </summary>
	public int retry;

	public const int MAX_RETRY = 5;

	public ServicesManager servicesManager;

	/// <summary>
	/// Process here blocks any new login until SendInstallerDocuments sets Idle again.
	/// </summary>
	private DaemonState loginDaemonState;
	private DaemonState documentDaemonState;

	/// <summary>
	/// Voucher IDs as strings, held in memory only; GetRemainingItems lists them, and an entry is
	/// removed once that voucher is later sent in full.
	/// </summary>
	private List<string> vouchersSkippedList;

	/// <summary>
	/// Receives EnableSync(bool) and SkipVoucher through SendMessage; SyncButtonScript.Start
	/// assigns its own GameObject. When null, no notifications are sent.
	/// </summary>
	[HideInInspector]
	public GameObject listener;

	public bool DEBUG_DAEMON = false;


	[HideInInspector]
	public static Daemon instance = null;
	private Daemon() { }

	/// <summary>
	/// The first Daemon survives scene loads; any later copy destroys its own GameObject at once.
	/// </summary>
	void Awake()
	{
		if (Daemon.instance == null) {
			Daemon.instance = this;
			DontDestroyOnLoad (this.gameObject);
		} else {
			DestroyImmediate (this.gameObject);
		}
	}

	void Start()
	{
		// voucherDocumentsQueueToSend is not created here; SendInstallerDocuments assigns it
		// before the first record is sent.
		installer2voucher = new Dictionary<EVVIVIAInstallerDTO, IList<EVVIVIAVoucherDTO>>();
		installerQueue = new Queue<EVVIVIAInstallerDTO>();
		loginDaemonState = DaemonState.Idle;
		documentDaemonState = DaemonState.Idle;
		vouchersSkippedList = new List<string>();

		StartCoroutine(SendRecords());
	}

	void OnDestroy()
	{
		if(servicesManager != null)servicesManager.RemoveEventListener(this);
	}

	/// <summary>
	/// One step per timeoutSec plus BREAK_TIMEOUT_SEC. Idle or Failed sends a login for the head
	/// installer. Completed hands that installer to SendInstallerDocuments. Started, with its reply
	/// pending, only waits, and Process waits just the 5 s break. The inner loop ends once every
	/// installer has been dequeued; the outer loop then pauses and reloads the queue from the
	/// database.
	/// </summary>
	private IEnumerator SendRecords()
	{
		yield return new WaitForSeconds(MAX_WAIT_SEC);

		while (true) {

			PopulateInstallerQueue();

			while (installerQueue.Count > 0) {

				if (loginDaemonState != DaemonState.Process) 
                {
					//this is the only station that active a new daemonState.Started state
					if (loginDaemonState == DaemonState.Idle || loginDaemonState == DaemonState.Failed) 
                    {

						// Peek, not Dequeue: the installer stays at the head until
						// SendInstallerDocuments dequeues it, so a login that fails on the network
						// retries the same installer.
						EVVIVIAInstallerDTO inst = installerQueue.Peek();
						loginDaemonState = DaemonState.Started;
						// Drops the record-type registration left by SendDocument and registers
						// for Login only.
						servicesManager.RemoveEventListener (this);
						servicesManager.AddEventListener (ServicesManager.ServiceEventType.Login, this);
						servicesManager.Login (inst.Username, inst.Password, false, this);

						if (DEBUG_DAEMON) {
							Debug.Log ("Daemon - 1. loginDaemonState: " + loginDaemonState);
						}
					} else if (loginDaemonState == DaemonState.Completed) {

						EVVIVIAInstallerDTO inst = installerQueue.Peek();
						// Process set before the coroutine starts keeps the outer test false, so
						// no other installer is logged in until SendInstallerDocuments finishes.
						loginDaemonState = DaemonState.Process;

						//for debug
						if (DEBUG_DAEMON) {
							Debug.Log ("Daemon - 2. loginDaemonState: " + loginDaemonState);
						}

						StartCoroutine (SendInstallerDocuments (inst));
					}


					yield return new WaitForSeconds (timeoutSec);
				}


				yield return new WaitForSeconds (BREAK_TIMEOUT_SEC);
				//for debug
				if (DEBUG_DAEMON) {
					Debug.Log ("Daemon - 3. loginDaemonState: " + loginDaemonState);
				}
			} 

			yield return new WaitForSeconds (BREAK_TIMEOUT_SEC);
			//for debug

			if (DEBUG_DAEMON) {
				Debug.Log ("Daemon - 4. loginDaemonState: " + loginDaemonState);
			}
		}
	}


	/// <summary>
	/// Dispatches one record by its runtime type. It re-registers this object for that type's event
	/// and calls the matching ServicesManager upload, wrapping single values in one-element arrays
	/// where the call takes arrays. The reply comes later through DoEvent. A record of none of the
	/// eight types sends nothing and registers nothing.
	/// </summary>
	private void SendDocument (EVVIVIABaseDTO dto)
	{
		servicesManager.RemoveEventListener(this);

		if (dto is EVVIVIADocumentDTO) {
			EVVIVIADocumentDTO documentDTO = (EVVIVIADocumentDTO)dto;
			
			servicesManager.AddEventListener (ServicesManager.ServiceEventType.Document, this);
			servicesManager.SendDocuments (documentDTO.VoucherID, new string[] { documentDTO.ImageBASE64 }, 
                                           new string[] { documentDTO.Note }, documentDTO.HasCounterpart, 
                                           true, documentDTO.recordIndex, documentDTO.lastIndex, this);
		
		} else if (dto is EVVIVIADamageDTO) {
			EVVIVIADamageDTO damageDTO = (EVVIVIADamageDTO)dto;
			
			servicesManager.AddEventListener (ServicesManager.ServiceEventType.VehicleDamage, this);
			servicesManager.SendVehicleDamages (damageDTO.VoucherID, new string[] { damageDTO.ImageBASE64 }, new string[] { damageDTO.DamageType }, 
                                                new string[] { damageDTO.DamageSeverity }, new string[] { damageDTO.PosX }, 
                                                new string[] { damageDTO.PosY }, new string[] { damageDTO.Note }, true, 
                                                damageDTO.recordIndex, damageDTO.lastIndex, this);
		
		} else if (dto is EVVIVIAModificationDTO) {
			EVVIVIAModificationDTO modificationDTO = (EVVIVIAModificationDTO)dto;
			
			servicesManager.AddEventListener (ServicesManager.ServiceEventType.VehicleModifications, this);
			servicesManager.SendVehicleModification (modificationDTO.VoucherID, new string[] { modificationDTO.ImageBASE64 }, 
                                                     new string[] { modificationDTO.Note }, true, modificationDTO.recordIndex, 
                                                    modificationDTO.lastIndex, this);
		
		} else if (dto is EVVIVIASignatureDTO) {
			EVVIVIASignatureDTO signatureDTO = (EVVIVIASignatureDTO)dto;
			
			servicesManager.AddEventListener (ServicesManager.ServiceEventType.Signature, this);
			servicesManager.SendSignatures (signatureDTO.VoucherID, signatureDTO.DealerSign, signatureDTO.ClientSign, 
                                            signatureDTO.DesiredBitmask, signatureDTO.SignatureReason, this);
		
		} else if (dto is EVVIVIAPositionDTO) {
			EVVIVIAPositionDTO positionDTO = (EVVIVIAPositionDTO)dto;
			
			servicesManager.AddEventListener (ServicesManager.ServiceEventType.OBUPosition, this);
			servicesManager.SendOBUPosition (positionDTO.VoucherID, positionDTO.RightHandDrive, positionDTO.IsInside, 
                                             positionDTO.BBx, positionDTO.BBy, positionDTO.ACCx, positionDTO.ACCy, 
                                             positionDTO.GPSx, positionDTO.GPSy, positionDTO.GSMx, positionDTO.GSMy, 
                                             positionDTO.note, this);
		
		} else if (dto is EVVIVIAVehicleDataChangesDTO) {
			EVVIVIAVehicleDataChangesDTO vehicleDataChangesDTO = (EVVIVIAVehicleDataChangesDTO)dto;
			
			servicesManager.AddEventListener (ServicesManager.ServiceEventType.ChangeVehicleData, this);
			servicesManager.SendChangeVehicleData (vehicleDataChangesDTO.VoucherID, vehicleDataChangesDTO.km, 
                                                   vehicleDataChangesDTO.plate, this);
		
		} else if (dto is EVVIVIASurveryDTO) {
			EVVIVIASurveryDTO surveryDTO = (EVVIVIASurveryDTO)dto;
			
			servicesManager.AddEventListener (ServicesManager.ServiceEventType.Survery, this);
			servicesManager.SendSurvery (surveryDTO.VoucherID, surveryDTO.QuestionsIDs, surveryDTO.AnswerList, this);
        
		}  else if (dto is EVVIVIACifDTO) {
			EVVIVIACifDTO cifDTO = (EVVIVIACifDTO)dto;    
			servicesManager.AddEventListener (ServicesManager.ServiceEventType.CIFFailure, this);
			servicesManager.SendCIFFailure (cifDTO.VoucherID, cifDTO.Type, cifDTO.ImageType, cifDTO.ImageBase64, 
                                            cifDTO.Coordinate, cifDTO.Time, cifDTO.DocCod, cifDTO.DealerSign,cifDTO.ClientSign,
                                            cifDTO.Note, this);
        }
	}

	/// <summary>
	/// Only updates the shared fields; the waiting coroutines notice the change after their next
	/// wait.
	/// </summary>
	public void DoEvent(ServicesManager.ServiceEventType serviceEventType, object obj)
	{
		if (serviceEventType == ServicesManager.ServiceEventType.WWWError) 
		{

            // A network error returns a pending login or record to Failed, so the next step
            // resends the same head item. retry is not counted here, so network errors alone never
            // produce Skip.
            if (loginDaemonState == DaemonState.Started) {
				loginDaemonState = DaemonState.Failed;
			}

			if (documentDaemonState == DaemonState.Process) {
				documentDaemonState = DaemonState.Failed;
			}

			if (DEBUG_DAEMON) {
				Debug.Log ("Daemon - WWWError: Retry itself after timeout");
			}

			// Doubling with a cap: 32 becomes 64, which is cut to 60.
			timeoutSec = 2 * timeoutSec;
			if (timeoutSec > MAX_TIMEOUT_SEC) {
				timeoutSec = MAX_TIMEOUT_SEC;
			}

			if (DEBUG_DAEMON) {
				Debug.Log ("Daemon - DoEvt 1. loginDaemonState:    " + loginDaemonState);
				Debug.Log ("Daemon - DoEvt 1. documentDaemonState: " + documentDaemonState);
			}

		} else if(serviceEventType == ServicesManager.ServiceEventType.Login) {


			// Any login reply restores the short step; a refusal then doubles it once, so the next
			// step waits 4 s.
			timeoutSec = START_TIMEOUT_SEC;

			OCTOEMobile body = (OCTOEMobile)obj;
			
			if (body.TransactionStatus == (int)TransactionStatusEnum.SUCCESS) {
				loginDaemonState = DaemonState.Completed;
			} else {
				// A refused login leaves this installer to the next pass, so the others are not blocked.
				installer2voucher.Remove(installerQueue.Dequeue());
				loginDaemonState = DaemonState.Idle;
				timeoutSec = 2 * timeoutSec;
			}

			if (DEBUG_DAEMON) {
				Debug.Log ("Daemon - DoEvt 2. loginDaemonState:    " + loginDaemonState);
			}

		} else {

			OCTOEMobile body = (OCTOEMobile)obj;
			
			// TECHNICAL_SUCCESS counts as delivered, the same as SUCCESS.
			if (body.TransactionStatus == (int)TransactionStatusEnum.SUCCESS || 
                body.TransactionStatus == (int)TransactionStatusEnum.TECHNICAL_SUCCESS) {

				timeoutSec = START_TIMEOUT_SEC;
				retry = 0;
				// The head is the record SendInstallerDocuments peeked and sent, so dequeuing it
				// advances to the next one. The local row is then deleted through the DAO that
				// matches its type.
				EVVIVIABaseDTO dto = voucherDocumentsQueueToSend.Dequeue();
				
				if (dto is EVVIVIADocumentDTO) {
					DBManager.instance.DocumentDAO.delete (dto);
				} else if (dto is EVVIVIADamageDTO) {
					DBManager.instance.DamageDAO.delete (dto);
				} else if (dto is EVVIVIAModificationDTO) {
					DBManager.instance.ModificationDAO.delete (dto);
				} else if (dto is EVVIVIASignatureDTO) {
					DBManager.instance.SignatureDAO.delete (dto);
				} else if (dto is EVVIVIAPositionDTO) {
					DBManager.instance.PositionDAO.delete (dto);
				} else if (dto is EVVIVIAVehicleDataChangesDTO) {
					DBManager.instance.DataChangesDAO.delete (dto);
				} else if (dto is EVVIVIASurveryDTO) {
					DBManager.instance.SurveryDAO.delete (dto);
				} else if (dto is EVVIVIACifDTO) {
					DBManager.instance.CifDAO.delete (dto);
				}

				if (DEBUG_DAEMON) {
					Debug.Log (serviceEventType + ": Record sent: (" + dto + ")");
				}

				// Lets SendInstallerDocuments send the next record at its next step.
				documentDaemonState = DaemonState.Idle;
				
				if (DEBUG_DAEMON) {
					Debug.Log ("Daemon - DoEvt 3. loginDaemonState:    " + loginDaemonState);
					Debug.Log ("Daemon - DoEvt 3. documentDaemonState: " + documentDaemonState);
				}
				
			} else 
            {
                //try again

                if (retry >= MAX_RETRY) {
                    // After MAX_RETRY (5) failed replies in a row the voucher is skipped. retry goes
                    // back to 0 on a sent item and when SendInstallerDocuments handles a skip.
                    documentDaemonState = DaemonState.Skip;
                } else {
                    retry++;
                    // Failed replies back off like network errors, for example 2 to 4 to 8
                    // seconds.
                    timeoutSec = Math.Min(2 * timeoutSec, MAX_TIMEOUT_SEC);
                    documentDaemonState = DaemonState.Failed;
                }

                if (DEBUG_DAEMON) {
					Debug.Log ("Daemon - DoEvt 4. loginDaemonState:    " + loginDaemonState);
					Debug.Log ("Daemon - DoEvt 4. documentDaemonState: " + documentDaemonState);
				}

			}
		}
	}


	/// <summary>
	/// Pairs each installer with the vouchers selectVoucherCompleted returns for its username and
	/// enqueues it. An installer with no such vouchers is still queued and logged in, and
	/// SendInstallerDocuments then just dequeues it.
	/// </summary>
	private void PopulateInstallerQueue()
	{
		IList<EVVIVIAInstallerDTO> installers = DBManager.instance.InstallerDAO.selectAll();
		
		foreach (EVVIVIAInstallerDTO inst in installers) {
			
			IList<EVVIVIAVoucherDTO> vouchers = DBManager.instance.VoucherDAO.selectVoucherCompleted(inst.Username);

			installer2voucher.Add(inst, vouchers);
			installerQueue.Enqueue(inst);
		}
	}

	//This method to send all records
	private IEnumerator SendInstallerDocuments(EVVIVIAInstallerDTO inst)
	{

		
		// Without an entry, this goes straight to the reset and dequeue at the end.
		if (installer2voucher.ContainsKey(inst)) {
			
			foreach (EVVIVIAVoucherDTO voucher in installer2voucher[inst]) {
				
				voucherDocumentsQueueToSend = PopulateDocumentsQueueToSend(voucher);
				
				while (voucherDocumentsQueueToSend.Count > 0) {
					
					string remainingVouchers;
					string vouchersSkipped;
					// Recounted from the database at every step, so the sync button is re-enabled
					// while any completed voucher still has records.
					long remainingItems = GetRemainingItems(out remainingVouchers, out vouchersSkipped);
					
					//only if remaining item count now will change, trigger event to toggle sync button
					if(listener != null && remainingItems > 0){
						listener.SendMessage("EnableSync", true);
					}

					// The head is peeked, not dequeued, so a failed send retries the same record;
					// only DoEvent's success path removes it.
					if (documentDaemonState == DaemonState.Idle || documentDaemonState == DaemonState.Failed) {
						
						EVVIVIABaseDTO dto = voucherDocumentsQueueToSend.Peek();

						documentDaemonState = DaemonState.Process;
						
						try {
							SendDocument (dto);
						} catch (System.Exception e) {
							
							if (DEBUG_DAEMON) {
								Debug.Log (e);
							}
							
							// An exception counts as a failed reply for retry, without changing
							// timeoutSec.
							documentDaemonState = retry >= MAX_RETRY ? DaemonState.Skip : DaemonState.Failed;
							retry++;
						}
						
					} else if (documentDaemonState == DaemonState.Skip) {
						
						// The skipped voucher is recorded once, and clearing its queue ends the
						// inner loop. Its records and row stay in the database for a later pass.
						if (!vouchersSkippedList.Contains(voucher.IdVoucher.ToString())) {
							vouchersSkippedList.Add(voucher.IdVoucher.ToString());
						}
						if (listener != null) {
							listener.SendMessage("SkipVoucher");
						}
						
						voucherDocumentsQueueToSend.Clear();
					}
					
					// While a reply is pending (Process), the loop only waits; after failures the
					// longer timeoutSec spaces out the retries.
					yield return new WaitForSeconds(timeoutSec);
					
				}
				
				if (listener != null) {
					listener.SendMessage("EnableSync", false);
				}
				
				if (documentDaemonState == DaemonState.Skip) {
					
					if(DEBUG_DAEMON){
						Debug.LogWarning(string.Format("Unable to send voucher:{0} alter {1} retry", voucher.IdVoucher, retry));
					}
					
					retry = 0;
					documentDaemonState = DaemonState.Idle;
					
				} else {
					
					// Runs unless the voucher was skipped. A voucher with no records never enters
					// the loop above and is deleted here at once.
					DBManager.instance.VoucherDAO.delete(voucher);
					
					if(vouchersSkippedList.Contains(voucher.IdVoucher.ToString())){
						vouchersSkippedList.Remove(voucher.IdVoucher.ToString());
					}
				}
				
			}
			
			installer2voucher.Remove(inst);
		}
		
		// Idle followed by Dequeue hands control back to SendRecords, which logs in the next
		// installer or reloads the queue after the last one.
		loginDaemonState = DaemonState.Idle;
		installerQueue.Dequeue();
	}
	
	/// <summary>
	/// Send order for one voucher: documents, damages, modifications, positions, signatures,
	/// vehicle data changes, surveys and CIF records. Within each group, records keep the order
	/// their DAO select returns.
	/// </summary>
	private Queue<EVVIVIABaseDTO> PopulateDocumentsQueueToSend(EVVIVIAVoucherDTO voucherDTO)
	{
		
		Queue<EVVIVIABaseDTO> voucherDocumentsQueue = new Queue<EVVIVIABaseDTO>();
		
		IEnumerable<EVVIVIADocumentDTO> documentDTOList = DBManager.instance.DocumentDAO.select(voucherDTO.IdVoucher);
		AddDocumentsToQueue(voucherDocumentsQueue, documentDTOList.Cast<EVVIVIABaseDTO>());
		
		IEnumerable<EVVIVIADamageDTO> damageDTOList = DBManager.instance.DamageDAO.select(voucherDTO.IdVoucher);
		AddDocumentsToQueue(voucherDocumentsQueue, damageDTOList.Cast<EVVIVIABaseDTO>());
		
		IEnumerable<EVVIVIAModificationDTO> modificationDTOList = DBManager.instance.ModificationDAO.select(voucherDTO.IdVoucher);
		AddDocumentsToQueue(voucherDocumentsQueue, modificationDTOList.Cast<EVVIVIABaseDTO>());
		
		IEnumerable<EVVIVIAPositionDTO> positionDTOList = DBManager.instance.PositionDAO.select(voucherDTO.IdVoucher);
		AddDocumentsToQueue(voucherDocumentsQueue, positionDTOList.Cast<EVVIVIABaseDTO>());
		
		IEnumerable<EVVIVIASignatureDTO> signatureDTOList = DBManager.instance.SignatureDAO.select(voucherDTO.IdVoucher);
		AddDocumentsToQueue(voucherDocumentsQueue, signatureDTOList.Cast<EVVIVIABaseDTO>());
		
		IEnumerable<EVVIVIAVehicleDataChangesDTO> vehicleDataChangesDTOList = DBManager.instance.DataChangesDAO.select(voucherDTO.IdVoucher);
		AddDocumentsToQueue(voucherDocumentsQueue, vehicleDataChangesDTOList.Cast<EVVIVIABaseDTO>());
		
		IEnumerable<EVVIVIASurveryDTO> surveryDTOList = DBManager.instance.SurveryDAO.select(voucherDTO.IdVoucher);
		AddDocumentsToQueue(voucherDocumentsQueue, surveryDTOList.Cast<EVVIVIABaseDTO>());
		
		IEnumerable<EVVIVIACifDTO> cifDTOList = DBManager.instance.CifDAO.select(voucherDTO.IdVoucher);
		AddDocumentsToQueue(voucherDocumentsQueue, cifDTOList.Cast<EVVIVIABaseDTO>());

		
		return voucherDocumentsQueue;
	}
	
	private void AddDocumentsToQueue(Queue<EVVIVIABaseDTO> voucherDocumentsQueue, IEnumerable<EVVIVIABaseDTO> list)
	{
		foreach (EVVIVIABaseDTO dto in list) {
			voucherDocumentsQueue.Enqueue(dto);
		}
	}
	
	/// <summary>
	/// Counts unsent records in all eight DAOs for every completed voucher of every installer,
	/// querying the database on each call. Both out strings are ID lists with a newline after each
	/// ID; for example, vouchers 12 and 40 give "12", newline, "40", newline. Both are empty when
	/// there are none.
	/// </summary>
	public long GetRemainingItems(out string remainingVouchers, out string vouchersSkipped)
	{
		long remainingItems = 0;
		remainingVouchers = string.Empty;
		vouchersSkipped = string.Empty;
		
		IList<EVVIVIAInstallerDTO> installers = DBManager.instance.InstallerDAO.selectAll();
		foreach (EVVIVIAInstallerDTO inst in installers) {
			
			IList<EVVIVIAVoucherDTO> vouchers = DBManager.instance.VoucherDAO.selectVoucherCompleted(inst.Username);
			foreach (EVVIVIAVoucherDTO v in vouchers) {
			
				remainingItems += DBManager.instance.DocumentDAO.count(v.IdVoucher);
				remainingItems += DBManager.instance.DamageDAO.count(v.IdVoucher);
				remainingItems += DBManager.instance.ModificationDAO.count(v.IdVoucher);
				remainingItems += DBManager.instance.PositionDAO.count(v.IdVoucher);
				remainingItems += DBManager.instance.SignatureDAO.count(v.IdVoucher);
				remainingItems += DBManager.instance.DataChangesDAO.count(v.IdVoucher);
				remainingItems += DBManager.instance.SurveryDAO.count(v.IdVoucher);
				remainingItems += DBManager.instance.CifDAO.count(v.IdVoucher);
			
				remainingVouchers = string.Format("{0}{1}\n", remainingVouchers, v.IdVoucher.ToString());
			}
		}

		foreach(string vSkip in vouchersSkippedList){
			vouchersSkipped = string.Format("{0}{1}\n", vouchersSkipped, vSkip);
		}
		
		return remainingItems;
	}
}
