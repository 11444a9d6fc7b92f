// Stands in for the family server (not the real one): a SOAP 1.1 host of WebService and FamilyService over a data folder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace FamilyServer
{
	/// <summary>
	/// Answers the add-in's SOAP 1.1 document/literal calls (namespace http://tempuri.org/) on any path of
	/// http://127.0.0.1:port/, dispatching by the operation element in the body. The data folder holds
	/// users.txt, index.txt (both tab-separated) and families/, the library root. Clients see the root as
	/// the Windows-style path <see cref="RootPath"/>; every path they send must lie under it.
	/// </summary>
	public class Server
	{
		/// <summary>The library root as clients see it (one folder below a drive, as the add-in expects).</summary>
		public const string RootPath = @"F:\families";

		static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		static readonly XNamespace Tns = "http://tempuri.org/";
		static readonly string[] PictureExtensions = { ".png", ".jpg", ".jpeg", ".bmp" };

		readonly string _families, _users, _index;
		readonly object _lock = new object();
		HttpListener _listener;
		Thread _thread;

		public Server(string dataFolder)
		{
			DataFolder = Path.GetFullPath(dataFolder);
			_families = Path.Combine(DataFolder, "families");
			_users = Path.Combine(DataFolder, "users.txt");
			_index = Path.Combine(DataFolder, "index.txt");
		}

		public string DataFolder { get; }

		/// <summary>http://127.0.0.1:port/ once started.</summary>
		public string Url { get; private set; }

		public void Start(int port)
		{
			Directory.CreateDirectory(_families);
			if (!File.Exists(_users)) File.WriteAllText(_users, "");
			if (!File.Exists(_index)) File.WriteAllText(_index, "");
			Url = "http://127.0.0.1:" + port + "/";
			var listener = new HttpListener();
			listener.Prefixes.Add(Url);
			listener.Start();
			_listener = listener;
			_thread = new Thread(() => Accept(listener)) { IsBackground = true, Name = "FamilyServer" };
			_thread.Start();
		}

		public void Stop()
		{
			HttpListener listener = _listener;
			_listener = null;
			if (listener == null) return;
			listener.Close();
			_thread.Join(2000);
		}

		void Accept(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		// ---- SOAP plumbing ----

		sealed class Fault : Exception
		{
			public readonly string Code;
			public Fault(string code, string message) : base(message) { Code = code; }
		}

		static Fault ClientFault(string message) => new Fault("soap:Client", message);

		void Serve(HttpListenerContext context)
		{
			XElement body;
			int status = 200;
			try
			{
				XDocument request;
				try { request = XDocument.Load(context.Request.InputStream); }
				catch (Exception e) { throw ClientFault("The request is not a SOAP message: " + e.Message); }
				XElement operation = request.Root?.Element(Soap + "Body")?.Elements().FirstOrDefault();
				if (request.Root?.Name != Soap + "Envelope" || operation == null)
					throw ClientFault("The request is not a SOAP 1.1 envelope with an operation in its body.");
				if (operation.Name.Namespace != Tns)
					throw ClientFault("Unknown operation " + operation.Name + ".");
				lock (_lock) body = Invoke(operation);
			}
			catch (Exception e)
			{
				status = 500;
				body = new XElement(Soap + "Fault",
					new XElement("faultcode", (e as Fault)?.Code ?? "soap:Server"),
					new XElement("faultstring", e.Message),
					new XElement("detail"));
			}
			var envelope = new XElement(Soap + "Envelope",
				new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName),
				new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
				new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
				new XElement(Soap + "Body", body));
			var buffer = new MemoryStream();
			using (XmlWriter writer = XmlWriter.Create(buffer, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
				new XDocument(envelope).Save(writer);
			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentType = "text/xml; charset=utf-8";
				context.Response.ContentLength64 = buffer.Length;
				context.Response.OutputStream.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
				context.Response.Close();
			}
			catch (Exception) { }
		}

		XElement Invoke(XElement op)
		{
			switch (op.Name.LocalName)
			{
				// WebService
				case "HelloWorld": return Reply(op, "Hello World");
				case "GetUser2": return Reply(op, GetUser2(Text(op, "userName"), Text(op, "pwd")));
				case "CreateUser": return Reply(op, CreateUser(Text(op, "userName"), Text(op, "pwd")));
				case "GetRoot": return Reply(op, RootPath);
				case "GetRootFamilyDirectory1": return Reply(op, Folders(_families));
				case "GetRootFamilyDirectory2": return Reply(op, Folders(ToDisk(Text(op, "dir"))));
				case "GetRootFamilyFile1": return Reply(op, Families(_families));
				case "GetRootFamilyFile2": return Reply(op, Families(ToDisk(Text(op, "dir"))));
				case "GetThumbnail": return Reply(op, Thumbnail(ToDisk(Text(op, "file")), Int(op, "width"), Int(op, "height")));
				case "IsExistsFile": return Reply(op, File.Exists(ToDisk(Text(op, "path"))));
				case "UploadFile": return Reply(op, UploadFile(Bytes(op, "data"), Text(op, "dir"), Text(op, "fileName")));
				case "DownloadFile": return Reply(op, File.ReadAllBytes(ToDisk(Text(op, "path"))));
				case "DeleteFile": return Reply(op, DeleteFile(ToDisk(Text(op, "path"), false)));
				case "CreateDir": Directory.CreateDirectory(ToDisk(Text(op, "path"))); return Reply(op);
				case "DeleteDir": DeleteDir(ToDisk(Text(op, "path"), false)); return Reply(op);
				case "Rename": return Reply(op, Rename(ToDisk(Text(op, "oldPath"), false), ToDisk(Text(op, "newPath"), false)));
				case "FindImage": return Reply(op, FindImage(ToDisk(Text(op, "rfaPath"))));
				// FamilyService
				case "InsertData": return Reply(op, InsertData(Text(op, "fileName"), Text(op, "path"), Text(op, "category"), Text(op, "directory"), Text(op, "version")));
				case "DeleteData": return Reply(op, DeleteData(Text(op, "path")));
				case "EditPathData": return Reply(op, EditPathData(Text(op, "oldPath"), Text(op, "newPath")));
				case "EditCateGoryData": return Reply(op, EditCategoryData(Text(op, "category"), Text(op, "path")));
				case "SearchData": return Reply(op, SearchData(List(op, "categories"), Int(op, "version"), Bool(op, "visible"), Text(op, "key"), Text(op, "keyword")));
				default: throw ClientFault("Unknown operation " + op.Name.LocalName + ".");
			}
		}

		/// <summary>The wrapped response; a null result leaves the result element out, no result at all gives an empty response.</summary>
		static XElement Reply(XElement op, object result = null)
		{
			var response = new XElement(Tns + (op.Name.LocalName + "Response"));
			if (result == null) return response;
			var element = new XElement(Tns + (op.Name.LocalName + "Result"));
			switch (result)
			{
				case string s: element.Value = s; break;
				case bool b: element.Value = b ? "true" : "false"; break;
				case byte[] bytes: element.Value = Convert.ToBase64String(bytes); break;
				case string[] strings: element.Add(strings.Select(s => new XElement(Tns + "string", s))); break;
				case IEnumerable<XElement> elements: element.Add(elements); break;
				default: throw new InvalidOperationException("No encoding for " + result.GetType() + ".");
			}
			response.Add(element);
			return response;
		}

		static XElement Parameter(XElement op, string name)
		{
			XElement element = op.Elements().FirstOrDefault(e => e.Name.LocalName == name);
			bool nil = element != null && (string)element.Attribute(XName.Get("nil", "http://www.w3.org/2001/XMLSchema-instance")) == "true";
			return nil ? null : element;
		}

		static string Text(XElement op, string name) => Parameter(op, name)?.Value;

		static string[] List(XElement op, string name) => Parameter(op, name)?.Elements().Select(e => e.Value).ToArray();

		static byte[] Bytes(XElement op, string name)
		{
			string text = Text(op, name);
			try { return text == null ? null : Convert.FromBase64String(text); }
			catch (FormatException) { throw ClientFault("Parameter " + name + " is not base64."); }
		}

		static int Int(XElement op, string name)
		{
			try { return XmlConvert.ToInt32(Text(op, name) ?? ""); }
			catch (FormatException) { throw ClientFault("Parameter " + name + " is not an int."); }
		}

		static bool Bool(XElement op, string name)
		{
			try { return XmlConvert.ToBoolean(Text(op, name) ?? ""); }
			catch (FormatException) { throw ClientFault("Parameter " + name + " is not a boolean."); }
		}

		// ---- paths: clients use RootPath\a\b, the disk has <data>/families/a/b ----

		/// <summary>Maps a client path (backslashes or slashes) onto the disk; refuses paths outside the root, and the root itself unless allowed.</summary>
		string ToDisk(string path, bool allowRoot = true)
		{
			if (string.IsNullOrEmpty(path)) throw ClientFault("No path given.");
			string p = path.Replace('/', '\\');
			bool underRoot = p.StartsWith(RootPath, StringComparison.OrdinalIgnoreCase)
				&& (p.Length == RootPath.Length || p[RootPath.Length] == '\\');
			string[] parts = underRoot
				? p.Substring(RootPath.Length).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Where(s => s != ".").ToArray()
				: null;
			if (parts == null || parts.Contains(".."))
				throw ClientFault("The path " + path + " is outside the library root " + RootPath + ".");
			if (parts.Length == 0 && !allowRoot) throw ClientFault("The library root itself cannot be changed.");
			return parts.Length == 0 ? _families : Path.Combine(_families, string.Join("/", parts));
		}

		string ToClient(string disk) => RootPath + disk.Substring(_families.Length).Replace('/', '\\');

		string[] Folders(string dir) =>
			Directory.GetDirectories(dir).OrderBy(d => d, StringComparer.Ordinal).Select(ToClient).ToArray();

		string[] Families(string dir) =>
			Directory.GetFiles(dir).Where(f => string.Equals(Path.GetExtension(f), ".rfa", StringComparison.OrdinalIgnoreCase))
				.OrderBy(f => f, StringComparer.Ordinal).Select(ToClient).ToArray();

		static bool IsPicture(string file) =>
			PictureExtensions.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase);

		// ---- WebService ----

		List<string[]> ReadRows(string file, int fields) =>
			File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select(l => l.Split('\t')).Where(r => r.Length >= fields).ToList();

		void WriteRows(string file, IEnumerable<string[]> rows) =>
			File.WriteAllLines(file, rows.Select(r => string.Join("\t", r)));

		static string Flag(string value) => bool.TryParse(value?.Trim(), out bool b) && b ? "True" : "False";

		string[] GetUser2(string userName, string pwd)
		{
			string[] u = ReadRows(_users, 9).FirstOrDefault(r => r[0] == userName && r[1] == pwd);
			if (u == null) return null;
			return new[] { Flag(u[2]), Flag(u[3]), Flag(u[4]), Flag(u[5]), Flag(u[6]), u[7], u[1], u[8], u[0] };
		}

		bool CreateUser(string userName, string pwd)
		{
			char[] bad = { '\t', '\r', '\n' };
			pwd = pwd ?? "";
			if (string.IsNullOrWhiteSpace(userName) || userName.IndexOfAny(bad) >= 0 || pwd.IndexOfAny(bad) >= 0) return false;
			List<string[]> users = ReadRows(_users, 9);
			if (users.Any(r => r[0] == userName)) return false;
			int id = users.Select(r => int.TryParse(r[7], out int i) ? i : 0).DefaultIfEmpty(0).Max() + 1;
			users.Add(new[] { userName, pwd, "True", "False", "True", "False", "False", id.ToString(), "1" });
			WriteRows(_users, users);
			return true;
		}

		/// <summary>The first of name.png/.jpg/.jpeg/.bmp, then name1.png/..., beside the .rfa.</summary>
		static string Picture(string rfa)
		{
			string stem = Path.Combine(Path.GetDirectoryName(rfa), Path.GetFileNameWithoutExtension(rfa));
			foreach (string suffix in new[] { "", "1" })
				foreach (string extension in PictureExtensions)
					if (File.Exists(stem + suffix + extension)) return stem + suffix + extension;
			return null;
		}

		static byte[] Thumbnail(string rfa, int width, int height)
		{
			string picture = Picture(rfa);
			// No picture, no thumbnail: the client's Bitmap then fails as it does on an empty answer under .NET (Mono's does not).
			if (picture == null) return null;
			using (var stream = new MemoryStream(File.ReadAllBytes(picture)))
			using (Image source = Image.FromStream(stream))
			using (var bitmap = new Bitmap(width > 0 ? width : source.Width, height > 0 ? height : source.Height))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.DrawImage(source, 0, 0, bitmap.Width, bitmap.Height);
				}
				var png = new MemoryStream();
				bitmap.Save(png, ImageFormat.Png);
				return png.ToArray();
			}
		}

		bool UploadFile(byte[] data, string dir, string fileName)
		{
			if (string.IsNullOrEmpty(fileName)) throw ClientFault("No file name given.");
			// Under Mono the add-in's Path.GetDirectoryName gives "" for a backslash path, and the file name is then the whole path.
			string disk = ToDisk(string.IsNullOrEmpty(dir) ? fileName : dir.TrimEnd('\\', '/') + "\\" + fileName, false);
			Directory.CreateDirectory(Path.GetDirectoryName(disk));
			File.WriteAllBytes(disk, data ?? new byte[0]);
			return true;
		}

		static bool DeleteFile(string disk)
		{
			if (!File.Exists(disk)) return false;
			File.Delete(disk);
			return true;
		}

		static void DeleteDir(string disk)
		{
			if (Directory.Exists(disk)) Directory.Delete(disk, true);
		}

		/// <summary>Moves a file or folder; an existing empty target folder is replaced (the add-in creates it before renaming).</summary>
		static bool Rename(string from, string to)
		{
			if (from == to) return File.Exists(from) || Directory.Exists(from);
			if (File.Exists(to)) return false;
			if (File.Exists(from))
			{
				if (Directory.Exists(to)) return false;
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Move(from, to);
				return true;
			}
			if (!Directory.Exists(from) || to.StartsWith(from + "/", StringComparison.Ordinal)) return false;
			if (Directory.Exists(to))
			{
				if (Directory.EnumerateFileSystemEntries(to).Any()) return false;
				Directory.Delete(to);
			}
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			Directory.Move(from, to);
			return true;
		}

		string[] FindImage(string rfa)
		{
			string dir = Path.GetDirectoryName(rfa), name = Path.GetFileNameWithoutExtension(rfa);
			if (!Directory.Exists(dir)) return new string[0];
			return Directory.GetFiles(dir)
				.Where(f => IsPicture(f) && Path.GetFileName(f).StartsWith(name, StringComparison.OrdinalIgnoreCase))
				.OrderBy(f => f, StringComparer.Ordinal).Select(ToClient).ToArray();
		}

		// ---- FamilyService: index.txt rows are fileName, path, category, directory, version ----

		static string Field(string value) => (value ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');

		/// <summary>A path as compared in the index: backslashes, no trailing separator, case ignored.</summary>
		static string Key(string path) => (path ?? "").Replace('/', '\\').TrimEnd('\\');

		static bool SamePath(string a, string b) => string.Equals(Key(a), Key(b), StringComparison.OrdinalIgnoreCase);

		static bool AtOrUnder(string path, string folder) =>
			SamePath(path, folder) || Key(path).StartsWith(Key(folder) + "\\", StringComparison.OrdinalIgnoreCase);

		bool InsertData(string fileName, string path, string category, string directory, string version)
		{
			if (string.IsNullOrEmpty(path)) return false;
			List<string[]> rows = ReadRows(_index, 5);
			var row = new[] { Field(fileName), Field(path), Field(category), Field(directory), Field(version) };
			int at = rows.FindIndex(r => SamePath(r[1], path));
			if (at < 0) rows.Add(row);
			else { rows[at] = row; rows.RemoveAll(r => r != row && SamePath(r[1], path)); }
			WriteRows(_index, rows);
			return true;
		}

		bool DeleteData(string path)
		{
			List<string[]> rows = ReadRows(_index, 5);
			rows.RemoveAll(r => SamePath(r[1], path));
			WriteRows(_index, rows);
			return true;
		}

		bool EditPathData(string oldPath, string newPath)
		{
			if (string.IsNullOrEmpty(oldPath) || string.IsNullOrEmpty(newPath)) return false;
			List<string[]> rows = ReadRows(_index, 5);
			foreach (string[] r in rows.Where(r => AtOrUnder(r[1], oldPath)))
				r[1] = Field(Key(newPath) + Key(r[1]).Substring(Key(oldPath).Length));
			WriteRows(_index, rows);
			return true;
		}

		bool EditCategoryData(string category, string path)
		{
			if (string.IsNullOrEmpty(path)) return false;
			List<string[]> rows = ReadRows(_index, 5);
			foreach (string[] r in rows.Where(r => AtOrUnder(r[1], path)))
				r[2] = Field(category);
			WriteRows(_index, rows);
			return true;
		}

		IEnumerable<XElement> SearchData(string[] categories, int version, bool visible, string key, string keyword)
		{
			int field = Array.FindIndex(new[] { "FileName", "Path", "Category" }, k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
			if (field < 0) throw ClientFault("Unknown search key " + key + "; use FileName, Path or Category.");
			return ReadRows(_index, 5)
				.Where(r => r[field].IndexOf(keyword ?? "", StringComparison.OrdinalIgnoreCase) >= 0)
				.Where(r => categories == null || categories.Length == 0 || categories.Contains(r[2], StringComparer.OrdinalIgnoreCase))
				.Where(r => visible || (int.TryParse(r[4].Trim(), out int v) && v <= version))
				.Select(r => new XElement(Tns + "SearchResult", new XElement(Tns + "Path", r[1])))
				.ToList();
		}
	}
}
