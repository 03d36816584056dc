/*
 * Builds the app's Shell, registers a fixed set of page routes for name-based navigation, and
 * exposes a command that ends the process. The constructor runs InitializeComponent, then
 * RegisterRoutes, then sets the shell as its own binding context so its XAML can bind to
 * CancelCommand and Routes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

using IXRAREX.Views;
using IXRAREX.ViewModels;



namespace IXRAREX
{
 
    ///<summary>
    ///SHELL
    ///</summary>
    public partial class App_Shell : Xamarin.Forms.Shell
    {
        // Dictionary routes pro žádost - pozdější navigation
        private Dictionary<string, Type> routes = new Dictionary<string, Type>();
        /// <summary>
        /// Returns the same dictionary instance, not a copy.
        /// </summary>
        public Dictionary<string, Type> Routes { get => routes; }

        public ICommand CancelCommand
        {
            get
            {
                // Each read creates a new Command around cmdCancel.
                return new Command(cmdCancel);
            }
        }
      
        public App_Shell()
        {
            System.Console.WriteLine("Před inicializací App Shell");
            InitializeComponent();
            System.Console.WriteLine("Po inicializaci App Shell");
            RegisterRoutes();

            // Self-binding lets XAML bindings resolve properties declared on this class.
            BindingContext = this;
        }

        // COMMANDS
        #region "COMMAND - to close this program"
        void cmdCancel()
        {
            // Exits the process immediately with exit code 0.
            Environment.Exit(0);
        }
        #endregion
        //--------------------------------------------------------------- 
        #region "RIGISTRATION all ViewPages to navigation"
        void RegisterRoutes()
        {
            
            // Dictionary.Add throws on a duplicate key, so each route name must be unique.
            routes.Add("about", typeof(App_About));
            routes.Add("mainpage", typeof(App_MainPage));
            routes.Add("setfilter", typeof(App_SetFilter));
            routes.Add("setheater", typeof(App_SetHeater));
            routes.Add("graphs", typeof(App_Graphs));
            routes.Add("appconfig", typeof(App_Config));
            routes.Add("saveloadconf", typeof(App_SaveLoadConfig));
            routes.Add("colorPicker", typeof(App_ColorPicker));

            foreach (KeyValuePair<string, Type> item in routes)
            {
                // Lets Shell navigation build a page from its name; "graphs" yields an App_Graphs.
                Routing.RegisterRoute(item.Key, item.Value);
            }
        }
        #endregion

        void Shell_Navigating(object sender, ShellNavigatingEventArgs e)
        {
           
        }
    }
   
}
