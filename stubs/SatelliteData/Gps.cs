// Stand-in for the handheld's GPS API (the wrapper of the GPS intermediate driver): Gps reads
// NMEA 0183 sentences from the file named by GPS_NMEA (default "GPD1:" in the working folder),
// parses GGA, RMC, GSA and GSV, and on its own thread raises DeviceStateChanged and, once per
// epoch (one a second), LocationChanged. At the end of the file it starts again from the top,
// as a receiver keeps sending.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace SatelliteData
{
    public class Gps
    {
        public event DeviceStateChangedEventHandler DeviceStateChanged;
        public event LocationChangedEventHandler LocationChanged;

        private volatile bool m_opened;
        private Thread m_thread;
        private ManualResetEvent m_stop;

        public bool Opened
        {
            get { return m_opened; }
        }

        public void Open()
        {
            if (m_opened)
                return;
            string path = Environment.GetEnvironmentVariable("GPS_NMEA");
            if (string.IsNullOrEmpty(path))
                path = "GPD1:";
            StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            m_stop = new ManualResetEvent(false);
            m_opened = true;
            m_thread = new Thread(delegate() { Run(reader); });
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public void Close()
        {
            if (!m_opened)
                return;
            m_opened = false;
            m_stop.Set();
            if (Thread.CurrentThread != m_thread)
                m_thread.Join();
        }

        private void Run(StreamReader reader)
        {
            NmeaParser parser = new NmeaParser();
            GpsServiceState state = GpsServiceState.Off;
            DateTime due = DateTime.UtcNow;
            try
            {
                if (DeviceStateChanged != null)
                    DeviceStateChanged(this, new DeviceStateChangedEventArgs(new GpsDeviceState(state)));
                while (m_opened)
                {
                    string line = reader.ReadLine();
                    GpsPosition position;
                    if (line == null)
                    {
                        position = parser.Flush();
                        reader.BaseStream.Position = 0;
                        reader.DiscardBufferedData();
                        if (position == null && m_stop.WaitOne(1000))
                            break;
                    }
                    else
                        position = parser.Feed(line);
                    if (position == null)
                        continue;

                    // One epoch a second.
                    TimeSpan wait = due - DateTime.UtcNow;
                    if (wait > TimeSpan.Zero && m_stop.WaitOne(wait))
                        break;
                    due = DateTime.UtcNow.AddSeconds(1);
                    if (!m_opened)
                        break;

                    GpsServiceState fix = position.LatitudeValid && position.LongitudeValid ? GpsServiceState.On : GpsServiceState.Off;
                    if (fix != state)
                    {
                        state = fix;
                        if (DeviceStateChanged != null)
                            DeviceStateChanged(this, new DeviceStateChangedEventArgs(new GpsDeviceState(state)));
                    }
                    if (LocationChanged != null)
                        LocationChanged(this, new LocationChangedEventArgs(position));
                }
            }
            finally
            {
                reader.Close();
            }
        }
    }

    /// <summary>
    /// Builds one GpsPosition per epoch from the sentences of that epoch. An epoch ends where a
    /// GGA or RMC brings another time of day. Satellites and date carry over from earlier epochs.
    /// </summary>
    internal class NmeaParser
    {
        private GpsPosition m_pos = new GpsPosition();
        private bool m_hasData;
        private string m_time;
        private bool m_gsaSeen;
        private DateTime m_date = DateTime.MinValue;
        private List<int> m_solution = new List<int>();
        private Dictionary<string, List<Satellite>> m_inView = new Dictionary<string, List<Satellite>>();
        private Dictionary<string, List<Satellite>> m_pending = new Dictionary<string, List<Satellite>>();
        private Dictionary<string, int> m_inViewCount = new Dictionary<string, int>();

        /// <summary>Takes one line; returns the previous epoch when this line starts a new one.</summary>
        public GpsPosition Feed(string line)
        {
            string[] f = Split(line);
            if (f == null || f[0].Length < 5)
                return null;
            string type = f[0].Substring(f[0].Length - 3);
            string talker = f[0].Substring(0, f[0].Length - 3);
            GpsPosition done = null;
            if ((type == "GGA" || type == "RMC") && f.Length > 1 && f[1].Length > 0)
            {
                if (m_time != null && f[1] != m_time)
                    done = Flush();
                m_time = f[1];
            }
            switch (type)
            {
                case "GGA": Gga(f); break;
                case "RMC": Rmc(f); break;
                case "GSA": Gsa(f); break;
                case "GSV": Gsv(f, talker); break;
                default: return done;
            }
            m_hasData = true;
            return done;
        }

        /// <summary>Ends the epoch in hand; null when it holds nothing.</summary>
        public GpsPosition Flush()
        {
            GpsPosition pos = m_pos;
            bool hasData = m_hasData;
            string time = m_time;
            m_pos = new GpsPosition();
            m_hasData = false;
            m_time = null;
            m_gsaSeen = false;
            if (!hasData)
                return null;

            int hours, minutes;
            double seconds;
            if (time != null && time.Length >= 6 && m_date != DateTime.MinValue
                && int.TryParse(time.Substring(0, 2), out hours) && int.TryParse(time.Substring(2, 2), out minutes)
                && Number(time.Substring(4), out seconds))
            {
                pos.Time = m_date.AddHours(hours).AddMinutes(minutes).AddSeconds(seconds);
                pos.TimeValid = true;
            }
            List<Satellite> inView = new List<Satellite>();
            foreach (List<Satellite> list in m_inView.Values)
                inView.AddRange(list);
            List<Satellite> inSolution = new List<Satellite>();
            foreach (int id in m_solution)
            {
                Satellite sat = inView.Find(delegate(Satellite s) { return s.Id == id; });
                if (sat == null)
                {
                    sat = new Satellite();
                    sat.Id = id;
                }
                inSolution.Add(sat);
            }
            pos.m_inView = inView.ToArray();
            pos.m_inSolution = inSolution.ToArray();
            if (m_inViewCount.Count > 0)
            {
                pos.SatellitesInViewCountValid = true;
                foreach (int count in m_inViewCount.Values)
                    pos.SatellitesInViewCount += count;
            }
            return pos;
        }

        private void Gga(string[] f)
        {
            if (f.Length < 10)
                return;
            int quality;
            int.TryParse(f[6], out quality);
            int used;
            if (int.TryParse(f[7], out used))
            {
                m_pos.SatelliteCount = used;
                m_pos.SatelliteCountValid = true;
            }
            if (quality == 0)
                return;
            SetLatLon(f[2], f[3], f[4], f[5]);
            double alt;
            if (Number(f[9], out alt))
            {
                m_pos.SeaLevelAltitude = (float)alt;
                m_pos.SeaLevelAltitudeValid = true;
            }
        }

        private void Rmc(string[] f)
        {
            if (f.Length < 10)
                return;
            DateTime date;
            if (DateTime.TryParseExact(f[9], "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out date))
                m_date = date;
            if (f[2] != "A")
                return;
            SetLatLon(f[3], f[4], f[5], f[6]);
            double value;
            if (Number(f[7], out value))
            {
                m_pos.Speed = (float)value;
                m_pos.SpeedValid = true;
            }
            if (Number(f[8], out value))
                m_pos.Heading = (float)value;
        }

        private void Gsa(string[] f)
        {
            if (!m_gsaSeen)
                m_solution.Clear();
            m_gsaSeen = true;
            for (int i = 3; i < 15 && i < f.Length; i++)
            {
                int id;
                if (int.TryParse(f[i], out id))
                    m_solution.Add(id);
            }
            if (!m_pos.SatelliteCountValid || m_solution.Count > 0)
            {
                m_pos.SatelliteCount = m_solution.Count;
                m_pos.SatelliteCountValid = true;
            }
        }

        private void Gsv(string[] f, string talker)
        {
            int total, number, inView;
            if (f.Length < 4 || !int.TryParse(f[1], out total) || !int.TryParse(f[2], out number) || !int.TryParse(f[3], out inView))
                return;
            if (number == 1 || !m_pending.ContainsKey(talker))
                m_pending[talker] = new List<Satellite>();
            for (int i = 4; i + 1 < f.Length; i += 4)
            {
                Satellite sat = new Satellite();
                if (!int.TryParse(f[i], out sat.Id))
                    continue;
                int.TryParse(f[i + 1], out sat.Elevation);
                if (i + 2 < f.Length)
                    int.TryParse(f[i + 2], out sat.Azimuth);
                if (i + 3 < f.Length)
                    int.TryParse(f[i + 3], out sat.SignalStrength);
                m_pending[talker].Add(sat);
            }
            if (number == total)
            {
                m_inView[talker] = m_pending[talker];
                m_inViewCount[talker] = inView;
                m_pending.Remove(talker);
            }
        }

        private void SetLatLon(string lat, string ns, string lon, string ew)
        {
            double value;
            if (Number(lat, out value) && (ns == "N" || ns == "S"))
            {
                m_pos.Latitude = Degrees(value) * (ns == "S" ? -1 : 1);
                m_pos.LatitudeValid = true;
            }
            if (Number(lon, out value) && (ew == "E" || ew == "W"))
            {
                m_pos.Longitude = Degrees(value) * (ew == "W" ? -1 : 1);
                m_pos.LongitudeValid = true;
            }
        }

        // NMEA angles are dddmm.mmmm.
        private static double Degrees(double value)
        {
            double degrees = Math.Floor(value / 100);
            return degrees + (value - degrees * 100) / 60;
        }

        private static bool Number(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        // The fields of a sentence whose checksum is right, else null.
        private static string[] Split(string line)
        {
            line = line.Trim();
            int star = line.LastIndexOf('*');
            if (!line.StartsWith("$") || star < 0 || star + 3 != line.Length)
                return null;
            int sum = 0;
            for (int i = 1; i < star; i++)
                sum ^= line[i];
            int given;
            if (!int.TryParse(line.Substring(star + 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out given) || given != sum)
                return null;
            return line.Substring(1, star - 1).Split(',');
        }
    }
}
