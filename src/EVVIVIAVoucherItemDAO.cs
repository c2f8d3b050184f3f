using System.Collections.Generic;

/// <summary>
/// Shared shape of the DAOs of the rows kept per voucher (documents, damages, ...): the ids are
/// given by the caller as max() + 1 and VoucherID holds the voucher id as text.
/// </summary>
public class EVVIVIAVoucherItemDAO<T> where T : EVVIVIABaseDTO, new() {
	class Row {
		public long value { get; set; }
	}

	private readonly string key;

	public DBManager DBManager { get; set; }

	protected EVVIVIAVoucherItemDAO(string key) {
		this.key = key;
	}

	public long max() {
		return Scalar("SELECT IFNULL(MAX(" + key + "), 0) AS value FROM " + Table);
	}

	public bool insert(T dto) {
		return DBManager.manager.Insert(dto);
	}

	public IList<T> select(long idVoucher) {
		return DBManager.manager.Select<T>("SELECT * FROM " + Table + " WHERE VoucherID = ? ORDER BY " + key, idVoucher.ToString());
	}

	public bool delete(EVVIVIABaseDTO dto) {
		return DBManager.manager.Delete(dto);
	}

	public long count(long idVoucher) {
		return Scalar("SELECT COUNT(*) AS value FROM " + Table + " WHERE VoucherID = ?", idVoucher.ToString());
	}

	private string Table {
		get { return DBManager.manager.GetTableName<T>(); }
	}

	private long Scalar(string sql, params object[] args) {
		return DBManager.manager.Select<Row>(sql, args)[0].value;
	}
}
