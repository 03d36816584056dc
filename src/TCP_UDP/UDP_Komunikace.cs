/*
 * Sends text commands over UDP to one server, waits for a single reply datagram and cuts a value
 * out of it using a table of command descriptions loaded from an embedded XML resource. All state
 * lives in static fields, so there is one client and one pending command per process.
 * Init_UDP_Komunikace must run before sending because it creates the connected client and fills
 * the command table. UdpResponseToQuery drives a query: UDP_Send stores the trimmed command and
 * the raw reply, the reply is checked, and ResponseValue parses it, while backCommIsRunning and
 * backCommStatus let WaitForBackgroudFinishedLGTR await the outcome.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;
using System.Timers;
using System.Net;
using System.Net.Sockets;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace TCP_UDP
{
    //
    //Třída s metodami pro komunikaci UDP
    //

    public static partial class UDP_Komunikace
    {
        /// <summary>
        /// Set after initialization and checked on re-initialization so an existing client is
        /// closed before a new one replaces it.
        /// </summary>
        static bool _IsConnected = false;
        /// <summary>
        /// Set only when UdpClient creation and Connect both succeed; Init_UDP_Komunikace polls it.
        /// </summary>
        static bool _ClientStarted = false;

        public static string hwVersion = string.Empty;

        /// <summary>
        /// The last command sent or prepared; ResponseValue picks its table entry by matching this
        /// against each Command prefix.
        /// </summary>
        static string _CommandToSend;
        static bool _NewResponse;
        static string _Response;
        static string _ResponseValue;

        static bool _Error;

        static UdpClient _MyUdpClient;

        static string _MyServerIP;
        static int _MyServerPort;

        /// <summary>
        /// Command table read from the embedded XML; it stays null until Init_UDP_Komunikace has
        /// run, so ResponseValue needs initialization first.
        /// </summary>
        static List<TCP_Commands> _UDP_Commands;

        /// <summary>
        /// True while UdpResponseToQuery is running; every exit path of that method clears it.
        /// </summary>
        public static bool backCommIsRunning;

        /// <summary>
        /// Filled from a SocketException when the client cannot be created or connected.
        /// </summary>
        public static string Chyba_Text;
        public static int Chyba_Cislo;

        public static void Init_UDP_Komunikace(string UDP_ServerIP, int UDP_ServerPort)
        {
           
            _CommandToSend = string.Empty;
            _NewResponse = false;
            _Response = string.Empty;

            _ResponseValue = string.Empty;
            _Error = false;

            _MyServerIP = UDP_ServerIP;
            _MyServerPort = UDP_ServerPort;

            if (_IsConnected)
            {
                // Closes the previous socket before UDP_Klient_Start overwrites _MyUdpClient.
                _MyUdpClient.Close();
                _IsConnected = false;
            }

            UDP_Klient_Start();

            var assembly = typeof(UDP_Komunikace).GetTypeInfo().Assembly;
            // If the resource name is not found the stream is null and the StreamReader
            // constructor throws.
            Stream stream = assembly.GetManifestResourceStream("IXRAREX.TCP_UDP.Commands.xml");

            using (var reader = new System.IO.StreamReader(stream))
            {
                var serializer = new XmlSerializer(typeof(List<TCP_Commands>));
                _UDP_Commands = (List<TCP_Commands>)serializer.Deserialize(reader);
            }

            int Counter = 0;
            // Polls the start flag every 100 ms; the loop breaks once Counter exceeds 30, so the
            // wait lasts at most 31 delays, about 3.1 seconds.
            while (!_ClientStarted)
            {
                if (Counter++ > 30) { break; }
                Console.WriteLine("Client Starting ... Counter {0}", Counter);
                Delay(100);
            }
            

            _IsConnected = true;
        }

        //--------------------
        public static void Close()
        {
            _MyUdpClient.Close();
            _IsConnected = false;

            Console.WriteLine("Probehlo: KONEC Klienta");
        }
        //--------------------

        public static void CommandToSendPrepare(string UDP_Comamnd)
        {
            // Sets the command that ResponseValue will match against without sending anything, and
            // clears the previous value and flags.
            _CommandToSend = UDP_Comamnd;
            _ResponseValue = string.Empty;
            _NewResponse = false;
            _Error = false;

            Console.WriteLine("K odeslání se připravil příkaz : {0}", _CommandToSend);
        }
        //--------------------

        public static string ResponseValue()
        {

            int StrPosIndex;
            int FromStrPosValue;
            int ValStrLength;

            // Stays "Unknown" when no table Command is a prefix of the sent command.
            _ResponseValue = "Unknown";

            for (int i = 0; i < _UDP_Commands.Count; i++)
            {
                // IndexOf == 0 means the sent command begins with Command; the loop does not stop
                // on a match, so a later matching entry overwrites an earlier result.
                if (_CommandToSend.IndexOf(_UDP_Commands[i].Command) == 0)
                {
                    StrPosIndex = _Response.IndexOf(_UDP_Commands[i].StringPos);
                    if (StrPosIndex < 0)
                    {
                        _ResponseValue = "ERROR - Identification String";
                        break;
                    }
                    
                    // Convert.ToInt32 turns a null entry into 0 and throws on non-numeric text; an
                    // offset of 0 takes the value from the start of the reply instead of from the
                    // identification string.
                    FromStrPosValue = Convert.ToInt32(_UDP_Commands[i].FromStringPosToValue);
                    if (FromStrPosValue == 0) { StrPosIndex = 0; }

                    ValStrLength = Convert.ToInt32(_UDP_Commands[i].ValueStringLength);
                    if (ValStrLength == 0)
                    {
                        //Příkaz nemá určenou délku hodnoty hledám do konce příkazového řetězce '#'
                        ValStrLength = _Response.IndexOf('#') - (StrPosIndex + FromStrPosValue);
                        // Without a '#' IndexOf gives -1, so the computed length goes negative and
                        // is clamped to 0.
                        if (ValStrLength < 0) { ValStrLength = 0; }
                    }

                    // Example: reply "T=25.3#", StringPos "T=", offset 2, length 0 gives
                    // StrPosIndex 0, '#' at 6, length 6-(0+2)=4, and since 6 < 7 the result is
                    // "25.3".
                    if ((StrPosIndex + FromStrPosValue + ValStrLength) < _Response.Length) 
                    {
                        _ResponseValue = _Response.Substring(StrPosIndex + FromStrPosValue, ValStrLength);
                        //Upraví se kraje textu o znaky oddělovače # a mezery
                        _ResponseValue = _ResponseValue.TrimEnd('#').Trim(); 
                    }
                    else
                    {
                        // Reached when the value would end at or past the reply's end; the rest of
                        // the reply is taken, which keeps Substring within range.
                        _ResponseValue = _Response.Substring(StrPosIndex + FromStrPosValue);
                        //Upraví se kraje textu o znaky oddělovače # a mezery
                        _ResponseValue = _ResponseValue.TrimEnd('#').Trim();
                    }
                }
            }
            return _ResponseValue;
        }
        //--------------------
        


        public static bool NewResponse()
        {
            return _NewResponse;
        }

        public static string Response()
        {
            // Reading the reply clears the new-response flag.
            _NewResponse = false;
            return _Response;
        }
        //--------------------
        
        public static bool Error()
        {
            return _Error;
        }
        //--------------------

        /// <summary>
        /// Start klienta UDP_KLient
        /// </summary>
        static void UDP_Klient_Start()
        {
            try
            {

                _ClientStarted = false;

                Console.WriteLine("\nPřed vytvořením UDP klienta.");

                _MyUdpClient = new UdpClient();
                // Connect on a UdpClient sends no packets; it only sets the default remote
                // endpoint that Send without an address uses.
                _MyUdpClient.Connect(_MyServerIP, _MyServerPort);

                _ClientStarted = true;

                Console.WriteLine("\nPo vytvoření UDP klienta.");

               
            }
            catch (System.Net.Sockets.SocketException e)
            {
                Chyba_Text = e.Message;
                Chyba_Cislo = e.NativeErrorCode;
            }
        }
        //----------

        private static void asyncTCP_KlientConnected(IAsyncResult ar)
        {
            Console.WriteLine("TCP_Klient se pripojil: {0}", ar.ToString());
            // Sets the same started flag that Init_UDP_Komunikace polls.
            _ClientStarted = true;
        }

        public static void Delay(Int32 MiliSekundy)
        {
            System.Timers.Timer casovac = new System.Timers.Timer
            {
                Interval = MiliSekundy,
                AutoReset = false, /* stops it from repeating */
            };

            // Blocks the calling thread by spinning until the one-shot timer elapses and disables
            // itself; the Timer rejects an interval of 0 or less.
            casovac.Start();

            do
            {
            } while (casovac.Enabled == true);
        }
        //--------------------

        /// <summary>
        /// Procedura sloužící k odeslání příkazu
   
        /// </summary>
        /// <param name="textToSend">Text příkazu, který se má odeslat</param>
        /// <returns>Odpověď od serveru</returns>
        public static string UDP_Send(string textToSend)
        {
            Console.WriteLine("\n========================================\n" +
            "START ... UDP_Send s parametrem ({0})" +
            "\n========================================)", textToSend);

            _CommandToSend = textToSend.Trim();
            _Error = false;
            
            Console.WriteLine("\nZačátek odesílání příkazu {0}", _CommandToSend);
            // ASCII encoding turns any non-ASCII character into '?'.
            Byte[] sendBytes = Encoding.ASCII.GetBytes(_CommandToSend);
            // Sends to the endpoint given to Connect; a failure here is not caught in this method
            // and reaches the caller.
            int isend = _MyUdpClient.Send(sendBytes, sendBytes.Length);
            Console.WriteLine("\nOdesláno {0} bytů.", isend);

            Console.WriteLine("\nZAČÁTEK ... Čekání na odpověď příkazu {0}", _CommandToSend);
            var remoteipendpoint = new IPEndPoint(IPAddress.Any, 0);
            // Receive blocks at most 2000 ms; any exception, timeout or otherwise, becomes the
            // "ERROR:Timeout" reply that UdpResponseToQuery checks for.
            _MyUdpClient.Client.ReceiveTimeout = 2000;
            try
            {
                Byte[] receivebytes = _MyUdpClient.Receive(ref remoteipendpoint);
                _Response = Encoding.ASCII.GetString(receivebytes);
            }
            catch(Exception e)
            {
                Console.WriteLine("\nPříjem UDP dat skončil chybou: {0}", e.Message);
                _Response = "ERROR:Timeout";
            }

            Console.WriteLine("\nKONEC ... Čekání na odpověď příkazu {0}", _Response);

            return _Response;
        }
        //--------------------

        //Asynchroní odpověď od serveru

        public static async Task<string> WaitForBackgroudFinishedLGTR(string FirstStatusText, string SecondStatusText)
        {
            Console.WriteLine("\n START ... Procedura WaitForBackgroundFinishedLGTR s paremetrem: {0}",FirstStatusText); //2
            Console.WriteLine("==============================================================\n");
            
            // A query started elsewhere gets 100 ms to set backCommIsRunning; after that the flag
            // is polled every 10 ms until cleared, and backCommStatus is returned.
            await Task.Delay(100);
            if (!backCommIsRunning) { return backCommStatus; }
            await Task.Delay(10);

            int counter = 0;
            while (backCommIsRunning)
            {
                await Task.Delay(10);
                counter++;
            };

            return backCommStatus;
        }
        //----------

        public static string UdpResponseToQuery(string UDP_Dotaz, ushort MaxDelka, string Kontrola)
        {
            Console.WriteLine("\n start procedury UdpResponseToQuery");
            Console.WriteLine("=================================");

            // Marks the query as running so WaitForBackgroudFinishedLGTR keeps polling until one
            // of the branches below clears the flag.
            backCommIsRunning = true;
            backCommStatus = "START"; 

            string StrEditTextLine;
            // a send that fails (client not connected or closed) is answered as a missing reply
            try { StrEditTextLine = UDP_Send(UDP_Dotaz); }
            catch (Exception e) { Console.WriteLine("Odeslání dotazu skončilo chybou: " + e.Message); StrEditTextLine = "ERROR:Timeout"; }

            Console.WriteLine("Odpoved po odeslani dotazu :" + StrEditTextLine);

            // Checks run in order: missing reply, reply longer than MaxDelka characters, Kontrola
            // absent from the reply; only a reply passing all three is parsed.
            if (StrEditTextLine == "ERROR:Timeout")
            {
                backCommIsRunning = false;
                backCommStatus = StrEditTextLine;
                return backCommStatus;
            }
            else if (StrEditTextLine.Length > MaxDelka)
            {
                backCommIsRunning = false;
                backCommStatus = "ERROR:Answer is too long";
                return backCommStatus;
            }
            else if (StrEditTextLine.IndexOf(Kontrola) < 0)
            {
                backCommIsRunning = false;
                backCommStatus = "ERROR:Check string is missing.";
                return backCommStatus;
            }
            else
            {
                backCommIsRunning = false;
                // ResponseValue matches against the trimmed query stored by UDP_Send, so the table
                // entry is chosen by the query's prefix.
                backCommStatus = ResponseValue();
                Console.WriteLine("Odpověd korigovaná :" + backCommStatus + "\n\n");
                return backCommStatus;
            };
        }
        //----------------

    }
}
