/*
 * A Xamarin.Forms page that loads eight connection and refresh settings into named entry fields,
 * passing CommonFunc.GetConfig a fallback value for each key. On save it checks the IP and port
 * text and, only if both pass, writes all eight fields back through CommonFunc.SetConfig.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IXRAREX.Common;

namespace IXRAREX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App_Config : ContentPage
    {
        public App_Config()
        {
            // InitializeComponent creates the named controls from the XAML, so it must run before
            // the assignments below use them.
            InitializeComponent();
            conf_FOHB_IP.Text                   = CommonFunc.GetConfig("conf_FOHB_IP", "192.168.10.200");
            conf_FOHB_Port.Text                 = CommonFunc.GetConfig("conf_FOHB_Port", "6669");
            conf_FOHB_SQL_Host.Text             = CommonFunc.GetConfig("conf_FOHB_SQL_Host", "host name");
            conf_FOHB_SQL_UserName.Text         = CommonFunc.GetConfig("conf_FOHB_SQL_UserName", "user name");
            conf_FOHB_SQL_Pass.Text             = CommonFunc.GetConfig("conf_FOHB_SQL_Pass", "");
            conf_FOHB_SQL_Database.Text         = CommonFunc.GetConfig("conf_FOHB_SQL_Database", "database");
            conf_FOHB_SQL_InterfaceWebPage.Text = CommonFunc.GetConfig("conf_FOHB_SQL_InterfaceWebPage", "http://sqlhost.example/sql/sql_interface.php");
            conf_FOHB_MainPage_Refresh.Text     = CommonFunc.GetConfig("conf_FOHB_MainPage_Refresh", "10");
        }
        void SaveClicked(object sender, EventArgs e)
        {
            bool ipIsOk = CommonFunc.CheckNumberInString(conf_FOHB_IP.Text, new char[] { '.' });
            // Besides the shared check, the port must be a number up to 65535.
            bool portIsOk = CommonFunc.CheckNumberInString(conf_FOHB_Port.Text, new char[] { '0' }) && (conf_FOHB_Port.Text.Length < 6) && (Convert.ToInt32(conf_FOHB_Port.Text) < 65536);
            // The && chain short-circuits, so Convert.ToInt32 runs only after the length check:
            // "123456" stops at Length < 6, while "70000" is converted and then rejected by <
            // 65536.
            if (ipIsOk && portIsOk)
            {
                // Saving is all-or-nothing: a bad IP or port leaves every stored value unchanged,
                // including the SQL and refresh fields, which are saved as typed.
                CommonFunc.SetConfig("conf_FOHB_IP", conf_FOHB_IP.Text);
                CommonFunc.SetConfig("conf_FOHB_Port", conf_FOHB_Port.Text);
                CommonFunc.SetConfig("conf_FOHB_SQL_Host", conf_FOHB_SQL_Host.Text);
                CommonFunc.SetConfig("conf_FOHB_SQL_UserName", conf_FOHB_SQL_UserName.Text);
                CommonFunc.SetConfig("conf_FOHB_SQL_Pass", conf_FOHB_SQL_Pass.Text);
                CommonFunc.SetConfig("conf_FOHB_SQL_Database", conf_FOHB_SQL_Database.Text);
                CommonFunc.SetConfig("conf_FOHB_SQL_InterfaceWebPage", conf_FOHB_SQL_InterfaceWebPage.Text);
                CommonFunc.SetConfig("conf_FOHB_MainPage_Refresh", conf_FOHB_MainPage_Refresh.Text);
                DisplayAlert("ULOŽENO", "Požadovaná konfigurace byla uložena.", "ROZUMÍM");
            }
            else
            {
                // Each check gets its own alert, so both messages appear when both fail.
                if (!ipIsOk) { DisplayAlert("CHYBA", "Špatný formát IP Adresy.", "ROZUMÍM"); }
                if (!portIsOk) { DisplayAlert("CHYBA", "Špatný formát čísla portu.", "ROZUMÍM"); }
            }
        }
    }
}
