/// <summary>
/// Row of the damages table keyed by IdDamage, tied to a voucher by VoucherID, with image, type,
/// severity and position as strings plus recordIndex and lastIndex.
/// </summary>
[EasySQLiteManager.TableName("damages")]
public class EVVIVIADamageDTO : EVVIVIABaseDTO
{
    [EasySQLiteManager.PrimaryKey]
    public long IdDamage { get; set; }
    public string VoucherID { get; set; }
    public string ImageBASE64 { get; set; }
    public string DamageType { get; set; }
    public string DamageSeverity { get; set; }
    public string PosX { get; set; }
    public string PosY { get; set; }
    public string Note { get; set; }
    public int recordIndex { get; set; }
    public bool lastIndex { get; set; }
}
