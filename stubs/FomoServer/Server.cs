// Stand-in for every server the app calls (central account API, backend, signal server, payment
// server, exchange list and market feeds, Google sign-in): one local ASP.NET Core host, state in memory.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace FomoServer
{
    /// <summary>
    /// The server stand-in, for the command line and for tests in their own process:
    /// <c>using var s = Server.Start(0);</c> … <c>s.MarkPaid("a@b.c");</c> … <c>s.Stop();</c>
    /// </summary>
    public sealed class Server : IDisposable
    {
        public const int DefaultPort = 2792;

        public int Port { get; private set; }
        /// <summary>http://127.0.0.1:port (no trailing slash).</summary>
        public string BaseAddress => "http://127.0.0.1:" + Port;
        public string DataDir { get; }

        internal readonly Accounts Accounts;
        internal readonly Google Google = new Google();
        internal readonly Refiners Refiners = new Refiners();
        readonly WebApplication app;

        Server(string dataDir, int port)
        {
            DataDir = dataDir;
            Accounts = new Accounts(this);
            var b = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            b.Logging.SetMinimumLevel(LogLevel.Warning);
            b.WebHost.UseUrls("http://127.0.0.1:" + port);
            app = b.Build();
            Accounts.Map(app);
            Google.Map(app);
            Content.Map(app, this);
            Reports.Map(app, this);
            Refiners.Map(app);
        }

        /// <summary>
        /// Listens on 127.0.0.1:<paramref name="port"/> (0 picks a free port) and points IBot's
        /// market feed at itself. Data files come from <paramref name="dataDir"/> or the project's data/.
        /// </summary>
        public static Server Start(int port = DefaultPort, string dataDir = null)
        {
            dataDir = dataDir ?? typeof(Server).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .First(a => a.Key == "FomoServerData").Value;
            var s = new Server(Path.GetFullPath(dataDir), port);
            s.Accounts.Seed();
            s.app.StartAsync().GetAwaiter().GetResult();
            s.Port = new Uri(s.app.Urls.First()).Port;
            Reports.Start(s);
            return s;
        }

        public void Stop() => app.StopAsync().GetAwaiter().GetResult();

        public void Dispose()
        {
            Stop();
            ((IDisposable)app).Dispose();
        }

        /// <summary>Blocks until Ctrl+C or SIGTERM (command-line use).</summary>
        public void WaitForShutdown() => app.WaitForShutdown();

        /// <summary>
        /// The only way a user becomes paid: marks the user's payment for <paramref name="product"/>
        /// (a product name such as "rova.pink"; null: every product) as paid. No route leads here.
        /// </summary>
        public bool MarkPaid(string userNameOrEmail, string product = null) => Accounts.MarkPaid(userNameOrEmail, product);

        /// <summary>
        /// Makes a frame report of <paramref name="type"/> now, as at a session's close, so a test
        /// need not wait for one; false when no market holds a config on that frame.
        /// </summary>
        public bool MakeFrameReport(IBot.Data.DataType type)
        {
            var now = DateTime.UtcNow;
            return Reports.Frame(type, now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond)));
        }

        /// <summary>The account with this user name or e-mail, or null.</summary>
        public Account FindUser(string userNameOrEmail) => Accounts.Find(userNameOrEmail);

        /// <summary>The server no longer knows this session credential (as after a sign-out elsewhere); false if it did not.</summary>
        public bool ForgetCredential(string credential) => Accounts.ForgetCredential(credential);

        internal static IResult Json(object o, int status = 200) =>
            Results.Content(JsonConvert.SerializeObject(o), "application/json", Encoding.UTF8, status);

        internal static async Task<T> Body<T>(HttpContext c)
        {
            using (var r = new StreamReader(c.Request.Body))
                return JsonConvert.DeserializeObject<T>(await r.ReadToEndAsync());
        }

        internal static string Q(HttpContext c, string name) => c.Request.Query[name].ToString();

        internal static long QLong(HttpContext c, string name) => long.TryParse(Q(c, name), out var v) ? v : 0;

        internal string File(string name) => Path.Combine(DataDir, name);

        internal T Load<T>(string name) => JsonConvert.DeserializeObject<T>(System.IO.File.ReadAllText(File(name)));
    }
}
