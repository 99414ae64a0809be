using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalreRel.Device;
using CalreRel.Server;
using Microsoft.AspNetCore.Builder;
using Xunit;

// The app is one process-wide whole (IoC, Application.Current, the phone's hooks): tests run one at
// a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalreRel.Tests
{
    /// <summary>
    /// The program as it starts: the API stand-in on a free loopback port and the app launched on
    /// the phone with an empty data folder, driven by the phone's commands.
    /// </summary>
    public sealed class AppOnPhone : IAsyncDisposable
    {
        private AppOnPhone(WebApplication server, Phone phone, string dataDir)
        {
            Server = server;
            Phone = phone;
            DataDir = dataDir;
        }

        public WebApplication Server { get; }

        public Phone Phone { get; }

        public string DataDir { get; }

        public State State => (State)Server.Services.GetService(typeof(State));

        static int s_port;

        public static async Task<AppOnPhone> Start()
        {
            // One port for the whole run: the app keeps addresses built from BaseUrl in static fields.
            var server = ServerHost.Start($"http://127.0.0.1:{s_port}");
            s_port = new Uri(server.Urls.First()).Port;
            var dataDir = Path.Combine(Path.GetTempPath(), "calrerel-test-" + Guid.NewGuid().ToString("N"));
            var phone = await Phone.Start(server.Urls.First() + "/api", dataDir);
            return new AppOnPhone(server, phone, dataDir);
        }

        public Task<string> Do(string command) => Phone.Do(command);

        /// <summary>Signs in from the public landing with a seeded user's e-mail and password.</summary>
        public async Task<string> SignIn(string email, string password)
        {
            await Do("tap 1");
            await Do($"type \"E-posta\" {email}");
            await Do($"type \"Şifre\" {password}");
            return await Do("tap \"Giriş Yap\"");
        }

        public async ValueTask DisposeAsync()
        {
            await Phone.DisposeAsync();
            await Server.StopAsync();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
