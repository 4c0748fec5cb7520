/*
 * Test helpers that drive the form through reflection and keep its modal boxes from blocking. Get,
 * Set and Call read fields and invoke private methods, and Click calls a handler with the object
 * as its own sender and EventArgs.Empty. Answering runs an action while a 50 ms Windows Forms
 * timer polls the open forms; because a modal box pumps messages while it blocks, the timer's
 * ticks answer it from inside that wait. NewPad, TempSettings and Stroke build on these calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Pad = SignatureCapture.SignatureCapture;

// Reaches the form's private members and answers the modal boxes its handlers open.
static class Ui
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static object Get(object o, string name)
    {
        // Private fields of a base type are not returned through a derived type, so each type up
        // the chain is searched with DeclaredOnly.
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
            if (f != null)
                return f.GetValue(o);
        }
        throw new MissingFieldException(name);
    }

    public static void Set(object o, string name, object value)
    {
        o.GetType().GetField(name, All).SetValue(o, value);
    }

    public static object Call(object o, string name, params object[] args)
    {
        try
        {
            return o.GetType().GetMethod(name, All).Invoke(o, args);
        }
        catch (TargetInvocationException e)
        {
            // The handler's own exception is rethrown, so tests see it rather than the reflection
            // wrapper.
            throw e.InnerException;
        }
    }

    public static void Click(object o, string handler)
    {
        Call(o, handler, o, EventArgs.Empty);
    }

    // Runs act; every modal box that opens meanwhile is answered Yes (or OK, or closed), a file
    // dialog gets file typed in and is answered Save or Open, and what each box said is returned
    // in order.
    public static List<string> Answering(Action act, string file = null)
    {
        List<string> said = new List<string>();
        HashSet<Form> seen = new HashSet<Form>();
        Timer timer = new Timer();
        timer.Interval = 50;
        timer.Tick += delegate
        {
            // The list is copied first because answering closes forms and would change the
            // collection during the loop.
            foreach (Form f in new List<Form>(Forms()))
            {
                if (!f.Modal || !f.Visible)
                    continue;
                FieldInfo text = f.GetType().GetField("msgbox_text", All);
                // Ticks repeat until a box closes, and the seen set records each box only once.
                if (seen.Add(f))
                    said.Add(text != null ? (string)text.GetValue(f) : f.GetType().Name + ": " + Labels(f));
                Button b = Find(f, "Yes") ?? Find(f, "OK");
                // File dialogs are recognised by a Save or Open button, and get the name typed
                // into every editable combo box only when a file was given.
                if (b == null && file != null && (b = Find(f, "Save") ?? Find(f, "Open")) != null)
                    foreach (Control c in f.Controls)
                        if (c is ComboBox && ((ComboBox)c).DropDownStyle != ComboBoxStyle.DropDownList)
                            c.Text = file;
                if (b != null)
                    b.PerformClick();
                else if (text == null)
                    f.Close();
            }
        };
        timer.Start();
        // The timer is stopped and disposed even when the action throws.
        try { act(); }
        finally { timer.Stop(); timer.Dispose(); }
        return said;
    }

    static IEnumerable<Form> Forms()
    {
        foreach (Form f in Application.OpenForms)
            yield return f;
    }

    public static Button Find(Control c, string text)
    {
        foreach (Control child in c.Controls)
        {
            Button b = child as Button;
            // The search is depth first and skips hidden buttons, so the first visible match in
            // control order wins.
            if (b != null && b.Visible && b.Text == text)
                return b;
            b = Find(child, text);
            if (b != null)
                return b;
        }
        return null;
    }

    static string Labels(Control c)
    {
        string s = "";
        foreach (Control child in c.Controls)
            s += (child is Label && child.Visible ? child.Text + " | " : "") + Labels(child);
        return s;
    }

    public static Pad NewPad()
    {
        Pad pad = null;
        List<string> said = Answering(delegate { pad = new Pad(); });
        // A fresh form should open no box while starting, so any box fails the test with its text.
        if (said.Count != 0)
            throw new InvalidOperationException("the form said: " + said[0]);
        return pad;
    }

    // Points the form at copies of the shipped defaults (edited by the caller) and reads them.
    public static string[] TempSettings(Pad pad, Func<string, string> editApp = null, Func<string, string> editRf = null)
    {
        // A new directory per call keeps parallel or repeated tests from sharing settings files.
        string dir = Path.Combine(Path.GetTempPath(), "sigtests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string app = Path.Combine(dir, "app.exm"), rf = Path.Combine(dir, "rf.exm");
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        string appXml = File.ReadAllText(Path.Combine(bin, "SignatureCapture.exe.config.exm.default"));
        string rfXml = File.ReadAllText(Path.Combine(bin, "DemoRfSettings.exm.default"));
        File.WriteAllText(app, editApp == null ? appXml : editApp(appXml));
        File.WriteAllText(rf, editRf == null ? rfXml : editRf(rfXml));
        Set(pad, "exmFileName", app);
        Set(pad, "exmRfFileName", rf);
        // Reloading after the paths change makes the edited files take effect on the live form.
        Call(pad, "ReadExmFiles");
        return new string[] { app, rf };
    }

    public static Control Pen(Pad pad)
    {
        return (Control)Get(pad, "SigCtrl");
    }

    // A mouse stroke on the signature pad, as the user draws it.
    public static void Stroke(Control pen, params Point[] pts)
    {
        // Down at the first point, a move to every point including the first, then up at the last;
        // an empty array fails on pts[0].
        Call(pen, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, pts[0].X, pts[0].Y, 0));
        foreach (Point p in pts)
            Call(pen, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0));
        Call(pen, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, pts[pts.Length - 1].X, pts[pts.Length - 1].Y, 0));
    }
}
