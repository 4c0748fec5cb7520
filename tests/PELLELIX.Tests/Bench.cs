using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PELLELIX;

/// <summary>
/// The supplicant stand-in started with the given access points and networks, and the program's
/// MainForm shown against it, as Program.Main joins them.
/// </summary>
sealed class Bench : IDisposable
{
    public const string Home = "00:11:22:33:44:55\t2437\t-52\t[WPA2-PSK-CCMP][ESS]\thome";
    public const string Cafe = "66:77:88:99:aa:bb\t5180\t-70\t[ESS]\tcafe";

    public readonly MainForm Main;
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "pellelix-test-" + Guid.NewGuid().ToString("N"));
    private readonly Process m_service;

    public Bench(string accessPoints, string config = "")
    {
        Directory.CreateDirectory(Dir);
        WriteScan(accessPoints);
        File.WriteAllText(Path.Combine(Dir, "wpa.conf"), config);
        string exe = Path.Combine(Path.GetDirectoryName(typeof(Bench).Assembly.Location), "WpaSupplicant.exe");
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" -i wlan0 -c \"" + Path.Combine(Dir, "wpa.conf") + "\"");
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        start.EnvironmentVariables["WPA_SCAN_FILE"] = Path.Combine(Dir, "scan.txt");
        m_service = Process.Start(start);
        m_service.StandardOutput.ReadLine(); // printed once its queues are open
        Main = new MainForm();
        Main.Show();
    }

    public void WriteScan(string accessPoints)
    {
        File.WriteAllText(Path.Combine(Dir, "scan.txt"), accessPoints + "\n");
    }

    public string Request(string command)
    {
        string reply = "";
        Main.comm.request(command, ref reply);
        return reply;
    }

    public string[] Rows()
    {
        return Rows(Main.multiNetworkListBox);
    }

    public static string[] Rows(ListView list)
    {
        return list.Items.Cast<ListViewItem>()
            .Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)).TrimEnd()).ToArray();
    }

    /// <summary>Runs the message loop until the condition holds (the ctrl_iface timer polls events once a second).</summary>
    public static void Pump(Func<bool> until)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!until() && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    /// <summary>Calls act on the next form of type T once it is shown (modal forms included).</summary>
    public static void OnShown<T>(Action<T> act) where T : Form
    {
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
            if (form != null)
            {
                timer.Stop();
                timer.Dispose();
                act(form);
            }
        };
        timer.Start();
    }

    /// <summary>Presses OK; a form that stays open (its input refused) is cancelled, so no test hangs on it.</summary>
    public static void Ok(NetworkForm form)
    {
        Click(form, "okButton_Click");
        if (form.Visible) Click(form, "cancelButton_Click");
    }

    /// <summary>Runs act and returns the text of the message box it shows (closed at once), or null.</summary>
    public static string MessageOf(Action act)
    {
        string text = null;
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
            {
                text = Get<string>(box, "msgbox_text");
                box.Close();
            }
        };
        timer.Start();
        act();
        timer.Dispose();
        return text;
    }

    public static T Get<T>(object o, string field)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null) return (T)f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, field);
    }

    public static object Call(object o, string method, params object[] args)
    {
        return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
    }

    /// <summary>Clicks a menu item or button by its handler.</summary>
    public static void Click(object form, string handler)
    {
        Call(form, handler, form, EventArgs.Empty);
    }

    public void Dispose()
    {
        // The next MainForm's links get the same reply queue names, so these are closed first.
        Get<System.Windows.Forms.Timer>(Main.comm, "timer").Enabled = false;
        Get<wpa_ctrl>(Main.comm, "ctrl").close();
        Get<wpa_ctrl>(Main.comm, "monitor").close();
        Main.Dispose();
        m_service.Kill();
        m_service.WaitForExit();
        Directory.Delete(Dir, true);
    }
}
