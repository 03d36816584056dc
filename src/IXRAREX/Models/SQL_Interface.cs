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

        /// <summary>
        /// One query's answer. Each flow of awaits (a page's read, a timer tick) keeps its own, so
        /// answers of queries running at the same time are not mixed up.
        /// </summary>
        class Answer
        {
            public bool IsRunning = true;
            public string Text = "";
        }

        static readonly AsyncLocal<Answer> flowAnswer = new AsyncLocal<Answer>();
        static Answer lastAnswer = new Answer { IsRunning = false };

        static Answer CurrentAnswer => flowAnswer.Value ?? lastAnswer;

        /// <summary>
        /// Marks a query as running in the caller's flow, so WaitForRespopnse waits for its answer.
        /// </summary>
        public static void IsRunningInit()
        {
            flowAnswer.Value = new Answer();
            lastAnswer = flowAnswer.Value;
        }

        /// <summary>
        /// Sends the query to the SQL interface page; an unreachable page gives an answer without
        /// "Status:OK".
        /// </summary>
        public static async Task async_SQL_Query(string query)
        {
            Answer answer = flowAnswer.Value ?? new Answer();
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
                answer.Text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                answer.Text = "Status:ERROR " + e.Message;
                Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - async_SQL_Query");
            }
            answer.IsRunning = false;
            lastAnswer = answer;
        }

        /// <summary>
        /// The answer of the caller's last query once it has ended (at most about 15 s of waiting).
        /// </summary>
        public static string WaitForRespopnse()
        {
            Answer answer = CurrentAnswer;
            int counter = 0;
            while (answer.IsRunning && counter++ < 1500)
            {
                Thread.Sleep(10);
            }
            return answer.Text;
        }

        public static string LastResponse()
        {
            return CurrentAnswer.Text;
        }

        /// <summary>
        /// True when the answer of the query holds "Status:OK"; LastResponse() then gives it.
        /// </summary>
        public static Task<bool> Async_SQL_GetQueryAnswer(string query)
        {
            // in the caller's flow, so that its LastResponse() reads this answer
            IsRunningInit();
            return AsyncAnswerIsOk(query);
        }

        static async Task<bool> AsyncAnswerIsOk(string query)
        {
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
