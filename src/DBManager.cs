/*
 * Owns local SQLite access. The first instance becomes a singleton that survives scene loads.
 * Start builds one data access object per table, hands each the shared manager, and then runs a
 * coroutine that brings the schema up to the app version. The upgrade compares the stored metadata
 * version with the app version; when they differ, it runs a patch script from streaming assets one
 * line at a time. Callers need Start to have run before they use the DAO properties, and manager
 * must already be assigned when the upgrade reads the metadata.
 */
using System;
using UnityEngine;

public class DBManager : MonoBehaviour
{
    /// <summary>
    /// The placeholders are the streaming assets folder, the stored database version and the app
    /// version; for stored version A and app version B the file is
    /// DB_Patch/EvviviaMobileInstallerDB_A_B.sql.
    /// </summary>
    public const string DB_PATCH_FILE_TEMPLATE = "{0}/DB_Patch/EvviviaMobileInstallerDB_{1}_{2}.sql"; // dbVersion_appVersion.sql
    /// <summary>
    /// Set when any patch statement fails and reset at the start of each upgrade run.
    /// </summary>
    private bool upgradeError = false;

    public EVVIVIAInstallerDAO InstallerDAO { get; set; }

    public EVVIVIAVoucherDAO VoucherDAO { get; set; }

    public EVVIVIADocumentDAO DocumentDAO { get; set; }

    public EVVIVIADamageDAO DamageDAO { get; set; }

    public EVVIVIAModificationDAO ModificationDAO { get; set; }

    public EVVIVIASignatureDAO SignatureDAO { get; set; }

    public EVVIVIAPositionDAO PositionDAO { get; set; }

    public EVVIVIAVehicleDataChangesDAO DataChangesDAO { get; set; }

    public EVVIVIASurveryDAO SurveryDAO { get; set; }

    public EVVIVIACifDAO CifDAO { get; set; }

    public EVVIVIADatabaseMetadataDAO DatabaseMetadataDAO { get; set; }

    public static DBManager instance;
    public EasySQLiteManager manager = null;

    private DBManager()
    {
    }

    void Awake()
    {
        // Only the first instance is kept as the shared singleton; later ones still survive scene
        // loads but are not reachable through instance.
        if (instance == null)
        {
            instance = this;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        InstallerDAO = new EVVIVIAInstallerDAO();
        VoucherDAO = new EVVIVIAVoucherDAO();
        DocumentDAO = new EVVIVIADocumentDAO();
        DamageDAO = new EVVIVIADamageDAO();
        ModificationDAO = new EVVIVIAModificationDAO();
        SignatureDAO = new EVVIVIASignatureDAO();
        PositionDAO = new EVVIVIAPositionDAO();
        DataChangesDAO = new EVVIVIAVehicleDataChangesDAO();
        SurveryDAO = new EVVIVIASurveryDAO();
        CifDAO = new EVVIVIACifDAO();
        DatabaseMetadataDAO = new EVVIVIADatabaseMetadataDAO();

        // Every DAO points at the singleton, not necessarily this object, so all queries go
        // through the same manager.
        InstallerDAO.DBManager = instance;
        VoucherDAO.DBManager = instance;
        DocumentDAO.DBManager = instance;
        DamageDAO.DBManager = instance;
        ModificationDAO.DBManager = instance;
        SignatureDAO.DBManager = instance;
        PositionDAO.DBManager = instance;
        DataChangesDAO.DBManager = instance;
        SurveryDAO.DBManager = instance;
        CifDAO.DBManager = instance;
        DatabaseMetadataDAO.DBManager = instance;

        StartCoroutine(UpgradeDB());
        if (upgradeError)
        {
            Debug.LogError("DBManager - UpgradeDB - Error while upgrading");
        }
    }

    System.Collections.IEnumerator UpgradeDB()
    {
        upgradeError = false;

        string appVersion = SystemInfoSetter.APP_VERSION;
        var dbmd = DatabaseMetadataDAO.select();
        string dbVersion = dbmd.version;

        // Equal versions mean no work. Any difference, older or newer, looks for a patch named
        // after both versions.
        if (!appVersion.Equals(dbVersion))
        {
			string patchFilePath = string.Format(DB_PATCH_FILE_TEMPLATE, Application.streamingAssetsPath, dbVersion, appVersion);

            WWW www = new WWW(patchFilePath);
            yield return www;

            if (www.error == null || www.error.Equals(string.Empty))
            {
                string patchSql = www.text;
                // Each non-empty line is sent as one SQL statement, so a statement written across
                // several lines would be executed in pieces.
                string[] patchCommand = patchSql.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string command in patchCommand)
                {
                    if (DBManager.instance.manager.ExecuteNonQuery(command))
                    {
                        Debug.Log(string.Format("DBManager - UpgradeDB - Patch command successull - {0}", command));
                    }
                    else
                    {
                        upgradeError = true;
                        Debug.Log(string.Format("DBManager - UpgradeDB - Errore while apply patch command - {0}", command));
                        // Stops at the first failing statement; later lines are not tried.
                        break;
                    }
                }

                if (upgradeError)
                {
                    Debug.LogError("DBManager - UpgradeDB - Error while upgrading");
                }
                else
                {
                    Debug.Log(string.Format("DBManager - UpgradeDB - Patch successull - {0}", patchFilePath));
                }
            }

            else
            {
                // A missing or unreadable patch file is only logged and is not counted as an
                // upgrade error, so upgradeError stays false.
                Debug.Log("DBManager - " + www.error);
                Debug.Log("DBManager - UpgradeDB - No Patch found");
            }
        }
        else
        {
            Debug.Log("DBManager - No UpgradeDB needed");
        }
    }
}
