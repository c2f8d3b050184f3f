/// <summary>
/// Row of the signatures table keyed by IdSignature, holding dealer and client signature strings
/// for a voucher with DesiredBitmask and an integer SignatureReason.
/// </summary>
[EasySQLiteManager.TableName("signatures")]
public class EVVIVIASignatureDTO : EVVIVIABaseDTO
{
    [EasySQLiteManager.PrimaryKey]
    public long IdSignature { get; set; }
    public string VoucherID { get; set; }
    public string DesiredBitmask { get; set;}
    public string DealerSign { get; set; }
    public string ClientSign { get; set; }
    public int SignatureReason { get; set;}
}
