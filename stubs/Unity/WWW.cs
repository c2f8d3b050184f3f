// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient (honours http_proxy) on a background
// task, or a local file read; WWWForm builds a url-encoded body, or a multipart one once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine {
	public sealed class WWW : IDisposable {
		volatile bool done;
		byte[] data;
		string err;
		readonly Dictionary<string, string> received = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			var sent = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
			Task.Run(() => Fetch(url, postData, sent));
		}

		public bool isDone { get { return done; } }
		public string error { get { return err; } }
		public byte[] bytes { get { return data ?? new byte[0]; } }
		public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }
		public Dictionary<string, string> responseHeaders { get { return received; } }

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers) {
			try {
				if (url.StartsWith("file://") || !url.Contains("://")) {
					string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
					if (File.Exists(path)) data = File.ReadAllBytes(path);
					else err = "Couldn't open file " + path;
					return;
				}
				using (var client = new HttpClient())
				using (var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url)) {
					if (postData != null) {
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					foreach (var h in headers) {
						if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) {
							if (request.Content == null) continue;
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						} else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					using (HttpResponseMessage response = await client.SendAsync(request)) {
						received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (var h in response.Headers.Concat(response.Content.Headers)) received[h.Key] = string.Join(", ", h.Value);
						data = await response.Content.ReadAsByteArrayAsync();
						if ((int)response.StatusCode >= 400) err = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				err = e.GetBaseException().Message;
			} finally {
				done = true;
			}
		}

		/// <summary>
		/// Does nothing, so a request that is still running goes on. Unity's Dispose aborts it.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return HttpUtility.UrlEncode(s, Encoding.UTF8); }
	}

	public sealed class WWWForm {
		readonly List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();
		readonly List<bool> binary = new List<bool>();
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		readonly string boundary = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 8);

		public void AddField(string fieldName, string value) { Add(fieldName, Encoding.UTF8.GetBytes(value), false); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { Add(fieldName, contents, true); }

		void Add(string name, byte[] value, bool isBinary) {
			fields.Add(new KeyValuePair<string, byte[]>(name, value));
			binary.Add(isBinary);
			m_Headers["Content-Type"] = ContentType;
		}

		string ContentType { get { return binary.Contains(true) ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"; } }

		// The same dictionary on every call; reading data puts the matching Content-Type back into it.
		public Dictionary<string, string> headers { get { return m_Headers; } }

		public byte[] data {
			get {
				m_Headers["Content-Type"] = ContentType;
				if (!binary.Contains(true))
					return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => HttpUtility.UrlEncode(f.Key, Encoding.UTF8) + "=" + HttpUtility.UrlEncode(f.Value))));
				var body = new MemoryStream();
				void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
				for (int i = 0; i < fields.Count; i++) {
					Write("\r\n--" + boundary + "\r\n");
					Write(binary[i]
						? "Content-Type: application/octet-stream\r\nContent-disposition: form-data; name=\"" + fields[i].Key + "\"; filename=\"file.dat\"\r\n\r\n"
						: "Content-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + fields[i].Key + "\"\r\n\r\n");
					body.Write(fields[i].Value, 0, fields[i].Value.Length);
				}
				Write("\r\n--" + boundary + "--\r\n");
				return body.ToArray();
			}
		}
	}
}
