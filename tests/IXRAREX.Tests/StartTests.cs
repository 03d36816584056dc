/*
 * Drives the app through the headless phone host's text commands to check starting, the flyout,
 * closing, the About page, the Configuration page and the digit check on strings. Most tests use
 * TestApp.Start, which writes a fresh settings file holding only the SQL page address; Execute
 * returns the rendered page, and alerts are polled with Host.WaitFor. The close test instead runs
 * PhoneHost.dll as a separate dotnet process, since that menu item ends the whole process. The
 * configuration test depends on TestApp.Restart reusing the same settings file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PhoneHost;
using Xunit;

namespace IXRAREX.Tests
{
    /// <summary>Jobs 1–4: start, close, About page, Configuration page.</summary>
    public class StartTests
    {
        [Fact]
        public void StartShowsShellWithFlyoutAndVersion()
        {
            var ui = TestApp.Start(new Dictionary<string, string> { ["conf_FOHB_SQL_InterfaceWebPage"] = "http://127.0.0.1:1/sql/" });
            string flyout = ui.Execute("flyout");
            foreach (string item in new[] { "Stav FOHB", "Nastavení filtrace", "Nastavení ohřevu", "Grafy", "Konfigurace", "O aplikaci", "Zavřít aplikaci" })
                Assert.Contains(" - " + item, flyout);
            Assert.Equal(Properties.FOHB_Resources.App_Version, Models.GlobalVariables.appName);
            // WaitForText polls the rendered page for up to 20 seconds by default and fails with
            // the page it last saw.
            ui.WaitForText("=== Filtrace a ohřev bazénu");
        }

        [Fact]
        public void CloseMenuItemEndsTheProgram()
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "PhoneHost.dll");
            var start = new ProcessStartInfo("dotnet", $"\"{dll}\"") { RedirectStandardInput = true, RedirectStandardOutput = true };
            // A unique temp path per run keeps this child's settings apart from every other test's
            // files.
            start.Environment["IXRAREX_SETTINGS"] = Path.Combine(Path.GetTempPath(), "ixrarex-close-" + Guid.NewGuid().ToString("N") + ".json");
            using var process = Process.Start(start);
            string output = "";
            // Lines arrive on the reader's thread; the end-of-stream event has null data and adds
            // just a newline.
            process.OutputDataReceived += (s, e) => output += e.Data + "\n";
            process.BeginOutputReadLine();
            // The 60-second wait for the help prompt covers process start-up, and the output
            // collected so far becomes the failure message.
            Assert.True(Host.WaitFor(() => output.Contains("type 'help'"), 60), output);
            process.StandardInput.WriteLine("open Zavřít aplikaci");
            process.StandardInput.Flush();
            // standard input stays open: only the menu item can end the program
            bool exited = process.WaitForExit(20000);
            // A hung child is killed so it cannot outlive the test; ExitCode is only meaningful
            // once the process has exited.
            if (!exited) process.Kill();
            Assert.True(exited, output);
            Assert.Equal(0, process.ExitCode);
        }

        [Fact]
        public void AboutPageShowsTextAndVersion()
        {
            var ui = TestApp.Start(new Dictionary<string, string> { ["conf_FOHB_SQL_InterfaceWebPage"] = "http://127.0.0.1:1/sql/" });
            string page = ui.Execute("open O aplikaci");
            Assert.Contains("=== O aplikaci (IXRAREX) ===", page);
            Assert.Contains("filtrace a ohřevu bazénu", page);
            Assert.Contains(Properties.FOHB_Resources.App_Version, page);
        }

        [Fact]
        public void ConfigPageSavesValuesThatSurviveRestartAndRejectsBadIp()
        {
            var ui = TestApp.Start(new Dictionary<string, string> { ["conf_FOHB_SQL_InterfaceWebPage"] = "http://127.0.0.1:1/sql/" });
            string page = ui.Execute("open Konfigurace");
            // The settings file has no IP or port, so these values are the page's defaults.
            Assert.Contains("entry conf_FOHB_IP: 192.168.10.200", page);
            Assert.Contains("entry conf_FOHB_Port: 6669", page);

            ui.Execute("type conf_FOHB_IP 192.168.1.x");
            ui.Execute("tap Uložit konfiguraci");
            Assert.True(Host.WaitFor(() => Host.Alerts.Contains("ALERT: CHYBA: Špatný formát IP Adresy. [ROZUMÍM]"), 5));

            ui.Execute("type conf_FOHB_IP 192.168.77.1");
            // 65536 is one past the largest TCP/UDP port, 65535.
            ui.Execute("type conf_FOHB_Port 65536");
            ui.Execute("tap Uložit konfiguraci");
            Assert.True(Host.WaitFor(() => Host.Alerts.Contains("ALERT: CHYBA: Špatný formát čísla portu. [ROZUMÍM]"), 5));

            ui.Execute("type conf_FOHB_Port 10000");
            ui.Execute("type conf_FOHB_MainPage_Refresh 5");
            ui.Execute("tap Uložit konfiguraci");
            // On failure, every alert seen so far and the current page are shown.
            Assert.True(Host.WaitFor(() => Host.Alerts.Contains("ALERT: ULOŽENO: Požadovaná konfigurace byla uložena. [ROZUMÍM]"), 5), string.Join("\n", Host.Alerts) + ui.Render());

            // Restart clears the shared ConfigVariables fields, so the values checked below can
            // only come from the saved file.
            ui = TestApp.Restart();
            page = ui.Execute("open Konfigurace");
            Assert.Contains("entry conf_FOHB_IP: 192.168.77.1", page);
            Assert.Contains("entry conf_FOHB_Port: 10000", page);
            Assert.Contains("entry conf_FOHB_MainPage_Refresh: 5", page);
        }

        [Theory]
        [InlineData("192.168.1.10", true)]
        [InlineData("192.168.1.x", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void CheckNumberInStringAllowsDigitsAndGivenCharacters(string text, bool expected)
        {
            Assert.Equal(expected, Common.CommonFunc.CheckNumberInString(text, new[] { '.' }));
        }
    }
}
