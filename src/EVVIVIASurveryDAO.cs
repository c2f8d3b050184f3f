/// <summary>
/// Voucher-item DAO for survey rows, numbered and ordered by the IdSurvery column.
/// </summary>
public class EVVIVIASurveryDAO : EVVIVIAVoucherItemDAO<EVVIVIASurveryDTO> {
	public EVVIVIASurveryDAO() : base("IdSurvery") {
	}
}
