/// <summary>
/// Voucher-item DAO for position rows, numbered and ordered by IdPosition.
/// </summary>
public class EVVIVIAPositionDAO : EVVIVIAVoucherItemDAO<EVVIVIAPositionDTO> {
	public EVVIVIAPositionDAO() : base("IdPosition") {
	}
}
