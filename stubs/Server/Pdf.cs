// Stand-in for the backend server's report maker: a one-page PDF of plain text lines, written by hand.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

public static class Pdf {
	const int MaxLines = 56;
	const int Width = 88;

	public static byte[] TextPage(IEnumerable<string> lines) {
		var text = new StringBuilder("BT /F1 10 Tf 14 TL 40 800 Td\n");
		foreach (string line in Wrap(lines).Take(MaxLines)) {
			text.Append('(').Append(Escape(line)).Append(") Tj T*\n");
		}
		text.Append("ET");
		string content = text.ToString();
		string[] objects = {
			"<< /Type /Catalog /Pages 2 0 R >>",
			"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
			"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
			"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
			"<< /Length " + Encoding.Latin1.GetByteCount(content) + " >>\nstream\n" + content + "\nendstream"
		};
		var pdf = new MemoryStream();
		var offsets = new List<long>();
		Write(pdf, "%PDF-1.4\n");
		for (int i = 0; i < objects.Length; i++) {
			offsets.Add(pdf.Length);
			Write(pdf, (i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
		}
		long xref = pdf.Length;
		var table = new StringBuilder("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
		foreach (long offset in offsets) {
			table.Append(offset.ToString("D10")).Append(" 00000 n \n");
		}
		Write(pdf, table + "trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
		return pdf.ToArray();
	}

	// Breaks lines longer than Width after the last space or comma that fits.
	static IEnumerable<string> Wrap(IEnumerable<string> lines) {
		foreach (string line in lines) {
			string rest = line;
			while (rest.Length > Width) {
				int cut = rest.LastIndexOfAny(new[] { ' ', ',' }, Width - 1) + 1;
				cut = cut < Width / 2 ? Width : cut;
				yield return rest.Substring(0, cut);
				rest = "    " + rest.Substring(cut).TrimStart();
			}
			yield return rest;
		}
	}

	static string Escape(string line) {
		var result = new StringBuilder();
		foreach (char c in line) {
			char d = c < ' ' || c > 'ÿ' ? '?' : c;
			if (d == '(' || d == ')' || d == '\\') {
				result.Append('\\');
			}
			result.Append(d);
		}
		return result.ToString();
	}

	static void Write(Stream stream, string text) {
		byte[] bytes = Encoding.Latin1.GetBytes(text);
		stream.Write(bytes, 0, bytes.Length);
	}
}
