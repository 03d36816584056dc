/*
 * Shows the about page: after building its XAML controls, it reads a text file embedded in the
 * assembly into the AboutText label, and on failure it shows an alert with the error message and
 * rethrows.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reflection;

using IXRAREX.Properties;

namespace IXRAREX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App_About : ContentPage
    {
        #region konstruktory
        public App_About()
        {
            InitializeComponent();

            // nacteni souboru s textem
            var _assembly = typeof(App_About).GetTypeInfo().Assembly;
            // A wrong resource name gives a null stream, which makes the StreamReader constructor
            // throw inside the try.
            Stream _stream = _assembly.GetManifestResourceStream("IXRAREX.Views.App_About.txt");
            try
            {
                using (var reader = new System.IO.StreamReader(_stream))
                {
                    AboutText.Text = reader.ReadToEnd();

                }
            }
            catch (Exception e)
            {
                DisplayAlert("CHYBA", e.Message, "OK");
                throw;
            }
                
        }
        #endregion

    }
}
