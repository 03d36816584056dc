using System;
using System.Diagnostics;
using System.Threading.Tasks;
using IXRAREX.Common;
using TCP_UDP;

namespace IXRAREX.Models
{
    /// <summary>
    /// Volba spojení s FOHB: LOCAL (síť modulu), HOSTING (databáze přes SQL interface), NONE.
    /// </summary>
    public static class Init
    {
        public static async Task AsyncCommInit()
        {
            // spojení z předchozího zobrazení stránky se nejdřív zavře
            UDP_Komunikace.CloseConnection();
            UDP_Komunikace.StartConnection();

            if (GlobalVariables.appConnStatus == GlobalVariables.connStatus.LOCAL)
            {
                try
                {
                    // kanál dotazů na IP a port z konfigurace
                    UDP_Komunikace.Init_UDP_Komunikace(CommonFunc.GetConfig("conf_FOHB_IP", "192.168.10.200"),
                        Convert.ToInt32(CommonFunc.GetConfig("conf_FOHB_Port", "6669")));
                }
                catch (Exception e)
                {
                    Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - AsyncCommInit");
                }
            }
            else
            {
                // žádná známá síť ... zkusíme databázi na hostingu
                if (await SQL_Interface.Async_SQL_GetQueryAnswer("SELECT `conf_ItemName` FROM `fohb_config` LIMIT 1"))
                {
                    GlobalVariables.appConnStatus = GlobalVariables.connStatus.HOSTING;
                }
            }
        }
    }
}
