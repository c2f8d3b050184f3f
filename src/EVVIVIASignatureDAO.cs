/// <summary>
/// Voucher-item DAO for signature rows, numbered and ordered by IdSignature.
/// </summary>
public class EVVIVIASignatureDAO : EVVIVIAVoucherItemDAO<EVVIVIASignatureDTO> {
	public EVVIVIASignatureDAO() : base("IdSignature") {
	}
}
