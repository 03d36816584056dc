/*
 * Backs the heating settings page: on appearing it either reads every heating value from the FOHB
 * unit or re-applies the values the save/load configuration page left in ConfigVariables, then
 * starts a timer that lists pending actions from fohb_actions. Reads go through AsyncReadValue,
 * which asks the unit over UDP when the connection is LOCAL and looks the same GET command up in
 * the fohb_config rows when it is HOSTING. Every bound property setter writes its value (most of
 * them into ConfigVariables) and enables the matching Save button. A Save button turns its value
 * into a SET command for SendingCommands.AsyncFohbCommand and then disables itself.
 * HeaterOnAppearing must run before HeaterOnDisappearing, which disposes the timer it created.
 */
using IXRAREX.Common;
using IXRAREX.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using TCP_UDP;
using Xamarin.Forms;

namespace IXRAREX.ViewModels
{
    /// <summary>
    /// Nastavení ohřevu: režim, ohřev/chlazení, teploty, doběh čerpadla, datum a čas FOHB; ohřevová
    /// obdoba App_SetFilterViewModel.
    /// </summary>
    public class App_SetHeaterViewModel : BaseViewModel
    {
        /// <summary>
        /// One enable flag per name in saveParameters, read and written by name through
        /// SaveIsEnabled and SetSaveIsEnabled; a property setter turns a flag on, and a completed
        /// read or a sent command turns it off.
        /// </summary>
        bool buttSaveDateIsEnabled = false;
        bool buttSaveTimeIsEnabled = false;
        bool buttSaveHeatModeIsEnabled = false;
        bool buttSaveHeatCoolIsEnabled = false;
        bool buttSaveTargHeatTempIsEnabled = false;
        bool buttSaveTargHeatHystIsEnabled = false;
        bool buttSaveTargCoolTempIsEnabled = false;
        bool buttSaveTargCoolHystIsEnabled = false;
        bool buttSaveFrozTempIsEnabled = false;
        bool buttSavePumpOvertimeIsEnabled = false;

        /// <summary>
        /// Backing value for ButtPrepActionsIsVisible; each timer tick sets it to whether at least
        /// one pending action was found.
        /// </summary>
        bool buttPrepActionsIsVisible = false;

        /// <summary>
        /// Each timer tick clears and refills this list, so it always mirrors the last fohb_actions
        /// answer.
        /// </summary>
        ObservableCollection<ActionItem> listOfActions = new ObservableCollection<ActionItem>();
        public ObservableCollection<ActionItem> ListOfActions
        {
            get { return listOfActions; }
            set { listOfActions = value; }
        }

        /// <summary>
        /// Year 20, 1 January, shown until AsyncInit reads the unit's date; the field is set
        /// directly here, so it does not enable the Save Date button.
        /// </summary>
        DateTime dtDate = new DateTime(20, 1, 1);
        TimeSpan tsTime = new TimeSpan(12, 12, 12);

        string textFohbVersion = "fohbVersion";
        string bottomLine = "Inicializace";

        /// <summary>
        /// Created on each appearance and disposed and set to null on disappearance; ticks come
        /// every conf_FOHB_MainPage_Refresh seconds.
        /// </summary>
        public System.Threading.Timer myTimer;

        // parametry tlačítek "Uložit", které odešle "Ulož všechny změny"
        static readonly string[] saveParameters = { "Date", "Time", "HeatMode", "HeatCoolMode", "HeatTemp", "HeatHyst", "CoolTemp", "CoolHyst", "FrozTemp", "PumpTime" };

        /// <summary>
        /// Both commands can always execute; the command parameter of SetHeaterButtClicked is one
        /// of the names handled in AsyncPrepareCommand, and it runs without being awaited.
        /// </summary>
        public App_SetHeaterViewModel()
        {
            SetHeaterButtClicked = new Command<string>(
                (string arg) =>
                {
                    AsyncButtonPressed(arg);
                },
                (string arg) =>
                {
                    return true;
                });
            SaveLoadConfigButtClicked = new Command<string>(
                (string arg) =>
                {
                    System.Console.WriteLine("Spouštění procedury pro uložení/obnovení konfigurace OHŘEVU v SQL");
                    AsyncOpenConfigPage();
                },
                (string arg) =>
                {
                    return true;
                });
        }

        /// <summary>
        /// appConfPage is set before navigating, so it already holds HEATING when the
        /// "saveloadconf" route is shown.
        /// </summary>
        private async void AsyncOpenConfigPage()
        {
            GlobalVariables.appConfPage = GlobalVariables.confPage.HEATING;
            await Shell.Current.GoToAsync("saveloadconf");
        }

        /// <summary>
        /// Reads the unit when the refresh flag is set; after save/load the stored values are
        /// applied instead and the flag is set back.
        /// </summary>
        public void HeaterOnAppearing()
        {
            // When the flag is true, the page title gets the connection type and AsyncInit reads
            // every value; when false, the values kept in ConfigVariables are applied instead.
            if (ConfigVariables.refreshPageConfigHeat)
            {
                string appConStatus = "";
                switch (GlobalVariables.appConnStatus)
                {
                    case (GlobalVariables.connStatus.LOCAL):
                        appConStatus = "(LOCAL)";
                        break;
                    case (GlobalVariables.connStatus.HOSTING):
                        appConStatus = "(HOSTING)";
                        break;
                    case (GlobalVariables.connStatus.NONE):
                        appConStatus = "(NONE)";
                        break;
                }
                Title = "Nastavení Ohřevu " + appConStatus;
                AsyncInit();
            }
            else
            {
                // prázdná hodnota napřed vynutí oznámení změny i pro stejnou hodnotu
                bool isOn = ConfigVariables.heatModeIsOn, isOff = ConfigVariables.heatModeIsOff, isAuto = ConfigVariables.heatModeIsAuto;
                // The stored values are copied to locals first, because setting a property to
                // false writes that same ConfigVariables field and would otherwise lose it. Each
                // setter also enables its Save button, so restored values count as unsaved changes
                // that Ulož všechny změny will send.
                HeatModeRadioIsOn = false; HeatModeRadioIsOn = isOn;
                HeatModeRadioIsOff = false; HeatModeRadioIsOff = isOff;
                HeatModeRadioIsAuto = false; HeatModeRadioIsAuto = isAuto;

                bool isHeat = ConfigVariables.heatCoolIsHeat, isCool = ConfigVariables.heatCoolIsCool;
                HeatCoolRadioIsHeat = false; HeatCoolRadioIsHeat = isHeat;
                HeatCoolRadioIsCool = false; HeatCoolRadioIsCool = isCool;

                string pomocna;
                pomocna = ConfigVariables.heatTemp; TextTargetHeatTemp = ""; TextTargetHeatTemp = pomocna;
                pomocna = ConfigVariables.heatHyst; TextTargetHeatHyst = ""; TextTargetHeatHyst = pomocna;
                pomocna = ConfigVariables.coolTemp; TextTargetCoolTemp = ""; TextTargetCoolTemp = pomocna;
                pomocna = ConfigVariables.coolHyst; TextTargetCoolHyst = ""; TextTargetCoolHyst = pomocna;
                pomocna = ConfigVariables.frozenTemp; TextFrozenTemp = ""; TextFrozenTemp = pomocna;
                pomocna = ConfigVariables.pumpOvertime; TextHeatPumpOvertime = ""; TextHeatPumpOvertime = pomocna;

                // Set back so that the next appearance reads the unit again.
                ConfigVariables.refreshPageConfigHeat = true;
                BottomLine = "Proběhla aktualizace";
            }

            // timer pro seznam připravených akcí; each tick runs on the main thread, which owns the list
            int activeTimeout = Convert.ToInt16(CommonFunc.GetConfig("conf_FOHB_MainPage_Refresh", "10")) * 1000;
            // dueTime 0 runs the first tick at once; with the default "10" the period is 10 × 1000
            // = 10000 ms. A non-numeric setting makes Convert.ToInt16 throw here.
            myTimer = new System.Threading.Timer(state => Device.BeginInvokeOnMainThread(() => AsyncNastalCas(state)), null, 0, activeTimeout);
            // AsyncInit is not awaited, so this text can appear between its status messages and is
            // soon replaced by them.
            BottomLine = "TIMER WAS ACTIVATED";
        }

        public void HeaterOnDisappearing()
        {
            // Requires myTimer created by HeaterOnAppearing; it is null again afterwards.
            myTimer.Dispose();
            myTimer = null;
            BottomLine = "TIMER DISPOSED";
        }

        private async void AsyncNastalCas(object state)
        {
            // The query goes to SQL_Interface whatever the connection type; an answer without
            // Status:OK gives an empty collection, which clears the list and hides the button.
            ObservableCollection<string> prepActions = await SQL_Interface.ListOfPreparedActions();
            ListOfActions.Clear();
            for (int i = 0; i < prepActions.Count; i++)
            {
                // ActionNo is the 0-based position as text; for three pending actions they are
                // "0", "1" and "2".
                ListOfActions.Add(new ActionItem { ActionName = prepActions[i], ActionNo = i.ToString() });
            }
            ButtPrepActionsIsVisible = prepActions.Count > 0;
        }

        private async void AsyncButtonPressed(string buttArgument)
        {
            BottomLine = "Sending ... BUTTON COMMAND";
            await AsyncPrepareCommand(buttArgument);
        }

        /// <summary>
        /// Maps a button name to one SET command and sends it; an unknown name or an empty radio
        /// choice leaves cmdSend empty, so nothing is sent and the Save button stays as it was.
        /// </summary>
        private async Task AsyncPrepareCommand(string commParameter)
        {
            string cmdSend = "";

            switch (commParameter)
            {
                // AsyncInit is started without being awaited; this returns at once while the reads
                // go on.
                case ("ButtReadStatus"):
                    AsyncInit();
                    return;
                // The recursive calls are awaited one by one, so the enabled values go in
                // saveParameters order (Date first, PumpTime last), and each sent value disables
                // its own button.
                case ("SaveAll"):
                    // odešle jen změněné hodnoty (povolená tlačítka "Uložit")
                    foreach (string parameter in saveParameters)
                    {
                        if (SaveIsEnabled(parameter)) { await AsyncPrepareCommand(parameter); }
                    }
                    return;
                case ("Date"):
                    // Day, month and two-digit year; 5 March 2024 gives "SET DATE 050324".
                    cmdSend = string.Format("SET DATE {0:00}{1:00}{2:00}", DateTimeDate.Day, DateTimeDate.Month, DateTimeDate.Year % 100);
                    break;
                case ("Time"):
                    // Seconds are not sent; 12:12:12 gives "SET TIME 1212".
                    cmdSend = string.Format("SET TIME {0:00}{1:00}", tsTime.Hours, tsTime.Minutes);
                    break;
                case ("HeatMode"):
                    // The first radio that is true decides; when none is true the command stays
                    // empty and is not sent.
                    cmdSend = HeatModeRadioIsOn ? "SET MODE HEAT 1" : HeatModeRadioIsOff ? "SET MODE HEAT 0" : HeatModeRadioIsAuto ? "SET MODE HEAT A" : "";
                    break;
                case ("HeatCoolMode"):
                    cmdSend = HeatCoolRadioIsHeat ? "SET TEMP MODE HEAT" : HeatCoolRadioIsCool ? "SET TEMP MODE COOL" : "";
                    break;
                case ("HeatTemp"):
                    // The text goes as typed, with no check in this method; an empty field still
                    // gives the non-empty "SET TEMP TRGH ", which is sent.
                    cmdSend = "SET TEMP TRGH " + TextTargetHeatTemp;
                    break;
                case ("HeatHyst"):
                    cmdSend = "SET TEMP HYSH " + TextTargetHeatHyst;
                    break;
                case ("CoolTemp"):
                    cmdSend = "SET TEMP TRGC " + TextTargetCoolTemp;
                    break;
                case ("CoolHyst"):
                    cmdSend = "SET TEMP HYSC " + TextTargetCoolHyst;
                    break;
                case ("FrozTemp"):
                    cmdSend = "SET TEMP FROZ " + TextFrozenTemp;
                    break;
                case ("PumpTime"):
                    cmdSend = "SET PUMP TIME " + TextHeatPumpOvertime;
                    break;
            }

            if (cmdSend != "")
            {
                await SendingCommands.AsyncFohbCommand(cmdSend);
                // The button is disabled once AsyncFohbCommand returns, including when the
                // connection is NONE and that call sends nothing.
                SetSaveIsEnabled(commParameter, false);
            }
        }

        /// <summary>
        /// Reads the heating values by the current connection; LOCAL asks the unit, HOSTING takes
        /// the same GET names from fohb_config.
        /// </summary>
        async void AsyncInit()
        {
            // null means LOCAL and makes AsyncReadValue ask the unit; a dictionary, even an empty
            // one, makes it look the value up instead.
            Dictionary<string, string> hostValues = null;
            switch (GlobalVariables.appConnStatus)
            {
                case (GlobalVariables.connStatus.LOCAL):
                    BottomLine = "LOCAL ... jsme propojeni";
                    break;
                case (GlobalVariables.connStatus.HOSTING):
                    BottomLine = "HOST ... jsme propojeni";
                    hostValues = await AsyncReadHostConfig();
                    break;
                default:
                    // With no connection it returns before reading, so the values and Save buttons
                    // stay unchanged.
                    BottomLine = "CHYBA Komunikace";
                    return;
            }

            try
            {
                // The date is expected as "dd.mm.yyyy": three parts give an upper bound of 2, so
                // "05.03.2024" becomes 5 March 2024. Any other count of parts gives DateTime(), 1
                // January 0001. Non-numeric parts throw into the catch, which also skips the time.
                string[] textDtDate = (await AsyncReadValue("GET DATE #", hostValues)).Split('.');
                DateTimeDate = textDtDate.GetUpperBound(0) == 2
                    ? new DateTime(Convert.ToInt32(textDtDate[2]), Convert.ToInt32(textDtDate[1]), Convert.ToInt32(textDtDate[0]))
                    : new DateTime();
                string textTsTime = await AsyncReadValue("GET TIME #", hostValues);
                // The time is read at fixed positions 0, 3 and 6, so "08:30:15" gives 8 h 30 min
                // 15 s; text shorter than 8 characters throws and is caught.
                TsTime = new TimeSpan(
                        Convert.ToInt32(textTsTime.Substring(0, 2)),
                        Convert.ToInt32(textTsTime.Substring(3, 2)),
                        Convert.ToInt32(textTsTime.Substring(6, 2)));
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - AsyncInit (heater date/time)");
            }

            // "1", "0" and "A" each set exactly one radio; any other answer, such as "" for a
            // missing hosting row, clears all three.
            string heatMode = await AsyncReadValue("GET MODE HEAT #", hostValues);
            HeatModeRadioIsOn = heatMode == "1";
            HeatModeRadioIsOff = heatMode == "0";
            HeatModeRadioIsAuto = heatMode == "A";

            string heatCool = await AsyncReadValue("GET TEMP MODE #", hostValues);
            HeatCoolRadioIsHeat = heatCool == "HEAT";
            HeatCoolRadioIsCool = heatCool == "COOL";

            // Each read is awaited before the next one, because LOCAL answers come back through
            // the single static UDP_Komunikace.backCommStatus.
            TextTargetHeatTemp = await AsyncReadValue("GET TEMP TRGH #", hostValues);
            TextTargetHeatHyst = await AsyncReadValue("GET TEMP HYSH #", hostValues);
            TextTargetCoolTemp = await AsyncReadValue("GET TEMP TRGC #", hostValues);
            TextTargetCoolHyst = await AsyncReadValue("GET TEMP HYSC #", hostValues);
            TextFrozenTemp = await AsyncReadValue("GET TEMP FROZ #", hostValues);
            TextHeatPumpOvertime = await AsyncReadValue("GET PUMP TIME #", hostValues);
            TextFohbVersion = await AsyncReadValue("GET VERS #", hostValues);

            // hodnoty odpovídají FOHB, tlačítka "Uložit" se zakážou
            foreach (string parameter in saveParameters)
            {
                // This has to run after all the reads, because every setter above enabled its Save
                // button again; TextFohbVersion has no Save button.
                SetSaveIsEnabled(parameter, false);
            }
        }

        /// <summary>
        /// All rows of fohb_config by item name; empty when the answer is not OK.
        /// </summary>
        async Task<Dictionary<string, string>> AsyncReadHostConfig()
        {
            // Each record arrives as "name;value" once RecordFromSQLString has removed the RECORD
            // column; "GET TEMP TRGH #;28" stores "28" under "GET TEMP TRGH #".
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (await SQL_Interface.Async_SQL_GetQueryAnswer("SELECT `conf_ItemName`, `conf_ItemValue` FROM `fohb_config`"))
            {
                string answer = SQL_Interface.LastResponse();
                string record;
                // The loop stops at the first empty record, so it also stops at a RECORD line with
                // no columns.
                for (int i = 0; (record = CommonFunc.RecordFromSQLString(answer, i)) != ""; i++)
                {
                    int separator = record.IndexOf(';');
                    // The split is at the first ';', so a value may itself contain ';'. A row with
                    // no ';' or an empty name is skipped, and for a repeated name the last row
                    // wins.
                    if (separator > 0) { values[record.Substring(0, separator)] = record.Substring(separator + 1); }
                }
            }
            return values;
        }

        async Task<string> AsyncReadValue(string command, Dictionary<string, string> hostValues)
        {
            if (hostValues != null)
            {
                // A GET command with no fohb_config row reads as "".
                return hostValues.TryGetValue(command, out string value) ? value : "";
            }
            BottomLine = "COMMAND: " + command;
            UDP_Komunikace.backCommIsRunning = true;
            // An empty check accepts any reply; the parsed value is then only in the static
            // backCommStatus, which is both shown and returned.
            await SendingCommands.SendCommand(command, "");
            BottomLine = UDP_Komunikace.backCommStatus;
            return UDP_Komunikace.backCommStatus;
        }

        #region povolení tlačítek "Uložit"
        /// <summary>
        /// Unknown names give false, which keeps SetHeaterButtSaveAllIsEnabled and SaveAll working
        /// when used as a predicate.
        /// </summary>
        bool SaveIsEnabled(string parameter)
        {
            switch (parameter)
            {
                case "Date": return buttSaveDateIsEnabled;
                case "Time": return buttSaveTimeIsEnabled;
                case "HeatMode": return buttSaveHeatModeIsEnabled;
                case "HeatCoolMode": return buttSaveHeatCoolIsEnabled;
                case "HeatTemp": return buttSaveTargHeatTempIsEnabled;
                case "HeatHyst": return buttSaveTargHeatHystIsEnabled;
                case "CoolTemp": return buttSaveTargCoolTempIsEnabled;
                case "CoolHyst": return buttSaveTargCoolHystIsEnabled;
                case "FrozTemp": return buttSaveFrozTempIsEnabled;
                case "PumpTime": return buttSavePumpOvertimeIsEnabled;
                default: return false;
            }
        }

        /// <summary>
        /// Goes through the properties rather than the fields, so the bound buttons and the
        /// Save-all state are notified; unknown names are ignored.
        /// </summary>
        void SetSaveIsEnabled(string parameter, bool value)
        {
            switch (parameter)
            {
                case "Date": SetHeaterButtSaveDateIsEnabled = value; break;
                case "Time": SetHeaterButtSaveTimeIsEnabled = value; break;
                case "HeatMode": SetHeaterButtSaveHeatModeIsEnabled = value; break;
                case "HeatCoolMode": SetHeaterButtSaveHeatCoolIsEnabled = value; break;
                case "HeatTemp": SetHeaterButtSaveTargHeatTempIsEnabled = value; break;
                case "HeatHyst": SetHeaterButtSaveTargHeatHystIsEnabled = value; break;
                case "CoolTemp": SetHeaterButtSaveTargCoolTempIsEnabled = value; break;
                case "CoolHyst": SetHeaterButtSaveTargCoolHystIsEnabled = value; break;
                case "FrozTemp": SetHeaterButtSaveFrozTempIsEnabled = value; break;
                case "PumpTime": SetHeaterButtSavePumpOvertimeIsEnabled = value; break;
            }
        }

        // každá změna povolení mění i "Ulož všechny změny"
        void SetEnabled(ref bool backingStore, bool value, [CallerMemberName] string propertyName = "")
        {
            // The Save-all button is notified only when SetProperty reports a change, since its
            // value is derived from all ten flags.
            if (SetProperty(ref backingStore, value, propertyName))
            {
                OnPropertyChanged(nameof(SetHeaterButtSaveAllIsEnabled));
            }
        }

        public bool SetHeaterButtSaveAllIsEnabled
        {
            // No backing field: true while any Save button is enabled, checked through
            // saveParameters on each read.
            get { return Array.Exists(saveParameters, SaveIsEnabled); }
        }
        public bool SetHeaterButtSaveDateIsEnabled { get => buttSaveDateIsEnabled; set => SetEnabled(ref buttSaveDateIsEnabled, value); }
        public bool SetHeaterButtSaveTimeIsEnabled { get => buttSaveTimeIsEnabled; set => SetEnabled(ref buttSaveTimeIsEnabled, value); }
        public bool SetHeaterButtSaveHeatModeIsEnabled { get => buttSaveHeatModeIsEnabled; set => SetEnabled(ref buttSaveHeatModeIsEnabled, value); }
        public bool SetHeaterButtSaveHeatCoolIsEnabled { get => buttSaveHeatCoolIsEnabled; set => SetEnabled(ref buttSaveHeatCoolIsEnabled, value); }
        public bool SetHeaterButtSaveTargHeatTempIsEnabled { get => buttSaveTargHeatTempIsEnabled; set => SetEnabled(ref buttSaveTargHeatTempIsEnabled, value); }
        public bool SetHeaterButtSaveTargHeatHystIsEnabled { get => buttSaveTargHeatHystIsEnabled; set => SetEnabled(ref buttSaveTargHeatHystIsEnabled, value); }
        public bool SetHeaterButtSaveTargCoolTempIsEnabled { get => buttSaveTargCoolTempIsEnabled; set => SetEnabled(ref buttSaveTargCoolTempIsEnabled, value); }
        public bool SetHeaterButtSaveTargCoolHystIsEnabled { get => buttSaveTargCoolHystIsEnabled; set => SetEnabled(ref buttSaveTargCoolHystIsEnabled, value); }
        public bool SetHeaterButtSaveFrozTempIsEnabled { get => buttSaveFrozTempIsEnabled; set => SetEnabled(ref buttSaveFrozTempIsEnabled, value); }
        public bool SetHeaterButtSavePumpOvertimeIsEnabled { get => buttSavePumpOvertimeIsEnabled; set => SetEnabled(ref buttSavePumpOvertimeIsEnabled, value); }
        #endregion

        #region hodnoty stránky
        public string BottomLine
        {
            get { return bottomLine; }
            set { SetProperty(ref bottomLine, value); }
        }

        public DateTime DateTimeDate
        {
            get { return dtDate; }
            // The Save button is enabled on every assignment, even one with an unchanged value, so
            // AsyncInit's own reads enable it too.
            set { SetProperty(ref dtDate, value); SetHeaterButtSaveDateIsEnabled = true; }
        }
        public TimeSpan TsTime
        {
            get { return tsTime; }
            set { SetProperty(ref tsTime, value); SetHeaterButtSaveTimeIsEnabled = true; }
        }

        // hodnoty jsou v ConfigVariables, aby je viděla i stránka uložení/obnovení konfigurace
        public bool HeatModeRadioIsOn
        {
            // The getter reads ConfigVariables directly, so every instance and the save/load page
            // see one shared value.
            get { return ConfigVariables.heatModeIsOn; }
            set { SetProperty(ref ConfigVariables.heatModeIsOn, value); SetHeaterButtSaveHeatModeIsEnabled = true; }
        }
        public bool HeatModeRadioIsOff
        {
            get { return ConfigVariables.heatModeIsOff; }
            set { SetProperty(ref ConfigVariables.heatModeIsOff, value); SetHeaterButtSaveHeatModeIsEnabled = true; }
        }
        public bool HeatModeRadioIsAuto
        {
            get { return ConfigVariables.heatModeIsAuto; }
            set { SetProperty(ref ConfigVariables.heatModeIsAuto, value); SetHeaterButtSaveHeatModeIsEnabled = true; }
        }
        public bool HeatCoolRadioIsHeat
        {
            get { return ConfigVariables.heatCoolIsHeat; }
            set { SetProperty(ref ConfigVariables.heatCoolIsHeat, value); SetHeaterButtSaveHeatCoolIsEnabled = true; }
        }
        public bool HeatCoolRadioIsCool
        {
            get { return ConfigVariables.heatCoolIsCool; }
            set { SetProperty(ref ConfigVariables.heatCoolIsCool, value); SetHeaterButtSaveHeatCoolIsEnabled = true; }
        }
        public string TextTargetHeatTemp
        {
            get { return ConfigVariables.heatTemp; }
            set { SetProperty(ref ConfigVariables.heatTemp, value); SetHeaterButtSaveTargHeatTempIsEnabled = true; }
        }
        public string TextTargetHeatHyst
        {
            get { return ConfigVariables.heatHyst; }
            set { SetProperty(ref ConfigVariables.heatHyst, value); SetHeaterButtSaveTargHeatHystIsEnabled = true; }
        }
        public string TextTargetCoolTemp
        {
            get { return ConfigVariables.coolTemp; }
            set { SetProperty(ref ConfigVariables.coolTemp, value); SetHeaterButtSaveTargCoolTempIsEnabled = true; }
        }
        public string TextTargetCoolHyst
        {
            get { return ConfigVariables.coolHyst; }
            set { SetProperty(ref ConfigVariables.coolHyst, value); SetHeaterButtSaveTargCoolHystIsEnabled = true; }
        }
        public string TextFrozenTemp
        {
            get { return ConfigVariables.frozenTemp; }
            set { SetProperty(ref ConfigVariables.frozenTemp, value); SetHeaterButtSaveFrozTempIsEnabled = true; }
        }
        public string TextHeatPumpOvertime
        {
            get { return ConfigVariables.pumpOvertime; }
            set { SetProperty(ref ConfigVariables.pumpOvertime, value); SetHeaterButtSavePumpOvertimeIsEnabled = true; }
        }
        /// <summary>
        /// Read-only value from "GET VERS #"; it has no Save button and is not in saveParameters.
        /// </summary>
        public string TextFohbVersion
        {
            get { return textFohbVersion; }
            set { SetProperty(ref textFohbVersion, value); }
        }

        public bool ButtPrepActionsIsVisible
        {
            get { return buttPrepActionsIsVisible; }
            set { SetProperty(ref buttPrepActionsIsVisible, value); }
        }
        #endregion

        /// <summary>
        /// Private setters: both commands are assigned once in the constructor.
        /// </summary>
        public ICommand SetHeaterButtClicked { private set; get; }
        public ICommand SaveLoadConfigButtClicked { private set; get; }
    }
}
