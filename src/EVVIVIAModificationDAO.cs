/// <summary>
/// Voucher-item DAO for modification rows, numbered and ordered by IdModification.
/// </summary>
public class EVVIVIAModificationDAO : EVVIVIAVoucherItemDAO<EVVIVIAModificationDTO> {
	public EVVIVIAModificationDAO() : base("IdModification") {
	}
}
