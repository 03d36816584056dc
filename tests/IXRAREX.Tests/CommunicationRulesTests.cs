using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using IXRAREX.Common;
using IXRAREX.Models;
using TCP_UDP;
using Xunit;

namespace IXRAREX.Tests
{
    /// <summary>The rules the jobs rest on: reading the unit's replies and the SQL interface's answers.</summary>
    public class CommunicationRulesTests
    {
        /// <summary>Sends one query over the app's query channel to a peer that answers with the given reply.</summary>
        static async Task<string> Query(string command, string reply, string check)
        {
            TestApp.Stop();
            // The using declaration disposes the peer when Query returns, so the next Query can
            // bind the same address and port again.
            using var peer = new UdpClient(new IPEndPoint(IPAddress.Parse("192.168.77.1"), 1061));
            // The receive runs in the background and is not awaited, so SendCommand can go ahead.
            // When the reply is null nothing is sent back, and that is how the timeout case comes
            // about.
            _ = Task.Run(async () =>
            {
                var received = await peer.ReceiveAsync();
                // The answer goes to the endpoint the datagram came from, so it reaches the socket
                // the app sent on.
                if (reply != null) await peer.SendAsync(Encoding.ASCII.GetBytes(reply), received.RemoteEndPoint);
            });
            UDP_Komunikace.Init_UDP_Komunikace("192.168.77.1", 1061);
            await SendingCommands.SendCommand(command, check);
            return UDP_Komunikace.backCommStatus;
        }

        /// <summary>
        /// Each case traced: "TEMP TRGH 28.5 #" matches the query, so only its value 28.5 is kept.
        /// A TIME reply to GET DATE fails identification. "DATE 2" does not occur in "DATE 1.2.2026
        /// #", so the check fails. No reply at all gives a timeout.
        /// </summary>
        [Theory]
        [InlineData("GET TEMP TRGH #", "TEMP TRGH 28.5 #", "", "28.5")]
        [InlineData("GET DATE #", "TIME 10:00:00 #", "", "ERROR - Identification String")]
        [InlineData("GET DATE #", "DATE 1.2.2026 #", "DATE 2", "ERROR:Check string is missing.")]
        [InlineData("GET VERS #", null, "", "ERROR:Timeout")]
        public async Task QueryReplyIsCheckedAndItsValueCutOut(string command, string reply, string check, string expected)
        {
            Assert.Equal(expected, await Query(command, reply, check));
        }

        [Fact]
        public async Task QueryReplyLongerThanAllowedIsRejected()
        {
            // A 1000-character value must exceed the allowed answer length. The exact limit is not
            // pinned down here.
            Assert.Equal("ERROR:Answer is too long", await Query("GET INFO #", "INFO " + new string('1', 1000) + " #", ""));
        }

        [Fact]
        public void RecordFromSqlStringGivesTheNthRecordOrNothing()
        {
            // The expected results show that the Status and FIELDS lines are skipped, and that
            // index n picks the n-th RECORD line with its "RECORD;" prefix removed.
            string answer = "Status:OK\nFIELDS;a;b\nRECORD;1;x\nRECORD;2;y\n";
            Assert.Equal("1;x", CommonFunc.RecordFromSQLString(answer, 0));
            Assert.Equal("2;y", CommonFunc.RecordFromSQLString(answer, 1));
            // An index past the last record, an answer with no records, and an error status all
            // give an empty string rather than throwing.
            Assert.Equal("", CommonFunc.RecordFromSQLString(answer, 2));
            Assert.Equal("", CommonFunc.RecordFromSQLString("Status:OK\nFIELDS;a\n", 0));
            Assert.Equal("", CommonFunc.RecordFromSQLString("Status:ERROR;Table 'fohb.x' doesn't exist\n", 0));
        }

        [Fact]
        public async Task UnreachableSqlPageGivesNoOkAnswerAndNoActions()
        {
            // Nothing is expected to listen on loopback port 1, so the page request fails.
            TestApp.Start(new System.Collections.Generic.Dictionary<string, string> { ["conf_FOHB_SQL_InterfaceWebPage"] = "http://127.0.0.1:1/sql/" });
            // The failure must show up as a false result, no Status:OK in the last response, and
            // an empty action list, not as an exception.
            Assert.False(await SQL_Interface.Async_SQL_GetQueryAnswer("SELECT 1"));
            Assert.DoesNotContain("Status:OK", SQL_Interface.LastResponse());
            Assert.Empty(await SQL_Interface.ListOfPreparedActions());
        }
    }
}
