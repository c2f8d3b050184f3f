/// <summary>
/// Voucher-item DAO for CIF rows: max() reads IdCif and select() orders by it.
/// </summary>
public class EVVIVIACifDAO : EVVIVIAVoucherItemDAO<EVVIVIACifDTO> {
	public EVVIVIACifDAO() : base("IdCif") {
	}
}
