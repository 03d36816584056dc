/*
 * Tests the filtration and heating settings pages in two setups. In LOCAL mode they talk to the
 * unit program over UDP. In HOSTING mode they use seeded fohb_config and fohb_actions tables. The
 * tests also cover saving, restoring and deleting named configurations in fohb_saved_head and
 * fohb_saved_item. LOCAL tests go through OpenLocal, which clears the actions and saved tables,
 * starts the unit and the app, and waits for the main page's first read to end before opening the
 * page under test. Results are checked by polling the unit's state or the actions table with
 * Host.WaitFor, not right after the tap.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PhoneHost;
using Xunit;

namespace IXRAREX.Tests
{
    /// <summary>Jobs 9–11: filter and heater settings, saved configurations.</summary>
    public class SettingsPagesTests
    {
        /// <summary>
        /// The result is the Hosting settings overlaid with the Local ones, so the app runs LOCAL
        /// against the unit while the database stays reachable.
        /// </summary>
        static Dictionary<string, string> LocalWithDatabase()
        {
            var settings = new Dictionary<string, string>(TestApp.Hosting);
            // The overlay order matters: Local entries replace Hosting ones with the same key. The
            // only exception is the SQL page address, which keeps its Hosting value.
            foreach (var item in TestApp.Local) if (item.Key != "conf_FOHB_SQL_InterfaceWebPage") settings[item.Key] = item.Value;
            settings["conf_FOHB_MainPage_Refresh"] = "60";
            return settings;
        }

        static TextUi OpenLocal(string page)
        {
            // Clearing these tables makes the saved-configuration lists and the queued actions
            // start empty in every test.
            TestApp.Sql("DELETE FROM fohb_actions; DELETE FROM fohb_saved_item; DELETE FROM fohb_saved_head;");
            TestApp.StartUnit();
            var ui = TestApp.Start(LocalWithDatabase());
            ui.WaitForText("(LOCAL)");
            // the main page's first read has ended: the page's reads don't share the unit's query channel with it
            Host.WaitFor(() => Models.GlobalVariables.appInitialized);
            ui.Execute("open " + page);
            return ui;
        }

        /// <summary>The [n] of the checkbox for this hour and 7.5-minute slot of the schedule grid.</summary>
        static string Box(string page, int hour, int slot) =>
            (int.Parse(Regex.Match(page, $"\n{hour}  \\[(\\d+)\\]").Groups[1].Value) + slot).ToString();

        [Fact]
        public void FilterPageReadsTheUnit()
        {
            // The version line appearing shows that the page's reads from the unit have been
            // answered.
            var ui = OpenLocal("Nastavení filtrace");
            string page = ui.WaitForText("IXRAREX:  FOHB-02 stand-in 1.0");
            Assert.Contains("(o) Automatika", page);
            // The unit sets every bit of hours 8 to 17: 10 bytes of 8 slots, 80 slots × 7.5 min =
            // 600 min, hence 10hod 0min.
            Assert.Contains("ČASOVÝ PLÁN FILTRACE:  10hod 0min", page);
            // Hour 8 (byte 255) shows checked boxes and hour 7 (byte 0) shows empty ones.
            Assert.Matches(@"\n8  \[\d+\]\[x\]  \[\d+\]\[x\]", page);
            Assert.Matches(@"\n7  \[\d+\]\[ \]", page);
            // The date shown is the unit's own clock, which includes any offset set on it.
            Assert.Contains("date " + TestApp.Unit.Now.ToString("dd.MM.yyyy") + "  ", page);
            Assert.Contains("Nastavení Filtrace (LOCAL)", page);
        }

        [Fact]
        public void FilterSavesSendOnlyWhatChanged()
        {
            var ui = OpenLocal("Nastavení filtrace");
            string page = ui.WaitForText("IXRAREX:  FOHB-02 stand-in 1.0");
            // changed at the unit after the read: a save that resent every hour would undo it
            lock (TestApp.Unit) TestApp.Unit.Schedule[12] = 0;
            // Turning on hour 0's first slot and turning off hour 8's last slot gives bytes 1 and
            // 127. So slot n is bit n, and clearing bit 7 of 255 leaves 127.
            ui.Execute("check " + Box(page, 0, 0));
            ui.Execute("check " + Box(page, 8, 7));
            ui.Execute("tap Uložit#4");
            Host.WaitFor(() => TestApp.Unit.Schedule[8] == 127);
            // Hour 12 stays 0, which shows that only the hours changed on the page were sent.
            Assert.Equal(new byte[] { 1, 127, 0 }, new[] { TestApp.Unit.Schedule[0], TestApp.Unit.Schedule[8], TestApp.Unit.Schedule[12] });

            // The date field's [n] is read from the rendered page. Uložit#1 saves the date and
            // Uložit#3 saves the filter mode, as the unit's date and FLTR mode show.
            ui.Execute("set " + Regex.Match(page, @"\[(\d+)\] date").Groups[1].Value + " 1.2.2027");
            ui.Execute("tap Uložit#1");
            ui.Execute("check Zapnuto");
            ui.Execute("tap Uložit#3");
            Host.WaitFor(() => TestApp.Unit.Modes["FLTR"] == "1");
            Assert.Equal("1", TestApp.Unit.Modes["FLTR"]);
            Assert.Equal("1.2.2027", TestApp.Unit.Now.ToString("d.M.yyyy"));
            // After the mode is saved, that row's Uložit goes back to disabled, because the page
            // now takes the new mode as current.
            Assert.True(Host.WaitFor(() => ui.Render().Line("Vypnuto").Contains("<Uložit> disabled")));
        }

        [Fact]
        public void FilterPageInHostingReadsConfigAndQueuesSaves()
        {
            TestApp.StopUnit();
            TestApp.Sql("DELETE FROM fohb_config; DELETE FROM fohb_actions;");
            // The INFO modes field 0A10 has FLTR 0, so the page shows Vypnuto. The schedule has
            // only hour 12 = 015: bits 0 to 3, 4 × 7.5 = 30 min, hence 0hod 30min.
            TestApp.Sql("INSERT INTO fohb_config VALUES ('GET INFO #', '3.4.2026;05:06:07;26.5;10;22.0;10;31.0;10;29.0;10;8.5;10;40.0;10;0A10;0001'), " +
                "('GET FSCH 99 #', '000,000,000,000,000,000,000,000,000,000,000,000,015,000,000,000,000,000,000,000,000,000,000,000'), ('GET VERS #', 'FOHB-02 2.0')");
            // A pending action row is listed on the page as an item.
            TestApp.Sql("INSERT INTO fohb_actions (request_action) VALUES ('SET MODE HEAT 1')");
            var ui = TestApp.Start(new Dictionary<string, string>(TestApp.Hosting) { ["conf_FOHB_MainPage_Refresh"] = "2" });
            ui.WaitForText("(HOSTING)");
            ui.Execute("open Nastavení filtrace");
            string page = ui.WaitForText("IXRAREX:  FOHB-02 2.0");
            // Date and time come from the first two INFO fields, shown as 03.04.2026 and 05:06
            // without seconds.
            page = ui.WaitForText("item: SET MODE HEAT 1");
            Assert.Contains("(o) Vypnuto", page);
            Assert.Contains("date 03.04.2026", page);
            Assert.Contains("time 05:06", page);
            Assert.Contains("ČASOVÝ PLÁN FILTRACE:  0hod 30min", page);

            ui.Execute("check Automatika");
            // In HOSTING a save is written as a new action row, which then appears in the list.
            ui.Execute("tap Uložit#3");
            ui.WaitForText("item: SET MODE FLTR A");
        }

        [Fact]
        public void FilterPageWithAWrongUnitAddressShowsTheErrors()
        {
            // With this malformed unit address, the reads end in ERROR:Timeout and the time field
            // stays at 00:00.
            var ui = TestApp.Start(new Dictionary<string, string>(LocalWithDatabase()) { ["conf_FOHB_IP"] = "192.168.77..1" });
            ui.WaitForText("(LOCAL)");
            ui.Execute("open Nastavení filtrace");
            Assert.Contains("time 00:00", ui.WaitForText("IXRAREX:  ERROR:Timeout"));
        }

        [Fact]
        public void FilterPageInHostingWithoutTheUnitsRecordsQueuesTheWholeSchedule()
        {
            // Only a version record exists, so there is no schedule to compare against. A save
            // then queues every hour, from SET FSCH 00 001 (hour 0, first slot) to SET FSCH 23
            // 000.
            TestApp.Sql("DELETE FROM fohb_config; DELETE FROM fohb_actions;");
            TestApp.Sql("INSERT INTO fohb_config VALUES ('GET VERS #', 'FOHB-02 2.0')");
            var ui = TestApp.Start(TestApp.Hosting);
            ui.WaitForText("(HOSTING)");
            ui.Execute("open Nastavení filtrace");
            string page = ui.WaitForText("IXRAREX:  FOHB-02 2.0");
            Assert.Contains("time 00:00", page);
            ui.Execute("check " + Box(page, 0, 0));
            ui.Execute("tap Uložit#4");
            // The hour 23 action is polled for because it is the last one queued. Hour 0 is then
            // checked directly.
            Assert.True(Host.WaitFor(() => TestApp.Sql("SELECT request_action FROM fohb_actions").Contains("RECORD;SET FSCH 23 000")));
            Assert.Contains("RECORD;SET FSCH 00 001", TestApp.Sql("SELECT request_action FROM fohb_actions"));
        }

        [Fact]
        public void FilterConfigurationIsSavedRestoredAndDeleted()
        {
            var ui = OpenLocal("Nastavení filtrace");
            string page = ui.WaitForText("IXRAREX:  FOHB-02 stand-in 1.0");
            ui.Execute("check Zapnuto");
            // The saved state is mode Zapnuto plus hour 3's third slot. Both are changed back
            // below, so that the restore can be seen.
            ui.Execute("check " + Box(page, 3, 2));
            ui.Execute("tap 1");
            ui.WaitForText("=== Uložit/Obonvit Konfiguraci ===");
            ui.Execute("type confName Léto");
            ui.Execute("tap Uložit");
            ui.WaitForText("Nastavení Filtrace");

            ui.Execute("check Vypnuto");
            ui.Execute("check " + Box(page, 3, 2));
            ui.Execute("tap 1");
            ui.WaitForText("item: Léto");
            page = ui.Execute("tap Léto");
            // Selecting an existing name makes Obnovit the default button.
            Assert.Contains("<Obnovit> default", page);
            ui.Execute("tap Obnovit");
            page = ui.WaitForText("(o) Zapnuto");
            // The restore brings back only that slot: hour 3 shows boxes 1 and 2 empty and box 3
            // checked.
            Assert.Matches(@"\n3  \[\d+\]\[ \]  \[\d+\]\[ \]  \[\d+\]\[x\]", page);

            ui.Execute("tap 1");
            ui.WaitForText("item: Léto");
            ui.Execute("tap Léto");
            ui.Execute("tap SMAZAT");
            Assert.True(Host.WaitFor(() => !ui.Render().Contains("item: Léto")));
            // SMAZAT removes the entry from the list and its items from fohb_saved_item.
            Assert.DoesNotContain("RECORD", TestApp.Sql("SELECT * FROM fohb_saved_item"));
        }

        [Fact]
        public void HeaterConfigurationIsSavedAndRestoredAndButtonsFollowTheName()
        {
            var ui = OpenLocal("Nastavení ohřevu");
            ui.WaitForText("FOHB-02:  FOHB-02 stand-in 1.0");
            // The head with id 7 is inserted after the page opens, and must still be listed when
            // the dialog opens with tap 1.
            TestApp.Sql("INSERT INTO fohb_saved_head (id, conf_name, app_name) VALUES (7, 'Zima', 'FOHB_HEAT')");
            // OLD_ITEM matches no field and TEMP_HYSH is absent. So restoring sets 31.5 and COOL
            // and leaves the heating hysteresis at the unit's 2.0.
            TestApp.Sql("INSERT INTO fohb_saved_item (head_id, item_name, item_value) VALUES (7, 'TEMP_TRGH', '31.5'), (7, 'OLD_ITEM', 'x'), (7, 'TEMP_MODE', 'COOL')");
            ui.Execute("tap 1");
            ui.WaitForText("item: Zima");
            ui.Execute("type confName Zi");
            // With an empty name all three buttons are disabled.
            string page = ui.Execute("type confName ");
            Assert.Contains("<Uložit> disabled", page);
            Assert.Contains("<Obnovit> disabled", page);
            Assert.Contains("<SMAZAT> disabled", page);
            // A new name enables Uložit but not Obnovit, which needs an existing entry.
            page = ui.Execute("type confName Nová");
            Assert.Contains("<Uložit> default  [3] <Obnovit> disabled", page);
            ui.Execute("tap Uložit");
            ui.WaitForText("Nastavení Ohřevu");
            Assert.Contains("RECORD;Nová;FOHB_HEAT", TestApp.Sql("SELECT conf_name, app_name FROM fohb_saved_head"));
            // Saving stores the page's current values under app FOHB_HEAT, here the unit's target
            // of 28.0.
            Assert.Contains("RECORD;TEMP_TRGH;28.0", TestApp.Sql("SELECT item_name, item_value FROM fohb_saved_item"));

            ui.Execute("tap 1");
            ui.WaitForText("item: Zima");
            page = ui.Execute("type confName Zima");
            Assert.Contains("<Obnovit> default", page);
            ui.Execute("tap Obnovit");
            page = ui.WaitForText("TargetHeatTemp: 31.5");
            Assert.Contains("(o) Chlazení bazénu", page);
            Assert.Contains("TargetHeatHyst: 2.0", page);
        }

        [Fact]
        public void HeaterPageReadsTheUnitAndSavesOneValue()
        {
            var ui = OpenLocal("Nastavení ohřevu");
            string page = ui.WaitForText("FOHB-02:  FOHB-02 stand-in 1.0");
            Assert.Contains("(o) Vypnuto", page);
            Assert.Contains("(o) Ohřev bazénu", page);
            // These are the unit's starting heating values, read through the page.
            Assert.Contains("TargetHeatTemp: 28.0", page);
            Assert.Contains("TargetCoolTemp: 24.0", page);
            Assert.Contains("FrozenTemp: 2.0", page);
            Assert.Contains("HeatPumpOvertime: 5", page);
            // Nothing has changed yet, so save-all is disabled.
            Assert.Contains("<Ulož všechny změny> disabled", page);

            page = ui.Execute("type FOHB_Config_TargetHeatTemp 29.5");
            // Typing into a field enables only the Uložit on that field's line.
            Assert.Matches(@"TargetHeatTemp: 29\.5  \[\d+\] <Uložit> default", page.Line("TargetHeatTemp"));
            ui.Execute("tap Uložit#5");
            Host.WaitFor(() => TestApp.Unit.Heating["TEMP TRGH"] == "29.5");
            Assert.Equal("29.5", TestApp.Unit.Heating["TEMP TRGH"]);
            // The untouched hysteresis stays at 2.0, so only the one value was sent.
            Assert.Equal("2.0", TestApp.Unit.Heating["TEMP HYSH"]);
        }

        [Fact]
        public void HeaterSaveAllSendsOnlyChangedValues()
        {
            var ui = OpenLocal("Nastavení ohřevu");
            ui.WaitForText("FOHB-02:  FOHB-02 stand-in 1.0");
            // changed at the unit after the read: resending every value would undo it
            lock (TestApp.Unit) TestApp.Unit.Handle("SET TEMP TRGC 20.0");
            ui.Execute("type FOHB_Config_HeatPumpOvertime 9");
            ui.Execute("type FOHB_Config_TargetCoolHyst 1.5");
            // Automatika here is the heating mode, which the unit receives as MODE HEAT A.
            ui.Execute("check Automatika");
            ui.Execute("tap Ulož všechny změny");
            Host.WaitFor(() => TestApp.Unit.Heating["PUMP TIME"] == "9");
            Assert.Equal("9", TestApp.Unit.Heating["PUMP TIME"]);
            Assert.Equal("1.5", TestApp.Unit.Heating["TEMP HYSC"]);
            Assert.Equal("A", TestApp.Unit.Modes["HEAT"]);
            // TEMP TRGC keeps the unit's 20.0, so the unchanged cooling target was not resent.
            Assert.Equal("20.0", TestApp.Unit.Heating["TEMP TRGC"]);
            // After save-all the changes count as current, and the button is disabled again.
            ui.WaitForText("<Ulož všechny změny> disabled");
        }

        [Fact]
        public void HeaterPageInHostingReadsConfigAndQueuesSaves()
        {
            TestApp.StopUnit();
            TestApp.Sql("DELETE FROM fohb_config; DELETE FROM fohb_actions;");
            // Each GET the page sends has a record keyed by its command text, so in HOSTING every
            // value comes from fohb_config.
            TestApp.Sql("INSERT INTO fohb_config VALUES ('GET INFO #', '3.4.2026;05:06:07;26.5;10;22.0;10;31.0;10;29.0;10;8.5;10;40.0;10;0A10;0001'), " +
                "('GET DATE #', '3.4.2026'), ('GET TIME #', '05:06:07'), ('GET MODE HEAT #', 'A'), ('GET TEMP MODE #', 'COOL'), ('GET TEMP TRGH #', '27.0'), " +
                "('GET TEMP HYSH #', '1.0'), ('GET TEMP TRGC #', '23.0'), ('GET TEMP HYSC #', '1.5'), ('GET TEMP FROZ #', '3.0'), ('GET PUMP TIME #', '4'), ('GET VERS #', 'FOHB-02 2.0')");
            var ui = TestApp.Start(TestApp.Hosting);
            ui.WaitForText("(HOSTING)");
            ui.Execute("open Nastavení ohřevu");
            string page = ui.WaitForText("FOHB-02:  FOHB-02 2.0");
            // MODE HEAT A shows as Automatika, and TEMP MODE COOL as Chlazení bazénu.
            Assert.Contains("(o) Automatika", page);
            Assert.Contains("(o) Chlazení bazénu", page);
            Assert.Contains("TargetHeatTemp: 27.0", page);
            Assert.Contains("HeatPumpOvertime: 4", page);
            // The date comes from the GET DATE record 3.4.2026, shown with leading zeros.
            Assert.Contains("date 03.04.2026", page);

            ui.Execute("type FOHB_Config_TargetHeatTemp 30.5");
            ui.Execute("tap Uložit#5");
            // In HOSTING the single save becomes a queued SET TEMP TRGH action instead of a UDP
            // send.
            Assert.True(Host.WaitFor(() => TestApp.Sql("SELECT request_action FROM fohb_actions").Contains("RECORD;SET TEMP TRGH 30.5")));
        }
    }
}
