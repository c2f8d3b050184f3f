/*
 * Passes installer rows straight to DBManager's manager for insert, update and listing, so
 * DBManager must be set before any call.
 */
using System.Collections.Generic;

public class EVVIVIAInstallerDAO {
	public DBManager DBManager { get; set; }

	/// <summary>False when the username is already stored (primary key).</summary>
	public bool insert(EVVIVIAInstallerDTO dto) {
		return DBManager.manager.Insert(dto);
	}

	public bool update(EVVIVIAInstallerDTO dto) {
		return DBManager.manager.UpdateRecord(dto);
	}

	/// <summary>
	/// Every installer row, with no ORDER BY, so the order is the database's.
	/// </summary>
	public IList<EVVIVIAInstallerDTO> selectAll() {
		return DBManager.manager.Select<EVVIVIAInstallerDTO>("SELECT * FROM installers");
	}
}
