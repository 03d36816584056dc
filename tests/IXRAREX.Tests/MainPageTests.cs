using System.Collections.Generic;
using System.Linq;
using PhoneHost;
using Xunit;

namespace IXRAREX.Tests
{
    /// <summary>Jobs 5–8: the main page's status and switches, LOCAL and HOSTING.</summary>
    public class MainPageTests
    {
        const string Idle = "#FFD3D3D3", On = "#FF90EE90", Off = "#FFFF0000", Auto = "#FFADD8E6", OnPrep = "#FF5F9D5F";

        [Fact]
        public void LocalStatusIsReadAndRefreshedOnTheTimer()
        {
            TestApp.StartUnit("21.46,24.0,30.1,28.4,1.5,45.0");
            var ui = TestApp.Start(TestApp.Local);
            string page = ui.WaitForText("Filtrace a ohřev bazénu (LOCAL)");
            page = ui.WaitForText("Voda:  21.5 °C");
            Assert.Contains(TestApp.Unit.Now.ToString("d.M.yyyy"), page);
            Assert.Contains("Vzduch:  1.5 °C", page);
            Assert.Contains("Chip(ESP32):  45.0 °C", page);
            // the unit starts with filter AUTO, heating OFF, lights OFF
            Assert.Contains($"Filtrace  [1] <ON> {Idle}  [2] <OFF> {Idle}  [3] <AUTO> {Auto}", page);
            Assert.Contains($"Ohřev  [4] <ON> {Idle}  [5] <OFF> {Off}  [6] <AUTO> {Idle}\n(■ {Off})", page);

            // a change made at the unit shows after a tick: heating AUTO, frost protection (blue)
            lock (TestApp.Unit) TestApp.Unit.Handle("SET MODE HEAT A");
            ui.WaitForText($"Ohřev  [4] <ON> {Idle}  [5] <OFF> {Idle}  [6] <AUTO> {Auto}\n(■ #FF0000FF)");

            TestApp.StopUnit();
            ui.WaitForText("CHYBA Komunikace");
        }

        [Fact]
        public void LocalSwitchSetsTheUnitAndShowsItsNewState()
        {
            TestApp.StartUnit();
            var ui = TestApp.Start(new Dictionary<string, string>(TestApp.Local) { ["conf_FOHB_MainPage_Refresh"] = "60" });
            ui.WaitForText($"[3] <AUTO> {Auto}");
            ui.Execute("tap OFF");
            ui.WaitForText($"Filtrace  [1] <ON> {Idle}  [2] <OFF> {Off}  [3] <AUTO> {Idle}");
            Assert.Equal("0", TestApp.Unit.Modes["FLTR"]);
            ui.Execute("tap ON#3");
            ui.WaitForText($"Sv.baz.  [7] <ON> {On}  [8] <OFF> {Idle}");
            Assert.Equal("1", TestApp.Unit.Modes["POOL"]);

            // a command the unit does not answer does not hold back the next one
            TestApp.StopUnit();
            ui.Execute("tap ON#1");
            TestApp.StartUnit();
            ui.Execute("tap ON#2");
            Assert.True(Host.WaitFor(() => TestApp.Unit.Modes["HEAT"] == "1"));
        }

        [Fact]
        public void HostingStatusComesFromDatabaseAndSwitchIsQueued()
        {
            TestApp.StopUnit();
            TestApp.Sql("DELETE FROM fohb_config; DELETE FROM fohb_actions;");
            TestApp.Sql("INSERT INTO fohb_config VALUES ('GET INFO #', '1.12.2026;10:20:30;26.5;10;22.0;10;31.0;10;29.0;10;8.5;10;40.0;10;0A10;1R01')");
            TestApp.Sql("INSERT INTO fohb_actions (request_action, done) VALUES ('SET MODE FLTR 1', '0'), ('SET MODE GRDN 1', '1')");
            var ui = TestApp.Start(TestApp.Hosting);
            string page = ui.WaitForText("Filtrace a ohřev bazénu (HOSTING)");
            // FLTR is OFF in the record, but a queued "SET MODE FLTR 1" shows ON in the prepared colour
            page = ui.WaitForText($"Filtrace  [1] <ON> {OnPrep}  [2] <OFF> {Idle}  [3] <AUTO> {Idle}\n(■ {On})");
            Assert.Contains("1.12.2026 10:20:30", page);
            Assert.Contains("Voda:  26.5 °C", page);
            // heating status R (pump run-on) shows tan; a done action changes nothing
            Assert.Contains($"<AUTO> {Auto}\n(■ #FFDEB887)", page);
            Assert.Contains($"Sv.dom.  [9] <ON> {Idle}  [10] <OFF> {Off}", page);

            ui.Execute("tap OFF#3");
            ui.WaitForText($"Sv.baz.  [7] <ON> {Idle}  [8] <OFF> #FFCE0000");
            Assert.Contains("RECORD;SET MODE POOL 0;0", TestApp.Sql("SELECT request_action, done FROM fohb_actions ORDER BY id"));

            // a command text with a quote stays one value
            Host.Loop.Run(() => TCP_UDP.UDP_Komunikace.AsyncSetHostingCommand("SET NAME it's")).Wait();
            Assert.Contains("RECORD;SET NAME it's", TestApp.Sql("SELECT request_action FROM fohb_actions"));
        }

        [Fact]
        public void NoUnitNetworkAndNoDatabaseIsNone()
        {
            TestApp.StartUnit();
            var ui = TestApp.Start(new Dictionary<string, string> { ["conf_FOHB_SQL_InterfaceWebPage"] = "http://127.0.0.1:1/sql/" });
            string page = ui.WaitForText("Filtrace a ohřev bazénu (NONE)");
            Assert.Contains("NONE Connection", page);
            Assert.Contains($"[1] <ON> {Idle}  [2] <OFF> {Idle}  [3] <AUTO> {Idle}", page);
        }
    }
}
