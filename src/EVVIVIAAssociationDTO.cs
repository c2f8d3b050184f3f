/// <summary>
/// Maps one row of the associations table, keyed by IdAssociation, linking a voucher id to an Imei
/// and a Serial.
/// </summary>
[EasySQLiteManager.TableName("associations")]
public class EVVIVIAAssociationDTO : EVVIVIABaseDTO
{
    [EasySQLiteManager.PrimaryKey]
    public long IdAssociation { get; set; }
    public string VoucherID { get; set; }
    public string Imei { get; set; }
    public string Serial { get; set; }
}
