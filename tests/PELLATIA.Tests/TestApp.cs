/*
 * Gives each test its own server data, files folder and port, and cleans them up on Dispose. The
 * constructor must run in order: copy data, choose a port, set the environment variables, start
 * the server, and only then start the app so it reads those variables. Parallel tests are disabled
 * because the environment variables, Application.Current and Host are shared by the whole process.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Android.StandIn;
using Cms;
using Microsoft.AspNetCore.Builder;
using Prism.Ioc;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PELLATIA.Tests
{
    // Starts the CMS stand-in on a free loopback port with its own copy of the data, then the app as the device does,
    // with an empty files folder (and without a network when offline).
    public sealed class TestApp : IDisposable
    {
        readonly WebApplication cms;

        readonly string root = Directory.CreateTempSubdirectory("pellatia").FullName;

        public TestApp(bool offline = false)
        {
            DataDir = Path.Combine(root, "cms");
            FilesDir = Path.Combine(root, "files");
            // Copying the data tree keeps server writes, such as userdata files, out of the build
            // output so each run starts from the same data.
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(DataDir, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "data"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // Port 0 lets the OS pick a free loopback port; the listener is stopped at once so the
            // CMS server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("CMS_BASE_URL", "http://127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("ANDROID_FILES_DIR", FilesDir);
            cms = CmsServer.Create(new[] { "--port", port.ToString(), "--data", DataDir });
            cms.StartAsync().Wait();
            Host.Start(typeof(PELLATIA.Droid.MainActivity).Assembly, offline);
        }

        public string DataDir { get; }
        public string FilesDir { get; }
        public App App => (App)Application.Current;
        public Page Shown => Host.ShownPage;

        public T Resolve<T>() => App.Container.Resolve<T>();

        public bool RunUntil(Func<bool> done, double seconds = 20) => Host.RunUntil(done, seconds);

        public void StopCms() => System.Threading.Tasks.Task.Run(() => cms?.StopAsync()).Wait();

        /// <summary>
        /// The server is stopped before the folder is deleted so its data files are no longer in
        /// use.
        /// </summary>
        public void Dispose()
        {
            StopCms();
            Directory.Delete(root, true);
        }
    }
}
