/*
 * Drives a temperature chart page: it keeps a date and time range and six series visibility flags,
 * builds a query text from the range, sends it through SQL_Interface and parses the
 * semicolon-separated reply into TmpRecord points in TmpData. The flags and the query text are
 * read from config in the constructor, and each flag is written back both when it changes and
 * before each query. Setting any of the four date or time properties rebuilds Text_SQLDotaz, and
 * ExecuteSQLCommand runs whatever text that field holds at that moment. The constructor fills
 * TmpData with sample points and then starts a query whose reply clears and replaces them.
 */
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows.Input;
using IXRAREX.Common;
using IXRAREX.Models;
using IXRAREX.Views;
using System.Xml;
using Xamarin.Forms;
using System.IO;
using Xamarin.Essentials;

namespace IXRAREX.ViewModels
{
  /// <summary>
  /// One chart point: a timestamp plus six nullable temperatures, where null marks a reading that
  /// was either absent from the reply or rejected by IsCorrectTemp.
  /// </summary>
  public class TmpRecord
  { 
    public DateTime DT { get; set; }
    public float? TempWater { get; set; }
    public float? TempAir { get; set; }
    public float? TempHtrIn { get; set; }
    public float? TempHtrOut { get; set; }
    public float? TempOutside { get; set; }
    public float? TempChip { get; set; }
  };  
  public  class App_GraphsViewModel : BaseViewModel
  {     
    /// <summary>
    /// ExecuteSQLCommand clears and refills this same instance, so a bound chart receives Clear and
    /// Add notifications rather than a new collection.
    /// </summary>
    public ObservableCollection<TmpRecord> TmpData { get; set; }          
    /// <summary>
    /// A new Command is built on every read, and its string argument has no effect because
    /// ExecuteSQLCommand overwrites it with Text_SQLDotaz.
    /// </summary>
    public ICommand Button_SQLCommand { get { return new Command<string>((x) => ExecuteSQLCommand(x)); } }

    public App_GraphsViewModel()
    { 
      // inicializace SQL dotazu
      Text_FromSQL = "prvni obsah";
      // The saved query is loaded here, but the date and time setters below call UpdateSQLString,
      // which replaces it with the range query.
      Text_SQLDotaz = CommonFunc.GetConfig("conf_SQL_Dotaz", "nezadano");
      // A stored value of "1" means shown and any other stored value means hidden; a missing key
      // defaults to "1", so every series shows on first run. Going through the setters also writes
      // each flag straight back to config.
      ChartShowOutTemp = CommonFunc.GetConfig("conf_Temp1", "1") == "1";
      ChartShowPoolWaterTemp = CommonFunc.GetConfig("conf_Temp2", "1") == "1";
      ChartShowPoolAirTemp = CommonFunc.GetConfig("conf_Temp3", "1") == "1";
      ChartShowHeaterInTemp = CommonFunc.GetConfig("conf_Temp4", "1") == "1";
      ChartShowHeaterOutTemp = CommonFunc.GetConfig("conf_Temp5", "1") == "1";
      ChartShowChipTemp = CommonFunc.GetConfig("conf_Temp6", "1") == "1";

      // inicializace datumu a casu
      ChartDateTo = DateTime.Now;
      // The query takes its day from ChartDateX and its time of day from ChartTimeX, so the time
      // part is copied out separately.
      ChartTimeTo = ChartDateTo.TimeOfDay;
      // The start is three days before the end at the same time of day; until the next line runs,
      // timeFrom is still zero in the rebuilt query.
      ChartDateFrom = ChartDateTo.AddDays(-3);
      ChartTimeFrom = ChartDateFrom.TimeOfDay;

      UpdateSQLString();

      TmpData = new ObservableCollection<TmpRecord>()
      {
        new TmpRecord{ DT=new DateTime(2020,12,1,7,0,0), TempOutside=12.35F, TempAir=12.0F, TempHtrIn=-2.0F, TempHtrOut=2.30F, TempWater=66, TempChip=50} ,
        new TmpRecord{DT=new DateTime(2020,12,2,7,0,0), TempOutside=10.35F, TempAir=5.0F},
        new TmpRecord{DT=new DateTime(2020,12,3,7,0,0), TempOutside=25.35F, TempHtrIn=2.0F},
        new TmpRecord{DT=new DateTime(2020,12,4,7,0,0), TempOutside=-12.35F, TempHtrOut=53.0F} ,
        new TmpRecord{DT=new DateTime(2020,12,5,7,0,0), TempOutside=1.35F, TempWater=22} ,
        new TmpRecord{DT=new DateTime(2020,12,6,7,0,0), TempOutside=4.35F} ,
        new TmpRecord{DT=new DateTime(2020,12,7,7,0,0), TempOutside=7.35F},
        new TmpRecord{DT=new DateTime(2020,12,8,7,0,0), TempOutside=12.35F} };
      // The first query runs once TmpData exists; its answer replaces these sample points.
      ExecuteSQLCommand("");
    }
       
    /// <summary>
    /// vodorovna pozice legendy v grafu
    /// </summary>
    public int ChartLegendHorizontalPosition
    {
      get {    
        // Divides the screen width in pixels by density to get device-independent units, subtracts
        // 190 and enforces a minimum of 10. For example, 1080 px at density 2.75 gives 392.7 -
        // 190, truncated to 202, while 360 px at density 2 gives -10, which is raised to 10.
        double density = DeviceDisplay.MainDisplayInfo.Density;
        int x = (int)(DeviceDisplay.MainDisplayInfo.Width / density - 190);
        if (x<10) x = 10;
        return x;
      }
      // The value is always computed in the getter, and the flag and text setters raise
      // PropertyChanged for this property so that bindings re-read it.
      set { } // pro zajisteni updatu v grafu     
    }

    bool chartShowOutTemp, chartShowPoolWaterTemp, chartShowPoolAirTemp, chartShowHeaterInTemp, chartShowHeaterOutTemp, chartShowChipTemp;

    /// <summary>
    /// ukazat v legende teplotu venku
    /// </summary>
    public bool ChartShowOutTemp
    {
      get { return chartShowOutTemp; }
      // Each change is saved to config at once, and the legend position is re-announced along with
      // the flag.
      set
      {
        chartShowOutTemp = value;
        CommonFunc.SetConfig("conf_Temp1", value ? "1" : "0");
        OnPropertyChanged(nameof(ChartShowOutTemp));
        OnPropertyChanged(nameof(ChartLegendHorizontalPosition));
      }        
    }
    /// <summary>
    /// ukazat v legende teplotu bazenu
    /// </summary>
    public bool ChartShowPoolWaterTemp
    {
      get { return chartShowPoolWaterTemp; }
      set
      {
        chartShowPoolWaterTemp = value;
        CommonFunc.SetConfig("conf_Temp2", value ? "1" : "0");
        OnPropertyChanged(nameof(ChartShowPoolWaterTemp));
        OnPropertyChanged(nameof(ChartLegendHorizontalPosition));
      }
    }
    /// <summary>
    /// ukazat v legende teplotu vzduchu v okoli bazenu
    /// </summary>
    public bool ChartShowPoolAirTemp
    {
      get { return chartShowPoolAirTemp; }
      set
      {
        chartShowPoolAirTemp = value;
        CommonFunc.SetConfig("conf_Temp3", value ? "1" : "0");
        OnPropertyChanged(nameof(ChartShowPoolAirTemp));
        OnPropertyChanged(nameof(ChartLegendHorizontalPosition));
      }
    }
    /// <summary>
    /// ukazat v legende teplotu vstupu do kotle
    /// </summary>
    public bool ChartShowHeaterInTemp
    {
      get { return chartShowHeaterInTemp; }
      set 
      {
        chartShowHeaterInTemp = value;
        CommonFunc.SetConfig("conf_Temp4", value ? "1" : "0");
        OnPropertyChanged(nameof(ChartShowHeaterInTemp));
        OnPropertyChanged(nameof(ChartLegendHorizontalPosition));
      }
    }
    /// <summary>
    /// ukazat v legende teplotu vystupu z kotle
    /// </summary>
    public bool ChartShowHeaterOutTemp
    {
      get { return chartShowHeaterOutTemp; }
      set
      {
        chartShowHeaterOutTemp = value;
        CommonFunc.SetConfig("conf_Temp5", value ? "1" : "0");
        OnPropertyChanged(nameof(ChartShowHeaterOutTemp));
        OnPropertyChanged(nameof(ChartLegendHorizontalPosition));
      }
    }
    /// <summary>
    /// ukazat v legende teplotu uvnitr kotle
    /// </summary>
    public bool ChartShowChipTemp
    {
      get { return chartShowChipTemp; }
      set
      {
        chartShowChipTemp = value;
        CommonFunc.SetConfig("conf_Temp6", value ? "1" : "0");
        OnPropertyChanged(nameof(ChartShowChipTemp));
        OnPropertyChanged(nameof(ChartLegendHorizontalPosition));
      }
    }
    /// <summary>
    /// Text z SQL dotazu
    /// </summary>
    private string text_FromSQL;
    /// <summary>
    /// Text v SQL dotazu
    /// </summary>
    public string Text_FromSQL
    {
      get { return text_FromSQL; }
      set
      {
        text_FromSQL = value;
        OnPropertyChanged(nameof(Text_FromSQL));
        OnPropertyChanged(nameof(ChartLegendHorizontalPosition));
      }
    }

    /// <summary>
    /// znovu sestavit Text_SQLDotaz z pocatecniho a koncoveho data a casu
    /// </summary>
    private void UpdateSQLString()
    {
      // The day comes from dateFrom and dateTo, and the time comes from timeFrom and timeTo, so
      // the DateTime's own time part is ignored. Fields are not zero-padded, so month 7, day 3 at
      // 9:05:00 is written as -7-3 9:5:0, and both bounds are inclusive.
      Text_SQLDotaz = string.Format("SELECT * FROM `fohb_history` WHERE `datetime`>='{0}-{1}-{2} {3}:{4}:{5}' AND `datetime`<='{6}-{7}-{8} {9}:{10}:{11}'", dateFrom.Year, dateFrom.Month, dateFrom.Day, timeFrom.Hours, timeFrom.Minutes, timeFrom.Seconds, dateTo.Year, dateTo.Month, dateTo.Day, timeTo.Hours, timeTo.Minutes, timeTo.Seconds );
      OnPropertyChanged(nameof(UpdateSQLString));
    }

    /// <summary>
    ///  uloziste pro text v poli SQL dotazu
    /// </summary>
    private string text_SQLDotaz;

    /// <summary>
    ///  text v poli SQL dotazu
    /// </summary>
    public string Text_SQLDotaz
    {
      get { return text_SQLDotaz; }
      set
      {
        // Assigning here rebuilds nothing, so hand-typed query text is kept until a date or time
        // property changes and overwrites it.
        text_SQLDotaz = value;
        OnPropertyChanged(nameof(Text_SQLDotaz));        
      }
    }

    DateTime dateFrom;
    DateTime dateTo;

    TimeSpan timeFrom;
    TimeSpan timeTo;

    /// <summary>
    ///  pocatecni datum pro dotaz
    /// </summary>
    public DateTime ChartDateFrom
    {
      get { return dateFrom; }
      set {
        dateFrom = value;
        OnPropertyChanged(nameof(ChartDateFrom));
        UpdateSQLString();
      }
    }
    /// <summary>
    ///  koncove datum pro dotaz
    /// </summary>
    public DateTime ChartDateTo
    {
      get { return dateTo; }
      set {
        dateTo = value;
        OnPropertyChanged(nameof(ChartDateTo));
        UpdateSQLString();
      }
    }
    /// <summary>
    ///  pocatecni cas pro dotaz
    /// </summary>
    public TimeSpan ChartTimeFrom
    {
      get { return timeFrom; }
      set {
        timeFrom = value;
        OnPropertyChanged(nameof(ChartTimeFrom));
        UpdateSQLString();
      }
    }
    /// <summary>
    ///  koncovy cas pro dotaz
    /// </summary>
    public TimeSpan ChartTimeTo
    {
      get { return timeTo; }
      set {
        timeTo = value;
        OnPropertyChanged(nameof(ChartTimeTo));
        UpdateSQLString();
      }
    }

    /// <summary>
    /// provedeni SQL dotazu a naplneni ViewModelu pro prislusne pole
    /// </summary>
    private async void ExecuteSQLCommand(string Value)
    {      
      // The incoming argument is discarded, and the current field text is what gets sent.
      Value = Text_SQLDotaz;
      // ulozit text dotazu
      CommonFunc.SetConfig("conf_SQL_Dotaz", Text_SQLDotaz);
      CommonFunc.SetConfig("conf_Temp1", ChartShowOutTemp ? "1" : "0");
      CommonFunc.SetConfig("conf_Temp2", ChartShowPoolWaterTemp ? "1" : "0");
      CommonFunc.SetConfig("conf_Temp3", ChartShowPoolAirTemp ? "1" : "0");
      CommonFunc.SetConfig("conf_Temp4", ChartShowHeaterInTemp ? "1" : "0");
      CommonFunc.SetConfig("conf_Temp5", ChartShowHeaterOutTemp ? "1" : "0");
      CommonFunc.SetConfig("conf_Temp6", ChartShowChipTemp ? "1" : "0");
      // Calls run in this order: IsRunningInit, then the awaited query, then WaitForRespopnse,
      // whose string becomes Text_FromSQL and is parsed below.
      SQL_Interface.IsRunningInit();
      await SQL_Interface.async_SQL_Query(Value);
      Text_FromSQL = SQL_Interface.WaitForRespopnse();
      // nyni je v Text_FromSQL hlavicka a jednotlive datove radky
      // rozparsovat je a pridat do kolekce TmpData
      StringReader reader = new StringReader(Text_FromSQL);
      // Clearing before parsing means a reply without RECORD lines leaves the chart empty instead
      // of keeping the old points.
      TmpData.Clear();
      string line;
      uint numlines = 0;
      while ((line = reader.ReadLine()) != null)
      {
        Console.WriteLine(line);
        string[] splittedLine = line.Split(new char[] { ';' });
        // Only lines whose first field starts with RECORD become points, while other lines are
        // only printed. Field 1 is the timestamp, followed by six value and timer pairs at indexes
        // 2-3, 4-5, 6-7, 8-9, 10-11 and 12-13 for water, air, heater in, heater out, outside and
        // chip, which is not the order of the conf_Temp keys.
        if (splittedLine[0].StartsWith("RECORD"))
        {
          numlines++;
          TmpRecord tmpnew = new TmpRecord
          {           
            TempAir = null,
            TempHtrIn = null,
            TempHtrOut = null,
            TempOutside = null,
            TempWater = null,
            TempChip = null,
          };
          // DateTime.Parse reads the timestamp using the device's current culture.
          tmpnew.DT = DateTime.Parse(splittedLine[1]);
          if (IsCorrectTemp(splittedLine[2], splittedLine[3]))
          {
            // XmlConvert reads values in invariant form with '.' as the decimal separator,
            // whatever the device culture is.
            tmpnew.TempWater = XmlConvert.ToSingle(splittedLine[2]);
          }
          if (IsCorrectTemp(splittedLine[4], splittedLine[5]))
          {
            tmpnew.TempAir = XmlConvert.ToSingle(splittedLine[4]);
          }
          if (IsCorrectTemp(splittedLine[6], splittedLine[7]))
          {
            tmpnew.TempHtrIn = XmlConvert.ToSingle(splittedLine[6]);
          }
          if (IsCorrectTemp(splittedLine[8], splittedLine[9]))
          {
            tmpnew.TempHtrOut = XmlConvert.ToSingle(splittedLine[8]);
          }
          if (IsCorrectTemp(splittedLine[10], splittedLine[11]))
          {
            tmpnew.TempOutside = XmlConvert.ToSingle(splittedLine[10]);
          }
          if (IsCorrectTemp(splittedLine[12], splittedLine[13]))
          {
            tmpnew.TempChip = XmlConvert.ToSingle(splittedLine[12]);
          }
          TmpData.Add(tmpnew);
        }
      };

      // A notification under the method's name is raised only when at least one RECORD line was
      // parsed.
      if (numlines > 0) OnPropertyChanged(nameof(ExecuteSQLCommand));

    }

    /// <summary>
    /// Parses both strings with XmlConvert and accepts a reading only when its value lies within
    /// -100 to 100 inclusive and its timer is neither 0 nor above 300. For example, "21.5" with
    /// timer "45" passes, the same value with "0" or "301" fails, "-100" passes, and "100.5" fails.
    /// </summary>
    bool IsCorrectTemp(string str_checkedValue, string str_timer)
    {
      Int64 timer = XmlConvert.ToInt64(str_timer);
      float value = XmlConvert.ToSingle(str_checkedValue);
      // platne jsou jen hodnoty od -100 do 100
      bool valid = true;
      if ((timer > 300) || (timer == 0)) valid = false;
      if (value < -100) return false;
      if (value > 100) return false;
      return valid;
    }
    

  }
}
