/*
 * A Xamarin.Forms page that creates its view model, binds it, and passes the page's appearing and
 * disappearing events to it before calling the base handlers.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IXRAREX.ViewModels;
using IXRAREX.Models;

using System.Resources;

namespace IXRAREX.Views
{
[XamlCompilation(XamlCompilationOptions.Compile)]



public partial class App_SetHeater : ContentPage
{
    
    public App_SetHeaterViewModel vm;


    protected override void OnAppearing()
    {

        vm.HeaterOnAppearing();
        base.OnAppearing();

    }


    protected override void OnDisappearing()
    {
        
        vm.HeaterOnDisappearing();
        base.OnDisappearing();

    }


    public App_SetHeater()
    {

        vm = new App_SetHeaterViewModel();

        // The context is set before InitializeComponent, so bindings in the XAML resolve against
        // vm as they are built.
        BindingContext = vm;

        InitializeComponent();


    }

}}
