using System;
using MiveRix.SmartDevice.Component;
using MiveRix.SmartDevice.Classes;
using System.Windows.Forms;
using System.Reflection;

namespace MiveRix.SmartDevice
{
    static class Startup
    {
        internal static Localization Locale = new Localization();
        /// <summary>
        /// Set only when this is the first instance; Common and the RF form reach the image form through it.
        /// </summary>
        internal static ImageProcessing frmImageProcessing;
        internal static Common Common = new Common();
        /// <summary>
        /// The live sticky settings; made before the image form, whose constructor reads them in.
        /// </summary>
        internal static clsStickyAppSettings gbl_Settings = new clsStickyAppSettings();

        [MTAThread]
        static void Main()
        {
            try
            {
                //
                //  Initialize resource file / application title
                //
                Startup.Locale.SetResourceFile("MiveRix.SmartDevice.ResourceFiles.Locale", Assembly.GetExecutingAssembly());
                Common.m_ApplicationTitle = Locale.GetResourceFileString("ApplicationTitle");
                Cursor.Current = Cursors.WaitCursor;

                MiveRix.SmartDevice.Component.PreviousInstance objPI = new MiveRix.SmartDevice.Component.PreviousInstance();
                // A second launch with the same assembly name and title brings the first to the
                // front and exits without creating the image form.
                if (objPI.PreviousInstanceExist(Assembly.GetExecutingAssembly().GetName().Name, Common.ApplicationTitle) == false)
                {
                    frmImageProcessing = new ImageProcessing();
                    // A Windows CE form fills the screen, and the form sizes the imager view by
                    // the screen; on a desktop it has to be asked to.
                    frmImageProcessing.StartPosition = FormStartPosition.Manual;
                    frmImageProcessing.Location = Screen.PrimaryScreen.WorkingArea.Location;
                    frmImageProcessing.ClientSize = Screen.PrimaryScreen.WorkingArea.Size;
                    Application.Run(frmImageProcessing);
                }
                else
                {
                    Application.Exit();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }
    }
}
