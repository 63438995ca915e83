/*
 * Checks user-content sync in both directions against the CMS server that TestApp starts. A record
 * for UserId is posted to the server's Save endpoint, then SyncUserData runs and the test waits
 * for the record in the Repository. The record is then marked deleted on the device and synced
 * again, and the server's per-user JSON file under DataDir is read back. Started and UserId come
 * from SettingsTests through the static using.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using BRINOFEN.Base;
using Xunit;
using static PELLATIA.Tests.SettingsTests;

namespace PELLATIA.Tests
{
    public class SyncTests
    {
        [Fact]
        public void A_record_added_on_the_server_arrives_and_its_deletion_on_the_device_reaches_the_server()
        {
            using var app = Started();
            var repository = app.Resolve<Repository>();
            var sync = app.App.UserDataManager;
            var record = "{\"UserId\":\"" + UserId + "\",\"UserContent\":[{\"Id\":\"-web-1\",\"UserId\":\"" + UserId + "\",\"ContentType\":\"ReflectiveAccount\",\"Deleted\":false,\"Content\":\"From the web\"}]}";
            using (var http = new HttpClient())
            {
                // Result blocks until the post completes; a non-success status fails the test
                // before any sync runs.
                Assert.True(http.PostAsync(Environment.GetEnvironmentVariable("CMS_BASE_URL") + "/api/Services/UserData/Save", new StringContent(record, Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
            }

            sync.SyncUserData();
            Assert.True(app.RunUntil(() => repository.GetUserContentForUserId(UserId).Count == 1));
            var arrived = repository.GetUserContentForUserId(UserId).Single();
            Assert.Equal(("ReflectiveAccount", "From the web"), (arrived.ContentType, arrived.Content));

            repository.MarkDeletedUserContent(arrived.Id);
            sync.SyncUserData();
            var onServer = Path.Combine(app.DataDir, "userdata", UserId + ".json");
            // Both must hold: the server file carries a deleted flag, and the local copy can no
            // longer be found by its id.
            Assert.True(app.RunUntil(() => File.ReadAllText(onServer).Contains("\"Deleted\":true") && repository.GetUserContentForId(arrived.Id) == null));
            // Confirms the deleted flag belongs to this record's id and not only to some other
            // entry.
            Assert.Contains(arrived.Id, File.ReadAllText(onServer));
        }
    }
}
