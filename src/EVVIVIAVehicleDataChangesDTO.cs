/// <summary>
/// Row of the vehicleDataChanges table keyed by IdChange, holding km and plate values for a voucher
/// as strings.
/// </summary>
[EasySQLiteManager.TableName("vehicleDataChanges")]
public class EVVIVIAVehicleDataChangesDTO : EVVIVIABaseDTO
{
    [EasySQLiteManager.PrimaryKey]
    public long IdChange { get; set; }
    public string VoucherID { get; set; }
    public string km { get; set; }
    public string plate { get; set; }
}
