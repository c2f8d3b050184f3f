/// <summary>
/// Row of the modifications table keyed by IdModification, linking an image string and a note to a
/// voucher, plus recordIndex and lastIndex.
/// </summary>
[EasySQLiteManager.TableName("modifications")]
public class EVVIVIAModificationDTO : EVVIVIABaseDTO
{
    [EasySQLiteManager.PrimaryKey]
    public long IdModification { get; set; }
    public string VoucherID { get; set; }
    public string ImageBASE64 { get; set; }
    public string Note { get; set; }
    public int recordIndex { get; set; }
    public bool lastIndex { get; set; }
}
