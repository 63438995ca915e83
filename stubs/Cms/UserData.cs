// Stand-in for the publisher's user-data service: keeps each user's UserContent records in data/userdata/<user>.json.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Cms;

public static class UserData
{
	static readonly object gate = new();

	record Request(string UserId, DateTime TimeStamp, List<JsonObject> UserContent);

	public static void MapUserData(this WebApplication app, string dataDir)
	{
		// Whether the server holds records changed after the client's time stamp.
		app.MapPost("/api/Services/UserData/State", (Request r) => Newer(dataDir, r).Any() ? "true" : "false");
		app.MapPost("/api/Services/UserData/Get", (Request r) => Results.Text(JsonSerializer.Serialize(Newer(dataDir, r)), "application/json"));
		// New records (id "-...") get a server id; every record sent gets the server's time as its UpdateDate.
		app.MapPost("/api/Services/UserData/Save", (Request r) =>
		{
			lock (gate)
			{
				var records = Load(dataDir, r.UserId);
				foreach (var record in r.UserContent)
				{
					var id = (string)record["Id"];
					if (id.StartsWith('-'))
					{
						record["Id"] = id = Guid.NewGuid().ToString();
					}
					record["UserId"] = r.UserId;
					record["UpdateDate"] = Stamp(DateTime.UtcNow);
					records.RemoveAll(x => (string)x["Id"] == id);
					records.Add(record);
				}
				Directory.CreateDirectory(Path.Combine(dataDir, "userdata"));
				File.WriteAllText(FileOf(dataDir, r.UserId), JsonSerializer.Serialize(records));
			}
			Console.WriteLine($"user data: {r.UserContent.Count} records from {r.UserId}");
			return Results.Ok();
		});
	}

	static List<JsonObject> Newer(string dataDir, Request r)
	{
		lock (gate)
		{
			return Load(dataDir, r.UserId).Where(x => string.CompareOrdinal((string)x["UpdateDate"], Stamp(r.TimeStamp)) > 0).ToList();
		}
	}

	static List<JsonObject> Load(string dataDir, string userId) =>
		File.Exists(FileOf(dataDir, userId)) ? JsonSerializer.Deserialize<List<JsonObject>>(File.ReadAllText(FileOf(dataDir, userId))) : new();

	static string FileOf(string dataDir, string userId) => Path.Combine(dataDir, "userdata", Uri.EscapeDataString(userId) + ".json");

	static string Stamp(DateTime time) => time.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
}
