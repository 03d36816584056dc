// STAND-IN for the hosted "SQL interface" web page (not available here): a small HTTP server that
// runs the posted query (form fields host, user, pass, database, query) on MariaDB and answers in
// the text form the app reads: "Status:OK", a header line, then one "RECORD;col;col…" line a row.
// A failed query or connection answers "Status:ERROR;<message>".
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using MySqlConnector;

namespace SqlPage
{
    public static class Program
    {
        public static async Task<string> Answer(string host, string user, string pass, string database, string query)
        {
            try
            {
                var settings = new MySqlConnectionStringBuilder { Server = host, UserID = user, Password = pass, Database = database };
                using var connection = new MySqlConnection(settings.ConnectionString);
                await connection.OpenAsync();
                using var command = new MySqlCommand(query, connection);
                using var reader = await command.ExecuteReaderAsync();
                var answer = new StringBuilder("Status:OK\n");
                if (reader.FieldCount == 0)
                {
                    answer.Append("ROWS;" + reader.RecordsAffected + "\n");
                    return answer.ToString();
                }
                answer.Append("FIELDS;" + string.Join(";", Enumerable.Range(0, reader.FieldCount).Select(reader.GetName)) + "\n");
                while (await reader.ReadAsync())
                {
                    answer.Append("RECORD;" + string.Join(";", Enumerable.Range(0, reader.FieldCount).Select(i => Text(reader.GetValue(i)))) + "\n");
                }
                return answer.ToString();
            }
            catch (Exception e)
            {
                return "Status:ERROR;" + e.Message.Replace("\n", " ") + "\n";
            }
        }

        static string Text(object value) => value switch
        {
            DBNull => "",
            DateTime time => time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
            IFormattable number => number.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString()
        };

        /// <summary>Serves the page at the prefix (e.g. http://127.0.0.1:8088/sql/) until the process ends.</summary>
        public static HttpListener Serve(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    string body = await new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEndAsync();
                    var form = HttpUtility.ParseQueryString(body);
                    string answer = await Answer(form["host"], form["user"], form["pass"], form["database"], form["query"] ?? "");
                    Console.WriteLine($"{form["query"]} -> {answer.Split('\n')[0]}");
                    byte[] data = Encoding.UTF8.GetBytes(answer);
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    await context.Response.OutputStream.WriteAsync(data);
                    context.Response.Close();
                }
            });
            return listener;
        }

        // usage: SqlPage [prefix], default http://127.0.0.1:8088/sql/
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8088/sql/";
            Serve(prefix);
            Console.WriteLine("SQL interface stand-in at " + prefix);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
