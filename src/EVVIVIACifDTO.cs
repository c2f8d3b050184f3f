/*
 * Row type for the cifFailures table, keyed by IdCif and tied to a voucher by VoucherID; image,
 * signatures, coordinate and time are all held as strings.
 */
using System;

[EasySQLiteManager.TableName("cifFailures")]
public class EVVIVIACifDTO : EVVIVIABaseDTO
{
    [EasySQLiteManager.PrimaryKey]
    public long IdCif { get; set; }
    public string VoucherID { get; set; }
    public string Type { get; set; }
    public string ImageType { get; set; }
    public string ImageBase64 { get; set; }
    public string Coordinate { get; set; }
    public string Time { get; set; }
    public string DocCod { get; set; }
    public string DealerSign { get; set; }
    public string ClientSign { get; set; }
    public string Note { get; set; }
}
