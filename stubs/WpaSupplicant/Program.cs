// Stand-in for the handheld's wpa_supplicant service: its control interface over Windows CE
// message queues (through the coredll stand-in). Requests arrive on "WpaSupplicant" and
// "WpaSupplicant-<ifname>" as "<reply queue> <COMMAND>"; the reply goes to that queue, events to
// the queues that sent ATTACH. Networks are kept in memory and in the config file (SAVE_CONFIG),
// access points come from the file named by WPA_SCAN_FILE (bssid TAB MHz TAB signal TAB flags
// TAB ssid, one a line).
//   WpaSupplicant.exe [-i <ifname>] [-c <config file>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace WpaSupplicant
{
    /// <summary>
    /// Runs two request loops, one on a background thread for the global queue and one on the main
    /// thread for the interface queue, and handles each request under one lock, so the network
    /// table, scan list, monitor list and cached reply queue handles are shared between them. Each
    /// message is split at its first space into the reply queue name and a command. Handle answers
    /// the command, Send writes the reply, and then the events Handle collected go to each attached
    /// monitor. The only connection state is the current network id, which DISCONNECT and
    /// SAVE_CONFIG change; each change adds CTRL-EVENT-DISCONNECTED and CTRL-EVENT-CONNECTED
    /// events. A reply queue that cannot be opened or written to is forgotten, and so is its
    /// monitor entry.
    /// </summary>
    class Program
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct MSGQUEUEOPTIONS
        {
            public uint dwSize;
            public uint dwFlags;
            public uint dwMaxMessages;
            public uint cbMaxMessage;
            public int bReadAccess;
        }

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr CreateMsgQueue(string lpName, ref MSGQUEUEOPTIONS lpOptions);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int ReadMsgQueue(IntPtr hMsgQ, byte[] lpBuffer, uint cbBufferSize, out uint lpNumberOfBytesRead, uint dwTimeout, out uint pdwFlags);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int WriteMsgQueue(IntPtr hMsgQ, byte[] lpBuffer, uint cbDataSize, uint dwTimeout, uint dwFlags);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int CloseMsgQueue(IntPtr hMsgQ);

        private static string m_ifname = "wlan0";
        private static string m_config = "wpa_supplicant.conf";
        private static readonly object m_lock = new object();
        // Each network is its fields in the order they were set, values kept as sent.
        private static readonly SortedDictionary<int, List<KeyValuePair<string, string>>> m_networks = new SortedDictionary<int, List<KeyValuePair<string, string>>>();
        private static readonly List<string[]> m_scanned = new List<string[]>();
        private static readonly Dictionary<string, IntPtr> m_replyQueues = new Dictionary<string, IntPtr>();
        private static readonly List<string> m_monitors = new List<string>();
        private static int m_current = -1;

        static int Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "-i") m_ifname = args[i + 1];
                else if (args[i] == "-c") m_config = args[i + 1];
            }
            LoadConfig();

            IntPtr global = OpenQueue("WpaSupplicant", true);
            IntPtr iface = OpenQueue("WpaSupplicant-" + m_ifname, true);
            if (global == IntPtr.Zero || iface == IntPtr.Zero)
            {
                Console.Error.WriteLine("WpaSupplicant: cannot open the request queues (error " + Marshal.GetLastWin32Error() + ")");
                return 1;
            }
            Console.WriteLine("WpaSupplicant: interface " + m_ifname + ", config " + m_config);

            Thread globalThread = new Thread(delegate () { Serve(global); });
            globalThread.IsBackground = true;
            globalThread.Start();
            Serve(iface);
            return 0;
        }

        private static IntPtr OpenQueue(string name, bool read)
        {
            MSGQUEUEOPTIONS options = new MSGQUEUEOPTIONS();
            options.dwSize = (uint)Marshal.SizeOf(options);
            // Request queues may stay without writers between clients (MSGQUEUE_ALLOW_BROKEN);
            // a write to a reply queue fails once its client is gone.
            options.dwFlags = read ? 2u : 0u;
            options.cbMaxMessage = read ? 256u : 4096u;
            options.bReadAccess = read ? 1 : 0;
            IntPtr h = CreateMsgQueue(name, ref options);
            return h == new IntPtr(-1) ? IntPtr.Zero : h;
        }

        private static void Serve(IntPtr queue)
        {
            byte[] buf = new byte[256];
            while (true)
            {
                uint len, flags;
                if (ReadMsgQueue(queue, buf, (uint)buf.Length, out len, 1000, out flags) == 0)
                {
                    continue;
                }
                string msg = Encoding.GetEncoding(28591).GetString(buf, 0, (int)len);
                int space = msg.IndexOf(' ');
                if (space <= 0)
                {
                    continue;
                }
                string replyQueue = msg.Substring(0, space);
                List<string> events = new List<string>();
                string reply;
                lock (m_lock)
                {
                    reply = Handle(replyQueue, msg.Substring(space + 1), events);
                    Send(replyQueue, reply);
                    foreach (string ev in events)
                    {
                        foreach (string monitor in m_monitors.ToArray())
                        {
                            Send(monitor, ev);
                        }
                    }
                }
            }
        }

        /// <summary>Writes one message to a client's reply queue; a queue nobody reads any more is dropped.</summary>
        private static void Send(string name, string text)
        {
            IntPtr h;
            if (!m_replyQueues.TryGetValue(name, out h))
            {
                h = OpenQueue(name, false);
                if (h == IntPtr.Zero)
                {
                    m_monitors.Remove(name);
                    return;
                }
                m_replyQueues[name] = h;
            }
            byte[] data = Encoding.GetEncoding(28591).GetBytes(text);
            if (WriteMsgQueue(h, data, (uint)data.Length, 1000, 0) == 0)
            {
                CloseMsgQueue(h);
                m_replyQueues.Remove(name);
                m_monitors.Remove(name);
            }
        }

        /// <summary>Carries out one command and returns the reply; events for the monitors are added to events.</summary>
        private static string Handle(string replyQueue, string command, List<string> events)
        {
            string[] part = command.Split(new char[] { ' ' }, 4);
            List<KeyValuePair<string, string>> network = null;
            int id = -1;
            if (part.Length > 1 && int.TryParse(part[1], out id))
            {
                m_networks.TryGetValue(id, out network);
            }

            switch (part[0])
            {
                case "INTERFACES":
                    return m_ifname + "\n";
                case "ATTACH":
                    if (!m_monitors.Contains(replyQueue)) m_monitors.Add(replyQueue);
                    return "OK\n";
                case "DETACH":
                    m_monitors.Remove(replyQueue);
                    return "OK\n";
                // Unlike wpa_supplicant, which starts a radio scan and reports the results later,
                // this stub rereads the scan file at once and queues the results event together
                // with the OK reply.
                case "SCAN":
                    ReadScanFile();
                    events.Add("<3>CTRL-EVENT-SCAN-RESULTS ");
                    return "OK\n";
                case "SCAN_RESULTS":
                    StringBuilder results = new StringBuilder("bssid / frequency / signal level / flags / ssid\n");
                    foreach (string[] ap in m_scanned)
                    {
                        results.Append(string.Join("\t", ap)).Append('\n');
                    }
                    return results.ToString();
                case "LIST_NETWORKS":
                    StringBuilder list = new StringBuilder("network id / ssid / bssid / flags\n");
                    foreach (KeyValuePair<int, List<KeyValuePair<string, string>>> n in m_networks)
                    {
                        string bssid = Get(n.Value, "bssid");
                        list.Append(n.Key).Append('\t').Append(Unquote(Get(n.Value, "ssid") ?? "")).Append('\t')
                            .Append(bssid ?? "any").Append('\t').Append(n.Key == m_current ? "[CURRENT]" : "").Append('\n');
                    }
                    return list.ToString();
                case "ADD_NETWORK":
                    id = 0;
                    foreach (int used in m_networks.Keys) id = used + 1;
                    m_networks[id] = new List<KeyValuePair<string, string>>();
                    return id + "\n";
                case "SET_NETWORK":
                    // This stub accepts any field name and stores the value as sent, whereas
                    // wpa_supplicant parses the value and answers FAIL for an unknown field or a
                    // bad value.
                    if (network == null || part.Length < 4) return "FAIL\n";
                    Set(network, part[2], part[3]);
                    return "OK\n";
                case "GET_NETWORK":
                    string value = (network == null || part.Length < 3) ? null : Get(network, part[2]);
                    return value == null ? "FAIL\n" : value;
                case "RESET_NETWORK":
                    if (network == null) return "FAIL\n";
                    network.RemoveAll(f => f.Key != "ssid" && f.Key != "name");
                    return "OK\n";
                case "DISCONNECT":
                    Connect(-1, events);
                    return "OK\n";
                // This stub also connects here, whereas wpa_supplicant's SAVE_CONFIG only writes
                // the configuration file and leaves the connection as it is.
                case "SAVE_CONFIG":
                    if (!SaveConfig()) return "FAIL\n";
                    // The first network whose SSID was seen in the last scan becomes current.
                    int first = -1;
                    foreach (KeyValuePair<int, List<KeyValuePair<string, string>>> n in m_networks)
                    {
                        if (first < 0 && Access(Unquote(Get(n.Value, "ssid") ?? "")) != null) first = n.Key;
                    }
                    Connect(first, events);
                    return "OK\n";
                default:
                    return "UNKNOWN COMMAND\n";
            }
        }

        private static void Connect(int id, List<string> events)
        {
            if (id == m_current)
            {
                return;
            }
            if (m_current >= 0)
            {
                string[] ap = Access(Unquote(Get(m_networks[m_current], "ssid") ?? ""));
                events.Add("<3>CTRL-EVENT-DISCONNECTED bssid=" + (ap != null ? ap[0] : "00:00:00:00:00:00") + " reason=3 locally_generated=1");
            }
            m_current = id;
            if (id >= 0)
            {
                string[] ap = Access(Unquote(Get(m_networks[id], "ssid")));
                events.Add("<3>CTRL-EVENT-CONNECTED - Connection to " + ap[0] + " completed [id=" + id + " id_str=]");
            }
        }

        /// <summary>The scanned access point with this SSID, or null.</summary>
        private static string[] Access(string ssid)
        {
            foreach (string[] ap in m_scanned)
            {
                if (ap.Length > 4 && ap[4] == ssid && ssid.Length > 0) return ap;
            }
            return null;
        }

        private static void ReadScanFile()
        {
            m_scanned.Clear();
            string file = Environment.GetEnvironmentVariable("WPA_SCAN_FILE");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim().Length > 0)
                {
                    m_scanned.Add(line.TrimEnd('\r').Split(new char[] { '\t' }, 5));
                }
            }
        }

        private static string Get(List<KeyValuePair<string, string>> network, string field)
        {
            foreach (KeyValuePair<string, string> f in network)
            {
                if (f.Key == field) return f.Value;
            }
            return null;
        }

        private static void Set(List<KeyValuePair<string, string>> network, string field, string value)
        {
            int i = network.FindIndex(f => f.Key == field);
            if (i >= 0) network[i] = new KeyValuePair<string, string>(field, value);
            else network.Add(new KeyValuePair<string, string>(field, value));
        }

        private static string Unquote(string value)
        {
            return (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\"")) ? value.Substring(1, value.Length - 2) : value;
        }

        private static void LoadConfig()
        {
            if (!File.Exists(m_config))
            {
                return;
            }
            List<KeyValuePair<string, string>> network = null;
            foreach (string raw in File.ReadAllLines(m_config))
            {
                string line = raw.Trim();
                if (line == "network={")
                {
                    network = new List<KeyValuePair<string, string>>();
                    m_networks[m_networks.Count] = network;
                }
                else if (line == "}")
                {
                    network = null;
                }
                else if (network != null && line.IndexOf('=') > 0)
                {
                    Set(network, line.Substring(0, line.IndexOf('=')), line.Substring(line.IndexOf('=') + 1));
                }
            }
        }

        private static bool SaveConfig()
        {
            StringBuilder text = new StringBuilder("# networks of the WpaSupplicant stand-in\n");
            foreach (List<KeyValuePair<string, string>> network in m_networks.Values)
            {
                text.Append("network={\n");
                foreach (KeyValuePair<string, string> f in network)
                {
                    text.Append('\t').Append(f.Key).Append('=').Append(f.Value).Append('\n');
                }
                text.Append("}\n");
            }
            try
            {
                File.WriteAllText(m_config, text.ToString());
                return true;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("WpaSupplicant: " + e.Message);
                return false;
            }
        }
    }
}
