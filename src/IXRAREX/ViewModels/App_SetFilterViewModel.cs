/*
 * Settings page model for the filter unit. It reads the date, time, filter mode, schedule text
 * (FSCH 99) and version, either by device commands when the status is LOCAL or from the
 * fohb_config table when it is HOSTING. It shows them through bound properties and sends changed
 * values back as SET commands. Mode and schedule values live in ConfigVariables, which it shares
 * with the save/load page; when that page clears refreshPageConfigFltr, the next FilterOnAppearing
 * re-applies the shared values instead of reading the device. Property setters enable the matching
 * save buttons, and AsyncInit turns them all off after a read. While the page is shown, a timer
 * rebuilds the list of prepared actions.
 */
using IXRAREX.Common;
using IXRAREX.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TCP_UDP;
using Xamarin.Forms;

namespace IXRAREX.ViewModels
{
    /// <summary>
    /// One row of the prepared-actions list. ActionNo is the row's position as text, starting at
    /// "0".
    /// </summary>
    public class ActionItem
    {
        public string ActionNo { get; set; }
        public string ActionName { get; set; }
    }
    public class App_SetFilterViewModel : BaseViewModel
    {

        /// <summary>
        /// Enable state of the four save buttons. A property setter turns one on whenever its value
        /// is assigned; a send or AsyncInit turns it off.
        /// </summary>
        bool buttFilterDateIsEnabled = false;
        bool buttFilterTimeIsEnabled = false;
        bool buttFilterModeIsEnabled = false;
        bool buttFilterFschIsEnabled = false;

        bool buttPrepActionsIsVisible = false;
        string actionItem;

        ObservableCollection<ActionItem> listOfActions = new ObservableCollection<ActionItem>();
        public ObservableCollection<ActionItem> ListOfActions {

            get { return listOfActions; }
            set { listOfActions = value; }
        }


        DateTime dtDate = new DateTime(20, 1, 1);
        TimeSpan tsTime = new TimeSpan(12, 12, 12);

        /// <summary>
        /// On each return from the save/load page, "A" is appended to it (e.g. "" then "A" then
        /// "AA"), so its value differs every time.
        /// </summary>
        string updateByModif = "";

        string textAppVersion = "appVersion";
        string textFohbVersion = "fohbVersion";

        string bottomLine = "Inicializace";

        /// <summary>
        /// Created in FilterOnAppearing and disposed and set to null in FilterOnDisappearing.
        /// </summary>
        public System.Threading.Timer myTimer;

        public App_SetFilterViewModel()
        {
            // The string argument names the pressed button and is passed on to
            // AsyncPrepareCommand. Both commands accept any argument.
            SetFilterButtClicked = new Command<string>(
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
                    System.Console.WriteLine("Spouštění procedury pro uložení/obnovení konfigurace FILTRACE v SQL");
                    AsyncOpenConfigPage();
                },
                (string arg) =>
                {
                    return true;
                });
        }

        private async void AsyncOpenConfigPage()
        {
            // The save/load view model reads appConfPage to choose the FOHB_FLTR records, so it is
            // set before navigating to the saveloadconf route.
            GlobalVariables.appConfPage = GlobalVariables.confPage.FILTER;
            await Shell.Current.GoToAsync("saveloadconf");
        }

        /// <summary>
        /// Runs on each appearing of the page. With the refresh flag set, it starts a full read.
        /// When save or load has cleared the flag, it only re-applies the shared values and sets
        /// the flag back, so the following appearing reads the device again.
        /// </summary>
        public void FilterOnAppearing()
        {
            int ActiveTimeout;

            // if needed, init App
            if (ConfigVariables.refreshPageConfigFltr)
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
                Title = "Nastavení Filtrace " + appConStatus;
                // AsyncInit is async void, so the read carries on after this method returns, and
                // the timer below is started before the read finishes.
                AsyncInit();
                BottomLine = "Start inicializace UDP";
                GlobalVariables.appNeedWaitFor = true;
            }
            else
            {
                string pomocna;
                bool pomocnaMode;

                // Each value is read from ConfigVariables, the property is set to something else,
                // then set back to the stored value. The setters also enable the schedule and mode
                // save buttons, so a loaded configuration can be sent to the device.
                pomocna = ConfigVariables.textFsch99Modif;
                TextFsch99Modif = "";
                TextFsch99Modif = pomocna;

                pomocna = updateByModif;
                UpdateByModif = pomocna + "A";

                pomocnaMode = ConfigVariables.modeIsOn;
                ModeIsOn = false;
                ModeIsOn = pomocnaMode;

                pomocnaMode = ConfigVariables.modeIsOff;
                ModeIsOff = false;
                ModeIsOff = pomocnaMode;

                pomocnaMode = ConfigVariables.modeIsAuto;
                ModeIsAuto = false;
                ModeIsAuto = pomocnaMode;

                ConfigVariables.refreshPageConfigFltr = true;

                BottomLine = "Proběhla aktualizace";
            }

            // set timer
            BottomLine = "Setting Timer on Filter APPEARING";

            // Reads the refresh period in seconds (default "10") and turns it into milliseconds,
            // e.g. "10" gives 10000. Convert.ToInt16 throws for text that is not a whole number in
            // the Int16 range.
            ActiveTimeout = Convert.ToInt16(CommonFunc.GetConfig("conf_FOHB_MainPage_Refresh", "10")) * 1000;
            // A due time of 0 fires the first tick at once, then once every period; each tick runs
            // on the main thread, which owns the bound list of actions.
            myTimer = new System.Threading.Timer(state => Device.BeginInvokeOnMainThread(() => AsyncNastalCas(state)), null, 0, ActiveTimeout);

            BottomLine = "TIMER WAS ACTIVATED";

        }

        /// <summary>
        /// Has to follow FilterOnAppearing, which creates myTimer; with no timer, the Dispose call
        /// fails on the null field.
        /// </summary>
        public void FilterOnDisappearing()
        {
            // dispose timer
            BottomLine = "Stopping Timer on Filter DISAPPEARING";
            myTimer.Dispose();
            myTimer = null;
            BottomLine = "TIMER DISPOSED";

        }


        /// <summary>
        /// Called on the main thread for each tick of the System.Threading.Timer. It rebuilds the
        /// prepared actions list once the query has answered, using the list position as ActionNo.
        /// </summary>
        private async void AsyncNastalCas(object state)
        {
            // Add prepared actions
            System.Console.WriteLine("Aktivovala se procedura 'Nastal cas' ve FilterViewModel");

            ObservableCollection<string> prepActions;
            // The list is cleared only after the query returns, so the old entries stay visible
            // while it runs. For example, two returned actions give ActionNo "0" and "1", and the
            // button becomes visible.
            prepActions = await SQL_Interface.ListOfPreparedActions();
            ListOfActions.Clear();

            if (prepActions.Count > 0)
            {
                ButtPrepActionsIsVisible = true;
                for (int i = 0; i < prepActions.Count; i++)
                {
                    ListOfActions.Add(new ActionItem { ActionName = prepActions[i], ActionNo = i.ToString() });
                }
            }
            else
            {
                ButtPrepActionsIsVisible = false;
            }
        }

        /// <summary>
        /// Because this is async void, the command does not wait for the send to finish.
        /// </summary>
        private async void AsyncButtonPressed(string buttArgument)
        {
            BottomLine = "Sending ... BUTTON COMMAND";
            await AsyncPrepareCommand(buttArgument);
        }


        private async Task AsyncPrepareCommand(string commParameter)
        {
            string cmdSend = "";
            char[] charSeparator;
            int i;

            // An unknown parameter sends nothing. ButtReadStatus starts a new read without
            // awaiting it.
            switch (commParameter)
            {
                case ("ButtReadStatus"):
                    AsyncInit();
                    break;

                case ("ButtDateSave"):
                    // Sends the day, the month and the year modulo 100, each as two digits. The
                    // date button is turned off once the call returns, whatever the reply.
                    cmdSend = string.Format("SET DATE {0:00}{1:00}{2:00}", DateTimeDate.Day, DateTimeDate.Month, DateTimeDate.Year % 100);
                    await SendingCommands.AsyncFohbCommand(cmdSend);
                    SetFilterButtDateIsEnabled = false;
                    break;

                case ("ButtTimeSave"):
                    // Sends hours and minutes only; seconds are dropped, e.g. 12:12:12 gives "SET
                    // TIME 1212".
                    cmdSend = string.Format("SET TIME {0:00}{1:00}", tsTime.Hours, tsTime.Minutes);
                    await SendingCommands.AsyncFohbCommand(cmdSend);
                    SetFilterButtTimeIsEnabled = false;
                    break;

                case ("ButtFltrModeSave"):
                    cmdSend = "";
                    // The order here is on, off, auto, whereas the save/load page uses off, on,
                    // auto; this matters only when more than one flag is set. If none is set,
                    // nothing is sent and the button stays enabled.
                    if (ModeIsOn)
                    {
                        cmdSend = "SET MODE FLTR 1";
                    }
                    else if (ModeIsOff)
                    {
                        cmdSend = "SET MODE FLTR 0";
                    }
                    else if (ModeIsAuto)
                    {
                        cmdSend = "SET MODE FLTR A";
                    }
                    if (cmdSend != "")
                    {
                        await SendingCommands.AsyncFohbCommand(cmdSend);
                        SetFilterButtModeIsEnabled = false;
                    }
                    break;

                case ("ButtFschSave"):
                    // Both texts are split on commas and semicolons, and fewer than 24 edited
                    // entries sends nothing. An empty read schedule splits into one empty entry,
                    // so entry 0 is compared with an empty string and every later entry counts as
                    // changed.
                    charSeparator = new char[] { ',', ';' };
                    string[] origFsch, modifFsch;
                    origFsch = TextFsch99.Split(charSeparator);
                    modifFsch = TextFsch99Modif.Split(charSeparator);

                    if (modifFsch.Length > 23)
                    {
                        // Only entries 0 to 23 are compared, and each changed one (or one the read
                        // schedule lacks) is sent on its own, e.g. hour 5 with value 80 gives
                        // "SET FSCH 05 080". Convert.ToByte throws for values outside 0-255.
                        for (i = 0; i < 24; i += 1) 
                        { 
                            if (i >= origFsch.Length || origFsch[i] != modifFsch[i])
                            {
                                cmdSend = string.Format("SET FSCH {0:00} {1:000}", i, Convert.ToByte(modifFsch[i]));
                                await SendingCommands.AsyncFohbCommand(cmdSend);
                                SetFilterButtFschIsEnabled = false;
                            }
                        }
                    }    
                        break;
            }
        }

        /// <summary>
        /// Reads the current settings by the path that matches the connection status, then turns
        /// all four save buttons off, because the property setters used during the read turn them
        /// on. Callers do not wait for it.
        /// </summary>
        async void AsyncInit()
        {
            // command queries
            switch (GlobalVariables.appConnStatus)
            {
                case (GlobalVariables.connStatus.LOCAL):
                    BottomLine = "LOCAL ... jsme propojeni";
                    await (AsyncReadFilterConfigLocal());
                    break;
                case (GlobalVariables.connStatus.HOSTING):
                    BottomLine = "HOST ... jsme propojeni";
                    await (AsyncReadFilterConfigHost());
                    break;
                // With no connection, nothing is read, but the buttons are still turned off below.
                case (GlobalVariables.connStatus.NONE):
                    BottomLine = "CHYBA Komunikace";
                    break;
            }

            SetFilterButtTimeIsEnabled = false;
            SetFilterButtDateIsEnabled = false;
            SetFilterButtFschIsEnabled = false;
            SetFilterButtModeIsEnabled = false;
        }

        /// <summary>
        /// Each of the three queries is preceded by IsRunningInit and followed by WaitForRespopnse.
        /// The reply counts as success only if it contains "Status:OK".
        /// </summary>
        private async Task AsyncReadFilterConfigHost()
        {
            string[] sqlSplitLine = "".Split(';');
            SQL_Interface.IsRunningInit();
            await SQL_Interface.async_SQL_Query("SELECT `conf_ItemValue` FROM `fohb_config` WHERE " +
                " `conf_ItemName` = 'GET INFO #'");
            string hostQueryResponse = SQL_Interface.WaitForRespopnse();
            string textTsTime = "";

            if (hostQueryResponse.IndexOf("Status:OK") >= 0)
            {
                // The GET INFO answer is read as one record of at least 16 ';'-separated fields:
                // field 0 is the date as day.month.year, field 1 the time, and field 14 starts
                // with the mode code.
                sqlSplitLine = CommonFunc.RecordFromSQLString(hostQueryResponse, 0).Split(';');
                if (sqlSplitLine.GetUpperBound(0) > 14)
                {
                    string[] textDtDate = sqlSplitLine[0].Split('.');
                    if (textDtDate.GetUpperBound(0) == 2)
                    {
                        // The three date parts are reordered into year, month and day. A date
                        // without exactly three parts gives the default DateTime.
                        DateTimeDate = new DateTime(Convert.ToInt32(textDtDate[2]), Convert.ToInt32(textDtDate[1]), Convert.ToInt32(textDtDate[0]));
                    }
                    else
                    {
                        DateTimeDate = new DateTime();
                    }
                    textTsTime = sqlSplitLine[1];

                    // Only the first character of field 14 is used. Each mode flag is set by its
                    // own comparison, so an unknown code clears all three.
                    ConfigVariables.textFltrMode = sqlSplitLine[14].Substring(0, 1);
                    ModeIsOn = ConfigVariables.textFltrMode == "1";
                    ModeIsOff = ConfigVariables.textFltrMode == "0";
                    ModeIsAuto = ConfigVariables.textFltrMode == "A";
                }
                else
                {
                    DateTimeDate = new DateTime(2020, 1, 1);
                    textTsTime = "00:00:00";
                }
                // The time is cut at fixed positions 0, 3 and 6, so it needs hh:mm:ss with
                // two-digit parts, e.g. "07:05:00" gives 7 h 5 min 0 s. If the status check fails,
                // the date and time keep their previous values.
                TsTime = new TimeSpan(
                        Convert.ToInt32(textTsTime.Substring(0, 2)),
                        Convert.ToInt32(textTsTime.Substring(3, 2)),
                        Convert.ToInt32(textTsTime.Substring(6, 2)));
            }

            // Cleared first, so a failed query leaves the read schedule empty while
            // TextFsch99Modif keeps its last text.
            TextFsch99 = "";
            SQL_Interface.IsRunningInit();
            await SQL_Interface.async_SQL_Query("SELECT `conf_ItemValue` FROM `fohb_config` WHERE " +
                " `conf_ItemName` = 'GET FSCH 99 #'");
            hostQueryResponse = SQL_Interface.WaitForRespopnse();
            if (hostQueryResponse.IndexOf("Status:OK") >= 0)
            {
                TextFsch99 = CommonFunc.RecordFromSQLString(hostQueryResponse, 0);
                TextFsch99Modif = CommonFunc.RecordFromSQLString(hostQueryResponse, 0);
            }

            SQL_Interface.IsRunningInit();
            await SQL_Interface.async_SQL_Query("SELECT `conf_ItemValue` FROM `fohb_config` WHERE " +
                " `conf_ItemName` = 'GET VERS #'");
            hostQueryResponse = SQL_Interface.WaitForRespopnse();
            if (hostQueryResponse.IndexOf("Status:OK") >= 0)
            {
                TextAppVersion = CommonFunc.RecordFromSQLString(hostQueryResponse, 0);
            }

        }

        /// <summary>
        /// For each command, it sets backCommIsRunning to true, awaits SendCommand, then takes
        /// backCommStatus as the reply. The steps run one after another: date, time, mode,
        /// schedule, version.
        /// </summary>
        private async Task AsyncReadFilterConfigLocal()
        {
            string textTsTime = "";

            BottomLine = "COMMAND: GET DATE";
            UDP_Komunikace.backCommIsRunning = true;
            await SendingCommands.SendCommand("GET DATE #", "");
            BottomLine = UDP_Komunikace.backCommStatus;
            string[] textDtDate = UDP_Komunikace.backCommStatus.Split('.');
            if (textDtDate.GetUpperBound(0) == 2)
            {
                DateTimeDate = new DateTime(Convert.ToInt32(textDtDate[2]), Convert.ToInt32(textDtDate[1]), Convert.ToInt32(textDtDate[0]));
            }
            else
            {
                DateTimeDate = new DateTime();
            }

            BottomLine = "COMMAND: GET TIME";
            UDP_Komunikace.backCommIsRunning = true;
            await SendingCommands.SendCommand("GET TIME #", "");
            BottomLine = UDP_Komunikace.backCommStatus;
            textTsTime = UDP_Komunikace.backCommStatus;
            // Like the host path, this expects the reply as hh:mm:ss at fixed positions; any other
            // reply (e.g. "ERROR:Timeout") gives midnight, as a wrong date gives the default one.
            if (textTsTime.Split(':').GetUpperBound(0) != 2) { textTsTime = "00:00:00"; }
            TsTime = new TimeSpan(
                    Convert.ToInt32(textTsTime.Substring(0, 2)),
                    Convert.ToInt32(textTsTime.Substring(3, 2)),
                    Convert.ToInt32(textTsTime.Substring(6, 2)));

            BottomLine = "COMMAND: GET MODE FLTR #";
            UDP_Komunikace.backCommIsRunning = true;
            await SendingCommands.SendCommand("GET MODE FLTR #", "");
            BottomLine = UDP_Komunikace.backCommStatus;
            // The whole reply is compared, so an error text or anything other than 1, 0 or A
            // clears all three mode flags.
            ConfigVariables.textFltrMode = UDP_Komunikace.backCommStatus;
            ModeIsOn = ConfigVariables.textFltrMode == "1";
            ModeIsOff = ConfigVariables.textFltrMode == "0";
            ModeIsAuto = ConfigVariables.textFltrMode == "A";

            TextFsch99 = "";
            BottomLine = "COMMAND: GET FSCH 99 #";
            UDP_Komunikace.backCommIsRunning = true;
            await SendingCommands.SendCommand("GET FSCH 99 #", "");
            BottomLine = UDP_Komunikace.backCommStatus;
            // Unlike the host path, the reply is copied into both schedule properties without a
            // success check.
            TextFsch99 = UDP_Komunikace.backCommStatus;
            TextFsch99Modif = UDP_Komunikace.backCommStatus;
            
            BottomLine = "COMMAND: GET VERS #";
            UDP_Komunikace.backCommIsRunning = true;
            await SendingCommands.SendCommand("GET VERS #", "");
            BottomLine = UDP_Komunikace.backCommStatus;
            TextAppVersion = UDP_Komunikace.backCommStatus;

        }

        public string ActionItem
        {
            get { return actionItem; }
            set
            {
                SetProperty(ref actionItem, value);
            }
        }

        public string BottomLine
        {
            get { return bottomLine; }
            set
            {
                SetProperty(ref bottomLine, value);
            }
        }

        /// <summary>
        /// Any assignment, including one from a read, enables the date save button. TsTime,
        /// TextFsch99Modif and the mode properties do the same for their own buttons.
        /// </summary>
        public DateTime DateTimeDate
        {
            get { return dtDate; }
            set
            {
                SetProperty(ref dtDate, value);
                SetFilterButtDateIsEnabled = true;
            }
        }
        public TimeSpan TsTime
        {
            get { return tsTime; }
            set
            {
                SetProperty(ref tsTime, value);
                SetFilterButtTimeIsEnabled = true;
            }
        }

        public string TextAppVersion
        {
            get { return textAppVersion; }
            set { SetProperty(ref textAppVersion, value); }
        }
        public string TextFohbVersion
        {
            get { return textFohbVersion; }
            set { SetProperty(ref textFohbVersion, value); }
        }
        /// <summary>
        /// These properties keep no field of their own: they pass ConfigVariables fields by
        /// reference to SetProperty, so their values are the ones the save/load page reads and
        /// writes.
        /// </summary>
        public string TextFsch99
        {
            get { return ConfigVariables.textFsch99; }
            set { SetProperty(ref ConfigVariables.textFsch99, value); }
        }
        public string TextFsch99Modif
        {
            get { return ConfigVariables.textFsch99Modif; }
            set {
                SetProperty(ref ConfigVariables.textFsch99Modif, value);
                SetFilterButtFschIsEnabled = true;
            }
        }
        public string UpdateByModif
        {
            get { return updateByModif; }
            set { SetProperty(ref updateByModif, value); }
        }

        public bool ModeIsOn {
            get { return ConfigVariables.modeIsOn; }
            set { SetProperty(ref ConfigVariables.modeIsOn, value);
                SetFilterButtModeIsEnabled = true;
            }
        }
        public bool ModeIsOff
        {
            get { return ConfigVariables.modeIsOff; }
            set { SetProperty(ref ConfigVariables.modeIsOff, value);
                SetFilterButtModeIsEnabled = true;
            }
        }
        public bool ModeIsAuto
        {
            get { return ConfigVariables.modeIsAuto; }
            set { SetProperty(ref ConfigVariables.modeIsAuto, value);
                SetFilterButtModeIsEnabled = true;
            }
        }

        public bool SetFilterButtDateIsEnabled
        {
            get { return buttFilterDateIsEnabled; }
            set { SetProperty(ref buttFilterDateIsEnabled, value); }
        }
        public bool SetFilterButtTimeIsEnabled
        {
            get { return buttFilterTimeIsEnabled; }
            set { SetProperty(ref buttFilterTimeIsEnabled, value); }
        }
        public bool SetFilterButtModeIsEnabled
        {
            get { return buttFilterModeIsEnabled; }
            set { SetProperty(ref buttFilterModeIsEnabled, value); }
        }
        public bool SetFilterButtFschIsEnabled {
            get { return buttFilterFschIsEnabled; }
            set { SetProperty(ref buttFilterFschIsEnabled, value); }
        }

        public bool ButtPrepActionsIsVisible {
            get { return buttPrepActionsIsVisible; }
            set {
                SetProperty(ref buttPrepActionsIsVisible, value);
                OnPropertyChanged("ButtPrepActionsIsVisible");
            }
            }

        public ICommand SetFilterButtClicked { private set; get; }
        public ICommand SaveLoadConfigButtClicked { private set; get; }
        public ICommand ShowPreparedActions { private set; get; }

    }
}
