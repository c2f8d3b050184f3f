// Stand-in for the backend server: its data, loaded from seed.json and kept in memory for the run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

public class Data {
	public List<Installer> installers;
	public Dictionary<string, Lists> lists;
	public List<CifCause> cifCauses;
	public List<Voucher> vouchers;
	// pad id (from the Authorization header) -> username of the installer logged in with it
	public Dictionary<string, string> sessions = new Dictionary<string, string>();

	public static Data Load(string path) {
		var options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
		return JsonSerializer.Deserialize<Data>(File.ReadAllText(path), options);
	}

	public Installer FindInstaller(string username) {
		return installers.FirstOrDefault(i => string.Equals(i.username, username, StringComparison.OrdinalIgnoreCase));
	}

	public Voucher FindVoucher(string id) {
		return vouchers.FirstOrDefault(v => v.id == id);
	}
}

public class Installer {
	public string username, password, name;
}

public class Lists {
	public List<Document> documents;
	public List<string> damages;
	public Severities severities;
	public List<string> modifications;
	public List<Question> survey;
}

public class Document {
	public string name;
	public bool mandatory;
}

public class Severities {
	public string high, medium, low;
}

public class Question {
	public string id, question;
}

public class CifCause {
	public int id;
	public Dictionary<string, string> labels;
}

public class Voucher {
	public string id, installer, name, surname, plate, vin, make, model, color, contract, steps, step, imei;
	// what the run records, and the simulated terminal (OBU) of the voucher
	public List<string> records = new List<string>();
	public string serial;
	public int diagnosticPolls, learningPolls, cardsLearnt;
	public bool diagnosing, enabled, learning;
	public List<string> cards = new List<string>();
	public long terminalTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

	public string[] StepList {
		get { return steps.Split(',').Select(s => s.Trim()).ToArray(); }
	}

	// The step to do next: START for a fresh voucher, else the one after the last reached step.
	public string NextStep {
		get {
			int i = Array.IndexOf(StepList, step);
			return step == "START" || i < 0 || i == StepList.Length - 1 ? step : StepList[i + 1];
		}
	}

	public void Reach(string code) {
		if (Array.IndexOf(StepList, code) > Array.IndexOf(StepList, step)) {
			step = code;
		}
	}

	public void Record(string line) {
		line = line.Replace("\r", "").Replace('\n', ' ');
		records.Add(line);
		Console.WriteLine(id + " " + line);
	}
}

// The app's EasySQLiteManager is a MonoBehaviour; the linked EVVIVIAVoucherDTO only needs its two attributes.
class EasySQLiteManager {
	public class PrimaryKey : Attribute {
	}

	public class TableName : Attribute {
		public TableName(string name) {
		}
	}
}

// EVVIVIADealerCardRF.cs names this namespace in a using directive without using it.
namespace UnityEngine {
}
