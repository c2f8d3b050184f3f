/*
 * Request parameters for a disassembly signature step: dealer and client signatures with their
 * types, a locale, and a reason code for a missing client signature.
 */
using UnityEngine;

[JSONManager.JSONRootParamName("params")]
public class DisassemblySignatureHTTPRequestObject {

    public const int UNAVAILABLE_TO_SIGN = 1;
    public const int UNWILLING_TO_SIGN = 2;

    #region Properties

    public DisassemblySignatureHTTPRequestObject()
    {
        fake = 0;
        // 0 matches neither UNAVAILABLE_TO_SIGN nor UNWILLING_TO_SIGN.
        noClientSignReason = 0;
    }

    public int service { get; set; }
    public int fake { get; set; }

    public string dealerSign { get; set; }
    public string dealerSignType { get; set; }
    public string clientSign { get; set; }
    public string clientSignType { get; set; }
    public string locale { get; set; }
    public int noClientSignReason { get; set; }


    #endregion

}
