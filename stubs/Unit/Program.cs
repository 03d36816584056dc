// STAND-IN for the unit (the pool filtration and heating module), which can't be had here: a UDP
// program that keeps a unit's state (clock, the six temperatures given to it at start, modes,
// statuses, filter schedule, heating settings, version), answers each GET from that state as
// "<what> <value> #" and changes the state on each SET. Lines typed on its console are applied
// like commands received (a change made at the unit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Unit
{
    public class UnitState
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly DateTime started = DateTime.Now;
        TimeSpan clockOffset = TimeSpan.Zero;

        public float[] Temperatures;            // pool water, pool air, heater in, heater out, outside, chip
        public Dictionary<string, string> Modes = new Dictionary<string, string> { ["FLTR"] = "A", ["HEAT"] = "0", ["POOL"] = "0", ["GRDN"] = "0" };
        public byte[] Schedule = new byte[24];
        public Dictionary<string, string> Heating = new Dictionary<string, string>
        {
            ["TEMP MODE"] = "HEAT", ["TEMP TRGH"] = "28.0", ["TEMP HYSH"] = "2.0", ["TEMP TRGC"] = "24.0",
            ["TEMP HYSC"] = "2.0", ["TEMP FROZ"] = "2.0", ["PUMP TIME"] = "5"
        };
        public string Version = "FOHB-02 stand-in 1.0";

        public UnitState(float[] temperatures)
        {
            Temperatures = temperatures;
            for (int hour = 8; hour < 18; hour++) Schedule[hour] = 255;
        }

        public DateTime Now => DateTime.Now + clockOffset;

        string Status()
        {
            char fltr = Modes["FLTR"] == "A" ? ((Schedule[Now.Hour] >> (Now.Minute * 8 / 60) & 1) == 1 ? '1' : '0') : Modes["FLTR"][0];
            char heat = Modes["HEAT"] == "0" ? '0' : Temperatures[4] <= Parse(Heating["TEMP FROZ"]) ? 'F' : Modes["HEAT"] == "1" ? '1'
                : Heating["TEMP MODE"] == "HEAT" ? (Temperatures[0] < Parse(Heating["TEMP TRGH"]) && Temperatures[2] > Temperatures[0] + Parse(Heating["TEMP HYSH"]) ? '1' : '0')
                : (Temperatures[0] > Parse(Heating["TEMP TRGC"]) && Temperatures[2] < Temperatures[0] - Parse(Heating["TEMP HYSC"]) ? '1' : '0');
            return $"{fltr}{heat}{Modes["POOL"]}{Modes["GRDN"]}";
        }

        static float Parse(string value) => float.Parse(value, Inv);

        public string Info()
        {
            int age = (int)(DateTime.Now - started).TotalSeconds % 300 + 1;
            return $"{Now:d.M.yyyy};{Now:HH:mm:ss};" + string.Concat(Temperatures.Select(t => t.ToString("0.0", Inv) + ";" + age + ";"))
                + Modes["FLTR"] + Modes["HEAT"] + Modes["POOL"] + Modes["GRDN"] + ";" + Status();
        }

        /// <summary>Answers one command; SETs change the state.</summary>
        public string Handle(string command)
        {
            string text = command.Trim().TrimEnd('#', ';').Trim();
            string[] w = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length < 2) return command.Trim() + " ERROR #";
            string what = string.Join(" ", w.Skip(1));
            if (w[0] == "GET")
            {
                switch (what)
                {
                    case "INFO": return $"INFO {Info()} #";
                    case "DATE": return $"DATE {Now:d.M.yyyy} #";
                    case "TIME": return $"TIME {Now:HH:mm:ss} #";
                    case "VERS": return $"VERS {Version} #";
                    case "FSCH 99": return "FSCH 99 " + string.Join(",", Schedule.Select(b => b.ToString("000"))) + " #";
                }
                if (w[1] == "MODE" && w.Length == 3 && Modes.ContainsKey(w[2])) return $"{what} {Modes[w[2]]} #";
                if (Heating.ContainsKey(what)) return $"{what} {Heating[what]} #";
            }
            else if (w[0] == "SET" && Set(w))
            {
                return text + " OK #";
            }
            return text + " ERROR #";
        }

        bool Set(string[] w)
        {
            string value = w[w.Length - 1];
            string what = string.Join(" ", w.Skip(1).Take(w.Length - 2));
            DateTime parsed;
            switch (what)
            {
                case "DATE" when DateTime.TryParseExact(value, "ddMMyy", Inv, DateTimeStyles.None, out parsed):
                    clockOffset = parsed.Date + Now.TimeOfDay - DateTime.Now;
                    return true;
                case "TIME" when DateTime.TryParseExact(value, "HHmm", Inv, DateTimeStyles.None, out parsed):
                    clockOffset = Now.Date + parsed.TimeOfDay - DateTime.Now;
                    return true;
                case "MODE FLTR": case "MODE HEAT":
                    if (value != "1" && value != "0" && value != "A") return false;
                    Modes[w[2]] = value;
                    return true;
                case "MODE POOL": case "MODE GRDN":
                    if (value != "1" && value != "0") return false;
                    Modes[w[2]] = value;
                    return true;
                case "TEMP MODE":
                    if (value != "HEAT" && value != "COOL") return false;
                    Heating[what] = value;
                    return true;
            }
            if (w.Length == 4 && w[1] == "FSCH" && int.TryParse(w[2], out int hour) && hour >= 0 && hour < 24 && byte.TryParse(value, out byte slots))
            {
                Schedule[hour] = slots;
                return true;
            }
            if (Heating.ContainsKey(what) && float.TryParse(value, NumberStyles.Float, Inv, out _))
            {
                Heating[what] = value;
                return true;
            }
            return false;
        }
    }

    public static class Program
    {
        /// <summary>Listens on each port of the address and answers every datagram to its sender.</summary>
        public static List<UdpClient> Listen(UnitState unit, string address, IEnumerable<int> ports)
        {
            var clients = new List<UdpClient>();
            foreach (int port in ports)
            {
                var client = new UdpClient(new IPEndPoint(IPAddress.Parse(address), port));
                clients.Add(client);
                Task.Run(async () =>
                {
                    while (true)
                    {
                        UdpReceiveResult received;
                        try { received = await client.ReceiveAsync(); }
                        catch (ObjectDisposedException) { return; }
                        catch (SocketException) { continue; }
                        string command = Encoding.UTF8.GetString(received.Buffer);
                        string answer;
                        lock (unit) answer = unit.Handle(command);
                        Console.WriteLine($"{received.RemoteEndPoint} {command} -> {answer}");
                        byte[] data = Encoding.ASCII.GetBytes(answer);
                        await client.SendAsync(data, data.Length, received.RemoteEndPoint);
                    }
                });
            }
            return clients;
        }

        // usage: Unit <address> <port[,port]> <water,air,heaterIn,heaterOut,outside,chip>
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "192.168.77.1";
            int[] ports = (args.Length > 1 ? args[1] : "1052").Split(',').Select(int.Parse).ToArray();
            float[] temps = (args.Length > 2 ? args[2] : "25.5,24.0,30.1,28.4,12.3,45.0").Split(',').Select(t => float.Parse(t, CultureInfo.InvariantCulture)).ToArray();
            var unit = new UnitState(temps);
            Listen(unit, address, ports);
            Console.WriteLine($"unit stand-in on {address}:{string.Join(",", ports)}; {unit.Info()}");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lock (unit) Console.WriteLine(unit.Handle(line));
            }
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
