/// <summary>
/// Row of the installers table, keyed by Username, with its Password.
/// </summary>
[EasySQLiteManager.TableName("installers")]
public class EVVIVIAInstallerDTO : EVVIVIABaseDTO
{
    [EasySQLiteManager.PrimaryKey]
    public string Username { get; set; }
	public string Password { get; set; }
}
