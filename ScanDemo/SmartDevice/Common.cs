/*
 * Holds application-wide state and services: the detected OS platform, the paths of two EXM
 * settings files with the stores that read and write them, and which of three forms is on screen.
 * When a settings file is missing from the storage directory, the constructor copies it there from
 * a .default file beside the executable. It then clears the copy's read-only bit and opens a
 * ConfigurationManagerEXM on it. DisplayForm shows the new form before closing the previous one.
 * Most members reach shared state through Startup.Common rather than this. Each method body
 * catches its own exceptions and shows them in a message box.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using MiveRix.SmartDevice.Component;



namespace MiveRix.SmartDevice
{
  #region class Common
  internal class Common : IDisposable
  {
    public enum ApplicationForm
    {
      Decode = 0,
      RFSetup = 1,
      Symbology = 2
    }

    /// <summary>
    /// Selects which localized prompt ConfirmAction shows.
    /// </summary>
    internal enum Action
    {
      CloseForm = 0,
      ExitApplication = 1,
      RestoreDefaults = 2,
      SaveSettings = 3
    }

    /// <summary>
    /// Selects which of the two settings stores ReadSection, ReadSetting and WriteSetting use.
    /// </summary>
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
      WindowsCE = 3
    }

    internal Symbology frmSymbology;

    internal RFSetup frmRFSetup;

    /// <summary>
    /// WindowsCE is kept as the fallback when the reported platform string matches none of the
    /// three names in the constructor.
    /// </summary>
    private readonly OS_Platform m_Platform = OS_Platform.WindowsCE;

    /// <summary>
    /// Storage directory that holds the writable copies of both settings files.
    /// </summary>
    private readonly string m_IpsmDirectory = @"\Honeywell";

    /// <summary>
    /// Opened on the copy in the storage directory, never on the shipped default file.
    /// </summary>
    private ConfigurationManagerEXM oAppSettings;

    private ConfigurationManagerEXM oRfSettings;

    /// <summary>
    /// Read through Startup.Common.ApplicationTitle as the caption of this class's message boxes
    /// and as each form's title; nothing in this class assigns it.
    /// </summary>
    internal string m_ApplicationTitle;

    private readonly string m_ExeDirectory;

    private readonly string m_AppConfigExmName;

    private readonly string m_AppConfigExm;

    private readonly string m_RfSettingsExm;

    /// <summary>
    /// Starts as Decode, the enum's zero value, so DisplayForm(Decode) does nothing until another
    /// form has been shown.
    /// </summary>
    private ApplicationForm m_ActiveForm;

    /// <summary>
    /// Binds SystemParametersInfo under another name; the constructor uses it only to read the
    /// platform name into a 200-character buffer.
    /// </summary>
    [DllImport("coredll.dll", EntryPoint = "SystemParametersInfo", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool IdentifyPlatform([In]Int32 iAction, [In]Int32 iParam, [In]System.Text.StringBuilder sParam, [In]Int32 fWinIni);

    internal OS_Platform Platform
    {
      get { return m_Platform; }
    }

    internal string ApplicationTitle
    {
      get { return m_ApplicationTitle; }
    }

    internal string ExeDirectory
    {
      get { return m_ExeDirectory; }
    }

    internal string IpsmDirectory
    {
      get { return m_IpsmDirectory; }
    }

    internal string AppConfigExmName
    {
      get { return m_AppConfigExmName; }
    }

    internal string AppConfigExm
    {
      get { return m_AppConfigExm; }
    }

    internal string RfSettingsExm
    {
      get { return m_RfSettingsExm; }
    }

    internal Common.ApplicationForm ActiveForm
    {
      get { return m_ActiveForm; }
      set { m_ActiveForm = value; }
    }

    #region Common constructor
    public Common()
    {
      try
      {
        System.Text.StringBuilder stringPlatform = new System.Text.StringBuilder(200);
        // The return value is ignored; if nothing is written, the buffer stays empty, no case
        // matches, and the platform stays WindowsCE.
        IdentifyPlatform(257, 200, stringPlatform, 0);

        switch (stringPlatform.ToString())
        {
          case "PocketPC":
            m_Platform = OS_Platform.PocketPC;
            break;
          case "SmartPhone":
            m_Platform = OS_Platform.SmartPhone;
            break;
          case "WindowsCE":
            m_Platform = OS_Platform.WindowsCE;
            break;
        }

        string assemblyPath = Assembly.GetExecutingAssembly().Location;

        // Location is the full path of the running assembly; the directory part is where the
        // shipped .default files sit.
        m_ExeDirectory = Path.GetDirectoryName(assemblyPath);

        // For an assembly named ScanDemo this gives "ScanDemo.exe.config.exm", which names both
        // the working copy and the shipped "ScanDemo.exe.config.exm.default".
        m_AppConfigExmName = Assembly.GetExecutingAssembly().GetName().Name + ".exe.config.exm";

        m_AppConfigExm = IpsmDirectory + @"\" + AppConfigExmName;

        // A missing working copy is seeded from the default, and an existing one is left alone so
        // saved settings survive restarts; a failed copy throws and skips the rest of the
        // constructor.
        if (!File.Exists(AppConfigExm))
        {
          File.Copy(ExeDirectory + @"\" + AppConfigExmName + ".default", AppConfigExm, true);
        }

        FileInfo fileInfo = new FileInfo(AppConfigExm);

        if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
        {
          // XOR toggles the bit, and the check above proves it is set, so this clears read-only
          // and lets the store write back.
          fileInfo.Attributes = (fileInfo.Attributes ^ FileAttributes.ReadOnly);
        }

        oAppSettings = new ConfigurationManagerEXM(AppConfigExm);

        // The RF settings file has a fixed name, unlike the per-assembly application file, but it
        // is seeded and unlocked the same way.
        m_RfSettingsExm = IpsmDirectory + @"\DemoRfSettings.exm";

        if (!File.Exists(m_RfSettingsExm))
        {
          File.Copy(ExeDirectory + @"\DemoRfSettings.exm.default", m_RfSettingsExm, true);
        }

        FileInfo rfFileInfo = new FileInfo(m_RfSettingsExm);

        if ((rfFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
        {
          rfFileInfo.Attributes = (rfFileInfo.Attributes ^ FileAttributes.ReadOnly);
        }

        oRfSettings = new ConfigurationManagerEXM(m_RfSettingsExm);
      }
      catch (Exception oException)
      {
        // On any failure, the fields after the failing step stay unset; the error is shown with a
        // literal caption.
        MessageBox.Show(oException.Message, "ScanDemo", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
      }
    }
    #endregion Common constructor

    #region Dispose
    /// <summary>
    /// Only suppresses finalization; the settings stores are disposed in Exit, not here.
    /// </summary>
    public void Dispose()
    {
      try
      {
        GC.SuppressFinalize(this);
      }
      catch (Exception oException)
      {
        MessageBox.Show(oException.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
      }
    }
    #endregion Dispose

    #region DisplayForm
    /// <summary>
    /// Asking for the form that is already active does nothing. Otherwise Symbology and RFSetup are
    /// built fresh on each visit, while Decode is reused from Startup. The new form is shown and
    /// focused before the previous one is closed.
    /// </summary>
    internal void DisplayForm(ApplicationForm oForm)
    {
      try
      {
        ApplicationForm oPreviousForm = Startup.Common.ActiveForm;

        if (oPreviousForm != oForm)
        {
          switch (oForm)
          {
            case ApplicationForm.Decode:
              {
                // ActiveForm is updated before the form is shown, so code that runs during Show
                // already sees the new value.
                Startup.Common.ActiveForm = ApplicationForm.Decode;

                SetDisplayFormProperties(Startup.frmDecode);

                break;
              }

            case ApplicationForm.Symbology:
              {
                Startup.Common.frmSymbology = new Symbology();

                Startup.Common.ActiveForm = ApplicationForm.Symbology;

                SetDisplayFormProperties(Startup.Common.frmSymbology);

                break;
              }

            case ApplicationForm.RFSetup:
              {
                Startup.Common.frmRFSetup = new RFSetup();

                Startup.Common.ActiveForm = ApplicationForm.RFSetup;

                SetDisplayFormProperties(Startup.Common.frmRFSetup);

                break;
              }
          }

          // Uses the form saved before the switch, because ActiveForm already names the new one.
          CloseForm(oPreviousForm);
        }
      }
      catch (Exception oException)
      {
        MessageBox.Show(oException.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
      }
    }
    #endregion DisplayForm

    #region SetDisplayFormProperties
    private void SetDisplayFormProperties(Form oNewForm)
    {
      try
      {
        oNewForm.Text = Startup.Common.ApplicationTitle;

        oNewForm.Show();

        oNewForm.Focus();
      }
      catch (Exception oException)
      {
        MessageBox.Show(oException.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
      }
    }
    #endregion SetDisplayFormProperties

    #region CloseForm
    /// <summary>
    /// Decode is only hidden and its title cleared so it can be shown again; Symbology and RFSetup
    /// are disposed because DisplayForm creates new instances each time.
    /// </summary>
    private void CloseForm(ApplicationForm oPreviousForm)
    {
      try
      {
        switch (oPreviousForm)
        {
          case ApplicationForm.Decode:
            {
              Startup.frmDecode.Text = String.Empty;

              Startup.frmDecode.Hide();

              break;
            }

          case ApplicationForm.Symbology:
            {
              Startup.Common.frmSymbology.Dispose();

              break;
            }

          case ApplicationForm.RFSetup:
            {
              Startup.Common.frmRFSetup.Dispose();
              break;
            }
        }
      }
      catch (Exception oException)
      {
        MessageBox.Show(oException.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
      }
    }
    #endregion CloseForm

    #region ConfirmAction
    /// <summary>
    /// Looks up the localized text for the action and asks Yes/No with No as the default button, so
    /// accepting the default declines. An action with no case shows an empty message, and any
    /// exception counts as No.
    /// </summary>
    internal bool ConfirmAction(Action eAction)
    {
      try
      {
        string message = String.Empty;

        switch (eAction)
        {
          case Action.CloseForm:
            {
              message = Startup.Locale.GetResourceFileString("Common_CloseForm");

              break;
            }

          case Action.ExitApplication:
            {
              message = Startup.Locale.GetResourceFileString("Common_ExitApplication");

              break;
            }

          case Action.RestoreDefaults:
            {
              message = Startup.Locale.GetResourceFileString("Common_RestoreDefaults");

              break;
            }

          case Action.SaveSettings:
            {
              message = Startup.Locale.GetResourceFileString("Common_SaveSettings");

              break;
            }
        }

        DialogResult dialogResult = MessageBox.Show(message, Startup.Common.ApplicationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

        return dialogResult == DialogResult.Yes ? true : false;
      }
      catch (Exception oException)
      {
        MessageBox.Show(oException.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

        return false;
      }
    }
    #endregion ConfirmAction

    #region ReadSection
    /// <summary>
    /// Routes the query to the application or RF store; an unknown file type or an error returns
    /// null, so callers must check for it.
    /// </summary>
    internal NameValueCollection ReadSection(ExmFileTypes l_ExmFileType, string l_XPathQuery)
    {
      try
      {
        switch (l_ExmFileType)
        {
          case ExmFileTypes.Application:
            return oAppSettings.ReadSection(l_XPathQuery);
          case ExmFileTypes.RfSettings:
            return oRfSettings.ReadSection(l_XPathQuery);
          default:
            return null;
        }
      }
      catch (Exception oException)
      {
        MessageBox.Show(oException.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

        return null;
      }
    }
    #endregion ReadSection

    #region ReadSetting
    /// <summary>
    /// Same routing as ReadSection, but an unknown type or a failure returns an empty string
    /// instead of null.
    /// </summary>
    internal string ReadSetting(ExmFileTypes l_ExmFileType, string l_XPathQuery)
    {
      try
      {
        switch (l_ExmFileType)
        {
          case ExmFileTypes.Application:
            return oAppSettings.ReadSetting(l_XPathQuery);
          case ExmFileTypes.RfSettings:
            return oRfSettings.ReadSetting(l_XPathQuery);
          default:
            return string.Empty;
        }
      }
      catch (Exception oException)
      {
        MessageBox.Show(oException.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

        return string.Empty;
      }
    }
    #endregion ReadSetting

    #region WriteSetting
    /// <summary>
    /// An unknown file type is ignored, and store errors are shown and then swallowed, so the
    /// caller cannot tell that a write failed.
    /// </summary>
    internal void WriteSetting(ExmFileTypes l_ExmFileType, string l_XPathQuery, string l_ElementValue)
    {
      try
      {
        switch (l_ExmFileType)
        {
          case ExmFileTypes.Application:
            oAppSettings.WriteSetting(l_XPathQuery, l_ElementValue);
            break;
          case ExmFileTypes.RfSettings:
            oRfSettings.WriteSetting(l_XPathQuery, l_ElementValue);
            break;
        }
      }
      catch (Exception oException)
      {
        MessageBox.Show(oException.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
      }
    }
    #endregion WriteSetting

    #region Exit
    /// <summary>
    /// Order matters: the stores are disposed first, then the shared Common and Locale objects, and
    /// Application.Exit is called last.
    /// </summary>
    internal void Exit()
    {
      try
      {
        // A store stays null when its file could not be seeded at startup.
        if (oAppSettings != null)
          oAppSettings.Dispose();
        if (oRfSettings != null)
          oRfSettings.Dispose();

        Startup.Common.Dispose();
        Startup.Locale.Dispose();

        Application.Exit();
      }
      catch (Exception oException)
      {
        MessageBox.Show(oException.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
      }
    }
    #endregion Exit
  }
  #endregion class Common
}
