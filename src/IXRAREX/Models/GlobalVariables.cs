using System.Net.Sockets;

namespace IXRAREX.Models
{
    /// <summary>
    /// App-wide static state shared by pages, timer callbacks and the communication code without
    /// locking.
    /// </summary>
    class GlobalVariables
    {
        //inicializace
        public static bool appInitialized = false;
        /// <summary>
        /// Set true by the main page constructor.
        /// </summary>
        public static bool appNeedWaitFor = false;
        // text verze aplikace (z FOHB_Resources)
        public static string appName = "";

        // stranka, ktera otevrela ulozeni/obnoveni konfigurace
        public static confPage appConfPage = confPage.NONE;

        public enum confPage
        {
            NONE = 0,
            FILTER = 1,
            HEATING = 2
        }

        // vyber barvy (App_ColorPicker)
        public static System.Drawing.Color appColorPicker = System.Drawing.Color.White;
        public static bool colorOkPressed = false;
        public static bool colorPickerIsActive = false;

        // comm
        public static connStatus appConnStatus = connStatus.NONE;

        /// <summary>
        /// Values are chosen during StartConnection; NONE is also set when a busy channel times
        /// out.
        /// </summary>
        public enum connStatus
        {
            NONE = 0,
            LOCAL = 1,
            HOSTING = 2
        }

        #region application saved variables
        // FOHB values ... common for all pages
        public static string appDateTime = "---";
        #endregion

        #region data values for info screen
        /// <summary>
        /// Stays 0 until the first info record is parsed, so the page shows "0.0 °C" before any
        /// data arrives.
        /// </summary>
        public static float appTempPoolWater = 0;     // aktualni teplota pool_in ... CODE: pool_in
        public static float appTempPoolAir = 0;       // aktualni teplota ext_in ... CODE: ext_in
        public static float appTempHeatIn = 0;        // aktualni teplota heat_in ... CODE: heat_in
        public static float appTempHeatOut = 0;       // aktualni teplota heat_out ... CODE:heat_out
        public static float appTempOutside = 0;       // aktualni teplota venku ... CODE: out_in
        public static float appTempChip = 0;          // aktualni teplota modulu ... CODE: chip_t
        #endregion

    }
}
