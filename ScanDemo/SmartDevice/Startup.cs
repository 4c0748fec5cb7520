/*
 * Loads localized resource strings, takes the application title from them, and opens the Decode
 * form only when the previous-instance check returns false; any exception during startup is shown
 * in a warning box.
 */
using System;
using MiveRix.SmartDevice.Component;
using System.Windows.Forms;
using System.Reflection;

namespace MiveRix.SmartDevice
{
    static class Startup
    {
        internal static Localization Locale = new Localization();
        internal static Decode frmDecode;
        internal static Common Common = new Common();

        [MTAThread]
        static void Main()
        {
            try
            {
                //
                //  Initialize resource file / application title
                //
                Startup.Locale.SetResourceFile("MiveRix.SmartDevice.ResourceFiles.Locale", Assembly.GetExecutingAssembly());
                // Runs after SetResourceFile because the title lookup reads from the resource file
                // set on the line above.
                Common.m_ApplicationTitle = Locale.GetResourceFileString("ApplicationTitle");
                Cursor.Current = Cursors.WaitCursor;

                MiveRix.SmartDevice.Component.PreviousInstance objPI = new MiveRix.SmartDevice.Component.PreviousInstance();
                // The check is keyed on the assembly name and the application title.
                if (objPI.PreviousInstanceExist(Assembly.GetExecutingAssembly().GetName().Name, Common.ApplicationTitle) == false)
                {
                    frmDecode = new Decode();
                    Application.Run(frmDecode);
                }
                else
                {
                    // No form was created and no message loop started, so Main simply returns.
                    Application.Exit();
                }
            }
            catch (Exception exc)
            {
                // This also catches exceptions that escape Application.Run while the form is open.
                MessageBox.Show(exc.Message, Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }
    }
}
