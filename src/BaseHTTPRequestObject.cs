/// <summary>
/// Minimal request parameters: a service number and a fake flag preset to 0.
/// </summary>
[JSONManager.JSONRootParamName("params")]
public class BaseHTTPRequestObject
{
    #region Properties

    public BaseHTTPRequestObject()
    {
        fake = 0;
    }

    public int service { get; set; }
    public int fake { get; set; }

    #endregion
}
