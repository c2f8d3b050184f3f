/// <summary>
/// Row of the documents table keyed by IdDocument, holding a voucher's ImageBASE64 string, a note
/// and a HasCounterpart flag.
/// </summary>
[EasySQLiteManager.TableName("documents")]
public class EVVIVIADocumentDTO : EVVIVIABaseDTO
{
    [EasySQLiteManager.PrimaryKey]
    public long IdDocument { get; set; }
    public string VoucherID { get; set; }
    public string ImageBASE64 { get; set; }
    public string Note { get; set; }
    public bool HasCounterpart { get; set; }
    public int recordIndex { get; set; }
    public bool lastIndex { get; set; }
}
