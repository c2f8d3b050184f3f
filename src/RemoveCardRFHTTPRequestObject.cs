/*
 * Request parameters for removing an RF card, named by its trasponder string, with fake preset to
 * 0.
 */
using UnityEngine;
[JSONManager.JSONRootParamName("params")]
public class RemoveCardRFHTTPRequestObject
{
    #region Properties

    public RemoveCardRFHTTPRequestObject()
    {
        fake = 0;
    }

    public int service { get; set; }
    public int fake { get; set; }
    public string trasponder { get; set; }

    #endregion

}
