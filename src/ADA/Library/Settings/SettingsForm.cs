/*
 * Builds a fixed-size skinned settings dialog with General, License and About tabs whose panels
 * share one rectangle, so the tab buttons only swap visibility. The constructor fills the General
 * panel with user-editable variables and the License panel with the name, company and key entries,
 * storing each created label and editor back on its variable. Saving validates an entered license
 * key through Statics.Licensing, sets Statics.ProMode and saves settings; an invalid key is
 * cleared and the form stays open. Any connection state change of Statics.Remote hides the shared
 * settings form, marshalled onto the UI thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

// Additional Includes
using ADA.Connections;
using ADAShared;
using ADA.Interface;
using ADA.Settings;
using System.Web.Services.Discovery;

namespace ADA.Library.Settings
{
  public class SettingsForm : SkinnedForm
  {
    private SettingsPanel generalPanel = new SettingsPanel();
    private SettingsPanel licensePanel = new SettingsPanel();
    private SettingsPanel aboutPanel = new SettingsPanel();

    private SettingsButton bGeneral = new SettingsButton();
    private SettingsButton bLicense = new SettingsButton();
    private SettingsButton bAbout = new SettingsButton();
    private Label licenseETA = new Label();


    private ToolTip OptionTip = new ToolTip();

    /// <summary>
    /// Row origin and left margin used by AddLabelText; each following row sits 26 pixels lower.
    /// </summary>
    private int starttop = 13;
    private int startleft = 7;
    private Label lRegistered = new Label();
    private Label lLicensee = new Label();

    public SettingsForm()
    {
      Icon = Common.GetResourceIcon("ADA");

      StartPosition = FormStartPosition.CenterScreen;
      Size = new Size(300, 450);

      Resizable = false;

      FormTitle.Text = "Settings";

      FormTitle.Width = 200;

      pbClose.Visible = true;

      pbClose.MouseClick += new MouseEventHandler(pbClose_MouseClick);

      // General, License and About buttons
      bGeneral.Bounds = new Rectangle(8, 30, 80, 20);
      bGeneral.Text = "General";
      bGeneral.Click += new EventHandler(bGeneral_Click);
      formBackground.Controls.Add(bGeneral);


      // Placed 4 pixels right of General at the same size: 8 + 80 + 4 gives x = 92, and About then
      // lands at 92 + 80 + 4 = 176.
      bLicense.Bounds = new Rectangle(bGeneral.Left + bGeneral.Width + 4, bGeneral.Top, bGeneral.Width, bGeneral.Height);
      bLicense.Text = "License";
      bLicense.Click += new EventHandler(bLicense_Click);
      formBackground.Controls.Add(bLicense);
      bLicense.BackColor = Color.Gainsboro;

      bAbout.Bounds = new Rectangle(bLicense.Left + bLicense.Width + 4, bGeneral.Top, bGeneral.Width, bGeneral.Height);
      bAbout.Text = "About";
      formBackground.Controls.Add(bAbout);
      bAbout.Click += new EventHandler(bAbout_Click);
      bAbout.BackColor = Color.Gainsboro;


      // The panel starts directly under the tab buttons at y = 30 + 20 = 50.
      generalPanel.Location = new Point(2, bGeneral.Top + bGeneral.Height);

      // With the 300 by 450 form this gives 296 by 396, and the next line shrinks the form height
      // to 50 + 396 + 2 = 448.
      generalPanel.Size = new Size(this.Width - 4, this.Height - 54);

      formBackground.Controls.Add(generalPanel);
      Height = generalPanel.Top + generalPanel.Height + 2;

      licensePanel.Visible = false;
      // License and About reuse the General bounds so every tab occupies the same area.
      licensePanel.Bounds = generalPanel.Bounds;
      formBackground.Controls.Add(licensePanel);

      // Final visibility is settled by SetLicenseEnabled below, which shows only the General
      // tab.
      aboutPanel.Visible = true;
      aboutPanel.Bounds = generalPanel.Bounds;
      formBackground.Controls.Add(aboutPanel);

      Glass.GlassButton bOK = new Glass.GlassButton();

      bOK.OuterBorderColor = Color.Transparent;
      bOK.Height = 26;
      bOK.Width = 110;
      // Anchors the save button to the bottom-right corner of the background with 10-pixel
      // margins.
      bOK.Location = new Point(formBackground.Width - bOK.Width - 10, formBackground.Height - bOK.Height - 10);
      bOK.Text = "Save Settings";
      bOK.Click += new EventHandler(bSave_Click);
      formBackground.Controls.Add(bOK);
      bOK.BringToFront();



      // Order matters because AddLabelText positions rows by the container's current control
      // count, so these become the first three license rows.
      AddLabelText(licensePanel, UserSettings.GetVariable("LicenseFullName"));
      AddLabelText(licensePanel, UserSettings.GetVariable("LicenseCompany"));
      AddLabelText(licensePanel, UserSettings.GetVariable("LicenseKey"));

      // Only user-editable variables stored under initialization, servers or vars are shown; every
      // other location is skipped.
      for (int i = 0; i < UserSettings.Variables.Count; i++)
      {
        if (UserSettings.Variables[i].UserEditable)
        {
          switch (UserSettings.Variables[i].Location)
          {
            case ADAShared.Objects.Location.initialization:
            case ADAShared.Objects.Location.servers:
            case ADAShared.Objects.Location.vars:
              AddLabelText(generalPanel, UserSettings.Variables[i]);
              break;
          }
        }
      }


      // Disables the License button and selects the General tab, which hides the License and About
      // panels.
      SetLicenseEnabled(false);

      // y = 180 sits below the three license rows, whose last editor starts at 137.
      licenseETA.Location = new Point(10, 180);
      licenseETA.Width = Width - 20;
      licenseETA.ForeColor = Color.Blue;
      licenseETA.BackColor = Color.Transparent;
      licenseETA.Font = new Font("Verdana", 8f, FontStyle.Bold);
      SetETAText();
      licenseETA.TextAlign = ContentAlignment.MiddleCenter;

      licenseETA.Height = 25;
      licensePanel.Controls.Add(licenseETA);
      licenseETA.BringToFront();

      Label lVersion = new Label();
      lVersion.Location = new Point(11, 200);
      lVersion.Width = Width - 20;
      lVersion.Text = Statics.Version;
      lVersion.BackColor = Color.Transparent;
      lVersion.TextAlign = ContentAlignment.MiddleCenter;
      lVersion.Font = new Font("Verdana", 8f, FontStyle.Bold);
      licensePanel.Controls.Add(lVersion);
      lVersion.BringToFront();


      PictureBox aboutImage = new PictureBox();

      aboutImage.Image = Common.GetResourceImage("AboutBackground");
      aboutPanel.Controls.Add(aboutImage);
      aboutImage.SizeMode = PictureBoxSizeMode.AutoSize;

      aboutImage.Top = 0;
      aboutImage.Left = 0;

      aboutImage.BringToFront();

      LinkLabel lCopyright = new LinkLabel();

      // Positioned from the About panel height, yet parented to the image, so it draws over the
      // picture.
      lCopyright.Location = new Point(10, aboutPanel.Height - 28);
      lCopyright.Text = "©2008 Cyvato, Inc.";
      lCopyright.AutoSize = true;
      lCopyright.BackColor = Color.White;
      lCopyright.Font = new Font("Verdana", 8f, FontStyle.Bold);
      aboutImage.Controls.Add(lCopyright);
      lCopyright.BringToFront();
      lCopyright.MouseClick += new MouseEventHandler(aboutCyvato_MouseClick);


      


      // The handler hides the form on every state change.
      Statics.Remote.ConnectionStateChanged += new ConnectionStateHandler(Remote_ConnectionStateChanged);

    }


    /// <summary>
    /// Called off the UI thread, it re-posts itself through BeginInvoke with a null source; on the
    /// UI thread it hides the shared Statics.SettingsForm instance if it is visible.
    /// </summary>
    void Remote_ConnectionStateChanged(object source, ConnectState state)
    {
      MethodInvoker f = delegate
      {
        Remote_ConnectionStateChanged(null, state);
      };

      if (this.InvokeRequired)
      {
        this.BeginInvoke(f);
      }
      else
      {
        if (Statics.SettingsForm.Visible)
        {
          Statics.SettingsForm.Hide();
        }

      }
    }

    /// <summary>
    /// Refreshes the license label; bSave_Click calls it after each change of ProMode.
    /// </summary>
    private void SetETAText()
    {

      if (Statics.EvalMode)
      {
        licenseETA.Text = Statics.Version;

      }
      else if (Statics.ProMode)
      {
        licenseETA.Text = Statics.Version;

      }
      else
      {

        licenseETA.Text = Statics.Version;

      }
    }
    private void aboutCyvato_MouseClick(object sender, MouseEventArgs e)
    {
      Common.StartPath("http://www.cyvato.example");
      
    }


    /// <summary>
    /// Adds a label and, unless the title is empty, an editor for one variable, both linked back
    /// onto it.
    /// </summary>
    private void AddLabelText(Control container, ADAShared.Objects.VariablePro v)
    {
      string title = v.DisplayName;
      string text = v.Value;

      // Rows are spaced by control count, and each full row adds two controls: for three variables
      // the labels land at y = 13, 65 and 117 with editors 20 pixels lower.
      int i = container.Controls.Count;

      v.LabelControl = new Label();
      v.LabelControl.Text = title;
      v.LabelControl.Location = new Point(startleft, (i * 26) + starttop);
      v.LabelControl.Width = 250;
      v.LabelControl.BackColor = Color.Transparent;
      Color Clr = Color.DarkBlue;
      // Unset Context and Channel labels are red, other unset labels dark blue, and set ones
      // black.
      if (v.SaveName == "Context" || v.SaveName == "Channel")
      {
        Clr = Color.Red;
      }
      v.LabelControl.ForeColor = v.IsSet ? Color.Black : Clr;
      container.Controls.Add(v.LabelControl);

      // An empty title yields a label with no editor, so EditControl stays as it was.
      if (title == "")
      {
        return;
      }

      string[] texts = null;

      // A comma list holds the current choice first and the options after it: "b,a,b,c" gives
      // items a, b, c with b selected.
      if (text != null && text.Contains(","))
      {
        texts = text.Split(',');
      }

      if (texts != null && texts.Length > 1)
      {
        // An existing editor is reused and cast, so a variable must keep the same editor kind
        // across calls.
        ComboBox c = (v.EditControl == null ? new ComboBox() : (ComboBox)v.EditControl);

        v.EditControl = c;

        c.DropDownStyle = ComboBoxStyle.DropDownList;
        c.Text = text;
        c.Location = new Point(startleft * 2 + 6, v.LabelControl.Top + 20);
        c.Width = container.Width - c.Left - 13;
        c.FlatStyle = FlatStyle.Standard;

        for (int j = 1; j < texts.Length; j++)
        {
          c.Items.Add(texts[j]);
        }

        container.Controls.Add(c);

        // Runs after the items are added so the stored choice can match one of them.
        v.SelectComboItem(texts[0]);
        c.BringToFront();

        if (v.ToolTip != null)
        {
          OptionTip.SetToolTip(c, v.ToolTip);
        }

      }
      else
      {
        // Text without a comma gets a plain text box holding the raw value.
        TextBox t = (v.EditControl == null ? new TextBox() : (TextBox)v.EditControl);
        v.EditControl = t;

        t.Text = text;



        t.Location = new Point(startleft * 2 + 4, v.LabelControl.Top + 20);
        t.Width = container.Width - t.Left - 15;
        container.Controls.Add(t);
        t.BringToFront();

        if (v.ToolTip != null)
        {
          OptionTip.SetToolTip(t, v.ToolTip);

        }

      }
    }


    /// <summary>
    /// Shows the License tab directly, whatever the License button's enabled state.
    /// </summary>
    public void SelectLicense()
    {
      bLicense_Click(null, EventArgs.Empty);

    }

    /// <summary>
    /// Every call also returns the dialog to the General tab.
    /// </summary>
    public void SetLicenseEnabled(bool enabled)
    {
      bLicense.SetEnabled(enabled);
      
      bGeneral_Click(null, EventArgs.Empty);
    }


    private void bSave_Click(object sender, EventArgs e)
    {
     

      

      ADAShared.Objects.VariablePro licn = UserSettings.GetVariable("LicenseFullName");
      ADAShared.Objects.VariablePro licc = UserSettings.GetVariable("LicenseCompany");
      ADAShared.Objects.VariablePro lick = UserSettings.GetVariable("LicenseKey");
      // The key is validated only when one was entered; an empty key skips validation.
      if ((lick.Value != null) && (lick.Value != ""))
      {
        // Success enables pro mode, saves, reports acceptance and closes.
        if (Statics.Licensing.ValidateLicense(lick.Value, licn.Value, licc.Value))
        {
          Statics.ProMode = true;
          UserSettings.SaveSettings();
          Statics.ShowError("License accepted", "Thank you for buying and using ADA Demo!");
          SetETAText();
          this.Close();
        }
        else
        {
          Statics.ProMode = false;
          Statics.ShowError("License invalid", "The license key you entered is invalid. This incident has been reported. Please try again.");
          // Clears both the stored key and its box, relying on the constructor having created the
          // key's editor.
          lick.Value = "";
          lick.EditControl.Text = "";
          SetETAText();

        }
      }
      else
      {
        // Without a key the settings are still saved, with pro mode off.
        Statics.ProMode = false;
        UserSettings.SaveSettings();
        SetETAText();
        this.Close();
      }



    }

   

    


    
    /// <summary>
    /// Each tab handler sets the selection and visibility of all three tabs; only this one forces a
    /// repaint.
    /// </summary>
    private void bGeneral_Click(object sender, EventArgs e)
    {
      bGeneral.Selected = true;
      generalPanel.Visible = true;

      bLicense.Selected = false;
      licensePanel.Visible = false;

      bAbout.Selected = false;
      aboutPanel.Visible = false;

      this.Refresh();
     
    }

    private void bLicense_Click(object sender, EventArgs e)
    {
      bGeneral.Selected = false;
      generalPanel.Visible = false;

      bLicense.Selected = true;
      licensePanel.Visible = true;

      bAbout.Selected = false;
      aboutPanel.Visible = false;
    }


    private void bAbout_Click(object sender, EventArgs e)
    {
      bGeneral.Selected = false;
      licensePanel.Visible = false;

      bLicense.Selected = false;
      generalPanel.Visible = false;

      bAbout.Selected = true;
      aboutPanel.Visible = true;

     
    }



    /// <summary>
    /// Hides instead of closing so the same instance can be shown again.
    /// </summary>
    private void pbClose_MouseClick(object sender, MouseEventArgs e)
    {
      this.Visible = false;
    }

  }
}
