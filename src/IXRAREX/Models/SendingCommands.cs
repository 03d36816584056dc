using System.Threading.Tasks;
using TCP_UDP;

namespace IXRAREX.Models
{
    /// <summary>
    /// Odesílání příkazů do FOHB podle typu spojení.
    /// </summary>
    public static class SendingCommands
    {
        // nejdelší přijatá odpověď na dotaz
        const ushort maxAnswerLength = 1000;

        /// <summary>
        /// Sends a query over the query channel in the background and waits for it; the parsed
        /// value is in UDP_Komunikace.backCommStatus afterwards. An empty check passes any reply.
        /// </summary>
        public static async Task SendCommand(string command, string check)
        {
            UDP_Komunikace.backCommIsRunning = true;
            _ = Task.Run(() => UDP_Komunikace.UdpResponseToQuery(command, maxAnswerLength, check));
            await UDP_Komunikace.WaitForBackgroudFinishedLGTR(command, check);
        }

        /// <summary>
        /// LOCAL sends the command to the unit, HOSTING queues it in fohb_actions, NONE does
        /// nothing.
        /// </summary>
        public static async Task AsyncFohbCommand(string command)
        {
            switch (GlobalVariables.appConnStatus)
            {
                case GlobalVariables.connStatus.LOCAL:
                    await UDP_Komunikace.AsyncUdpSend(command);
                    break;
                case GlobalVariables.connStatus.HOSTING:
                    await UDP_Komunikace.AsyncSetHostingCommand(command);
                    break;
            }
        }
    }
}
