/// <summary>
/// Voucher-item DAO for damage rows, numbered and ordered by the IdDamage column.
/// </summary>
public class EVVIVIADamageDAO : EVVIVIAVoucherItemDAO<EVVIVIADamageDTO> {
	public EVVIVIADamageDAO() : base("IdDamage") {
	}
}
