/*
 * Drives the app's local SQLite store directly rather than through its screens. Each test boots
 * the test app, and the constructor logs in as installer "inst-1" through PlayerPrefs and sets a
 * current voucher. Saves go through ServicesManager, which takes the installer from PlayerPrefs,
 * and the results are read back through the DAOs of DBManager.instance, as the Daemon reads them.
 * The last test uses EasySQLiteManager alone, with a model of its own.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The local database as the app uses it: ServicesManager's saves and searches, and the DAO calls the Daemon
/// makes to send the stored rows.
/// </summary>
public class DatabaseTests {
	readonly ServicesManager services;

	public DatabaseTests() {
		TestApp.Boot();
		services = ServicesManager.instance;
		// The tests expect ServicesManager to store and look up this username upper-cased, as
		// "INST-1".
		PlayerPrefs.SetString(ServicesManager.USERNAME_KEY, "inst-1");
		PlayerPrefs.SetString(ServicesManager.PASSWORD_KEY, "pw1");
		// Every save below writes this voucher unless a test replaces it; its DTO carries plate
		// AB123CD and VIN9, which the search test matches.
		services.evviviaMobileVoucher = Voucher(12345, "Mario", "O'Neil");
	}

	/// <summary>
	/// A model with no table-name attribute: the last test creates a table named after the class,
	/// so Put and Select must find it by the class name; Code is a short that is read back from an
	/// INTEGER column.
	/// </summary>
	class Reading {
		[EasySQLiteManager.PrimaryKey]
		public long Id { get; set; }
		public short Code { get; set; }
		public double Value { get; set; }
	}

	static EVVIVIAVoucher Voucher(long id, string name, string surname) {
		return EVVIVIAVoucherDTO.ToEvviviaVoucher(new EVVIVIAVoucherDTO { IdVoucher = id, Name = name, Surname = surname, Plate = "AB123CD", Vin = "VIN9" });
	}

	/// <summary>
	/// Saves the current voucher through its DTO, fails the test if the save reports failure, and
	/// returns whether the row was inserted or updated.
	/// </summary>
	ServicesManager.SQLStatementTypeEnum SaveVoucher() {
		ServicesManager.SQLStatementTypeEnum type;
		Assert.True(services.SaveVoucher(EVVIVIAVoucher.ToEvviviaVoucherDTO(services.evviviaMobileVoucher), out type));
		return type;
	}

	/// <summary>
	/// Single fails the test unless exactly one voucher is stored for the upper-cased installer.
	/// </summary>
	static EVVIVIAVoucherDTO Stored() {
		return DBManager.instance.VoucherDAO.select("INST-1").Single();
	}

	[Fact]
	public void SaveLoginStoresTheInstallerAndUpdatesItsPassword() {
		Assert.True(services.SaveLogin());
		PlayerPrefs.SetString(ServicesManager.PASSWORD_KEY, "pw2");
		Assert.True(services.SaveLogin());
		EVVIVIAInstallerDTO installer = DBManager.instance.InstallerDAO.selectAll().Single();
		Assert.Equal("INST-1", installer.Username);
		Assert.Equal("pw2", installer.Password);
	}

	[Fact]
	public void SaveVoucherTwiceUpdatesAndKeepsInstallerAndStartDate() {
		// The insert runs with the process time zone at UTC+9, and ClearCachedData makes
		// TimeZoneInfo read TZ again. The range check below then proves that startDate is UTC
		// epoch milliseconds: a local-time value would be about 32,400,000 ms off.
		string zone = System.Environment.GetEnvironmentVariable("TZ");
		System.Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
		System.TimeZoneInfo.ClearCachedData();
		try {
			Assert.Equal(ServicesManager.SQLStatementTypeEnum.INSERT, SaveVoucher());
		} finally {
			System.Environment.SetEnvironmentVariable("TZ", zone);
			System.TimeZoneInfo.ClearCachedData();
		}
		long startDate = Stored().startDate;
		Assert.InRange(System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - startDate, 0, 60000);
		// Lets the clock move on, so that a start date rewritten by the update would differ from
		// the saved one.
		System.Threading.Thread.Sleep(5);
		services.evviviaMobileVoucher.Plate.Value = "ZZ999ZZ";
		Assert.Equal(ServicesManager.SQLStatementTypeEnum.UPDATE, SaveVoucher());
		EVVIVIAVoucherDTO stored = Stored();
		Assert.Equal("ZZ999ZZ", stored.Plate);
		Assert.Equal("INST-1", stored.InstallerUsername);
		Assert.Equal(startDate, stored.startDate);
	}

	[Fact]
	public void SearchVoucherStoredFiltersByEveryGivenCriterion() {
		SaveVoucher();
		services.evviviaMobileVoucher = Voucher(777, "Luigi", "Verdi");
		SaveVoucher();
		// Empty strings match anything. The arguments are name, surname, plate, voucher id and
		// VIN, as the assertions show. Matching ignores case and takes partial text ("ab1" finds
		// AB123CD), and an apostrophe in a term must not break the query.
		Assert.Equal(2, services.SearchVoucherStored("", "", "", "", "").Count);
		Assert.Equal(777, services.SearchVoucherStored("luigi", "", "", "", "").Single().IdVoucher);
		Assert.Equal(12345, services.SearchVoucherStored("", "o'neil", "ab1", "12345", "VIN9").Single().IdVoucher);
		// Criteria are combined, so Mario's name with Verdi's surname matches neither voucher.
		Assert.Empty(services.SearchVoucherStored("Mario", "Verdi", "", "", ""));
		PlayerPrefs.SetString(ServicesManager.USERNAME_KEY, "inst-2");
		// The search only returns the vouchers of the installer now in PlayerPrefs.
		Assert.Empty(services.SearchVoucherStored("", "", "", "", ""));
	}

	[Fact]
	public void SavedDocumentsAreReadCountedAndDeletedAsTheDaemonDoes() {
		SaveVoucher();
		// Three images with a null in the middle: null entries are skipped, IdDocument is the
		// 1-based position (1, 3) and recordIndex the 0-based one (0, 2). lastIndex is set only on
		// the array's final entry, and the last argument sets HasCounterpart on each.
		Assert.True(services.SaveDocuments("12345", new[] { "AAA", null, "CCC" }, new[] { "n1", null, "" }, true));
		EVVIVIADocumentDTO[] documents = DBManager.instance.DocumentDAO.select(12345).ToArray();
		Assert.Equal(new long[] { 1, 3 }, documents.Select(d => d.IdDocument));
		Assert.Equal(new[] { 0, 2 }, documents.Select(d => d.recordIndex));
		Assert.Equal(new[] { false, true }, documents.Select(d => d.lastIndex));
		Assert.True(documents.All(d => d.HasCounterpart && d.VoucherID == "12345"));
		Assert.Equal(2, DBManager.instance.DocumentDAO.count(12345));
		// Deletes through the base DTO type, as the Daemon does after each item is sent.
		foreach (EVVIVIABaseDTO dto in documents) {
			DBManager.instance.DocumentDAO.delete(dto);
		}
		Assert.Equal(0, DBManager.instance.DocumentDAO.count(12345));
	}

	[Fact]
	public void CompletedVoucherIsListedForSendingAndLeavesTheSearch() {
		SaveVoucher();
		// Stores the desired installation bitmask "111". A voucher is only listed for sending once
		// VoucherCompleted marks it, and from then on the stored search hides it.
		Assert.True(services.UpdateVoucherBitmaskOnDB("11", "111"));
		Assert.Equal("111", Stored().InstallationBitmaskDesiderata);
		Assert.Empty(DBManager.instance.VoucherDAO.selectVoucherCompleted("INST-1"));
		Assert.True(services.VoucherCompleted());
		Assert.Equal(12345, DBManager.instance.VoucherDAO.selectVoucherCompleted("INST-1").Single().IdVoucher);
		Assert.Empty(services.SearchVoucherStored("", "", "", "", ""));
	}

	[Fact]
	public void AModelWithoutTableNameIsPutInAnyCultureReadBackAndInsertedInBulk() {
		EasySQLiteManager db = DBManager.instance.manager;
		Assert.True(db.ExecuteNonQuery("CREATE TABLE Reading (Id INTEGER PRIMARY KEY NOT NULL, Code INTEGER, Value REAL)"));
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Italian culture writes 1.5 as "1,5". The stored Value of 2.5 shows that numbers reach
		// SQLite in invariant form, and that the second Put with the same Id replaces the row
		// rather than adding one.
		CultureInfo.CurrentCulture = new CultureInfo("it-IT");
		try {
			db.Put(new Reading { Id = 1, Code = 7, Value = 1.5 });
			db.Put(new Reading { Id = 1, Code = 7, Value = 2.5 });
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
		Reading stored = db.Select<Reading>("SELECT * FROM Reading").Single();
		Assert.Equal(7, stored.Code);
		Assert.Equal(2.5, stored.Value);
		// MAX over no rows gives NULL, which Select must map to the property's default, 0.
		Assert.Equal(0, db.Select<Reading>("SELECT MAX(Id) AS Id FROM Reading WHERE Code = 0").Single().Id);
		// The already-stored row in the middle of the list must not stop the rows around it from
		// being inserted.
		db.InsertAll(new List<Reading> { new Reading { Id = 2 }, stored, new Reading { Id = 3 } });
		Assert.Equal(new long[] { 1, 2, 3 }, db.Select<Reading>("SELECT Id FROM Reading ORDER BY Id").Select(r => r.Id));
	}
}
