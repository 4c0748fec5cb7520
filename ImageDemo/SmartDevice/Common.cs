using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MiveRix.SmartDevice.Component;

namespace MiveRix.SmartDevice
{
   /// <summary>
   /// This class serves as the mechanism for holding variables and methods that will be
   /// shared among each form in the Smart Device Application.
   /// </summary>
   internal class Common : IDisposable
   {
      /// <summary>
      /// Values are matched by name in ConfirmAction, which picks the locale prompt for each.
      /// </summary>
      internal enum Action
      {
         CloseForm = 0,
         ExitApplication = 1,
         RestoreDefaults = 2,
         SaveSettings = 3
      }
      public enum ApplicationForm
      {
         ImageProcessing = 0,
         RFSetup = 1
      }
      internal enum ExmFileTypes
      {
         Application = 0,
         RfSettings = 1
      }
      internal enum OS_Platform
      {
         PocketPC = 0,
         SmartPhone = 1,
         Unknown = 2,
         WindowsCE = 3,
         Windows = 4
      }
      internal enum SoundFile
      {
         Failure = 0,
         Success = 1,
         Click = 2
      }

      #region Class Member Declarations

      internal RFSetup frmRFSetup;
      /// <summary>
      /// WindowsCE is only the initializer; the constructor's switch always overwrites it unless an
      /// exception is thrown before the switch, in which case it stays WindowsCE.
      /// </summary>
      private readonly OS_Platform m_Platform = OS_Platform.WindowsCE;
      private readonly MiveRix.Embedded.Utility.UtilMethods.KeyboardType m_DeviceKeyboardType;
      // Common Data
      internal String m_ApplicationTitle;
      // XML Configuration data
      private readonly String m_ExeDirectory;
      /// <summary>
      /// Root-relative storage folder; both working settings files live here, not beside the
      /// executable.
      /// </summary>
      private readonly String m_IpsmDirectory = "\\Honeywell";
      private readonly String m_AppConfigExmName;
      private readonly String m_AppConfigExm;
      private readonly String m_RfSettingsExm;
      // Application-Wide Settings
      private ConfigurationManagerEXM oAppSettings;
      private ConfigurationManagerEXM oRfSettings;
      private Byte[] m_BytesFailure;
      private Byte[] m_BytesSuccess;
      private Byte[] m_BytesClick;
      private ApplicationForm m_ActiveForm;
      #endregion
      #region DLL Imports
      //----------------------------------------
      // Get Platform
      //----------------------------------------
      [DllImport("coredll.dll", EntryPoint = "SystemParametersInfo", CharSet = CharSet.Unicode, SetLastError = true)]
      private static extern bool IdentifyPlatform([In]int iAction, [In]int iParam, [In]System.Text.StringBuilder sParam, [In]int fWinIni);
      //----------------------------------------
      // Play sound
      //----------------------------------------
      [DllImport("coredll.dll", EntryPoint = "PlaySound", CharSet = CharSet.Unicode, SetLastError = true)]
      private static extern int PlaySoundFromBuffer([In]Byte[] szSound, [In]IntPtr hMod, [In]Int32 flags);
      private const int SND_ASYNC = 0x0001;
      private const int SND_MEMORY = 0x0004;
      #endregion

      #region Field Accessor Methods
      internal MiveRix.Embedded.Utility.UtilMethods.KeyboardType DeviceKeyboardType
      {
         get { return m_DeviceKeyboardType; }
      }
      internal OS_Platform Platform
      {
         get { return m_Platform; }
      }
      internal String ApplicationTitle
      {
         get { return m_ApplicationTitle; }
      }
      internal String ExeDirectory
      {
         get { return m_ExeDirectory; }
      }
      internal String IpsmDirectory
      {
         get { return m_IpsmDirectory; }
      }
      internal String AppConfigExmName
      {
         get { return m_AppConfigExmName; }
      }
      internal String AppConfigExm
      {
         get { return m_AppConfigExm; }
      }
      internal String RfSettingsExm
      {
         get { return m_RfSettingsExm; }
      }
      internal ApplicationForm ActiveForm
      {
         get { return m_ActiveForm; }
         set { m_ActiveForm = value; }
      }
      #endregion
      #region Form Operations
      /// <summary>
      /// The default constructor class
      /// </summary>
      public Common()
      {
         try
         {
            // Pocket PC, Smartphone, and in some cases, Standard OS devices will return "WindowsCE"
            // as the platform if being run in an emulator.
            System.Text.StringBuilder sbPlatform = new System.Text.StringBuilder(200);
            // 257 is the action code passed to SystemParametersInfo to get the platform name into
            // the 200-character buffer; the return value is ignored, so on failure the buffer
            // stays empty and the switch falls to WindowsCE.
            IdentifyPlatform(257, 200, sbPlatform, 0);

            // Because the platform name that is returned does not necessarily match the OS (i.e. "Windows CE"
            // is returned on the PocketPC 2003 and PDA 2003 emulator), we need to explicitly check for a
            // PocketPC or Smartphone environment first. Otherwise, the default platform is WindowsCE.
            switch (sbPlatform.ToString())
            {
               case "PocketPC":
                  m_Platform = OS_Platform.PocketPC;
                  break;
               case "SmartPhone":
                  m_Platform = OS_Platform.SmartPhone;
                  break;
               case "WindowsCE":
               default:
                  m_Platform = OS_Platform.WindowsCE;
                  break;
            }

            // Determine the device keyboard type
            m_DeviceKeyboardType = MiveRix.Embedded.Utility.UtilMethods.GetKeyboardType();

            // Get sound effects
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            // Resource names are case-sensitive and made from the default namespace plus folder;
            // "click.wav" is lowercase while the other two are not, so renaming a file means
            // changing the string here.
            Stream myStream = thisAssembly.GetManifestResourceStream("MiveRix.SmartDevice.Media.Failure.wav");
            m_BytesFailure = new Byte[myStream.Length];
            // A single Read call is relied on to fill the whole buffer, and the (int) cast limits
            // each embedded sound to 2 GB.
            myStream.Read(m_BytesFailure, 0, (int)myStream.Length);
            myStream.Close();
            myStream = thisAssembly.GetManifestResourceStream("MiveRix.SmartDevice.Media.Success.wav");
            m_BytesSuccess = new Byte[myStream.Length];
            myStream.Read(m_BytesSuccess, 0, (int)myStream.Length);
            myStream.Close();
            myStream = thisAssembly.GetManifestResourceStream("MiveRix.SmartDevice.Media.click.wav");
            m_BytesClick = new Byte[myStream.Length];
            myStream.Read(m_BytesClick, 0, (int)myStream.Length);
            myStream.Close();

            // Determine the application executable's directory
            String sPath = Assembly.GetExecutingAssembly().Location;
            // Location is the file path of the exe; only its directory part is kept and later
            // joined with "\\" to find the .default files.
            m_ExeDirectory = Path.GetDirectoryName(sPath);

            // Load application settings
            m_AppConfigExmName = Assembly.GetExecutingAssembly().GetName().Name + ".exe.config.exm";
            m_AppConfigExm = IpsmDirectory + "\\" + AppConfigExmName;
            // If the application configuration .exm file does not exist in the Honeywell directory, copy it from the EXE directory
            if (!File.Exists(AppConfigExm))
            {
               // The .default copy is taken only on first run or after the working file is
               // deleted, so later user edits in the storage folder survive restarts. Overwrite is
               // true but is only reached when the target is missing.
               File.Copy(ExeDirectory + "\\" + AppConfigExmName + ".default", AppConfigExm, true);
            }
            // Always make the file editable
            FileInfo oFileInfo = new FileInfo(AppConfigExm);
            if ((oFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
               // XOR only clears the ReadOnly bit here because the check above proves it is set;
               // without that check it would set the bit on a writable file.
               oFileInfo.Attributes = oFileInfo.Attributes ^ FileAttributes.ReadOnly;
            }
            // The settings manager is built only after the file exists and is writable, so writes
            // through it do not fail on a read-only copy.
            oAppSettings = new ConfigurationManagerEXM(AppConfigExm);

            // Load RF feature settings    
            m_RfSettingsExm = IpsmDirectory + "\\DemoRfSettings.exm";
            if (!System.IO.File.Exists(m_RfSettingsExm))
            {
               // Same first-run copy rule as the application file, using the fixed name
               // DemoRfSettings.exm.
               File.Copy(ExeDirectory + "\\DemoRfSettings.exm.default", m_RfSettingsExm, true);
            }
            // Always make the file editable
            oFileInfo = new FileInfo(m_RfSettingsExm);
            if ((oFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
               oFileInfo.Attributes = oFileInfo.Attributes ^ FileAttributes.ReadOnly;
            }
            oRfSettings = new ConfigurationManagerEXM(m_RfSettingsExm);
         }
         catch (System.Exception exError)
         {
            // Any failure ends the constructor early, leaving later fields unset; for example, a
            // missing .default file leaves oAppSettings or oRfSettings null, and later reads then
            // go to their own catch blocks.
            MessageBox.Show(exError.Message, "Common Constructor", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
         }
      }

      /// <summary>
      /// Dispose releases nothing itself; the settings managers are released in Exit.
      /// </summary>
      public void Dispose()
      {
         try
         {
            // Stop the garbage collector from finalizing this object
            GC.SuppressFinalize(this);
         }
         catch (System.Exception exError)
         {
            MessageBox.Show(exError.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
         }
      }
      #endregion
      #region Application Operations
      internal void DisplayForm(ApplicationForm oForm)
      {
         try
         {
            // If tab was not clicked, show and parse the specified form
            ApplicationForm oPreviousForm = Startup.Common.ActiveForm;
            // Selecting the form that is already active does nothing, so the active form is not
            // closed and rebuilt.
            if (oPreviousForm != oForm)
            {
               switch (oForm)
               {
                  // Image Processing Form
                  case ApplicationForm.ImageProcessing:
                     Startup.Common.ActiveForm = ApplicationForm.ImageProcessing;
                     this.SetDisplayFormProperties(Startup.frmImageProcessing);
                     break;

                  // RF Setup
                  case ApplicationForm.RFSetup:
                     // A new RFSetup instance is created each time because closing it disposes it;
                     // the image form is only hidden and reused.
                     Startup.Common.frmRFSetup = new RFSetup();
                     Startup.Common.ActiveForm = ApplicationForm.RFSetup;
                     this.SetDisplayFormProperties(Startup.Common.frmRFSetup);
                     break;

                  // Bad form. Should not be here!
                  default:
                     break;
               }
               // Close the previous form so that only the currently visible Tab form is active.
               this.CloseForm(oPreviousForm);
            }
         }
         catch (System.Exception exError)
         {
            MessageBox.Show(exError.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
         }
      }
      private void SetDisplayFormProperties(Form oNewForm)
      {
         try
         {
            oNewForm.Text = Startup.Common.ApplicationTitle;
            oNewForm.Show();
            oNewForm.Focus();
         }
         catch (System.Exception exError)
         {
            MessageBox.Show(exError.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
         }
      }
      private void CloseForm(ApplicationForm oPreviousForm)
      {
         try
         {
            switch (oPreviousForm)
            {
               case ApplicationForm.ImageProcessing:
                  // The title is cleared while hidden, and SetDisplayFormProperties sets it again
                  // on the next show.
                  Startup.frmImageProcessing.Text = String.Empty;
                  Startup.frmImageProcessing.Hide();
                  break;
               case ApplicationForm.RFSetup:
                  // Resources are released before Dispose so the form's own cleanup runs while the
                  // form still exists.
                  Startup.Common.frmRFSetup.ReleaseResources();
                  Startup.Common.frmRFSetup.Dispose();
                  break;
               default:
                  break;
            }
         }
         catch (System.Exception exError)
         {
            MessageBox.Show(exError.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
         }
      }
      #endregion
      #region Configuration Operations
      /// <summary>
      /// Confirm the specified action
      /// </summary>
      /// <param name="eAction">Specified Action</param>
      /// <returns>The result of the confirmation</returns>
      internal Boolean ConfirmAction(Action eAction)
      {
         try
         {
            String sMessage = String.Empty;
            switch (eAction)
            {
               case Action.CloseForm:
                  sMessage = Startup.Locale.GetResourceFileString("Common_CloseForm");
                  break;
               case Action.ExitApplication:
                  sMessage = Startup.Locale.GetResourceFileString("Common_ExitApplication");
                  break;
               case Action.RestoreDefaults:
                  sMessage = Startup.Locale.GetResourceFileString("Common_RestoreDefaults");
                  break;
               case Action.SaveSettings:
                  sMessage = Startup.Locale.GetResourceFileString("Common_SaveSettings");
                  break;
               // An unmatched action leaves the message empty, but the Yes/No box is still shown.
               default:
                  break;
            }
            // Confirm the specified action
            DialogResult oResult = MessageBox.Show(sMessage, Startup.Common.ApplicationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            // Only an explicit Yes returns true.
            return (oResult == DialogResult.Yes) ? true : false;
         }
         catch (System.Exception exError)
         {
            MessageBox.Show(exError.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            // An error counts as No, so the action is not carried out.
            return false;
         }
      }
      /// <summary>
      /// Reads a specified section of an application (.exe.config.exm) or 
      /// configuration (.exm) setting or configuration file.
      /// </summary>
      /// <param name="l_ExmFileType">Application or configuration setting</param>
      /// <param name="l_XPathQuery">XML XPath qualifier</param>
      /// <returns>The specified <c cref="NameValueCollection">Collection</c></returns>
      internal NameValueCollection ReadSection(ExmFileTypes l_ExmFileType, String l_XPathQuery)
      {
         try
         {
            switch (l_ExmFileType)
            {
               case ExmFileTypes.Application:
                  return this.oAppSettings.ReadSection(l_XPathQuery);
               case ExmFileTypes.RfSettings:
                  return this.oRfSettings.ReadSection(l_XPathQuery);
               default:
                  // An unknown file type gives null, like an error does, so callers must check for
                  // null before using the collection.
                  return null;
            }
         }
         catch (System.Exception exError)
         {
            MessageBox.Show(exError.Message, "Common ReadSecion", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            return null;
         }
      }
      /// <summary>
      /// Reads an application (.exe.config.exm) or configuration (.exm) setting 
      /// or configuration file.
      /// </summary>
      /// <param name="l_ExmFileType">Application or configuration setting</param>
      /// <param name="l_XPathQuery">XML XPath qualifier</param>
      /// <returns>The setting value</returns>
      internal String ReadSetting(ExmFileTypes l_ExmFileType, String l_XPathQuery)
      {
         try
         {
            switch (l_ExmFileType)
            {
               case ExmFileTypes.Application:
                  return this.oAppSettings.ReadSetting(l_XPathQuery);
               case ExmFileTypes.RfSettings:
                  return this.oRfSettings.ReadSetting(l_XPathQuery);
               default:
                  // An unknown type or an error gives an empty string rather than null.
                  return String.Empty;
            }
         }
         catch (System.Exception exError)
         {
            MessageBox.Show(exError.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            return String.Empty;
         }
      }
      /// <summary>
      /// Writes an application (.exe.config.exm) or configuration (.exm) setting 
      /// or configuration file.
      /// </summary>
      /// <param name="l_ExmFileType">Application or configuration setting</param>
      /// <param name="l_XPathQuery">XML XPath qualifier</param>
      /// <param name="l_ElementValue">Setting value to change.</param>
      internal void WriteSetting(ExmFileTypes l_ExmFileType, String l_XPathQuery, String l_ElementValue)
      {
         try
         {
            switch (l_ExmFileType)
            {
               case ExmFileTypes.Application:
                  this.oAppSettings.WriteSetting(l_XPathQuery, l_ElementValue);
                  break;
               case ExmFileTypes.RfSettings:
                  this.oRfSettings.WriteSetting(l_XPathQuery, l_ElementValue);
                  break;
               default:
                  // An unknown file type is ignored without writing anything.
                  break;
            }
         }
         catch (System.Exception exError)
         {
            MessageBox.Show(exError.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
         }
      }
      #endregion
      #region User Interaction Operations
      internal void PlaySoundFile(SoundFile l_File)
      {
         try
         {
            // Sounds play only while the Setup Sound menu item is checked; this needs the image
            // processing form to exist.
            if (Startup.frmImageProcessing.mnuitmSetupSound.Checked == true)
            {
               switch (l_File)
               {
                  case SoundFile.Success:
                     // SND_MEMORY plays straight from the byte array and SND_ASYNC returns at
                     // once; the arrays are fields, so they stay alive while playback goes on.
                     Common.PlaySoundFromBuffer(m_BytesSuccess, System.IntPtr.Zero, SND_MEMORY | SND_ASYNC);
                     break;
                  case SoundFile.Failure:
                     Common.PlaySoundFromBuffer(m_BytesFailure, System.IntPtr.Zero, SND_MEMORY | SND_ASYNC);
                     break;
                  default:
                     // Click and any unknown value both play the click sound.
                     Common.PlaySoundFromBuffer(m_BytesClick, System.IntPtr.Zero, SND_MEMORY | SND_ASYNC);
                     break;
               }
            }
         }
         catch (System.Exception exError)
         {
            MessageBox.Show(exError.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
         }
      }
      internal void Exit()
      {
         try
         {
            // The image form compares the settings with the start, offers to save them and
            // releases the imager first.
            Startup.frmImageProcessing.ReleaseResources();
            // Dispose of unmanaged resources
            if (this.oAppSettings != null)
               this.oAppSettings.Dispose();
            if (this.oRfSettings != null)
               this.oRfSettings.Dispose();
            // Startup.Common is normally this same instance; Dispose only suppresses finalization.
            Startup.Common.Dispose();
            Startup.Locale.Dispose();

            // Stop the application
            Application.Exit();
         }
         catch (System.Exception exError)
         {
            MessageBox.Show(exError.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
         }
      }
      #endregion
   }
}
