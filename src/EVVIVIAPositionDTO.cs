/// <summary>
/// Row of the positions table keyed by IdPosition. For one voucher it records RightHandDrive and
/// IsInside flags, paired x and y strings for BB, ACC, GPS and GSM, and a note.
/// </summary>
[EasySQLiteManager.TableName("positions")]
public class EVVIVIAPositionDTO : EVVIVIABaseDTO
{
    [EasySQLiteManager.PrimaryKey]
    public long IdPosition { get; set; }
    public string VoucherID { get; set; }
    public bool RightHandDrive { get; set; }
    public bool IsInside { get; set; }
    public string BBx { get; set; }
    public string BBy { get; set; }
    public string ACCx { get; set; }
    public string ACCy { get; set; }
    public string GPSx { get; set; }
    public string GPSy { get; set; }
    public string GSMx { get; set; }
    public string GSMy { get; set; }
    public string note { get; set; }
}
