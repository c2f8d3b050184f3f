/// <summary>
/// Request parameters for forcing a disassembly; the constructor leaves forceReason unset, so it
/// defaults to 0, which equals DISASSEMBLY_OTHER_INSTALLER.
/// </summary>
[JSONManager.JSONRootParamName("params")]
public class ForceDisassemblyHTTPRequestObject
{
    public const int DISASSEMBLY_OTHER_INSTALLER = 0;
    public const int DISASSEMBLY_NOT_AUTHORIZED = 1;

    #region Properties

    public ForceDisassemblyHTTPRequestObject()
    {
        fake = 0;
    }

    public int service { get; set; }
    public int fake { get; set; }
    public int forceReason { get; set; }
    public string userCf { get; set; }
    public string plate { get; set; }
    #endregion
}
