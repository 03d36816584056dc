/*
 * Main page that builds its view model, makes it the binding context, and starts the view model's
 * timer whenever the page appears and stops it whenever the page disappears.
 */
using Syncfusion.SfChart.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IXRAREX;
using IXRAREX.ViewModels;

namespace IXRAREX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App_MainPage : ContentPage
    {
        public App_MainPageViewModel vm;

        // prvky stránky, které přiřazuje InitializeComponent (App_MainPage.Layout.cs)
        Label DateTime;
        Button FLTRisON;
        Button FLTRisOFF;
        Button FLTRisAUTO;
        Button HEATisON;
        Button HEATisOFF;
        Button HEATisAUTO;
        Button POOL_LightisON;
        Button POOL_LightisOFF;
        Button GRDN_LightisON;
        Button GRDN_LightisOFF;
        Label lbl_FOHB_Info;

        public App_MainPage()
        {
            vm = new App_MainPageViewModel();
            // Set before InitializeComponent, so the layout's bindings resolve against the view
            // model as soon as they are created.
            BindingContext = vm;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Called after the base handler, so the timer runs only while the page is visible.
            vm.TimerOnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Stopped before the base handler, the reverse of the order in OnAppearing.
            vm.TimerOnDisappearing();
            base.OnDisappearing();
        }
    } // end class
} //end namespace
