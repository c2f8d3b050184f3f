using System.Collections.Generic;

/// <summary>
/// Vouchers stored for offline work. Installer usernames are stored upper-case and compared
/// without case.
/// </summary>
public class EVVIVIAVoucherDAO {
	public DBManager DBManager { get; set; }

	/// <summary>False when the voucher is already stored (primary key).</summary>
	public bool insert(EVVIVIAVoucherDTO dto) {
		return DBManager.manager.Insert(dto);
	}

	/// <summary>Sets the installer and the start date on dto too, so that an update that follows a failed insert keeps them.</summary>
	public bool insert(EVVIVIAVoucherDTO dto, long timestamp, string username) {
		dto.InstallerUsername = username.ToUpper();
		dto.startDate = timestamp;
		return insert(dto);
	}

	/// <summary>Writes the whole row but keeps the installer and the start date already stored.</summary>
	public bool update(EVVIVIAVoucherDTO dto) {
		foreach (EVVIVIAVoucherDTO stored in Select("IdVoucher = ?", dto.IdVoucher)) {
			dto.InstallerUsername = stored.InstallerUsername;
			dto.startDate = stored.startDate;
		}
		return DBManager.manager.UpdateRecord(dto);
	}

	public bool delete(EVVIVIAVoucherDTO dto) {
		return DBManager.manager.Delete(dto);
	}

	public IList<EVVIVIAVoucherDTO> select(string username) {
		return Select("InstallerUsername = ? COLLATE NOCASE", username);
	}

	/// <summary>The installer's vouchers with that Completed value, filtered by every non-empty criterion (contained, any case).</summary>
	public IList<EVVIVIAVoucherDTO> select(string username, string name, string surname, string plate, string voucherID, string vin, bool completed) {
		string where = "InstallerUsername = ? COLLATE NOCASE AND Completed = ?";
		List<object> args = new List<object> { username, completed };
		string[] columns = { "Name", "Surname", "Plate", "IdVoucher", "Vin" };
		string[] values = { name, surname, plate, voucherID, vin };
		for (int i = 0; i < columns.Length; i++) {
			if (!string.IsNullOrEmpty(values[i])) {
				where += " AND " + columns[i] + " LIKE ?";
				args.Add("%" + values[i] + "%");
			}
		}
		return Select(where, args.ToArray());
	}

	public IList<EVVIVIAVoucherDTO> selectVoucherCompleted(string username) {
		return Select("InstallerUsername = ? COLLATE NOCASE AND Completed = 1", username);
	}

	public long count(string username) {
		return select(username).Count;
	}

	private List<EVVIVIAVoucherDTO> Select(string where, params object[] args) {
		return DBManager.manager.Select<EVVIVIAVoucherDTO>("SELECT * FROM vouchers WHERE " + where + " ORDER BY IdVoucher", args);
	}
}
