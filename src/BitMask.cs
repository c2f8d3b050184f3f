/*
 * Maps the step codes found in a voucher's comma-separated bitmask list to OperationEnum members,
 * and measures how far a code sits along that list. GetOperation is a plain switch over the string
 * constants. The static GetSliderProgression reads the current voucher's list through
 * ServicesManager, so that voucher and its BitmaskList must be set before it is called.
 */
using UnityEngine;

public class BitMask 
{
    /// <summary>
    /// Start (-2) and Unknown (-1) are negative while the steps run 0 to 13; every member but
    /// Unknown has exactly one string constant mapped to it by GetOperation.
    /// </summary>
    public enum OperationEnum
    { 
        Start = -2,
        Unknown = -1,
        Cif = 0, 
        DocumentCheck = 1, 
        VehicleCheckDamages = 2, 
        VehicleCheckModifications = 3, 
        SignatureVehicleCheck = 4, 
        OBUAssociation = 5,
        OBUPosition = 6,
        OBUDiagnostic = 7, 
        SignatureReport = 8,
        VehicleChangeData = 9,
        Survey = 10,
        CardRF = 11,
        Disassembly = 12,
        DisassemblyReport = 13
    }

	public const string START = "START";
    public const string CIF = "CIF";
    public const string DOCUMENT_CHECK = "CHECK_DOC";
	public const string DAMAGES_CHECK = "CHECK_DAM";
	public const string MODIFICATIONS_CHECK = "CHECK_MOD";
	public const string SIGNATURE_CHECK = "CHECK_SIGN";	
	public const string OBU_ASSOCIATION = "ASSOCIATION";
	public const string OBU_POSITION = "INSTALLATION";
	public const string OBU_DIAGNOSTIC_ACTIVATION = "ACTIVATION";
    public const string CHANGE_DATA = "VEHICLE_DATA_EDIT";
    public const string CARD_RF = "CARD_RF";
    public const string FINAL_REPORT = "FINAL_REPORT";
    public const string DISASSEMBLY = "SMONTAGGIO_DEF";
    public const string DISASSEMBLY_FINAL_REPORT = "SMONTAGGIO_FINAL_REPORT";
    public const string SURVEY = "SURVEY";

	/// <summary>
	/// Matching is exact and case-sensitive, so a code with stray spaces, an unknown code and null
	/// all give Unknown; FINAL_REPORT gives SignatureReport.
	/// </summary>
	public OperationEnum GetOperation(string bitMaskDesiderata)	
	{
		switch(bitMaskDesiderata)
		{
			case CIF: return OperationEnum.Cif;
			case START: return OperationEnum.Start;
			case DOCUMENT_CHECK: return OperationEnum.DocumentCheck;
			case DAMAGES_CHECK: return OperationEnum.VehicleCheckDamages;
			case MODIFICATIONS_CHECK: return OperationEnum.VehicleCheckModifications;
			case SIGNATURE_CHECK: return OperationEnum.SignatureVehicleCheck;
			case OBU_ASSOCIATION: return OperationEnum.OBUAssociation;
			case OBU_POSITION: return OperationEnum.OBUPosition;
			case OBU_DIAGNOSTIC_ACTIVATION: return OperationEnum.OBUDiagnostic;
            case CHANGE_DATA: return OperationEnum.VehicleChangeData;
            case CARD_RF: return OperationEnum.CardRF;
            case DISASSEMBLY: return OperationEnum.Disassembly;
            case DISASSEMBLY_FINAL_REPORT: return OperationEnum.DisassemblyReport;
            case FINAL_REPORT: return OperationEnum.SignatureReport;
            case SURVEY: return OperationEnum.Survey;
			default: return OperationEnum.Unknown;
		}
	}

    /// <summary>
    /// For the list "CIF, START, CHECK_DOC, CHECK_DAM" and target CHECK_DAM, CIF and START are
    /// skipped and CHECK_DOC counts, giving 1; a target absent from the list counts every non-CIF,
    /// non-START entry.
    /// </summary>
    public static float GetSliderProgression(string bitmaskDesiderata)
    {
        var bitmaskList = ServicesManager.instance.evviviaMobileVoucher.BitmaskList.GetFullBitmaskList();

        int progression = 0;
        foreach (var bitmask in bitmaskList)
        {

            // Entries come trimmed, so codes written with spaces after the commas still match.
            if (bitmask.Equals(bitmaskDesiderata))
            {
                break;
            }
            else 
            {
                if (!bitmask.Equals(CIF) && !bitmask.Equals(START))
                {
                    progression++;
                }
            }
            
        }
        return (float)progression;
    }
}
