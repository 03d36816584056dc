using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXRAREX.Tests
{
    /// <summary>
    /// Starts the app on the headless phone host as a person would, with the unit and SQL
    /// interface stand-ins. Tests run inside the network namespace made by stubs/fohb-net.sh, with
    /// MariaDB from stubs/mariadb.sh.
    /// </summary>
    public static class TestApp
    {
        public const string SqlPageUrl = "http://127.0.0.1:8089/sql/";
        public static readonly Dictionary<string, string> Local = new Dictionary<string, string>
        {
            ["conf_KnownNetwork_SSIDs-UDP"] = "fohbwifi;", ["conf_FOHB_IP"] = "192.168.77.1", ["conf_FOHB_Port"] = "1052",
            ["conf_FOHB_MainPage_Refresh"] = "1", ["conf_FOHB_SQL_InterfaceWebPage"] = "http://127.0.0.1:1/sql/"
        };
        public static readonly Dictionary<string, string> Hosting = new Dictionary<string, string>
        {
            ["conf_FOHB_SQL_Host"] = "127.0.0.1", ["conf_FOHB_SQL_UserName"] = "fohb", ["conf_FOHB_SQL_Pass"] = "fohb",
            ["conf_FOHB_SQL_Database"] = "fohb", ["conf_FOHB_SQL_InterfaceWebPage"] = SqlPageUrl, ["conf_FOHB_MainPage_Refresh"] = "60"
        };

        static Host host;
        static List<UdpClient> unitClients = new List<UdpClient>();
        static System.Net.HttpListener sqlPage;
        public static Unit.UnitState Unit;
        public static string SettingsFile;

        /// <summary>Starts the app with these settings in a new settings file.</summary>
        public static TextUi Start(Dictionary<string, string> settings)
        {
            SettingsFile = Path.Combine(Path.GetTempPath(), "ixrarex-test-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(SettingsFile, System.Text.Json.JsonSerializer.Serialize(settings));
            return Restart();
        }

        /// <summary>Closes the running app: its pages disappear and their timers stop.</summary>
        public static void Stop()
        {
            if (host != null) Host.Loop.Run(() => { host.App.MainPage.SendDisappearing(); return 0; });
            host = null;
        }

        /// <summary>Closes the running app and starts it again on the same settings file.</summary>
        public static TextUi Restart()
        {
            Stop();
            // the pages' shared values start afresh, as in a new process
            foreach (var field in typeof(Models.ConfigVariables).GetFields())
                field.SetValue(null, field.FieldType == typeof(string) ? "" : (object)field.Name.StartsWith("refreshPage"));
            Models.GlobalVariables.appInitialized = false;
            sqlPage ??= global::SqlPage.Program.Serve(SqlPageUrl);
            host = Host.Start(SettingsFile);
            return new TextUi(host);
        }

        public static void StartUnit(string temps = "25.5,24.0,30.1,28.4,12.3,45.0")
        {
            StopUnit();
            Unit = new Unit.UnitState(temps.Split(',').Select(t => float.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray());
            unitClients = global::Unit.Program.Listen(Unit, "192.168.77.1", new[] { 1052 });
        }

        public static void StopUnit()
        {
            foreach (var client in unitClients) client.Dispose();
            unitClients.Clear();
        }

        /// <summary>Runs SQL straight on MariaDB (test data and checks).</summary>
        public static string Sql(string query) =>
            System.Threading.Tasks.Task.Run(() => global::SqlPage.Program.Answer("127.0.0.1", "fohb", "fohb", "fohb", query)).GetAwaiter().GetResult();

        /// <summary>Waits until the page shown holds the text; fails with the page otherwise.</summary>
        public static string WaitForText(this TextUi ui, string text, double seconds = 20)
        {
            string page = "";
            Host.WaitFor(() => (page = ui.Render()).Contains(text), seconds);
            Assert.True(page.Contains(text), $"'{text}' not shown on:\n{page}");
            return page;
        }

        /// <summary>The page line that holds the text.</summary>
        public static string Line(this string page, string text) => page.Split('\n').First(l => l.Contains(text));
    }
}
