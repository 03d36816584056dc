/*
 * Registers the Syncfusion license, loads the application's XAML, copies the localized version
 * text into GlobalVariables.appName and shows App_Shell as the main page; the lifecycle handlers
 * are empty.
 */
using IXRAREX.Models;
using IXRAREX.Properties;
using IXRAREX.Views;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXRAREX
{
    public partial class App : Application
    {

        public static string BaseImageUrl { get; } = "https://cdn.syncfusion.com/essential-ui-kit-for-xamarin.forms/common/uikitimages/";
        public App()
        {
            // Runs before InitializeComponent and before any page is built.
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");

            InitializeComponent();
            /// Pročítá se z properites na základě překladu text verze aplikace
            GlobalVariables.appName = FOHB_Resources.App_Version;

            MainPage = new App_Shell();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

    }
}
