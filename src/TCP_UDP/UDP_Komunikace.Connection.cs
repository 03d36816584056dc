using System;
using System.Collections.Generic;
using System.Text;

using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Linq;

using Xamarin.Essentials;

namespace TCP_UDP
{
    /// <summary>
    /// Static UDP link to the device: one shared client, receive task and send flag for the whole
    /// app.
    /// </summary>
    partial class UDP_Komunikace
    {
        // for connection
        public static List<string> mylistKnownNets;
        private static UdpClient client;
        private static IPEndPoint RemoteIpEndPoint;
        private static IPEndPoint LocalIpEndPoint;
        private static Task receivetask;

        // flags for communication
        private static bool commOn = false;
        private static bool commSending = false;

        // comm variables
        public static string backCommStatus = "";
        public static string backDeviceName = "";

        #region comm for local connection
        public static void StartConnection()
        {
            //read from conf, which netwares we will try to connect
            mylistKnownNets = IXRAREX.Common.CommonFunc.GetConfig("conf_KnownNetwork_SSIDs-UDP", "NONE;").Split(';').ToList();

            // probehni list and pokus se najit ip adresy
            string ipBase = "";
            string connectedSSID = "";
            foreach (var mySSID in mylistKnownNets)
            {
                connectedSSID = mySSID;
                ipBase = GetIPFromSSID(mySSID);
                // The first name that matches an adapter wins, so list order is priority order.
                if (ipBase != "") break;
            }

            if (ipBase == "")
            {
                //neni zadna zname sit v dosahu
                IXRAREX.Models.GlobalVariables.appConnStatus = IXRAREX.Models.GlobalVariables.connStatus.NONE;

                // fake local IP so the Local EndPoit wont comaplain ... nothing will be send
                ipBase = "127.0.0.1";
            }
            else
            {
                // device is in local network
                IXRAREX.Models.GlobalVariables.appConnStatus = IXRAREX.Models.GlobalVariables.connStatus.LOCAL;
            }

            // remote port ... send port
            int remotePort = Convert.ToInt32(IXRAREX.Common.CommonFunc.GetConfig("conf_FOHBGarden_LanPort", "1052"));

            // local host ... recive port
            int localPort = Convert.ToInt32(IXRAREX.Common.CommonFunc.GetConfig("conf_FOHBGarden_HostPort", "1051"));

            client = new UdpClient();
            RemoteIpEndPoint = new IPEndPoint(IPAddress.Parse(ipBase), remotePort);
            LocalIpEndPoint = new IPEndPoint(IPAddress.Any, localPort);

            try
            {
                // Allows the receive port to be shared with other sockets on the device.
                client.ExclusiveAddressUse = false;
                // NAT traversal (IP protection level) is a Windows socket option; elsewhere it throws
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows)) client.AllowNatTraversal(true);
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 1000); // 1 s timeout
                // replies come back to the receive port
                client.Client.Bind(LocalIpEndPoint);

                // comm seting
                commOn = true;
                commSending = false;

                // receive command status reply
                if (client != null)
                {
                    // A receive is started right away so that the device's reply to the first send
                    // has a listener.
                    receivetask= UdpReceiveReply();
                }

                Debug.WriteLine($"{DateTime.Now}: ...UDP connection to: {ipBase}:{remotePort}, wiht recive port {localPort}");
            }
            catch (Exception e)
            {
                // failed on local connection
                IXRAREX.Models.GlobalVariables.appConnStatus = IXRAREX.Models.GlobalVariables.connStatus.NONE;

                commOn = false;
                
                Debug.WriteLine($"{DateTime.Now}: {e.Message} - StartConnection");
            }
        }

        /// <summary>
        /// Waits for one datagram, stores it as the latest status and picks the device name from
        /// the fixed field pattern; each call reads only one reply.
        /// </summary>
        public static async Task UdpReceiveReply()
        {
            if (client != null)
            {
                try
                {
                    // Overwrites the shared receive task, so callers awaiting receivetask wait for
                    // this receive.
                    receivetask = client.ReceiveAsync();
                    UdpReceiveResult myReceiveResult = await (Task<UdpReceiveResult>)receivetask;
                    byte[] backData = myReceiveResult.Buffer;
                    string receivedData = Encoding.ASCII.GetString(backData);
                    backCommStatus = receivedData;

                    // je to sice tezke, ale zanrypotat mohlo by to nekde zustat
                    if (backCommStatus.IndexOf(";;;;;;;;;;;;FOHB_Center;") >= 0)
                        backDeviceName = "FOHB";
                    else if (backCommStatus.IndexOf(";;;;;;;;;;;;FOHB_MoPi_C;") >= 0)
                        backDeviceName = "FOHB_MoPi_C";
                    else if (backCommStatus.IndexOf(";;;;;;;;;;;;FOHB_MoPi_P;") >= 0)
                        backDeviceName = "FOHB_MoPi_P";
                    else
                        backDeviceName = "UNKNOWN";
                }
                catch (Exception e)
                {
                    // failed, just wrong print--
                    Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - UdpReceiveReply");
                }
            }
        }

        private static string GetIPFromSSID(string mySSID)
        {
            // find IP corespondend to SSID by current IP addresses
            // if SSID not found, return empty string

            foreach (var adapter in (NetworkInterface.GetAllNetworkInterfaces()))
            {
                foreach (var unicast in adapter.GetIPProperties().GatewayAddresses)
                {
                    if (unicast.Address.ToString().Length > 7)
                    {
                        if (unicast.Address.ToString().Substring(0, 7) == "192.168")
                        {
                            if (adapter.Name.ToString() == mySSID)
                            {
                                var names = unicast.Address.ToString().Split('.');
                                return string.Join(".", names[0], names[1], names[2], "1");
                            }
                        }
                    }
                }
            }
            return "";
        }

        public static async Task AsyncUdpSend(string commtext)
        {
            // wait for previous communication to end ... could cause interferention
            int loopCounter = 0;
            // Gives up after four 300 ms waits, about 1.2 s, and drops the command without
            // sending.
            while (commSending)
            {
                Debug.WriteLine($"{DateTime.Now}: Waiting for previous comm {loopCounter}");
                await Task.Delay(300);
                ++loopCounter;
                // The counter passes 3 only on the fourth loop, so four delays happen before
                // giving up.
                if (loopCounter > 3) // wait max 1 sec
                {
                    return;
                }
            }
            
            //set comm is running
            commSending = true;

            // start receiver if close
            if (receivetask.IsCompleted)
            {
                receivetask = UdpReceiveReply();
            }
            
            byte[] dataToSend = Encoding.UTF8.GetBytes(commtext);
            if (client != null)
            {
                try
                {
                     _ = await client.SendAsync(dataToSend, dataToSend.Length, RemoteIpEndPoint);
                }
                catch (Exception e)
                {
                    // failed, just wrong print--
                    Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - AsyncUdpSend");
                }
            }

            // and wait for return info ... maybe not very neccessary
            try
            {
                // ReceiveAsync ignores the socket's 1 s timeout, so without a reply the wait ends
                // after 1 s; the receive stays pending for the next reply.
                await Task.WhenAny(receivetask, Task.Delay(1000));
            }
            catch (Exception e)
            {
                // failed, just wrong print--
                Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - TASK receivetask");
                
            }

            // Cleared only here, at most about 1 s after the send.
            commSending = false;
       }

        public static bool IsConnected()
        {
            // returns true if active
            if (client == null)
            {
                return false;
            }
            else
            {
                try
                {
                    // Synchronous send and wait; it can block the calling thread for up to six
                    // seconds.
                    bool send_ok = AsyncSendNettwareMessage();
                    return send_ok;
                }
                catch (Exception e)
                {
                    Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - async_IsActive");
                    return false;
                }
            }
        }
        #endregion comm for local connection

        #region comm for hosting conection
        /// <summary>
        /// In HOSTING mode commands are queued as rows for the device to fetch; the same busy flag
        /// as UDP keeps local and hosting sends apart.
        /// </summary>
        public static async Task AsyncSetHostingCommand(string commtext)
        {
            // wait for previous communication to end ... could cause interferention
            int loopCounter = 0;
            while (commSending)
            {
                Debug.WriteLine($"{DateTime.Now}: Waiting for previous comm {loopCounter}");
                await Task.Delay(300);
                ++loopCounter;
                if (loopCounter > 3) // wait max 1 sec
                {
                    return;
                }
            }

            //set comm is running
            commSending = true;

            try
            {
                // Backslashes are doubled, then quotes, so the text stays a single string literal;
                // e.g. it's becomes it''s.
                string safeCommtext = (commtext ?? "").Replace("\\", "\\\\").Replace("'", "''");
                IXRAREX.Models.SQL_Interface.IsRunningInit();
                await IXRAREX.Models.SQL_Interface.async_SQL_Query("INSERT INTO `fohb_actions` (`request_action`) VALUES('" + safeCommtext + "')");
                // wait for respond of SQL, but do nothing with it ... WILL BE UPDATED BY ANOTHER COMMAND LATER, we just need action planned
                _ = IXRAREX.Models.SQL_Interface.WaitForRespopnse();
            }
            catch (Exception e)
            {
                // failed, just wrong print--
                Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - AsyncSetHostingCommand");
                
            }

            commSending = false;
        }
        #endregion comm for hosting conection

        #region working page
        /// <summary>
        /// Broadcasts one command on a fixed port with a short-lived client, separate from the main
        /// link, and does not wait for a reply.
        /// </summary>
        public static async Task WorkPageSendingUdpMessage(string commandMessage)
        {
            // create e new port
            // remote port ... send port
            int remotePort = 1071;

            UdpClient sendClient = new UdpClient();

            try
            {
                sendClient.ExclusiveAddressUse = false;
                sendClient.AllowNatTraversal(true);
                sendClient.EnableBroadcast = true;
                sendClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 2000); // 2 s timeout

                var sendRemoteIpEndPoint = new IPEndPoint(IPAddress.Broadcast, remotePort);

                // send command over  UDP
                byte[] dataToSend = Encoding.UTF8.GetBytes(commandMessage);

                if (sendClient != null)
                {
                    _ = await sendClient.SendAsync(dataToSend, dataToSend.Length, sendRemoteIpEndPoint);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - RefreshDeviceList");
            }
            finally
            {
                if (sendClient != null)
                {
                    sendClient.Close();
                    sendClient.Dispose();
                    sendClient = null;
                }
            }
        }

        #endregion working page

        // Pomucky
        public static bool AsyncSendNettwareMessage()
        {
            // Return true if send OK

            // when there is comm already, wait
            int loopCounter = 0;
            while (commSending)
            {
                Debug.WriteLine($"{DateTime.Now}: Waiting for previous comm {loopCounter}");
                Task.Delay(300).Wait();
                ++loopCounter;
                if (loopCounter > 3) // wait max 1 sec
                {
                    // no answer from port, we need new IP ADDR
                    IXRAREX.Models.GlobalVariables.appConnStatus = IXRAREX.Models.GlobalVariables.connStatus.NONE;
                    return false;
                }
            }

            //send start_info command to device over UDP

            // if FOCU is connected ... send command and wait for confirmation
            if (client != null)
            {
                string commtext = IXRAREX.Common.CommonFunc.GetConfig("conf_FOHB_Command_GET_INFO", "GET INFO;");
                byte[] dataToSend = Encoding.UTF8.GetBytes(commtext);

                try
                {
                    // a fresh receive for this reply; the last one may already be completed
                    if (receivetask.IsCompleted)
                    {
                        receivetask = UdpReceiveReply();
                    }

                    // Not awaited; the wait below covers the reply, not the send.
                    _ = client.SendAsync(dataToSend, dataToSend.Length, RemoteIpEndPoint);

                    // wait for defined lenth ... if not send, consider err
                    return receivetask.Wait(6000);
                }
                catch (Exception e)
                {
                    // failed, just wrong print--
                    Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - AsyncSend_ResetDeviceInfo");
                    return false;
                }
            }
            else
            {
                // no device, False will warn user, no device detected
                return false;
            }
        }

        /// <summary>
        /// Closes the shared client but keeps the reference, so later null checks still see it as
        /// present.
        /// </summary>
        public static void CloseConnection()
        {
            // planned close datak. nemusi to byt uplne nutne protoze to placne sam zabiju rovnou
            if (client != null)
            {
                client.Close();
                client.Dispose();
            }
        }

    }
}
