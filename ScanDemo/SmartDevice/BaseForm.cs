using System;
using System.Drawing;
using System.Windows.Forms;

namespace MiveRix.SmartDevice
{
  #region class BaseForm
  /// <summary>
  /// Base of every screen: the title strip across the top and the main menu whose File menu
  /// holds Exit. The derived forms add their own items to mnuBase and mnuitmFile and place their
  /// controls below the title.
  /// </summary>
  public class BaseForm : Form
  {
    protected MainMenu mnuBase;
    protected MenuItem mnuitmFile;
    protected MenuItem mnuitmFileExit;
    protected Label lblTitle;

    #region Constructor
    public BaseForm()
    {
      try
      {
        this.mnuBase = new MainMenu();
        this.mnuitmFile = new MenuItem();
        this.mnuitmFileExit = new MenuItem();
        this.lblTitle = new Label();

        this.mnuitmFile.Text = Startup.Locale.GetResourceFileString("BaseForm_mnuitmFile");
        this.mnuitmFileExit.Text = Startup.Locale.GetResourceFileString("BaseForm_mnuitmFileExit");
        this.mnuitmFileExit.Click += new EventHandler(mnuitmFileExit_Click);
        this.mnuitmFile.MenuItems.Add(this.mnuitmFileExit);
        this.mnuBase.MenuItems.Add(this.mnuitmFile);
        this.Menu = this.mnuBase;

        this.lblTitle.Text = Startup.Locale.GetResourceFileString("BaseForm_lblTitle");
        this.lblTitle.Location = new Point(0, 0);
        this.lblTitle.Size = new Size(240, 26);
        this.lblTitle.Dock = DockStyle.Top;
        this.lblTitle.Font = new Font(FontFamily.GenericSansSerif, 10F, FontStyle.Bold);
        this.lblTitle.TextAlign = ContentAlignment.MiddleCenter;
        this.lblTitle.Name = "lblTitle";
        this.Controls.Add(this.lblTitle);

        // The scan trigger must reach the form whatever control has the focus.
        this.KeyPreview = true;
      }
      catch (Exception oException)
      {
        MessageBox.Show(oException.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
      }
    }
    #endregion Constructor

    #region mnuitmFileExit_Click
    internal virtual void mnuitmFileExit_Click(object sender, EventArgs e)
    {
      try
      {
        if (Startup.Common.ConfirmAction(Common.Action.ExitApplication))
        {
          Startup.Common.Exit();
        }
      }
      catch (Exception oException)
      {
        MessageBox.Show(oException.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
      }
    }
    #endregion mnuitmFileExit_Click
  }
  #endregion class BaseForm
}
