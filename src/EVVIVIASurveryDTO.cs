/// <summary>
/// Row of the survery table keyed by IdSurvery, storing question ids and answers as strings per
/// voucher.
/// </summary>
[EasySQLiteManager.TableName("survery")]
public class EVVIVIASurveryDTO : EVVIVIABaseDTO
{
    [EasySQLiteManager.PrimaryKey]
    public long IdSurvery { get; set; }
    public string VoucherID { get; set;}
    public string QuestionsIDs { get; set; }
    public string AnswerList { get; set;}
}
