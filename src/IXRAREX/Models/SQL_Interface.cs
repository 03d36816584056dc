using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IXRAREX.Common;

namespace IXRAREX.Models
{
    /// <summary>
    /// Dotazy do databáze na hostingu přes webovou stránku "SQL interface": dotaz a přihlašovací
    /// údaje z konfigurace se pošlou metodou POST, odpověď je text ("Status:OK", hlavička, řádky
    /// RECORD;...).
    /// </summary>
    public static class SQL_Interface
    {
        static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        static bool isRunning = false;
        static string lastResponse = "";

        /// <summary>
        /// Marks a query as running, so WaitForRespopnse waits for its answer.
        /// </summary>
        public static void IsRunningInit()
        {
            isRunning = true;
            lastResponse = "";
        }

        /// <summary>
        /// Sends the query to the SQL interface page; an unreachable page gives an answer without
        /// "Status:OK".
        /// </summary>
        public static async Task async_SQL_Query(string query)
        {
            isRunning = true;
            try
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "host", CommonFunc.GetConfig("conf_FOHB_SQL_Host", "host name") },
                    { "user", CommonFunc.GetConfig("conf_FOHB_SQL_UserName", "user name") },
                    { "pass", CommonFunc.GetConfig("conf_FOHB_SQL_Pass", "") },
                    { "database", CommonFunc.GetConfig("conf_FOHB_SQL_Database", "database") },
                    { "query", query }
                });
                string webPage = CommonFunc.GetConfig("conf_FOHB_SQL_InterfaceWebPage", "http://sqlhost.example/sql/sql_interface.php");
                HttpResponseMessage response = await httpClient.PostAsync(webPage, form).ConfigureAwait(false);
                lastResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                lastResponse = "Status:ERROR " + e.Message;
                Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - async_SQL_Query");
            }
            isRunning = false;
        }

        /// <summary>
        /// The answer of the last query once it has ended (at most about 15 s of waiting).
        /// </summary>
        public static string WaitForRespopnse()
        {
            int counter = 0;
            while (isRunning && counter++ < 1500)
            {
                Thread.Sleep(10);
            }
            return lastResponse;
        }

        public static string LastResponse()
        {
            return lastResponse;
        }

        /// <summary>
        /// True when the answer of the query holds "Status:OK".
        /// </summary>
        public static async Task<bool> Async_SQL_GetQueryAnswer(string query)
        {
            IsRunningInit();
            await async_SQL_Query(query);
            return WaitForRespopnse().IndexOf("Status:OK") >= 0;
        }

        /// <summary>
        /// Actions in fohb_actions not yet done by the unit, in the order they were queued.
        /// </summary>
        public static async Task<ObservableCollection<string>> ListOfPreparedActions()
        {
            ObservableCollection<string> actions = new ObservableCollection<string>();
            if (await Async_SQL_GetQueryAnswer("SELECT `request_action` FROM `fohb_actions` WHERE `done`= '0' ORDER BY `id` ASC"))
            {
                string answer = LastResponse();
                string record;
                for (int i = 0; (record = CommonFunc.RecordFromSQLString(answer, i)) != ""; i++)
                {
                    actions.Add(record);
                }
            }
            return actions;
        }
    }
}
