/*
 * Drives the Grafy page through the text UI against a seeded fohb_history table, checking the
 * plotted series, the SQL tab, the view options and the line-colour dialog. OpenGraphs fills the
 * table and starts the app with the Hosting settings plus a changed known-network entry, then
 * opens the page. TestApp.Restart is used to show that series visibility and colours are kept
 * across app starts.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PhoneHost;
using Xunit;

namespace IXRAREX.Tests
{
    /// <summary>Jobs 12–13: the Graphs page, its SQL tab, options and line colours.</summary>
    public class GraphsTests
    {
        static TextUi OpenGraphs()
        {
            // Each test starts from exactly these three rows, so the point counts below are fixed.
            TestApp.Sql("DELETE FROM fohb_history");
            // Each row is a timestamp followed by six value/age pairs, in the same order as the
            // unit's temperatures (water, air, heater in, heater out, outside, chip). The
            // five-day-old row falls outside the three-day window.
            TestApp.Sql("INSERT INTO fohb_history VALUES " +
                "(NOW() - INTERVAL 2 HOUR, 25.5, 60, 24.0, 60, 30.0, 60, 28.0, 0, 10.0, 60, 45.0, 60), " +
                "(NOW() - INTERVAL 1 HOUR, 26.0, 60, 24.5, 400, 31.0, 60, 29.0, 60, 150.0, 60, 46.0, 60), " +
                "(NOW() - INTERVAL 5 DAY, 20.0, 60, 20.0, 60, 20.0, 60, 20.0, 60, 20.0, 60, 20.0, 60)");
            var ui = TestApp.Start(new Dictionary<string, string>(TestApp.Hosting) { ["conf_KnownNetwork_SSIDs-UDP"] = "NONE;" });
            ui.Execute("open Grafy");
            return ui;
        }

        [Fact]
        public void HistoryRowsOfTheLastThreeDaysBecomePointsWithoutRejectedReadings()
        {
            var ui = OpenGraphs();
            // age 0 (heater out), age over 300 (pool air) and 150 °C (outside) are left out of their series only
            string page = ui.WaitForText("series Venkovní teplota: visible #FFFF0000 1 points");
            // Worked counts for the two recent rows: water keeps both. Heater out loses row one
            // (age 0). Pool air loses row two (age 400). Outside loses row two (150.0). The
            // five-day row counts for no series.
            Assert.Contains("series Voda v bazénu: visible #FF008500 2 points", page);
            Assert.Contains("series Výstup ohřevu: visible #FFFF8031 1 points", page);
            Assert.Contains("series Vzduch nad bazénem: visible #FF0000FF 1 points", page);
            Assert.Contains("; 10.0)", page.Line("Venkovní teplota"));

            // The SQL tab shows the query built for the default date range together with its
            // RECORD lines.
            page = ui.Execute("tab SQL");
            Assert.Contains("SELECT * FROM `fohb_history` WHERE `datetime`>=", page);
            Assert.Contains("RECORD;", page);
            // Only the five-day row has pool_in below 21 (20.0), so after this query the water
            // series has one point. A typed query is therefore not limited to the three-day
            // window.
            ui.Execute("type 1 SELECT * FROM `fohb_history` WHERE `pool_in` < 21");
            ui.Execute("tap Proveď SQL dotaz");
            ui.Execute("tab Graf");
            ui.WaitForText("series Voda v bazénu: visible #FF008500 1 points");
        }

        [Fact]
        public void AnswerGivenAtOnceReplacesTheSamplePoints()
        {
            // a page address without http:// fails before anything is sent
            var ui = TestApp.Start(new Dictionary<string, string> { ["conf_FOHB_SQL_InterfaceWebPage"] = "127.0.0.1/sql/" });
            ui.Execute("open Grafy");
            // With no answer to draw from, the series have zero points and the SQL tab shows an
            // error status.
            ui.WaitForText("series Venkovní teplota: visible #FFFF0000 0 points");
            Assert.Contains("Status:ERROR", ui.Execute("tab SQL"));
        }

        [Fact]
        public void OptionsRebuildTheQueryAndTogglesAreRemembered()
        {
            var ui = OpenGraphs();
            ui.Execute("tab Volby zobrazení");
            // Start date 5.3.2026 and time 7:04 must appear in the query as '2026-3-5 7:4:0', with
            // year first and no leading zeros. The upper bound is today's date.
            ui.Execute("set 1 5.3.2026");
            ui.Execute("set 2 7:04");
            string page = ui.Execute("tab SQL");
            Assert.Contains("`datetime`>='2026-3-5 7:4:0' AND `datetime`<='" + DateTime.Now.ToString("yyyy-M-d"), page);

            ui.Execute("tab Volby zobrazení");
            // Box 5 is the Venkovní teplota toggle. Its hidden state must survive a restart, both
            // on the graph and as an unchecked box.
            ui.Execute("check 5");
            page = ui.Execute("tab Graf");
            Assert.Contains("series Venkovní teplota: hidden", page);
            ui = TestApp.Restart();
            ui.Execute("open Grafy");
            Assert.Contains("series Venkovní teplota: hidden", ui.Execute("show"));
            Assert.Contains("[5][ ]  Venkovní teplota", ui.Execute("tab Volby zobrazení"));
        }

        [Fact]
        public void LineColourIsTakenOnOkAndKeptOnCancel()
        {
            var ui = OpenGraphs();
            ui.Execute("tab Volby zobrazení");
            // Tapping 8 opens the colour dialog for the water line. Its green slider reads 0.52,
            // which is 0x85/255 = 133/255 of the default #FF008500.
            ui.Execute("tap 8");
            string page = ui.WaitForText("slider SliderGreen: 0.52");
            // Sliders 1 to 3 act as red, green and blue, as the result shows. Values 1, 0.5 and 0
            // come out as FF, 7F and 00.
            ui.Execute("set 1 1");
            ui.Execute("set 2 0.5");
            page = ui.Execute("set 3 0");
            Assert.Contains("(■ #FFFF7F00)", page);
            // OK applies the colour both to the options row and to the graph series.
            ui.Execute("tap OK");
            ui.WaitForText("Teplota vody v bazénu  [8] <> #FFFF7F00");
            Assert.Contains("series Voda v bazénu: visible #FFFF7F00", ui.Execute("tab Graf"));

            ui.Execute("tab Volby zobrazení");
            // Moving the red slider of the air line and then tapping Strono leaves that line at
            // its default #FF0000FF.
            ui.Execute("tap 10");
            ui.WaitForText("slider SliderRed");
            ui.Execute("set 1 1");
            page = ui.Execute("tap Strono");
            Assert.Contains("Teplota vzduchu v bazénu  [10] <> #FF0000FF", page);

            // After the restart the water line still uses the colour chosen with OK.
            ui = TestApp.Restart();
            ui.Execute("open Grafy");
            Assert.Contains("series Voda v bazénu: visible #FFFF7F00", ui.Execute("show"));
        }
    }
}
