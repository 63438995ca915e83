using System.IO;
using BRINOFEN.Base;
using BRINOFEN.Base.Models.Profile;
using Xunit;

namespace PELLATIA.Tests
{
    public class RepositoryTests
    {
        [Fact]
        public void Repository_writes_and_reads_a_user_and_a_setting_in_the_sqlite_file()
        {
            using var app = new TestApp();
            var repository = app.Resolve<Repository>();

            repository.SaveUserInfo(new AppUser { Id = "user-1", IsCurrentUser = true, IsAuthorized = true, UserToken = "t1" });
            repository.SetTextSizePreset("font-large");

            Assert.Equal("t1", repository.GetCurrentUser().UserToken);
            Assert.True(app.RunUntil(() => repository.GetTextSizePreset() == "font-large"));
            Assert.True(File.Exists(Path.Combine(app.FilesDir, "PELLATIA.db3")));
        }
    }
}
