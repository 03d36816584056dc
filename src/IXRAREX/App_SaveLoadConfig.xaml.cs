/*
 * Page code that lets a user pick a configuration name: an empty name disables Save, Load and
 * Delete, a name matching a listed item enables all three, any other name enables only Save, and
 * tapping a list cell copies its text into the name box.
 */
using System;
using Xamarin.Forms;

using IXRAREX.ViewModels;

namespace IXRAREX
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class App_SaveLoadConfig : ContentPage
    {
        public App_SaveLoadConfig()
        {
            InitializeComponent();


            BindingContext = new App_SaveLoadConfigViewModel();
        }

        private void ConfName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (confName.Text.Length == 0)
            {
                butDelete.IsEnabled = false;
                butLoad.IsEnabled = false;
                butSave.IsEnabled = false;
                return;
            }

            bool strNalezen = false;

            // Compares the name with each ListItem's ItemName using exact, case-sensitive string
            // equality, so "Alpha" does not match "alpha".
            foreach (ListItem li in confListView.ItemsSource)
            {
                if (confName.Text == li.ItemName)
                {
                    strNalezen = true;
                }
            }

            if (strNalezen == true)
            {
                butDelete.IsEnabled = true;
                butLoad.IsEnabled = true;
                butSave.IsEnabled = true;
            }
            else
            {
                // A new name has nothing to load or delete yet, but it can still be saved.
                butDelete.IsEnabled = false;
                butLoad.IsEnabled = false;
                butSave.IsEnabled = true;
            }
        }

        private void TextCell_Tapped(object sender, EventArgs e)
        {
            TextCell textCell = (TextCell)sender;

            confName.Text = textCell.Text;
        }
    }
}
