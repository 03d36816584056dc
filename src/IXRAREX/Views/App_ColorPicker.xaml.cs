/*
 * Modal page for choosing a color with three RGB sliders: it starts from
 * GlobalVariables.appColorPicker, previews each change in the ColorTest swatch, and on OK writes
 * the swatch color back and sets colorOkPressed.
 */
using IXRAREX.Models;
using Syncfusion.SfChart.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXRAREX.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App_ColorPicker : ContentPage {
        public App_ColorPicker() {
            InitializeComponent();
			
			Color barva = GlobalVariables.appColorPicker;
			SliderRed.Value = barva.R;
			SliderGreen.Value = barva.G;
			SliderBlue.Value = barva.B;
			
			// Cleared on open so that only an OK press leaves it true.
			GlobalVariables.colorOkPressed = false;
		}

		private void Slider_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			System.Console.WriteLine("\nred={0}, green={1}, blue={2}", SliderRed.Value, SliderGreen.Value, SliderBlue.Value);
			// Color.R, G and B are doubles from 0 to 1, the same scale this FromRgb overload
			// takes.
			ColorTest.BackgroundColor = Color.FromRgb(SliderRed.Value, SliderGreen.Value, SliderBlue.Value);
		}

		private void ButtonOK_Clicked(object sender, EventArgs e) {
			GlobalVariables.appColorPicker = ColorTest.BackgroundColor;
			GlobalVariables.colorOkPressed = true;
			Shell.Current.Navigation.PopModalAsync();
		}

		private void ContentPage_Disappearing(object sender, EventArgs e) {
			// Runs whichever button closes the page, since both OK and Cancel pop it.
			GlobalVariables.colorPickerIsActive = false;
		}

		private void ButtonCancel_Clicked(object sender, EventArgs e) {
			GlobalVariables.colorOkPressed = false;
			Shell.Current.Navigation.PopModalAsync();
		}
	}
}
