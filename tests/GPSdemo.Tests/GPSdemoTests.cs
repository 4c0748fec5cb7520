/*
 * Tests for the GPS demo that drive `Form1` and `Logger` through reflection on their non-public
 * fields and handlers. Receiver output comes from an NMEA file named in the `GPS_NMEA` environment
 * variable. That file is either a one-epoch file built with `Sentence` and `Epoch`, or the
 * `track.nmea` recording beside the test assembly. `Pump` keeps the WinForms message loop running
 * until a condition holds, so work the form does in reply to incoming sentences reaches its
 * controls while a test waits. `AnswerMessageBoxes` closes dialogs that would otherwise block a
 * handler call. `LoggerTests` runs a `Logger` directly on an opened `Gps`, watching the two events
 * it raises.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GPSdemo;
using SatelliteData;
using Xunit;

public class GPSdemoTests : IDisposable
{
    /// <summary>
    /// Internal and static so `LoggerTests` can feed the same recording; it is resolved from the
    /// test assembly's location, not from the working directory.
    /// </summary>
    internal static readonly string Track = Path.Combine(Path.GetDirectoryName(typeof(GPSdemoTests).Assembly.Location), "track.nmea");
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own empty directory for
    /// generated NMEA files and logs.
    /// </summary>
    readonly string m_dir = Path.Combine(Path.GetTempPath(), "gpsdemo-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Set by `Start` or directly by a test, so `Dispose` can tear down whichever form the test
    /// built.
    /// </summary>
    Form1 m_form;

    public GPSdemoTests() { Directory.CreateDirectory(m_dir); }

    public void Dispose()
    {
        // Tests that never build a form leave this null. The logger is stopped and the receiver
        // closed before the form is disposed.
        if (m_form != null && !m_form.IsDisposed)
        {
            if (Get<Logger>(m_form, "oLogger") != null) Get<Logger>(m_form, "oLogger").Stop();
            if (Get<Gps>(m_form, "oGPS") != null) Get<Gps>(m_form, "oGPS").Close();
            m_form.Dispose();
        }
        // Recursive, so logs and generated NMEA files go with the directory.
        Directory.Delete(m_dir, true);
    }

    static string Sentence(string body)
    {
        // The NMEA checksum is the XOR of every character between `$` and `*`, written as two
        // upper-case hex digits. For example, the body "A" (0x41) gives "$A*41\r\n".
        int sum = 0;
        foreach (char c in body) sum ^= c;
        return "$" + body + "*" + sum.ToString("X2") + "\r\n";
    }

    // One epoch at 17:00:01 UTC on 13 Dec 2026: satellites 1 (zenith) and 2 in the solution, 3 in view only.
    static string Epoch(string lat, string ns, string lon, string ew, string alt)
    {
        // GGA reports fix quality 1 with 2 satellites and HDOP 1.2. GSA marks 01 and 02 as used.
        // GSV lists three satellites with elevation, azimuth and SNR (1 at 90°, 3 at elevation 45,
        // azimuth 45, SNR 30). RMC gives 10.0 knots on course 90.0.
        return Sentence("GPGGA,170001.00," + lat + "," + ns + "," + lon + "," + ew + ",1,02,1.2," + alt + ",M,0.0,M,,")
            + Sentence("GPGSA,A,3,01,02,,,,,,,,,,,2.0,1.2,1.6")
            + Sentence("GPGSV,1,1,03,01,90,000,45,02,30,270,40,03,45,045,30")
            + Sentence("GPRMC,170001.00,A," + lat + "," + ns + "," + lon + "," + ew + ",10.0,90.0,131226,,,A");
    }

    string Nmea(string text)
    {
        // A fresh GUID name per call, so one test can write several files without clashes.
        string path = Path.Combine(m_dir, Guid.NewGuid().ToString("N") + ".nmea");
        File.WriteAllText(path, text);
        return path;
    }

    static T Get<T>(object o, string field)
    {
        // Throws if no instance field of that name exists (`GetField` returns null) or if its
        // value is not a `T`.
        return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    static object Call(object o, string method, params object[] args)
    {
        // Exceptions thrown by the handler come back wrapped in a `TargetInvocationException`.
        return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
    }

    static bool Pump(Func<bool> until, int ms = 6000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // `DoEvents` dispatches queued messages, so form updates made in reply to the receiver can
        // run while the test thread waits.
        while (!until() && watch.ElapsedMilliseconds < ms)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        // The final check decides the result, so callers can assert on it or ignore it. `Pump(()
        // => false, n)` is simply an n-millisecond wait that keeps the loop running.
        return until();
    }

    // Form1 started on the given receiver output, shown until the first fix reached the Heading tab.
    Form1 Start(string nmeaPath)
    {
        // Set before `Form1` is constructed, so the path is already in place while the form and
        // its `Gps` are being built.
        Environment.SetEnvironmentVariable("GPS_NMEA", nmeaPath);
        m_form = new Form1();
        m_form.Show();
        // "---------" is the label's text before any fix; a changed latitude shows that at least
        // one epoch reached the Heading tab, within the default 6 s.
        Assert.True(Pump(() => Get<Label>(m_form, "lblLatitude").Text != "---------"));
        return m_form;
    }

    // Closes the message boxes that the code under test shows, collecting their texts.
    static System.Windows.Forms.Timer AnswerMessageBoxes(List<string> texts)
    {
        // A WinForms timer ticks on the UI thread. A modal message box runs its own message loop,
        // so the timer still fires while the code under test is blocked in it. Disposing the
        // returned timer (the callers' `using`) stops it.
        var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += delegate
        {
            // Every open form that is not a `Form1` is treated as a dialog: its title and the
            // texts of its direct child controls are recorded as "title: texts", then it is
            // closed.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !(f is Form1)).ToList())
            {
                texts.Add(f.Text + ": " + string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)));
                f.Close();
            }
        };
        timer.Start();
        return timer;
    }

    /// <summary>
    /// 4736.5860 is 47° 36.5860 min, and 0.5860 min × 60 = 35.16 sec. Likewise 20.2115 min gives 20
    /// min 12.69 sec. Altitude 54.8 m × 3.28084 = 179.8 ft, and 1.5 m gives 4.9 ft, padded to "
    /// 4.9".
    /// </summary>
    [Theory]
    [InlineData("4736.5860", "N", "12220.2115", "W", "54.8", "47° 36min 35.16sec N", "122° 20min 12.69sec W", "179.8 Feet")]
    [InlineData("3351.0000", "S", "15112.6000", "E", "1.5", "33° 51min 0.00sec S", "151° 12min 36.00sec E", "  4.9 Feet")]
    public void HeadingTab_ShowsClockStatusPositionAndAltitude(string lat, string ns, string lon, string ew, string alt,
        string latText, string lonText, string altText)
    {
        Form1 form = Start(Nmea(Epoch(lat, ns, lon, ew, alt)));
        // The expected clock is the UTC time and date from RMC converted to the machine's local
        // zone. Month and day are written without leading zeros.
        DateTime local = new DateTime(2026, 12, 13, 17, 0, 1, DateTimeKind.Utc).ToLocalTime();
        Assert.Equal(latText, Get<Label>(form, "lblLatitude").Text);
        Assert.Equal(lonText, Get<Label>(form, "lblLongitude").Text);
        Assert.Equal(altText, Get<Label>(form, "lblAltitude").Text);
        Assert.Equal(local.Month + "/" + local.Day + "/" + local.Year + " " + local.ToString("HH:mm:ss"), Get<Label>(form, "lblClock").Text);
        // Three comes from the GSV satellite count and two from the satellites the fix uses.
        Assert.Equal("Of 3 Satellites Visible, 2 are Useful.", Get<Label>(form, "lblStatus").Text);
        Heading.Heading heading = Get<Heading.Heading>(form, "heading1");
        // Bearing is the RMC course. The speed field is 10.0 knots, and 10 × 1.15078 ≈ 11.5 mph,
        // compared to one decimal place.
        Assert.Equal(90f, heading.Bearing);
        Assert.Equal(11.5, heading.SpeedInMPH, 1);
    }

    [Fact]
    public void SatellitesTab_PlotsSatellitesAndSignalBars()
    {
        Form1 form = Start(Nmea(Epoch("4736.5860", "N", "12220.2115", "W", "54.8")));
        var map = Get<SatelliteMap.SatelliteMap>(form, "satelliteMap1");
        var bars = Get<SignalStrength.SignalStrength>(form, "signalStrength1");
        Bitmap plot = new Bitmap(map.Width, map.Height);
        map.DrawToBitmap(plot, new Rectangle(0, 0, map.Width, map.Height));
        // Elevation sets the distance from the centre: 90° (satellite 1) is the centre, and 45° is
        // half the plot radius out. Radius is half the shorter side less 8 px. Azimuth turns
        // clockwise from the top, hence x uses sine and y uses minus cosine.
        float radius = Math.Min(map.Width, map.Height) / 2f - 8, cx = map.Width / 2f, cy = map.Height / 2f;
        // Satellite 1 at the zenith is in the solution: filled. Satellite 3 (az 45, el 45) is not: a ring.
        Assert.Equal(Color.Lime.ToArgb(), plot.GetPixel((int)cx, (int)cy).ToArgb());
        // Satellite 3 at azimuth 45: on a 200×200 map the radius is 92, so it sits about 32.5 px
        // right of and above the centre.
        float x3 = cx + radius / 2 * (float)Math.Sin(Math.PI / 4), y3 = cy - radius / 2 * (float)Math.Cos(Math.PI / 4);
        Assert.Equal(Color.Black.ToArgb(), plot.GetPixel((int)x3, (int)y3).ToArgb());
        // Four pixels right of the symbol's centre falls on the ring outline, drawn yellow for a
        // satellite outside the solution.
        Assert.Equal(Color.Yellow.ToArgb(), plot.GetPixel((int)x3 + 4, (int)y3).ToArgb());

        Bitmap strip = new Bitmap(bars.Width, bars.Height);
        bars.DrawToBitmap(strip, new Rectangle(0, 0, bars.Width, bars.Height));
        // Bars take twelve equal slots in the order the satellites are listed. Slot 0 holds
        // satellite 1 and slot 2 holds satellite 3.
        float slot = bars.Width / 12f;
        Assert.Equal(Color.Lime.ToArgb(), strip.GetPixel((int)(slot / 2), bars.Height - 1).ToArgb());
        // The bottom row is inside every non-empty bar. Its colour marks use in the solution: lime
        // for satellite 1, yellow for satellite 3.
        Assert.Equal(Color.Yellow.ToArgb(), strip.GetPixel((int)(slot * 2.5), bars.Height - 1).ToArgb());
        Assert.Equal(Color.Black.ToArgb(), strip.GetPixel((int)(slot * 2.5), 0).ToArgb()); // 30 of 50: not full
    }

    [Fact]
    public void LoggerTab_StartThenStop_LeavesTrackOfThePositions()
    {
        Form1 form = Start(Track);
        string log = Path.Combine(m_dir, "walk.log");
        // Tab 2 is the logger tab. With it selected, the shared Action menu item reads "Start
        // Logger" rather than the raw-data wording.
        Get<TabControl>(form, "tabControl1").SelectedIndex = 2;
        Get<TextBox>(form, "textBoxFilename").Text = log;
        Get<TextBox>(form, "textBoxTrackName").Text = "Morning walk";
        Get<TextBox>(form, "textBoxTrackDescription").Text = "Lake loop, by hand\r\nsecond line";
        Get<ComboBox>(form, "cboTrackColor").SelectedItem = "Magenta";
        // A one-unit interval, so several rows are written within the wait below.
        Get<TextBox>(form, "textBoxLoggerInterval").Text = "1";
        Logger logger = Get<Logger>(form, "oLogger");
        MenuItem action = Get<MenuItem>(form, "mnuAction");
        Assert.Equal("Start Logger", action.Text);

        // The same handler toggles the logger: this first call starts it and flips the menu text.
        Call(form, "mnuAction_Click", action, EventArgs.Empty);
        Assert.True(logger.Enable);
        Assert.Equal("Stop Logger", action.Text);
        // Waits for the header plus at least three rows, but does not assert; the row checks below
        // catch a short log.
        Pump(() => File.ReadAllLines(log).Length >= 4, 5000);
        var shown = new List<string>();
        // Stopping shows a "Log File" message box. Without the timer closing it, this call would
        // block.
        using (AnswerMessageBoxes(shown))
            Call(form, "mnuAction_Click", action, EventArgs.Empty);

        Assert.False(logger.Enable);
        Assert.Equal("Start Logger", action.Text);
        Assert.Single(shown, t => t.StartsWith("Log File"));
        string[] rows = File.ReadAllLines(log);
        Assert.Equal("type,time,latitude,longitude,alt,name,desc,color", rows[0]);
        // Only the first track row carries name, description and colour. The description's CRLF
        // becomes a space, and the field is quoted because it holds a comma.
        Assert.EndsWith(",Morning walk,\"Lake loop, by hand second line\",Magenta", rows[1]);
        // The expected positions are built from the recording's northern GGA sentences. Latitude
        // is 47 plus minutes/60, longitude is minus (122 plus minutes/60), both to six decimals,
        // with altitude from field 9. For example, 4736.5860 gives 47.609767 and 12220.2115 gives
        // -122.336858.
        string[] positions = File.ReadAllLines(Track).Where(l => l.StartsWith("$GPGGA") && l.Contains(",N,"))
            .Select(l => l.Split(',')).Select(f => (47 + double.Parse(f[2].Substring(2)) / 60).ToString("0.000000") + ","
                + (-(122 + double.Parse(f[4].Substring(3)) / 60)).ToString("0.000000") + "," + f[9]).ToArray();
        foreach (string row in rows.Skip(1))
        {
            string[] f = row.Split(',');
            Assert.Equal("T", f[0]);
            // Fields 2 to 4 (latitude, longitude, altitude) must match some GGA of the recording.
            // The time in field 1 is not checked.
            Assert.Contains(f[2] + "," + f[3] + "," + f[4], positions);
        }
        Assert.True(rows.Length >= 3);
        // Later rows leave name, description and colour empty, so they end in three commas.
        Assert.All(rows.Skip(2), r => Assert.EndsWith(",,,", r));
    }

    [Theory]
    [InlineData("", '7', false)]
    [InlineData("12", 'a', true)]
    [InlineData("123", '4', false)]
    [InlineData("1234", '5', true)]
    [InlineData("1234", '\b', false)]
    public void LoggerTab_IntervalTakesUpToFourDigits(string text, char key, bool refused)
    {
        // The form is never shown here; only its handler and text box are exercised.
        m_form = new Form1();
        Get<TextBox>(m_form, "textBoxLoggerInterval").Text = text;
        var e = new KeyPressEventArgs(key);
        Call(m_form, "textBoxLoggerInterval_KeyPress", null, e);
        Assert.Equal(refused, e.Handled);
    }

    [Fact]
    public void LoggerTab_EmptyIntervalWarnsAndFallsBackToFive()
    {
        m_form = new Form1();
        TextBox interval = Get<TextBox>(m_form, "textBoxLoggerInterval");
        interval.Text = "";
        var shown = new List<string>();
        using (AnswerMessageBoxes(shown))
            Call(m_form, "textBoxLoggerInterval_LostFocus", interval, EventArgs.Empty);
        Assert.Equal("5", interval.Text);
        Assert.Single(shown, t => t.StartsWith("Interval Error"));
    }

    [Fact]
    public void RawDataTab_ShowsSentencesExceptWhilePaused()
    {
        Environment.SetEnvironmentVariable("GPS_NMEA", Track);
        m_form = new Form1();
        RawData.RawData raw = Get<RawData.RawData>(m_form, "rawData1");
        // The raw-data view is pointed at the recording before `Show`, as well as the form's
        // receiver.
        raw.PortName = Track;
        m_form.Show();
        Get<TabControl>(m_form, "tabControl1").SelectedIndex = 3;
        MenuItem action = Get<MenuItem>(m_form, "mnuAction");
        Assert.Equal("Pause Data", action.Text);
        // The lines the view holds. They are snapshotted under a lock on the list itself, so a
        // read never sees it half-changed.
        List<string> lines = Get<List<string>>(raw, "m_lines");
        Func<string> shown = () => { lock (lines) return string.Join("\n", lines); };
        Assert.True(Pump(() => shown().Contains("$GPGGA,170001.00")));

        Call(m_form, "mnuAction_Click", action, EventArgs.Empty);
        Assert.Equal("Resume Data", action.Text);
        // A short wait lets lines already in flight land before the paused snapshot is taken.
        // Nothing may change in the 1.5 s after it.
        Pump(() => false, 300);
        string paused = shown();
        Pump(() => false, 1500);
        Assert.Equal(paused, shown());

        Call(m_form, "mnuAction_Click", action, EventArgs.Empty);
        Assert.Equal("Pause Data", action.Text);
        // After resuming, new lines must arrive within 3 s.
        Assert.True(Pump(() => shown() != paused, 3000));
    }

    [Fact]
    public void Escape_StopsLoggerClosesGpsAndForm()
    {
        Form1 form = Start(Track);
        Logger logger = Get<Logger>(form, "oLogger");
        logger.Filename = Path.Combine(m_dir, "exit.log");
        logger.Start();
        // Escape goes through the form's KeyDown handler. It must stop the logger, close the
        // receiver and close the form.
        Call(form, "Form1_KeyDown", form, new KeyEventArgs(Keys.Escape));
        Pump(() => false, 300);
        Assert.False(logger.Enable);
        Assert.False(Get<Gps>(form, "oGPS").Opened);
        // Either closing disposed the form, or it is at least hidden.
        Assert.True(form.IsDisposed || !form.Visible);
    }

    [Fact]
    public void About_ShowsGPSdemoVersionAndCopyright()
    {
        var box = new MiveRix.Embedded.Utility.AboutBox(typeof(Form1).Assembly, true);
        box.Show();
        Application.DoEvents();
        Label text = Get<Label>(box, "lblPor");
        Assert.Equal("GPSdemo", box.Text);
        Assert.StartsWith("Ver. 1.0.0.0", text.Text);
        Assert.Contains("Copyright", text.Text);
        box.Close();
    }

    [Fact]
    public void KeepAwakeTimer_ResetsTheIdleTimer()
    {
        m_form = new Form1();
        // The keep-awake timer fires once a minute.
        Assert.Equal(60000, Get<System.Windows.Forms.Timer>(m_form, "timerNoSuspend").Interval);
        // Calling the tick directly only has to complete without throwing.
        Call(m_form, "timerNoSuspend_Tick", null, EventArgs.Empty);
    }
}

public class LoggerTests : IDisposable
{
    /// <summary>
    /// Per-instance directory, created by the constructor and removed by `Dispose`, as in
    /// `GPSdemoTests`.
    /// </summary>
    readonly string m_dir = Path.Combine(Path.GetTempPath(), "gpsdemo-logger-" + Guid.NewGuid().ToString("N"));
    public LoggerTests() { Directory.CreateDirectory(m_dir); }
    public void Dispose() { Directory.Delete(m_dir, true); }

    Logger Watch(Gps gps, List<string> events)
    {
        // Both events are recorded as prefixed strings, so a test can tell which one fired and how
        // often. The short interval of 200 lets rows pile up within a few seconds.
        Logger logger = new Logger(gps);
        logger.ErrorMessageEvent += (s, e) => events.Add("error: " + e.Message);
        logger.LoggerStoppedEvent += (s, e) => events.Add("stopped: " + e.Message);
        logger.Interval = 200;
        return logger;
    }

    Gps OpenGps()
    {
        // Set before `Gps` is constructed, as `Start` does for the form.
        Environment.SetEnvironmentVariable("GPS_NMEA", GPSdemoTests.Track);
        Gps gps = new Gps();
        gps.Open();
        return gps;
    }

    [Fact]
    public void Stop_ClearsEnableAtOnceAndRaisesNothing()
    {
        Gps gps = OpenGps();
        var events = new List<string>();
        Logger logger = Watch(gps, events);
        logger.Filename = Path.Combine(m_dir, "t.log");
        logger.Start();
        // Lets rows accumulate. `rows > 2` below requires the header and at least two positions.
        Thread.Sleep(2500);
        logger.Stop();
        Assert.False(logger.Enable);
        int rows = File.ReadAllLines(logger.Filename).Length;
        Assert.True(rows > 2);
        // Stop must be final: the row count is unchanged 600 ms later, and a normal stop raises
        // neither event.
        Thread.Sleep(600);
        gps.Close();
        Assert.Equal(rows, File.ReadAllLines(logger.Filename).Length);
        Assert.Empty(events);
    }

    [Fact]
    public void FailedWrite_StopsTheLoggerAndRaisesLoggerStopped()
    {
        Gps gps = OpenGps();
        var events = new List<string>();
        Logger logger = Watch(gps, events);
        // On Linux every write to /dev/full fails with "no space", so the first row cannot be
        // written.
        logger.Filename = "/dev/full";
        logger.Start();
        // Waits without pumping messages, so the events are counted on whatever thread raises
        // them. A failed write must raise exactly one `LoggerStoppedEvent` and no
        // `ErrorMessageEvent`.
        SpinWait.SpinUntil(() => events.Count > 0, 5000);
        gps.Close();
        Assert.False(logger.Enable);
        Assert.Single(events);
        Assert.StartsWith("stopped: ", events[0]);
    }

    [Fact]
    public void StartOnUnwritablePath_RaisesErrorMessageAndStaysOff()
    {
        var events = new List<string>();
        Logger logger = Watch(new Gps(), events);
        // The parent directory does not exist. Start throws (directory-not-found is an
        // `IOException`), raises `ErrorMessageEvent` once, and leaves Enable false. The `Gps` here
        // is never opened.
        logger.Filename = Path.Combine(m_dir, "missing", "t.log");
        Assert.ThrowsAny<IOException>(() => logger.Start());
        Assert.False(logger.Enable);
        Assert.Single(events);
        Assert.StartsWith("error: ", events[0]);
    }
}
