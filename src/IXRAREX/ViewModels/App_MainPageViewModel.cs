/*
 * Drives the main page of a filtration and heating controller. It reads the controller's info
 * string, from the last UDP reply in local mode or from a database row in hosting mode, and turns
 * it into temperature texts and button and status colours. TimerOnAppearing starts AsyncInit
 * without waiting for it and sets up a periodic timer. The timer's ticks do nothing until
 * AsyncReadDeviceConfig has set GlobalVariables.appInitialized; after that each tick checks the
 * link and reads again. Mode colours are first staged in the tmp fields and reach the bound
 * properties only at the end of AsyncReadDeviceConfig.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IXRAREX.ViewModels
{
	public class App_MainPageViewModel : BaseViewModel
	{
		// string variables
		private string textDateTime;
		private string textPoolWaterTemperature;
		private string textPoolAirTemperature;
		private string textHeaterInTemperature;
		private string textHeaterOutTemperature;
		private string textOutsideTemperature;
		private string textModuleChipTemperature;
		private string bottomLine;

		// Colors for masImage Buttons
		public static Color colorButtIdle = Color.LightGray;
		/// <summary>
		/// The Prep variants mark a mode that is queued in fohb_actions but not yet done. RunOut
		/// and FrozProtection are used only by the heating status lamp.
		/// </summary>
		public static Color colorButtRunOut = Color.FromRgb(222, 184, 135);
		public static Color colorButtRunFrozProtection = Color.Blue;
		public static Color colorButtOn = Color.LightGreen;
		public static Color colorButtOnPrep = Color.FromHex("5F9D5F");
		public static Color colorButtOff = Color.Red;
		public static Color colorButtOffPrep = Color.FromRgb(206, 0, 0); // DarkRed
		public static Color colorButtAuto = Color.LightBlue;
		public static Color colorButtAutoPrep = Color.FromRgb(113, 141, 150); // SteelBlue

		public string BottomLine
		{
			get => bottomLine;
			set => SetProperty(ref bottomLine, value);
		}

		/// <summary>
		/// The getter ignores the backing field and always formats the shared global with one
		/// decimal, so 24.56f shows as "24.6 °C", with the decimal sign from the current culture.
		/// The setter's value only decides, through SetProperty, whether a notification makes the
		/// view read the getter again.
		/// </summary>
		public string TextPoolWaterTemperature
		{
			get => IXRAREX.Models.GlobalVariables.appTempPoolWater.ToString("F1") + " °C";
			set => SetProperty(ref textPoolWaterTemperature, value);
		}

		public string TextPoolAirTemperature
		{
			get => IXRAREX.Models.GlobalVariables.appTempPoolAir.ToString("F1") + " °C";
			set => SetProperty(ref textPoolAirTemperature, value);
		}

		public string TextHeaterInTemperature
		{
			get => IXRAREX.Models.GlobalVariables.appTempHeatIn.ToString("F1") + " °C";
			set => SetProperty(ref textHeaterInTemperature, value);
		}

		public string TextHeaterOutTemperature
		{
			get => IXRAREX.Models.GlobalVariables.appTempHeatOut.ToString("F1") + " °C";
			set => SetProperty(ref textHeaterOutTemperature, value);
		}

		public string TextOutsideTemperature
		{
			get => IXRAREX.Models.GlobalVariables.appTempOutside.ToString("F1") + " °C";
			set => SetProperty(ref textOutsideTemperature, value);
		}

		public string TextModuleChipTemperature
		{
			get => IXRAREX.Models.GlobalVariables.appTempChip.ToString("F1") + " °C";
			set => SetProperty(ref textModuleChipTemperature, value);
		}

		/// <summary>
		/// Returns the global text, which is "---" until a reply has been parsed.
		/// </summary>
		public string TextDateTime
		{
			get => IXRAREX.Models.GlobalVariables.appDateTime;
			set => SetProperty(ref textDateTime, value);
		}

		// color properties
		public Color ButtFltrIsOn { get => buttFltrIsOn; set => SetProperty(ref buttFltrIsOn, value); }
		/// <summary>
		/// These bound Butt* colours are written only when AsyncReadDeviceConfig copies the staged
		/// tmp fields into them.
		/// </summary>
		public Color ButtFltrIsOff { get => buttFltrIsOff; set => SetProperty(ref buttFltrIsOff, value); }
		public Color ButtFltrIsAuto { get => buttFltrIsAuto; set => SetProperty(ref buttFltrIsAuto, value); }
		public Color ButtHeatIsOn { get => buttHeatIsOn; set => SetProperty(ref buttHeatIsOn, value); }
		public Color ButtHeatIsOff { get => buttHeatIsOff; set => SetProperty(ref buttHeatIsOff, value); }
		public Color ButtHeatIsAuto { get => buttHeatIsAuto; set => SetProperty(ref buttHeatIsAuto, value); }
		public Color ButtPoolLightIsOn { get => buttPoolLightIsOn; set => SetProperty(ref buttPoolLightIsOn, value); }
		public Color ButtPoolLightIsOff { get => buttPoolLightIsOff; set => SetProperty(ref buttPoolLightIsOff, value); }
		public Color ButtGrdnLightIsOn { get => buttGrdnLightIsOn; set => SetProperty(ref buttGrdnLightIsOn, value); }
		public Color ButtGrdnLightIsOff { get => buttGrdnLightIsOff; set => SetProperty(ref buttGrdnLightIsOff, value); }

		// status properties
		public Color StatusFltr { get => statusFltr; set => SetProperty(ref statusFltr, value); }
		/// <summary>
		/// Status lamp colours are set directly from the info string and notify at once, with no
		/// staging.
		/// </summary>
		public Color StatusHeat { get => statusHeat; set => SetProperty(ref statusHeat, value); }
		public Color StatusPool { get => statusPool; set => SetProperty(ref statusPool, value); }
		public Color StatusGrdn { get => statusGrdn; set => SetProperty(ref statusGrdn, value); }

		// commands
		public ICommand MainPageButtClicked { get; private set; }

		// title, can NOT change
		private readonly string _pageTitle;

		/// <summary>
		/// Null before TimerOnAppearing and after TimerOnDisappearing; its callbacks run on
		/// thread-pool threads.
		/// </summary>
		public Timer myTimer;
		// 1 while a timer tick runs
		int timerTickRunning = 0;
		
		/// <summary>
		/// Backing fields are assigned directly, so no change notifications fire during
		/// construction. Every button, staged and status colour starts idle grey.
		/// </summary>
		public App_MainPageViewModel()
		{
			textDateTime = "datum a čas";
			
			// These placeholders are never shown, because the temperature getters read the
			// globals. They only make the first real value differ, so that it raises a
			// notification.
			textPoolWaterTemperature = "--.--";
			textPoolAirTemperature = "--.--";
			textHeaterInTemperature = "--.--";
			textHeaterOutTemperature = "--.--";
			textOutsideTemperature = "--.--";
			textModuleChipTemperature = "--.--";
			
			bottomLine = "STATUS LINE";
			
			buttFltrIsOn = colorButtIdle;
			buttFltrIsOff = colorButtIdle;
			buttFltrIsAuto = colorButtIdle;
			buttHeatIsOn = colorButtIdle;
			buttHeatIsOff = colorButtIdle;
			buttHeatIsAuto = colorButtIdle;
			buttPoolLightIsOn = colorButtIdle;
			buttPoolLightIsOff = colorButtIdle;
			buttGrdnLightIsOn = colorButtIdle;
			buttGrdnLightIsOff = colorButtIdle;

			tmpButtFltrIsOn = colorButtIdle;
			tmpButtFltrIsOff = colorButtIdle;
			tmpButtFltrIsAuto = colorButtIdle;
			tmpButtHeatIsOn = colorButtIdle;
			tmpButtHeatIsOff = colorButtIdle;
			tmpButtHeatIsAuto = colorButtIdle;
			tmpButtPoolLightIsOn = colorButtIdle;
			tmpButtPoolLightIsOff = colorButtIdle;
			tmpButtGrdnLightIsOn = colorButtIdle;
			tmpButtGrdnLightIsOff = colorButtIdle;

			statusFltr = colorButtIdle;
			statusHeat = colorButtIdle;
			statusPool = colorButtIdle;
			statusGrdn = colorButtIdle;

			_pageTitle = "Filtrace a ohřev bazénu";
			Title = _pageTitle;

			// set command for button clicks
			MainPageButtClicked = new Command<string>(
				execute: (string arg) =>
				{
					// The binding's CommandParameter string picks the device command. canExecute
					// always returns true, so taps are accepted even while a read is running.
					AsyncButtonPressed(arg);
				},
				canExecute: (string arg) =>
				{
					return true;
				});

			BottomLine = "Start inicializace UDP";

			IXRAREX.Models.GlobalVariables.appNeedWaitFor = true;
		}

		// click to any mainpage button
		async void AsyncButtonPressed(string buttArgument)
		{
			// async void, so the tap handler does not wait, and exceptions from the awaited calls
			// are not observed by the caller. The re-read right after the command refreshes the
			// colours.
			BottomLine = "Sending ... BUTTON COMMAND";
			await AsyncPrepareCommand(buttArgument);
			await AsyncReadDeviceConfig();
		}

		// 'prepare command' after click to mainpage button
		async Task AsyncPrepareCommand(string commParameter)
		{
			// get command string from parameters
			string myCommandText = "";

			// An argument not listed here leaves the text empty, and that empty text is still
			// passed to AsyncFohbCommand.
			switch (commParameter)
			{
				case "FltrIsOn":
					myCommandText = "SET MODE FLTR 1";
					break;
				case "FltrIsOff":
					myCommandText = "SET MODE FLTR 0";
					break;
				case "FltrIsAuto":
					myCommandText = "SET MODE FLTR A";
					break;
				case "HeatIsOn":
					myCommandText = "SET MODE HEAT 1";
					break;
				case "HeatIsOff":
					myCommandText = "SET MODE HEAT 0";
					break;
				case "HeatIsAuto":
					myCommandText = "SET MODE HEAT A";
					break;
				case "PoolIsOn":
					myCommandText = "SET MODE POOL 1";
					break;
				case "PoolIsOff":
					myCommandText = "SET MODE POOL 0";
					break;
				case "GrdnIsOn":
					myCommandText = "SET MODE GRDN 1";
					break;
				case "GrdnIsOff":
					myCommandText = "SET MODE GRDN 0";
					break;
			}

			// sending command and reciving answer in return
			await IXRAREX.Models.SendingCommands.AsyncFohbCommand(myCommandText);
		}

		// init comm by model, read info from device and display it
		async void AsyncInit()
		{
			// The switch reads appConnStatus once AsyncCommInit has completed. With NONE no read
			// happens, so this class leaves appInitialized as it was, and timer ticks keep
			// skipping if it is still false.
			Title = _pageTitle + " ...Init...";
			await IXRAREX.Models.Init.AsyncCommInit();

			switch (IXRAREX.Models.GlobalVariables.appConnStatus)
			{
				case IXRAREX.Models.GlobalVariables.connStatus.LOCAL:
					BottomLine = "LOCAL Connection";
					Title = _pageTitle + " (LOCAL)";
					await AsyncReadDeviceConfig();
					break;
				case IXRAREX.Models.GlobalVariables.connStatus.HOSTING:
					BottomLine = "Hosting Connection";
					Title = _pageTitle + " (HOSTING)";
					await AsyncReadDeviceConfig();
					break;
				case IXRAREX.Models.GlobalVariables.connStatus.NONE:
					BottomLine = "NONE Connection";
					Title = _pageTitle + " (NONE)";
					break;
				default:
					break;
			}
		}

		// activate timer on appearing
		public void TimerOnAppearing()
		{

			// Not awaited, so the timer below is created while initialisation is still running.
			AsyncInit();
			BottomLine = "Setting Timer on APPEARING";
			// The setting is in seconds: the default "10" gives 10 * 1000 = 10000 ms, used as both
			// the first delay and the period. Convert.ToInt16 throws on text that is not a whole
			// number within the Int16 range.
			int intervalTimer = (Convert.ToInt16(IXRAREX.Common.CommonFunc.GetConfig("conf_FOHB_MainPage_Refresh", "10"))) * 1000;
			myTimer = new Timer(AsyncNastalCas, null, intervalTimer, intervalTimer);
			BottomLine = "TIMER WAS SET";
		}

		// deactivate timer on disappearing
		public void TimerOnDisappearing()
		{
			BottomLine = "Stopping Timer on DISAPPEARING";
			// Must follow a matching TimerOnAppearing, because with myTimer null this line throws.
			// A tick that is already running still finishes after Dispose.
			myTimer.Dispose();
			myTimer = null;
			BottomLine = "TIMER DISPOSED";
		}

		/// <summary>
		/// Parses the semicolon-separated reply: val[0] and val[1] hold date and time, temperatures
		/// sit at indexes 2, 4, 6, 8, 10 and 12, val[14] holds four mode flags and val[15] four
		/// status flags. The guard only demands seven fields. A reply with fewer than 16 fields, or
		/// a flag string shorter than four characters, throws inside the try and is logged, and
		/// values assigned before that point are kept.
		/// </summary>
		async Task ButtonsColorFromInfo(string infoString)
		{
			try
			{
				string[] val = infoString.Split(';');

				if (val.GetUpperBound(0) > 5)
				{
					// ALL OK - device still sent back info and there is no command waiting

					// set last communication
					IXRAREX.Models.GlobalVariables.appDateTime = val[0] + " " + val[1];
					TextDateTime = IXRAREX.Models.GlobalVariables.appDateTime;

					// Invariant culture makes a dot decimal such as "24.5" parse on any device
					// locale. Non-numeric text throws into the catch.
					IXRAREX.Models.GlobalVariables.appTempPoolWater = Convert.ToSingle(val[2], CultureInfo.InvariantCulture);
					// This only triggers the notification; the text shown comes from the getter.
					TextPoolWaterTemperature = IXRAREX.Models.GlobalVariables.appTempPoolWater.ToString();

					IXRAREX.Models.GlobalVariables.appTempPoolAir = Convert.ToSingle(val[4], CultureInfo.InvariantCulture);
					TextPoolAirTemperature = IXRAREX.Models.GlobalVariables.appTempPoolAir.ToString();

					IXRAREX.Models.GlobalVariables.appTempHeatIn = Convert.ToSingle(val[6], CultureInfo.InvariantCulture);
					TextHeaterInTemperature = IXRAREX.Models.GlobalVariables.appTempHeatIn.ToString();

					IXRAREX.Models.GlobalVariables.appTempHeatOut = Convert.ToSingle(val[8], CultureInfo.InvariantCulture);
					TextHeaterOutTemperature = IXRAREX.Models.GlobalVariables.appTempHeatOut.ToString();

					IXRAREX.Models.GlobalVariables.appTempOutside = Convert.ToSingle(val[10], CultureInfo.InvariantCulture);
					TextOutsideTemperature = IXRAREX.Models.GlobalVariables.appTempOutside.ToString();

					IXRAREX.Models.GlobalVariables.appTempChip = Convert.ToSingle(val[12], CultureInfo.InvariantCulture);
					TextModuleChipTemperature = IXRAREX.Models.GlobalVariables.appTempChip.ToString();

					// Device is OK, just refresh info

					// Switch FLTR
					if (val[14].Substring(0, 1) == "1")
					{
						// Character 0 of val[14] is filtration, 1 heating, 2 pool light and 3
						// garden light. For example "1A01" stages filter on, heating auto, pool
						// light off and garden light on. Any other character leaves that group's
						// staged colours unchanged.
						tmpButtFltrIsOn = colorButtOn;
						tmpButtFltrIsOff = colorButtIdle;
						tmpButtFltrIsAuto = colorButtIdle;
					}
					else if (val[14].Substring(0, 1) == "0")
					{
						tmpButtFltrIsOn = colorButtIdle;
						tmpButtFltrIsOff = colorButtOff;
						tmpButtFltrIsAuto = colorButtIdle;
					}
					else if (val[14].Substring(0, 1) == "A")
					{
						tmpButtFltrIsOn = colorButtIdle;
						tmpButtFltrIsOff = colorButtIdle;
						tmpButtFltrIsAuto = colorButtAuto;
					}

					// Switch HEAT
					if (val[14].Substring(1, 1) == "1")
					{
						tmpButtHeatIsOn = colorButtOn;
						tmpButtHeatIsOff = colorButtIdle;
						tmpButtHeatIsAuto = colorButtIdle;
					}
					else if (val[14].Substring(1, 1) == "0")
					{
						tmpButtHeatIsOn = colorButtIdle;
						tmpButtHeatIsOff = colorButtOff;
						tmpButtHeatIsAuto = colorButtIdle;
					}
					else if (val[14].Substring(1, 1) == "A")
					{
						tmpButtHeatIsOn = colorButtIdle;
						tmpButtHeatIsOff = colorButtIdle;
						tmpButtHeatIsAuto = colorButtAuto;
					}

					// Switch POOL_LIGHT
					if (val[14].Substring(2, 1) == "1")
					{
						// The lights have no auto mode, so only '1' and '0' are handled.
						tmpButtPoolLightIsOn = colorButtOn;
						tmpButtPoolLightIsOff = colorButtIdle;
					}
					else if (val[14].Substring(2, 1) == "0")
					{
						tmpButtPoolLightIsOn = colorButtIdle;
						tmpButtPoolLightIsOff = colorButtOff;
					}

					// Switch GRDN_LIGHT
					if (val[14].Substring(3, 1) == "1")
					{
						tmpButtGrdnLightIsOn = colorButtOn;
						tmpButtGrdnLightIsOff = colorButtIdle;
					}
					else if (val[14].Substring(3, 1) == "0")
					{
						tmpButtGrdnLightIsOn = colorButtIdle;
						tmpButtGrdnLightIsOff = colorButtOff;
					}

					// color for status

					// Status FLTR
					StatusFltr = val[15].Substring(0, 1) == "1"
									? colorButtOn
									: val[15].Substring(0, 1) == "0"
										? colorButtOff
										: colorButtIdle;

					// Status HEAT
					switch (val[15].Substring(1, 1))
					{
						// Only heating has extra states: 'F' shows blue, 'R' shows the run-out
						// colour, and any other character, including '0', shows off. The other
						// lamps show idle for anything but '1' or '0'.
						case "1":
							StatusHeat = colorButtOn;
							break;
						case "F":
							StatusHeat = colorButtRunFrozProtection;
							break;
						case "R":
							StatusHeat = colorButtRunOut;
							break;
						default:
							StatusHeat = colorButtOff;
							break;
					}

					// Status POOL
					StatusPool = val[15].Substring(2, 1) == "1"
									? colorButtOn
									: val[15].Substring(2, 1) == "0"
										? colorButtOff
										: colorButtIdle;

					// Status GRDN
					StatusGrdn = val[15].Substring(3, 1) == "1"
									? colorButtOn
									: val[15].Substring(3, 1) == "0"
										? colorButtOff
										: colorButtIdle;
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - ButtonsColorFromInfo");
			}
		}

		// set color for buttons, according to planned actions (SQL)
		async Task AsyncButtonsColorAccordingToPreparedActions()
		{
			// Runs only in hosting mode, after ButtonsColorFromInfo, so queued actions override
			// the modes the device reported. Pending rows (done = '0') come oldest first by id,
			// and each matching line overwrites its group's staged colours, so the newest pending
			// command per group wins. For example FLTR 1 followed by FLTR A leaves the auto-prep
			// colour. Nothing changes unless the reply contains "Status:OK".
			try
			{
				IXRAREX.Models.SQL_Interface.IsRunningInit();
				await IXRAREX.Models.SQL_Interface.async_SQL_Query("SELECT `request_action` FROM `fohb_actions` WHERE `done`= '0' ORDER BY `id` ASC");
				string myResultString = IXRAREX.Models.SQL_Interface.WaitForRespopnse();
				if (myResultString.IndexOf("Status:OK") >= 0)
				{
					string[] strRecords = myResultString.Split('\n');
					// Records start at line index 2, so a reply of two lines or fewer means there
					// are no pending actions.
					if (strRecords.Length > 2)
					{
						for (int i = 2; i < strRecords.Length; i++)
						{
							if (strRecords[i].IndexOf("SET MODE FLTR 0") >= 0)
							{
								tmpButtFltrIsOn = colorButtIdle;
								tmpButtFltrIsOff = colorButtOffPrep;
								tmpButtFltrIsAuto = colorButtIdle;
							}
							if (strRecords[i].IndexOf("SET MODE FLTR 1") >= 0)
							{
								tmpButtFltrIsOn = colorButtOnPrep;
								tmpButtFltrIsOff = colorButtIdle;
								tmpButtFltrIsAuto = colorButtIdle;
							}
							if (strRecords[i].IndexOf("SET MODE FLTR A") >= 0)
							{
								tmpButtFltrIsOn = colorButtIdle;
								tmpButtFltrIsOff = colorButtIdle;
								tmpButtFltrIsAuto = colorButtAutoPrep;
							}
							if (strRecords[i].IndexOf("SET MODE HEAT 0") >= 0)
							{
								tmpButtHeatIsOn = colorButtIdle;
								tmpButtHeatIsOff = colorButtOffPrep;
								tmpButtHeatIsAuto = colorButtIdle;
							}
							if (strRecords[i].IndexOf("SET MODE HEAT 1") >= 0)
							{
								tmpButtHeatIsOn = colorButtOnPrep;
								tmpButtHeatIsOff = colorButtIdle;
								tmpButtHeatIsAuto = colorButtIdle;
							}
							if (strRecords[i].IndexOf("SET MODE HEAT A") >= 0)
							{
								tmpButtHeatIsOn = colorButtIdle;
								tmpButtHeatIsOff = colorButtIdle;
								tmpButtHeatIsAuto = colorButtAutoPrep;
							}
							if (strRecords[i].IndexOf("SET MODE POOL 0") >= 0)
							{
								tmpButtPoolLightIsOn = colorButtIdle;
								tmpButtPoolLightIsOff = colorButtOffPrep;
							}
							if (strRecords[i].IndexOf("SET MODE POOL 1") >= 0)
							{
								tmpButtPoolLightIsOn = colorButtOnPrep;
								tmpButtPoolLightIsOff = colorButtIdle;
							}
							if (strRecords[i].IndexOf("SET MODE GRDN 0") >= 0)
							{
								tmpButtGrdnLightIsOn = colorButtIdle;
								tmpButtGrdnLightIsOff = colorButtOffPrep;
							}
							if (strRecords[i].IndexOf("SET MODE GRDN 1") >= 0)
							{
								tmpButtGrdnLightIsOn = colorButtOnPrep;
								tmpButtGrdnLightIsOff = colorButtIdle;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - AsyncButtonsColorAccordingToPreparedActions");
			}
		}

		// sending command and reciving info anser
		async Task AsyncReadDeviceConfig()
		{
			try
			{
				BottomLine = "COMMAND: GET INFO";
				switch (IXRAREX.Models.GlobalVariables.appConnStatus)
				{
					// Local mode parses backCommStatus, the text of the latest datagram stored by
					// UDP_Komunikace.UdpReceiveReply.
					case IXRAREX.Models.GlobalVariables.connStatus.LOCAL:
						// sending command and reciving answer in return
						await IXRAREX.Models.SendingCommands.SendCommand("GET INFO #", "");

						// set color for buttons from comm and info
						await ButtonsColorFromInfo(TCP_UDP.UDP_Komunikace.backCommStatus);
						break;
					case IXRAREX.Models.GlobalVariables.connStatus.HOSTING:
						IXRAREX.Models.SQL_Interface.IsRunningInit();
						// Hosting mode does not ask the device; it reads the info string stored in
						// fohb_config under the name 'GET INFO #'.
						await IXRAREX.Models.SQL_Interface.async_SQL_Query("SELECT `conf_ItemValue` FROM `fohb_config` WHERE  `conf_ItemName` = 'GET INFO #'");
						string myResultString = IXRAREX.Models.SQL_Interface.WaitForRespopnse();
						if (myResultString.IndexOf("Status:OK") >= 0)
						{
							await ButtonsColorFromInfo(IXRAREX.Common.CommonFunc.RecordFromSQLString(myResultString, 0));
							// color for buttons according to prepared actions
							await AsyncButtonsColorAccordingToPreparedActions();
						}
						break;
					case IXRAREX.Models.GlobalVariables.connStatus.NONE:
						// nothing to do
						break;
					default:
						// nothing to do
						break;
				}

				// for first time issue
				ButtFltrIsOn = tmpButtFltrIsOn;
				// Publishes the staged colours; SetProperty notifies only the ones that changed.
				// With NONE nothing new was staged, so earlier staged colours, or the
				// constructor's idle grey, are shown.
				ButtFltrIsOff = tmpButtFltrIsOff;
				ButtFltrIsAuto = tmpButtFltrIsAuto;
				ButtHeatIsOn = tmpButtHeatIsOn;
				ButtHeatIsOff = tmpButtHeatIsOff;
				ButtHeatIsAuto = tmpButtHeatIsAuto;
				ButtPoolLightIsOn = tmpButtPoolLightIsOn;
				ButtPoolLightIsOff = tmpButtPoolLightIsOff;
				ButtGrdnLightIsOn = tmpButtGrdnLightIsOn;
				ButtGrdnLightIsOff = tmpButtGrdnLightIsOff;

				IXRAREX.Models.GlobalVariables.appInitialized = true;

			}
			catch (Exception e)
			{
				Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - AsyncReadDeviceConfig on {DateTime.UtcNow}");
				// a failed read still lets the timer ticks check the link and read again
				IXRAREX.Models.GlobalVariables.appInitialized = true;
			}
		}

		/// <summary>
		/// Timer callback: only after the first read does it check the link and refresh; async
		/// void, so exceptions past this point are not observed by the caller. A tick that comes
		/// while the previous one still runs does nothing.
		/// </summary>
		private async void AsyncNastalCas(object state)
		{
			// Interlocked.Exchange stores 1 and returns the old value, so only a tick that finds 0
			// proceeds. While appInitialized is false, && skips the exchange and the flag stays 0.
			if (IXRAREX.Models.GlobalVariables.appInitialized && Interlocked.Exchange(ref timerTickRunning, 1) == 0)
			{
				Console.WriteLine("Aktivovala se procedura nastal cas");
				// IsConnected blocks this thread. It waits up to about 1.2 s for a send in
				// progress, and if that is exceeded it sets appConnStatus to NONE and returns
				// false. Otherwise it waits up to 6 s for a UDP reply. Hosting mode is probed the
				// same way.
				if (TCP_UDP.UDP_Komunikace.IsConnected())
				{
					// ALL OK - device still sent back info
					BottomLine = "OK ... jsme propojeni";
					await AsyncReadDeviceConfig();
				}
				else
				{
					// we loose connection to device, or it has been reseted, need new initialization
					BottomLine = "CHYBA Komunikace";
				}
				// Cleared only after the awaited read, so the next tick can run.
				timerTickRunning = 0;
			}
		}
	}
}
