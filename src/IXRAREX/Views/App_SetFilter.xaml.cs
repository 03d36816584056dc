/*
 * Shows a 24-row by 8-column grid of check boxes and keeps it in step with a comma-separated text
 * of 24 byte values, one per row, where bit j of a row's byte is the box in column j. Either
 * label's text change unpacks its text into the boxes. Any box change packs all boxes back into
 * zero-padded text, stores it in the view model's TextFsch99Modif and updates the time label.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IXRAREX.ViewModels;

namespace IXRAREX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App_SetFilter : ContentPage
    {
        public App_SetFilterViewModel vm;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            vm.FilterOnAppearing();
        }

        protected override void OnDisappearing()
        {
            // The view model is called before the base handler runs.
            vm.FilterOnDisappearing();
            base.OnDisappearing();
        }

        /// <summary>
        /// Indexed [row, bit]; filled by the constructor, which must run before either handler
        /// reads it.
        /// </summary>
        public CheckBox[,] arrayOfCB  = new CheckBox[24, 8];

        public App_SetFilter()
        {
            vm = new App_SetFilterViewModel();
            BindingContext = vm;
            InitializeComponent();

            // Each row i sits in grid row i + 2, with its number in column 0 and bit j in column j
            // + 1.
            for (int i = 0; i < 24; i++)
            {
                Label Label = new Label() { Text = i.ToString(), FontAttributes = FontAttributes.Bold , HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
                CheckButtonGrid.Children.Add(Label, 0, i + 2);

                for (int j = 0; j < 8; j++)
                {
                    arrayOfCB[i, j] = new CheckBox() { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
                    arrayOfCB[i, j].CheckedChanged += CheckBoxChanged;
                    CheckButtonGrid.Children.Add(arrayOfCB[i, j], j + 1, i + 2);
                }
            }

        }

        void CheckBoxLabel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (CheckBoxLabel.Text != null)
            {
                Console.WriteLine("\nLABEL Changed Event Fired");
                string[] TextArr = CheckBoxLabel.Text.Split(new Char[] { ',', ';' });

                // Fewer than 24 fields leaves the boxes unchanged; fields past the 24th are
                // ignored.
                if (TextArr.Length > 23)
                {
                    for (int i = 0; i < 24; i++)
                    {
                        // Convert.ToByte throws on text that is not a number from 0 to 255; for
                        // example, 5 sets the boxes in columns 0 and 2.
                        byte B = Convert.ToByte(TextArr[i]);
                        for (int j = 0; j < 8; j++)
                        {
                            bool State = ((B & Convert.ToByte(Math.Pow(2, j))) > 0);
                            // A box whose state changes raises CheckBoxChanged, which rewrites the
                            // stored text.
                            arrayOfCB[i, j].IsChecked = State;
                        }
                    }
                }
            }
        }

        public void CheckBoxChanged(object sender, CheckedChangedEventArgs e)
        {
            string sNew = null;
            string S;
            byte B;
            int n = 0;

            Console.WriteLine("\nCheckBoxChanged Event Fired");

            for (int i = 0; i < 24; i++)
            {
                B = 0;
                for (int j = 0; j < 8; j++)
                {
                    if (arrayOfCB[i, j].IsChecked)
                    {
                        // Adds 2^j for each checked bit, so the total per row stays within 0 to
                        // 255.
                        B += Convert.ToByte(Math.Pow(2, j));
                        n++;
                    }
                }
                S = B.ToString();
                // Pads to three digits, so 5 becomes "005" and 42 becomes "042".
                switch (S.Length)
                {
                    case 1: S = "00" + S; break;
                    case 2: S = "0" + S; break;
                }
                sNew += S;
                sNew += (i != 23) ? "," : "";
            }

            vm.TextFsch99Modif = sNew;
            // Each checked box counts as 7.5 minutes, so 13 boxes give 1 hod 37.5 min.
            FilterTimeLabel.Text = string.Format("ČASOVÝ PLÁN FILTRACE:\n {0}hod {1}min", n/8, (n%8)*7.5);
        }

        void UpdateByModif(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (CheckBoxLabelModif.Text != null)
            {
                Console.WriteLine("\nLABEL Changed Event Fired");
                // Works like CheckBoxLabel_PropertyChanged but reads CheckBoxLabelModif.
                string[] TextArr = CheckBoxLabelModif.Text.Split(new Char[] { ',', ';' });

                if (TextArr.Length > 23)
                {
                    for (int i = 0; i < 24; i++)
                    {
                        byte B = Convert.ToByte(TextArr[i]);
                        for (int j = 0; j < 8; j++)
                        {
                            bool State = ((B & Convert.ToByte(Math.Pow(2, j))) > 0);
                            arrayOfCB[i, j].IsChecked = State;
                        }
                    }
                }
            }
        }
    }
}
