// Stand-in for the publisher's content service: builds data packs from data/content.json and takes error logs.
using System.IO.Compression;
using System.Text.Json;
using Microsoft.AspNetCore.StaticFiles;

namespace Cms;

public static class CmsServer
{
	const int SchemaVersion = 1;
	const string FilesPath = "/api/Services/Content/Files/";
	// Columns that name a file in data/files: packed under images/, or given as a server address when hasImages is False.
	static readonly Dictionary<string, string> FileColumns = new() { ["Image"] = "Location", ["ArticlePdf"] = "PdfFileLocation" };

	record Node(string Table, string Parent, Dictionary<string, JsonElement> Row)
	{
		public string this[string column] => Row[column].GetString();
	}
	record Content(List<Node> Nodes, List<Node> Rows);

	public static void Main(string[] args) => Create(args).Run();

	public static WebApplication Create(string[] args)
	{
		var builder = WebApplication.CreateBuilder(args);
		builder.Logging.ClearProviders();
		if (builder.Configuration["urls"] == null)
		{
			builder.WebHost.UseUrls($"http://127.0.0.1:{builder.Configuration["port"] ?? "5080"}");
		}
		var dataDir = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data");
		var app = builder.Build();
		app.Use(async (ctx, next) =>
		{
			await next();
			Console.WriteLine($"{DateTime.Now:HH:mm:ss} {ctx.Request.Method} {ctx.Request.Path} -> {ctx.Response.StatusCode}");
		});
		app.MapPost("/api/Services/Content/DataPack", (HttpRequest request) => DataPack(request, dataDir));
		app.MapGet(FilesPath + "{name}", (string name) =>
		{
			var path = Path.Combine(dataDir, "files", Path.GetFileName(name));
			new FileExtensionContentTypeProvider().TryGetContentType(path, out var type);
			return File.Exists(path) ? Results.File(path, type ?? "application/octet-stream") : Results.NotFound();
		});
		app.MapPost("/appservice/log.aspx", async (HttpRequest request) =>
		{
			var body = await new StreamReader(request.Body).ReadToEndAsync();
			Console.WriteLine("error log: " + body);
			await File.AppendAllTextAsync(Path.Combine(dataDir, "errorlog.txt"), body + Environment.NewLine);
			return Results.Ok();
		});
		app.MapAuth(dataDir);
		app.MapUserData(dataDir);
		return app;
	}

	static async Task<IResult> DataPack(HttpRequest request, string dataDir)
	{
		var form = await request.ReadFormAsync();
		string type = form["contentType"], p = form["p"];
		bool structureOnly = form["isJustStructureRequest"] == "True", images = form["hasImages"] != "False";
		if (form["DBVersion"] != SchemaVersion.ToString() || string.IsNullOrEmpty(type))
		{
			return Results.BadRequest($"No pack for DBVersion '{form["DBVersion"]}', contentType '{type}'.");
		}
		var content = JsonSerializer.Deserialize<Content>(await File.ReadAllTextAsync(Path.Combine(dataDir, "content.json")));
		// p: the client's downloaded folders with their UpdatedDate; empty on the first download.
		var stamps = string.IsNullOrEmpty(p) ? new() : JsonSerializer.Deserialize<List<KeyValuePair<string, string>>>(p).ToDictionary(s => s.Key, s => s.Value);
		var newest = stamps.Values.Max() ?? "";
		var byId = content.Nodes.ToDictionary(n => n["Id"]);
		var root = content.Nodes.Single(n => n.Parent == null);
		string IssueOf(Node n) => n.Parent == null || n.Parent == root["Id"] ? n["Id"] : IssueOf(byId[n.Parent]);
		// An issue's date: the newest UpdatedDate of the folder and everything in it, so an edited article counts.
		string DateOf(Node issue) => content.Nodes.Where(n => IssueOf(n) == issue["Id"] && n.Row.ContainsKey("UpdatedDate")).Max(n => n["UpdatedDate"]);

		// full: folders sent with everything under them; shallow: just the folder (not downloaded).
		var full = new HashSet<string>();
		var shallow = new HashSet<string>();
		if (stamps.Count == 0 && root["ContentPublishingType"] == type)
		{
			full.Add(root["Id"]);
		}
		var issues = content.Nodes.Where(n => n.Parent == root["Id"] && n["ContentPublishingType"] == type).ToList();
		var latest = issues.MaxBy(n => n["PublishedDate"]);
		foreach (var issue in issues)
		{
			var known = stamps.TryGetValue(issue["Id"], out var stamp);
			// A downloaded folder comes again when it changed; a new one on the first download or, for a structure request, when newer than all downloaded.
			if (known ? string.CompareOrdinal(DateOf(issue), stamp) > 0 : stamps.Count == 0 || structureOnly && string.CompareOrdinal(DateOf(issue), newest) > 0)
			{
				(known || !structureOnly || issue == latest ? full : shallow).Add(issue["Id"]);
			}
		}

		var statements = new List<string>();
		var files = new List<string>();
		foreach (var n in content.Nodes.Where(n => full.Contains(IssueOf(n)) || shallow.Contains(n["Id"])))
		{
			var values = Values(n, images, files, request);
			if (n.Table == "Folder")
			{
				values["IsDownloaded"] = full.Contains(IssueOf(n)) ? "1" : "0";
				if (n.Parent == root["Id"])
				{
					values["UpdatedDate"] = Quote(DateOf(n));
				}
			}
			statements.Add(Insert(n.Table, values));
			statements.Add(Insert("Structure", new()
			{
				["Id"] = Quote(n["Id"]),
				["NodeId"] = Quote(n["Id"]),
				["ParentId"] = n.Parent == null ? "NULL" : Quote(n.Parent),
				["TableName"] = Quote(n.Table)
			}));
		}
		// A row comes with its ParentId's issue; one with no such column (a form, a form question) names its node as Parent.
		foreach (var r in content.Rows.Where(r => byId.TryGetValue(r.Parent ?? r["ParentId"], out var n) && full.Contains(IssueOf(n))))
		{
			statements.Add(Insert(r.Table, Values(r, images, files, request)));
		}

		using var zipped = new MemoryStream();
		using (var zip = new ZipArchive(zipped, ZipArchiveMode.Create))
		{
			using (var writer = new StreamWriter(zip.CreateEntry("statements.json").Open()))
			{
				writer.Write(JsonSerializer.Serialize(statements));
			}
			zip.CreateEntry("images/");
			foreach (var file in files.Distinct())
			{
				zip.CreateEntryFromFile(Path.Combine(dataDir, "files", file), "images/" + file);
			}
		}
		Console.WriteLine($"data pack: contentType={type} DBVersion={form["DBVersion"]} structureOnly={structureOnly} hasImages={images} " +
			$"client folders={stamps.Count} -> full [{string.Join(", ", full)}] shallow [{string.Join(", ", shallow)}], {statements.Count} statements, {files.Distinct().Count()} files");
		return Results.File(zipped.ToArray(), "application/zip", "dataPack.zip");
	}

	static Dictionary<string, string> Values(Node n, bool images, List<string> files, HttpRequest request)
	{
		var values = n.Row.ToDictionary(c => c.Key, c => c.Value.ValueKind switch
		{
			// {FilesUrl} in the content (a link to a page of data/files) becomes this server's address of the files.
			JsonValueKind.String => Quote(c.Value.GetString().Replace("{FilesUrl}", $"{request.Scheme}://{request.Host}{FilesPath}")),
			JsonValueKind.Number => c.Value.GetRawText(),
			JsonValueKind.True => "1",
			JsonValueKind.False => "0",
			_ => "NULL"
		});
		if (FileColumns.TryGetValue(n.Table, out var column))
		{
			if (images)
			{
				files.Add(n[column]);
			}
			else
			{
				values[column] = Quote($"{request.Scheme}://{request.Host}{FilesPath}{n[column]}");
			}
		}
		return values;
	}

	static string Quote(string value) => "'" + value.Replace("'", "''") + "'";

	static string Insert(string table, Dictionary<string, string> values) =>
		$"INSERT OR REPLACE INTO [{table}] ({string.Join(", ", values.Keys.Select(k => $"[{k}]"))}) VALUES ({string.Join(", ", values.Values)})";
}
