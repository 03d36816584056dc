/*
 * Colours six chart lines and their matching buttons from stored hex settings, with fixed
 * defaults, and lets the user recolour each line through a modal colour picker page. The exchange
 * with the picker runs through shared GlobalVariables: appColorPicker is seeded with the button's
 * colour and read back afterwards, colorPickerIsActive is polled until false, and colorOkPressed
 * decides whether the picked colour is applied and saved under that line's key.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IXRAREX.ViewModels;
using IXRAREX.Common;
using IXRAREX.Models;

namespace IXRAREX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App_Graphs : TabbedPage
    {
        /// <summary>
        /// InitializeComponent must run first, because the buttons and chart lines assigned below
        /// are only created there.
        /// </summary>
        public App_Graphs()
        {
            InitializeComponent();

            //nastaveni barev
            ButtLine1.BackgroundColor = Color.FromHex(CommonFunc.GetConfig("Line1Color", "#FF0000"));
            // Each chart line copies its button's colour, so button and line start equal; with no
            // saved Line1Color both get #FF0000.
            ChartLine_TempOutside.Color = ButtLine1.BackgroundColor;
            ButtLine2.BackgroundColor = Color.FromHex(CommonFunc.GetConfig("Line2Color", "#008500"));
            ChartLine_TempWater.Color = ButtLine2.BackgroundColor;
            ButtLine3.BackgroundColor = Color.FromHex(CommonFunc.GetConfig("Line3Color", "#0000FF"));
            ChartLine_TempAir.Color = ButtLine3.BackgroundColor;
            ButtLine4.BackgroundColor = Color.FromHex(CommonFunc.GetConfig("Line4Color", "#73269B"));
            ChartLine_TempHtrIn.Color = ButtLine4.BackgroundColor;
            ButtLine5.BackgroundColor = Color.FromHex(CommonFunc.GetConfig("Line5Color", "#FF8031"));
            ChartLine_TempHtrOut.Color = ButtLine5.BackgroundColor;
            ButtLine6.BackgroundColor = Color.FromHex(CommonFunc.GetConfig("Line6Color", "#03AFFF"));
            ChartLine_TempChip.Color = ButtLine6.BackgroundColor;
        }

        /// <summary>
        /// The six handlers differ only in the button, chart line and config key they use; each
        /// awaits the picker closing before reading the result.
        /// </summary>
        private async void ButtLine1_Clicked(object sender, EventArgs e)
        {
            await AsyncButtLineX_Clicked(ButtLine1.BackgroundColor);
            // When colorOkPressed is false, the button, line and stored setting keep their old
            // colour.
            if (GlobalVariables.colorOkPressed == true)
            {
                ButtLine1.BackgroundColor = GlobalVariables.appColorPicker;
                ChartLine_TempOutside.Color = GlobalVariables.appColorPicker;
                Console.WriteLine(ButtLine1.BackgroundColor.ToHex());
                // Saved under the same key the constructor reads, so the choice is restored the
                // next time the page is built.
                CommonFunc.SetConfig("Line1Color", ButtLine1.BackgroundColor.ToHex());
            }
        }

        private async void ButtLine2_Clicked(object sender, EventArgs e)
        {
            await AsyncButtLineX_Clicked(ButtLine2.BackgroundColor);
            if (GlobalVariables.colorOkPressed == true)
            {
                ButtLine2.BackgroundColor = GlobalVariables.appColorPicker;
                ChartLine_TempWater.Color = GlobalVariables.appColorPicker;
                Console.WriteLine(ButtLine2.BackgroundColor.ToHex());
                CommonFunc.SetConfig("Line2Color", ButtLine2.BackgroundColor.ToHex());
            }
        }

        private async void ButtLine3_Clicked(object sender, EventArgs e)
        {
            await AsyncButtLineX_Clicked(ButtLine3.BackgroundColor);
            if (GlobalVariables.colorOkPressed == true)
            {
                ButtLine3.BackgroundColor = GlobalVariables.appColorPicker;
                ChartLine_TempAir.Color = GlobalVariables.appColorPicker;
                Console.WriteLine(ButtLine3.BackgroundColor.ToHex());
                CommonFunc.SetConfig("Line3Color", ButtLine3.BackgroundColor.ToHex());
            }
        }

        private async void ButtLine4_Clicked(object sender, EventArgs e)
        {
            await AsyncButtLineX_Clicked(ButtLine4.BackgroundColor);
            if (GlobalVariables.colorOkPressed == true)
            {
                ButtLine4.BackgroundColor = GlobalVariables.appColorPicker;
                ChartLine_TempHtrIn.Color = GlobalVariables.appColorPicker;
                Console.WriteLine(ButtLine4.BackgroundColor.ToHex());
                CommonFunc.SetConfig("Line4Color", ButtLine4.BackgroundColor.ToHex());
            }
        }

        private async void ButtLine5_Clicked(object sender, EventArgs e)
        {
            await AsyncButtLineX_Clicked(ButtLine5.BackgroundColor);
            if (GlobalVariables.colorOkPressed == true)
            {
                ButtLine5.BackgroundColor = GlobalVariables.appColorPicker;
                ChartLine_TempHtrOut.Color = GlobalVariables.appColorPicker;
                Console.WriteLine(ButtLine5.BackgroundColor.ToHex());
                CommonFunc.SetConfig("Line5Color", ButtLine5.BackgroundColor.ToHex());
            }
        }

        private async void ButtLine6_Clicked(object sender, EventArgs e)
        {
            await AsyncButtLineX_Clicked(ButtLine6.BackgroundColor);
            if (GlobalVariables.colorOkPressed == true)
            {
                ButtLine6.BackgroundColor = GlobalVariables.appColorPicker;
                ChartLine_TempChip.Color = GlobalVariables.appColorPicker;
                Console.WriteLine(ButtLine6.BackgroundColor.ToHex());
                CommonFunc.SetConfig("Line6Color", ButtLine6.BackgroundColor.ToHex());
            }
        }

        /// <summary>
        /// Completes only once the picker is no longer active, which lets the caller read the
        /// picked colour right after the await.
        /// </summary>
        async Task AsyncButtLineX_Clicked(Color butColor)
        {
            await SetColor(butColor);

            // Set before the push so the loop below cannot see a stale false left by an earlier
            // picker and return at once.
            GlobalVariables.colorPickerIsActive = true;
            await Shell.Current.Navigation.PushModalAsync(new App_ColorPicker());
            // Checks every 10 ms; nothing in this class clears the flag, so the loop ends only
            // when other code sets it false.
            while (GlobalVariables.colorPickerIsActive == true)
            {
                await Task.Delay(10);
            }
        }

        async Task SetColor(Color myColor)
        {
            // Seeds the shared colour so the picker can start from the button's current value.
            GlobalVariables.appColorPicker = myColor;
            await Task.Delay(10);
        }

    }
}
