using Syncfusion.SfChart.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IXRAREX;
using IXRAREX.Classes;
using IXRAREX.ViewModels;

namespace IXRAREX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App_MainPage : ContentPage
    {
    } // end class
} //end namespace
