// Stand-in for the publisher's sign-in service: checks credentials and answers permissions from data/users.json.
using System.Text.Json;

namespace Cms;

public static class Auth
{
	record User(string Id, string Name, string Password, long Status, string Token, List<string> Permissions, List<string> Features);
	record Credentials(string Username, string Password);
	record StatusRequest(string UserId, string UserToken);

	// users.json is read on every request, so a changed token (a revoked one) counts at once.
	public static void MapAuth(this WebApplication app, string dataDir)
	{
		List<User> Users() => JsonSerializer.Deserialize<List<User>>(File.ReadAllText(Path.Combine(dataDir, "users.json")));
		app.MapPost("/api/Services/Authentication/UserData", (Credentials c) =>
		{
			var u = Users().FirstOrDefault(u => string.Equals(u.Name, c.Username, StringComparison.OrdinalIgnoreCase) && u.Password == c.Password);
			Console.WriteLine($"sign-in {c.Username}: {(u == null ? "wrong credentials" : "status " + u.Status)}");
			return u == null ? new { UserId = "", UserToken = "", Name = "", Email = "", Status = 0L } : new { UserId = u.Id, UserToken = u.Token, u.Name, Email = u.Name, u.Status };
		});
		app.MapPost("/api/Services/Authentication/PermissionList", (StatusRequest r) =>
		{
			var u = Users().FirstOrDefault(u => u.Id == r.UserId && u.Token == r.UserToken);
			Console.WriteLine($"permissions {r.UserId}: {(u == null ? "INVALID" : string.Join(",", u.Permissions))}");
			return u == null ? new { Permissions = new List<string> { "INVALID" }, Features = new List<string>() } : new { u.Permissions, u.Features };
		});
	}
}
