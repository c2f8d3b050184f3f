/// <summary>
/// select() returns the first database_metadata row, so the table must hold at least one.
/// </summary>
public class EVVIVIADatabaseMetadataDAO {
	public DBManager DBManager { get; set; }

	public EVVIVIADatabaseMetadataDTO select() {
		return DBManager.manager.Select<EVVIVIADatabaseMetadataDTO>("SELECT * FROM database_metadata")[0];
	}
}
