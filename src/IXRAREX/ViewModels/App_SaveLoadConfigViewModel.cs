/*
 * Lists, saves, loads and deletes named configuration sets kept in two database tables: header
 * rows in fohb_saved_head, one per name and app, and name/value item rows in fohb_saved_item
 * linked to a header by head_id. The app is chosen from GlobalVariables.appConfPage, and the
 * constructor starts AsyncInitConfig, which fills ListItems with the matching headers. The three
 * button commands find the selected header by matching EntryName against ListItems through
 * GetListIndex, so the list has to be loaded before they can find anything. Save and load move
 * values between the database and ConfigVariables, clear that settings page's refresh flag and
 * close the page; delete reloads the list instead.
 */
using IXRAREX.Common;
using IXRAREX.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace IXRAREX.ViewModels
{
    /// <summary>
    /// One saved header row as shown in the list: ItemId is the header's id as text and ItemName
    /// its configuration name, taken from fields 0 and 1 of a result record.
    /// </summary>
    public class ListItem
    {
        public string ItemId { get; set; }
        public string ItemName { get; set; }
    }

    public class App_SaveLoadConfigViewModel : BaseViewModel
    {
        string _entryName;
        /// <summary>
        /// App key used to filter and to write fohb_saved_head. AsyncInitConfig sets it to
        /// FOHB_FLTR, FOHB_HEAT or NONE, and it decides which item rows a save writes.
        /// </summary>
        string _confAppName;
        Task initConfig;

        public ICommand SaveButtClicked { private set; get; }
        public ICommand LoadButtClicked { private set; get; }
        public ICommand DeleteButtClicked { private set; get; }

        private readonly string _pageTitle = "Uložit/Obonvit Konfiguraci";
        private ObservableCollection<ListItem> listItems = new ObservableCollection<ListItem>();

        public ObservableCollection<ListItem> ListItems
        {
            get { return listItems; }
            set { listItems = value; }
        }
        public App_SaveLoadConfigViewModel()
        {
            Title = _pageTitle;

            // Each command starts its async method, but the Command itself does not await it, so a
            // second tap can start another run while one is still in progress.
            this.SaveButtClicked = new Command(async () => await AsyncSaveButtClicked());
            this.LoadButtClicked = new Command(async () => await AsyncLoadButtClicked());
            this.DeleteButtClicked = new Command(async () => await AsyncDeleteButtClicked());

            // The load is started without awaiting, so ListItems fills in some time after the
            // constructor returns; a save waits for it.
            initConfig = AsyncInitConfig();
        }


        /// <summary>
        /// Rebuilds ListItems from scratch: it clears the list, then runs one query for all headers
        /// of the current app. If the query fails, the list stays empty, so every later
        /// GetListIndex call returns "" until a reload succeeds.
        /// </summary>
        async Task AsyncInitConfig()
        {
            string[] sqlSplitLine = "".Split(';');
            int recLineNo = 0;
            string recordFromSql;

            // Any page value other than FILTER or HEATING gives NONE. That key still filters the
            // header query, but it makes a save write no item rows.
            switch (GlobalVariables.appConfPage)
            {
                case (GlobalVariables.confPage.FILTER):
                    _confAppName = "FOHB_FLTR";
                    break;
                case (GlobalVariables.confPage.HEATING):
                    _confAppName = "FOHB_HEAT";
                    break;

                default:
                    _confAppName = "NONE";
                    break;
            }

            ListItems.Clear();

            bool queryResult = await SQL_Interface.Async_SQL_GetQueryAnswer(string.Format("SELECT * FROM `fohb_saved_head` WHERE " +
                " `app_name` = '{0}'", _confAppName));

            if (queryResult)
            {
                string headerRecords = SQL_Interface.LastResponse();

                // RecordFromSQLString is called with rising record numbers, starting at 0, until
                // it returns an empty string, which ends the loop.
                recordFromSql = CommonFunc.RecordFromSQLString(headerRecords, recLineNo);
                while (recordFromSql != "")
                {
                    sqlSplitLine = recordFromSql.Split(';');
                    // GetUpperBound(0) > 2 means at least four fields. A record with only three
                    // fields is left out, but recLineNo still advances, so the next record is
                    // read.
                    if (sqlSplitLine.GetUpperBound(0) > 2)
                    {
                        ListItems.Add(new ListItem
                        {
                            ItemId = sqlSplitLine[0],
                            ItemName = sqlSplitLine[1]
                        });

                    }
                    recLineNo++;
                    recordFromSql = CommonFunc.RecordFromSQLString(headerRecords, recLineNo);
                }
            }
        }

        /// <summary>
        /// Doubles each backslash and each single quote so a value can sit inside a single-quoted
        /// SQL literal, e.g. a'b\c becomes a''b\\c. Null comes back as null, which string.Format
        /// writes as an empty literal.
        /// </summary>
        static string SqlText(string value)
        {
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Save uses the name in EntryName. If a header with that name exists, its items are
        /// deleted and rewritten under the same id. Otherwise a new header is inserted first; if
        /// that fails, the error is shown and nothing more is saved. Other errors are shown but
        /// the save carries on.
        /// </summary>
        public async Task AsyncSaveButtClicked()
        {
            string listIndex;

            // Without this wait, a save right after opening the page could run against a
            // still-empty list, miss an existing name and insert a second header with that name.
            await initConfig;
            listIndex = GetListIndex();
            if (listIndex != "")
            {
                bool queryResult = await SQL_Interface.Async_SQL_GetQueryAnswer(string.Format("DELETE FROM `fohb_saved_item` WHERE " +
                    " `head_id` = '{0}'", listIndex));
                if (!queryResult)
                {
                    CommonFunc.ShowAlert("CHYBA SQL", "Došlo k chybě při odstraňování záznamů z databáze konfigurace(položky)", "ROZUMÍM");
                }

            }
            else
            {
                bool queryResult = await SQL_Interface.Async_SQL_GetQueryAnswer(string.Format("INSERT INTO `fohb_saved_head` " +
                    "(`conf_name`, `app_name`) " +
                    "VALUES('{0}', '{1}')", SqlText(EntryName), _confAppName));
                System.Console.WriteLine(SQL_Interface.LastResponse());
                if (!queryResult)
                {
                    CommonFunc.ShowAlert("CHYBA SQL", "Došlo k chybě při vytváření nové hlavičky konfigurace.", "ROZUMÍM");
                    return;
                }

                // The new header's id is not taken from the insert reply. Reloading the list and
                // matching EntryName again is how listIndex gets it.
                await AsyncInitConfig();
                listIndex = GetListIndex();
            }

            string createQueryValue = "";

            // Only the two known app keys add rows. For NONE, createQueryValue stays empty and the
            // item insert further down is skipped.
            switch (_confAppName)
            {
                case ("FOHB_FLTR"):

                    // headString and onOffManAuto are declared in this section, but a whole switch
                    // block is one scope, so the FOHB_HEAT section assigns the same variables.
                    string headString = "('{0}','{1}','{2}')";
                    string onOffManAuto;

                    // The flags are checked in the order off, on, auto. The first one set wins,
                    // and none set stores "-"; a load turns "-" back into all three flags false.
                    if (ConfigVariables.modeIsOff)
                    {
                        onOffManAuto = "0";
                    }
                    else if (ConfigVariables.modeIsOn)
                    {
                        onOffManAuto = "1";
                    }
                    else if (ConfigVariables.modeIsAuto)
                    {
                        onOffManAuto = "A";
                    }
                    else
                    {
                        onOffManAuto = "-";
                    }

                    // Builds a multi-row VALUES list. For example, head id 7 with mode on gives
                    // ('7','MODE_FLTR','1') followed by ,('7','FSCH_99', ...) with the escaped
                    // schedule text.
                    createQueryValue = string.Format(headString, listIndex, "MODE_FLTR", onOffManAuto);
                    createQueryValue += string.Format(",('{0}','{1}','{2}')", listIndex, "FSCH_99", SqlText(ConfigVariables.textFsch99Modif));

                    break;

                case ("FOHB_HEAT"):
                    headString = "('{0}','{1}','{2}')";
                    if (ConfigVariables.heatModeIsOff)
                    {
                        onOffManAuto = "0";
                    }
                    else if (ConfigVariables.heatModeIsOn)
                    {
                        onOffManAuto = "1";
                    }
                    else if (ConfigVariables.heatModeIsAuto)
                    {
                        onOffManAuto = "A";
                    }
                    else
                    {
                        onOffManAuto = "-";
                    }

                    createQueryValue = string.Format(headString, listIndex, "MODE_HEAT", onOffManAuto);
                    // Cool takes precedence when both cool and heat are set; with neither set, "-"
                    // is stored.
                    createQueryValue += string.Format(",('{0}','{1}','{2}')", listIndex, "TEMP_MODE", 
                        ConfigVariables.heatCoolIsCool ? "COOL" :
                        (ConfigVariables.heatCoolIsHeat ? "HEAT": "-"));
                    createQueryValue += string.Format(",('{0}','{1}','{2}')", listIndex, "TEMP_TRGH", 
                        SqlText(ConfigVariables.heatTemp));
                    createQueryValue += string.Format(",('{0}','{1}','{2}')", listIndex, "TEMP_HYSH", 
                        SqlText(ConfigVariables.heatHyst));
                    createQueryValue += string.Format(",('{0}','{1}','{2}')", listIndex, "TEMP_TRGC", 
                        SqlText(ConfigVariables.coolTemp));
                    createQueryValue += string.Format(",('{0}','{1}','{2}')", listIndex, "TEMP_HYSC", 
                        SqlText(ConfigVariables.coolHyst));
                    createQueryValue += string.Format(",('{0}','{1}','{2}')", listIndex, "TEMP_FROZ", 
                        SqlText(ConfigVariables.frozenTemp));
                    createQueryValue += string.Format(",('{0}','{1}','{2}')", listIndex, "PUMP_TIME", 
                        SqlText(ConfigVariables.pumpOvertime));

                    break;
            }

            // All item rows go in one INSERT. When it fails, an alert is shown and the page still
            // closes.
            if (createQueryValue != "")
            {
                bool queryResult = await SQL_Interface.Async_SQL_GetQueryAnswer(string.Format("INSERT INTO `fohb_saved_item` " +
                    "(`head_id`, `item_name`, `item_value`) " +
                    "VALUES " +
                    "{0}", createQueryValue));
                System.Console.WriteLine(SQL_Interface.LastResponse());
                if (!queryResult)
                {
                    CommonFunc.ShowAlert("CHYBA SQL", "Došlo k chybě při vkládání položek aktuální konfigurace.", "ROZUMÍM");
                }
            }

            // Clearing the flag makes the settings page, on its next appearing, take its values
            // from ConfigVariables instead of reading the device again. The filter page's
            // FilterOnAppearing sets it back to true afterwards.
            if (_confAppName == "FOHB_HEAT") { ConfigVariables.refreshPageConfigHeat = false; }
            if (_confAppName == "FOHB_FLTR") { ConfigVariables.refreshPageConfigFltr = false; }

            await Shell.Current.Navigation.PopAsync();
        }

        /// <summary>
        /// Reads all item rows of the selected header and writes each known item into
        /// ConfigVariables. It does not await the first list load, so if ListItems is still empty
        /// or no name matches, nothing is read, yet the flag is cleared and the page closes.
        /// </summary>
        public async Task AsyncLoadButtClicked()
        {
            string recordFromSql;

            string listIndex = GetListIndex();
            if (listIndex != "")
            {
                bool queryResult = await SQL_Interface.Async_SQL_GetQueryAnswer(string.Format("SELECT * FROM `fohb_saved_item` WHERE " +
                    " `head_id` = '{0}'", listIndex));
                System.Console.WriteLine(SQL_Interface.LastResponse());
                if (!queryResult)
                {
                    CommonFunc.ShowAlert("CHYBA SQL", "Došlo k chybě při dotazování databáze konfigurace(položky)", "ROZUMÍM");
                }
                else
                {
                    string itemRecords = SQL_Interface.LastResponse();
                    int recLineNo = 0;
                    string[] sqlSplitLine;

                    recordFromSql = CommonFunc.RecordFromSQLString(itemRecords, recLineNo);
                    while (recordFromSql != "")
                    {
                        sqlSplitLine = recordFromSql.Split(';');
                        // GetUpperBound(0) > 3 means at least five fields: field 2 holds the item
                        // name and field 3 its value.
                        if (sqlSplitLine.GetUpperBound(0) > 3) {

                            // The cases cover the item names of both apps whatever _confAppName
                            // is. Names not listed are ignored.
                            switch (sqlSplitLine[2])
                            {
                                case ("MODE_FLTR"):
                                    // Each flag is set by its own comparison, so a stored "-" or
                                    // any other value leaves all three flags false.
                                    ConfigVariables.modeIsAuto = sqlSplitLine[3] == "A";
                                    ConfigVariables.modeIsOn = sqlSplitLine[3] == "1";
                                    ConfigVariables.modeIsOff = sqlSplitLine[3] == "0";
                                    break;
                                case ("FSCH_99"):
                                    ConfigVariables.textFsch99Modif = sqlSplitLine[3];
                                    break;
                                case("MODE_HEAT"):
                                    ConfigVariables.heatModeIsAuto = sqlSplitLine[3] == "A";
                                    ConfigVariables.heatModeIsOn = sqlSplitLine[3] == "1";
                                    ConfigVariables.heatModeIsOff = sqlSplitLine[3] == "0";
                                    break;
                                case("TEMP_MODE"):
                                    ConfigVariables.heatCoolIsCool = sqlSplitLine[3] == "COOL";
                                    ConfigVariables.heatCoolIsHeat = sqlSplitLine[3] == "HEAT";
                                    break;
                                case("TEMP_TRGH"):
                                    ConfigVariables.heatTemp = sqlSplitLine[3];
                                    break;
                                case("TEMP_HYSH"):
                                    ConfigVariables.heatHyst = sqlSplitLine[3];
                                    break;
                                case("TEMP_TRGC"):
                                    ConfigVariables.coolTemp = sqlSplitLine[3];
                                    break;
                                case("TEMP_HYSC"):
                                    ConfigVariables.coolHyst = sqlSplitLine[3];
                                    break;
                                case("TEMP_FROZ"):
                                    ConfigVariables.frozenTemp = sqlSplitLine[3];
                                    break;
                                case("PUMP_TIME"):
                                    ConfigVariables.pumpOvertime = sqlSplitLine[3];
                                    break;
                                default:
                                    // do nothing
                                    break;
                            }
                        }
                        recLineNo++;
                        recordFromSql = CommonFunc.RecordFromSQLString(itemRecords, recLineNo);
                    }

                }

            }

            // Same refresh-flag handling as in the save, so the settings page shows the loaded
            // values when it reappears.
            if (_confAppName == "FOHB_HEAT") { ConfigVariables.refreshPageConfigHeat = false; }
            if (_confAppName == "FOHB_FLTR") { ConfigVariables.refreshPageConfigFltr = false; }

            await Shell.Current.Navigation.PopAsync();
        }

        /// <summary>
        /// Removes the item rows before the header row. A failed step shows an alert, but the next
        /// step still runs. EntryName is cleared only when a header matched, while the list is
        /// reloaded in every case.
        /// </summary>
        public async Task AsyncDeleteButtClicked()
        {
            string listIndex = GetListIndex();

            if (listIndex != "")
            {
                bool queryResult;

                queryResult = await SQL_Interface.Async_SQL_GetQueryAnswer(string.Format("DELETE FROM `fohb_saved_item` WHERE " +
                    " `head_id` = '{0}'", listIndex));
                if (!queryResult)
                {
                    CommonFunc.ShowAlert("CHYBA SQL", "Došlo k chybě při odstraňování záznamů z databáze konfigurace(položky)", "ROZUMÍM");
                }

                queryResult = await SQL_Interface.Async_SQL_GetQueryAnswer(string.Format("DELETE FROM `fohb_saved_head` WHERE " +
                    " `id` = '{0}'", listIndex));
                if (!queryResult)
                {
                    CommonFunc.ShowAlert("CHYBA SQL", "Došlo k chybě při odstraňování záznamů z databáze konfigurace(hlavička)", "ROZUMÍM");
                }

                EntryName = "";
            }

            await AsyncInitConfig();
        }

        /// <summary>
        /// Linear search comparing EntryName exactly with each ItemName. The loop does not stop at
        /// a match, so with duplicate names the last one wins; no match or an empty list gives "".
        /// </summary>
        string GetListIndex()

        {
            string result = "";
            foreach (ListItem item in ListItems)
            {
                if (EntryName == item.ItemName)
                {
                    result = item.ItemId;
                }
            }
            return result;
        }
        /// <summary>
        /// Bound to the name entry; save, load and delete all select their header by this text.
        /// </summary>
        public string EntryName
        {
            get { return _entryName; }
            set { SetProperty(ref _entryName, value); }
        }
    }
}
