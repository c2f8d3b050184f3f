/// <summary>
/// Voucher-item DAO for document rows, numbered and ordered by IdDocument.
/// </summary>
public class EVVIVIADocumentDAO : EVVIVIAVoucherItemDAO<EVVIVIADocumentDTO> {
	public EVVIVIADocumentDAO() : base("IdDocument") {
	}
}
