/// <summary>
/// Single-column table whose version string DBManager compares against the app version.
/// </summary>
[EasySQLiteManager.TableName("database_metadata")]
public class EVVIVIADatabaseMetadataDTO : EVVIVIABaseDTO
{
    [EasySQLiteManager.PrimaryKey]
    public string version { get; set; }
}
