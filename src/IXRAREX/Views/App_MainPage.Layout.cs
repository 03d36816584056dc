namespace IXRAREX.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class App_MainPage : ContentPage {

        private void InitializeComponent() {
            Color captionBackground = Color.FromRgb(243, 243, 243);

            var mainStackLayout = new StackLayout();
            var scrollView = new ScrollView();
            var contentLayout = new StackLayout();

            var dateCaption = new Label();
            var dateValue = new Label();
            var spacer1 = new Label();
            var poolCaptionLayout = new StackLayout();
            var poolCaption = new Label();

            var poolFrame = new Frame();
            var poolGrid = new Grid();
            var waterCaption = new Label();
            var waterValue = new Label();
            var poolAirCaption = new Label();
            var poolAirValue = new Label();

            var spacer2 = new Label();
            var outsideCaption = new Label();
            var outsideFrame = new Frame();
            var outsideGrid = new Grid();
            var outsideAirCaption = new Label();
            var heaterInCaption = new Label();
            var heaterOutCaption = new Label();
            var chipCaption = new Label();
            var outsideAirValue = new Label();
            var heaterInValue = new Label();
            var heaterOutValue = new Label();
            var chipValue = new Label();

            var separatorTop = new BoxView();
            var statusCaption = new Label();
            var statusFrame = new Frame();
            var statusGrid = new Grid();
            var filterTitle = new Label();
            var filterLed = new BoxView();
            var filterLine = new BoxView();
            var heatTitle = new Label();
            var heatLed = new BoxView();
            var heatLine = new BoxView();
            var poolLightTitle = new Label();
            var poolLightLed = new BoxView();
            var poolLightLine = new BoxView();
            var houseLightTitle = new Label();
            var houseLightLed = new BoxView();
            var fltrIsOn = new Button();
            var fltrIsOff = new Button();
            var fltrIsAuto = new Button();
            var heatIsOn = new Button();
            var heatIsOff = new Button();
            var heatIsAuto = new Button();
            var poolLightIsOn = new Button();
            var poolLightIsOff = new Button();
            var grdnLightIsOn = new Button();
            var grdnLightIsOff = new Button();
            var separatorBottom = new BoxView();
            var infoLabel = new Label();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            void RegisterName(string name, Element element) {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null) {
                    element.StyleId = name;
                }
            }
            RegisterName("DateTime", dateValue);
            RegisterName("FLTRisON", fltrIsOn);
            RegisterName("FLTRisOFF", fltrIsOff);
            RegisterName("FLTRisAUTO", fltrIsAuto);
            RegisterName("HEATisON", heatIsOn);
            RegisterName("HEATisOFF", heatIsOff);
            RegisterName("HEATisAUTO", heatIsAuto);
            RegisterName("POOL_LightisON", poolLightIsOn);
            RegisterName("POOL_LightisOFF", poolLightIsOff);
            RegisterName("GRDN_LightisON", grdnLightIsOn);
            RegisterName("GRDN_LightisOFF", grdnLightIsOff);
            RegisterName("lbl_FOHB_Info", infoLabel);

            this.DateTime = dateValue;
            this.FLTRisON = fltrIsOn;
            this.FLTRisOFF = fltrIsOff;
            this.FLTRisAUTO = fltrIsAuto;
            this.HEATisON = heatIsOn;
            this.HEATisOFF = heatIsOff;
            this.HEATisAUTO = heatIsAuto;
            this.POOL_LightisON = poolLightIsOn;
            this.POOL_LightisOFF = poolLightIsOff;
            this.GRDN_LightisON = grdnLightIsOn;
            this.GRDN_LightisOFF = grdnLightIsOff;
            this.lbl_FOHB_Info = infoLabel;

            this.SetBinding(Page.TitleProperty, "Title");
            NavigationPage.SetHasNavigationBar(this, true);

            mainStackLayout.Margin = new Thickness(10);
            mainStackLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            // Time of measurement
            dateCaption.Text = "Datum a čas měření:";
            dateCaption.FontSize = Device.GetNamedSize(NamedSize.Small, dateCaption);
            dateCaption.BackgroundColor = captionBackground;
            contentLayout.Children.Add(dateCaption);

            dateValue.FontAttributes = FontAttributes.Bold;
            dateValue.SetBinding(Label.TextProperty, "TextDateTime");
            dateValue.FontSize = Device.GetNamedSize(NamedSize.Large, dateValue);
            contentLayout.Children.Add(dateValue);

            spacer1.Text = "";
            spacer1.FontSize = Device.GetNamedSize(NamedSize.Micro, spacer1);
            contentLayout.Children.Add(spacer1);

            // Pool temperatures
            poolCaption.Text = "Teploty v bazénu:";
            poolCaption.FontSize = Device.GetNamedSize(NamedSize.Small, poolCaption);
            poolCaption.BackgroundColor = captionBackground;
            poolCaptionLayout.Children.Add(poolCaption);
            contentLayout.Children.Add(poolCaptionLayout);

            poolFrame.BackgroundColor = Color.Black;
            poolFrame.VerticalOptions = LayoutOptions.Center;
            poolFrame.HorizontalOptions = LayoutOptions.Fill;
            poolFrame.Padding = new Thickness(2);

            poolGrid.BackgroundColor = Color.FromRgb(175, 233, 249);
            poolGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            poolGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            poolGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            poolGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Grid.SetRow(waterCaption, 0);
            Grid.SetColumn(waterCaption, 0);
            waterCaption.Text = "Voda:  ";
            waterCaption.HorizontalOptions = LayoutOptions.End;
            waterCaption.VerticalTextAlignment = TextAlignment.Center;
            poolGrid.Children.Add(waterCaption);

            Grid.SetRow(waterValue, 0);
            Grid.SetColumn(waterValue, 1);
            waterValue.SetBinding(Label.TextProperty, "TextPoolWaterTemperature");
            waterValue.HorizontalOptions = LayoutOptions.Start;
            waterValue.FontSize = Device.GetNamedSize(NamedSize.Large, waterValue);
            waterValue.FontAttributes = FontAttributes.Bold;
            poolGrid.Children.Add(waterValue);

            Grid.SetRow(poolAirCaption, 1);
            Grid.SetColumn(poolAirCaption, 0);
            poolAirCaption.Text = "Vzduch:  ";
            poolAirCaption.HorizontalOptions = LayoutOptions.End;
            poolAirCaption.VerticalTextAlignment = TextAlignment.Center;
            poolGrid.Children.Add(poolAirCaption);

            Grid.SetRow(poolAirValue, 1);
            Grid.SetColumn(poolAirValue, 1);
            poolAirValue.SetBinding(Label.TextProperty, "TextPoolAirTemperature");
            poolAirValue.HorizontalOptions = LayoutOptions.Start;
            poolAirValue.FontSize = Device.GetNamedSize(NamedSize.Large, poolAirValue);
            poolAirValue.FontAttributes = FontAttributes.Bold;
            poolGrid.Children.Add(poolAirValue);

            poolFrame.Content = poolGrid;
            contentLayout.Children.Add(poolFrame);

            // Outside temperatures
            spacer2.Text = "";
            spacer2.FontSize = Device.GetNamedSize(NamedSize.Micro, spacer2);
            contentLayout.Children.Add(spacer2);

            outsideCaption.Text = "Teploty venkovní:";
            outsideCaption.FontSize = Device.GetNamedSize(NamedSize.Small, outsideCaption);
            outsideCaption.BackgroundColor = captionBackground;
            contentLayout.Children.Add(outsideCaption);

            outsideFrame.BackgroundColor = Color.Black;
            outsideFrame.VerticalOptions = LayoutOptions.Center;
            outsideFrame.HorizontalOptions = LayoutOptions.Fill;
            outsideFrame.Padding = new Thickness(2);

            outsideGrid.BackgroundColor = Color.FromRgb(249, 255, 114);
            outsideGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            outsideGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            outsideGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            outsideGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            outsideGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            void AddCaption(Label label, int row, string text) {
                Grid.SetRow(label, row);
                Grid.SetColumn(label, 0);
                label.Text = text;
                label.HorizontalOptions = LayoutOptions.End;
                label.VerticalTextAlignment = TextAlignment.Center;
                outsideGrid.Children.Add(label);
            }
            AddCaption(outsideAirCaption, 0, "Vzduch: ");
            AddCaption(heaterInCaption, 1, "Ohřev(In): ");
            AddCaption(heaterOutCaption, 2, "Ohřev(Out): ");
            AddCaption(chipCaption, 3, "Chip(ESP32): ");

            void AddValue(Label label, int row, string path) {
                Grid.SetRow(label, row);
                Grid.SetColumn(label, 1);
                label.SetBinding(Label.TextProperty, path);
                label.HorizontalOptions = LayoutOptions.Start;
                label.FontSize = Device.GetNamedSize(NamedSize.Large, label);
                label.FontAttributes = FontAttributes.Bold;
                outsideGrid.Children.Add(label);
            }
            AddValue(outsideAirValue, 0, "TextOutsideTemperature");
            AddValue(heaterInValue, 1, "TextHeaterInTemperature");
            AddValue(heaterOutValue, 2, "TextHeaterOutTemperature");
            AddValue(chipValue, 3, "TextModuleChipTemperature");

            outsideFrame.Content = outsideGrid;
            contentLayout.Children.Add(outsideFrame);

            separatorTop.Color = Color.Gray;
            separatorTop.HeightRequest = 10d;
            separatorTop.Margin = new Thickness(20);
            contentLayout.Children.Add(separatorTop);

            // Module status and settings
            statusCaption.Text = "Aktuální stav a nastavení modulů:";
            statusCaption.FontSize = Device.GetNamedSize(NamedSize.Small, statusCaption);
            statusCaption.BackgroundColor = captionBackground;
            contentLayout.Children.Add(statusCaption);

            statusFrame.BackgroundColor = Color.Black;
            statusFrame.VerticalOptions = LayoutOptions.Center;
            statusFrame.HorizontalOptions = LayoutOptions.Fill;
            statusFrame.Padding = new Thickness(2);

            statusGrid.BackgroundColor = Color.White;
            statusGrid.Padding = new Thickness(5);
            for (int i = 0; i < 11; i++) {
                statusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            for (int i = 0; i < 4; i++) {
                statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }

            void AddTitle(Label label, int row, string text) {
                Grid.SetRow(label, row);
                Grid.SetColumn(label, 0);
                label.Text = text;
                label.HorizontalOptions = LayoutOptions.Center;
                label.VerticalOptions = LayoutOptions.Center;
                statusGrid.Children.Add(label);
            }

            void AddLed(BoxView led, int row, string path) {
                Grid.SetRow(led, row);
                Grid.SetColumn(led, 0);
                led.CornerRadius = new CornerRadius(90);
                led.SetBinding(VisualElement.BackgroundColorProperty, path);
                led.Margin = new Thickness(2);
                led.HeightRequest = 15d;
                statusGrid.Children.Add(led);
            }

            void AddLine(BoxView line, int row) {
                Grid.SetRow(line, row);
                Grid.SetColumn(line, 0);
                Grid.SetColumnSpan(line, 5);
                line.Color = Color.Gray;
                line.HeightRequest = 2d;
                statusGrid.Children.Add(line);
            }

            AddTitle(filterTitle, 0, "Filtrace");
            AddLed(filterLed, 1, "StatusFltr");
            AddLine(filterLine, 2);
            AddTitle(heatTitle, 3, "Ohřev");
            AddLed(heatLed, 4, "StatusHeat");
            AddLine(heatLine, 5);
            AddTitle(poolLightTitle, 6, "Sv.baz.");
            AddLed(poolLightLed, 7, "StatusPool");
            AddLine(poolLightLine, 8);
            AddTitle(houseLightTitle, 9, "Sv.dom.");
            AddLed(houseLightLed, 10, "StatusGrdn");

            void AddSwitch(Button button, int row, int column, string text, string parameter, string colorPath) {
                Grid.SetRow(button, row);
                Grid.SetRowSpan(button, 2);
                Grid.SetColumn(button, column);
                button.Text = text;
                button.CornerRadius = 25;
                button.BorderWidth = 2d;
                button.BorderColor = Color.Black;
                button.SetBinding(Button.CommandProperty, "MainPageButtClicked");
                button.CommandParameter = parameter;
                button.SetBinding(VisualElement.BackgroundColorProperty, colorPath);
                statusGrid.Children.Add(button);
            }

            AddSwitch(fltrIsOn, 0, 1, "ON", "FltrIsOn", "ButtFltrIsOn");
            AddSwitch(fltrIsOff, 0, 2, "OFF", "FltrIsOff", "ButtFltrIsOff");
            AddSwitch(fltrIsAuto, 0, 3, "AUTO", "FltrIsAuto", "ButtFltrIsAuto");
            AddSwitch(heatIsOn, 3, 1, "ON", "HeatIsOn", "ButtHeatIsOn");
            AddSwitch(heatIsOff, 3, 2, "OFF", "HeatIsOff", "ButtHeatIsOff");
            AddSwitch(heatIsAuto, 3, 3, "AUTO", "HeatIsAuto", "ButtHeatIsAuto");
            AddSwitch(poolLightIsOn, 6, 1, "ON", "PoolIsOn", "ButtPoolLightIsOn");
            AddSwitch(poolLightIsOff, 6, 2, "OFF", "PoolIsOff", "ButtPoolLightIsOff");
            AddSwitch(grdnLightIsOn, 9, 1, "ON", "GrdnIsOn", "ButtGrdnLightIsOn");
            AddSwitch(grdnLightIsOff, 9, 2, "OFF", "GrdnIsOff", "ButtGrdnLightIsOff");

            statusFrame.Content = statusGrid;
            contentLayout.Children.Add(statusFrame);

            separatorBottom.Color = Color.Gray;
            separatorBottom.HeightRequest = 10d;
            separatorBottom.Margin = new Thickness(20);
            contentLayout.Children.Add(separatorBottom);

            scrollView.Content = contentLayout;
            mainStackLayout.Children.Add(scrollView);

            infoLabel.SetBinding(Label.TextProperty, "BottomLine");
            infoLabel.HorizontalOptions = LayoutOptions.Center;
            infoLabel.VerticalOptions = LayoutOptions.EndAndExpand;
            infoLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, infoLabel);
            mainStackLayout.Children.Add(infoLabel);

            this.Content = mainStackLayout;
        }
    }
}
