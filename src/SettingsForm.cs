/*
 * A modal settings dialog that edits the shared settings object for the database connection, the
 * inbound mailbox and a storage folder with its cleanup option. On load, the stored values are
 * copied into the controls, and the check-box and radio-button handlers are replayed so that
 * enabled states, the protocol label and the port match. Each tab has a test button that reports
 * its result in its own check-result control. Closing with OK copies the controls back into the
 * settings and then persists them; any other close discards the edits.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Project.Properties;
using Project.UserControls;
using Project.Utility.Email.Inbound.Abstractions;

/// <summary>Settings dialog for the database connection, the inbound mailbox and the storage folder.</summary>
internal sealed class SettingsForm : Form
{
    #region Class members

    /// <summary>
    /// Owns the tool tip and the image list, which are both created with this container, so that
    /// Dispose releases them together.
    /// </summary>
    private IContainer components;
    private TextBox txtConnectionString;
    private Label lblConnectionString;
    private NumericUpDown nudPort;
    private TextBox txtPassword;
    private TextBox txtUserName;
    private TextBox txtHost;
    private Label label1;
    private Label label2;
    private Label label3;
    private Label label4;
    private Button btnOk;
    private Button btnCancel;
    private Button btnTestDatabase;
    private Button btnTestMail;
    private ToolTip toolTip1;
    private CheckBox chkUseSsl;
    private CheckBox cbOptionsAlwaysOnTop;
    private Label label5;
    private TextBox txtAccessToken;
    private TabControl tabControl1;
    private TabPage tabPage1;
    private TabPage tabPage2;
    private TabPage tabPage3;
    private TabControl tabControl2;
    private TabPage tabPage4;
    private Button btnTestFolder;
    private CheckBox chkFolderEnabled;
    private Label label8;
    private NumericUpDown nudFolderLimit;
    private TextBox txtFolder;
    private Label label9;
    private Button btnBrowseFolder;
    private TabPage tabPage5;
    private CheckBox chkCleanupEnabled;
    private Label label11;
    private NumericUpDown nudCleanup;
    /// <summary>
    /// Holds every mailbox control on the second tab, including the nested authentication panel.
    /// </summary>
    private Panel pnlMail;
    /// <summary>
    /// Enabled only while authentication is required; disabling the panel also disables the token
    /// and client-id boxes it contains.
    /// </summary>
    private Panel pnlAuthentication;
    private TextBox txtRefreshToken;
    private TextBox txtClientId;
    private Label label6;
    private Label label7;
    private RadioButton rbImap;
    private RadioButton rbPop3;
    private CheckBox chkRequireAuthentication;
    private Label lblProtocolInfo;
    /// <summary>
    /// The three check-result controls show the outcome of the matching test button and are reset
    /// before each test and on load.
    /// </summary>
    private UserControl_CheckResult checkResultMail;
    private UserControl_CheckResult checkResultDatabase;
    private UserControl_CheckResult checkResultFolder;
    /// <summary>
    /// Filled at load time with one image per top-level tab, keyed by the same strings that the
    /// tabs use as their ImageKey.
    /// </summary>
    private ImageList imageList1;
    private TextBox txtFolderPattern;
    private Label label10;

    #endregion

    #region Form constructor & lifecycle

    internal SettingsForm()
    {
        // Only builds the controls. The stored settings are read later by the Load handler, so
        // each time the dialog is shown it starts from the current settings.
        InitializeComponent();
    }

    /// <summary>
    /// Form load handler. Populates every control with the current settings and assigns the tab images.
    /// </summary>
    private void SettingsForm_Load(object sender, EventArgs e)
    {
        // Each image key added below must equal the ImageKey given to its tab, or that tab shows
        // no image. Both sides fetch the same resource string to keep them in step.
        LoadSettings();
        imageList1.Images.Add(ResourceStrings.GetString(22424), Resources.DatabaseTabImage);
        imageList1.Images.Add(ResourceStrings.GetString(22429), Resources.MailTabImage);
        imageList1.Images.Add(ResourceStrings.GetString(22284), Resources.FolderTabImage);
        tabControl1.ImageList = imageList1;
        tabPage1.ImageKey = ResourceStrings.GetString(22424);
        tabPage2.ImageKey = ResourceStrings.GetString(22429);
        tabPage3.ImageKey = ResourceStrings.GetString(22284);
    }

    /// <summary>Called when the form is closing. The settings are written only when the dialog was confirmed.</summary>
    private void SettingsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // btnOk_Click sets this value, and setting DialogResult on a modal form is what closes it.
        // Closing any other way leaves a non-OK result, so the edits are dropped.
        if (DialogResult == DialogResult.OK)
        {
            // The controls must be copied into the settings before the store is saved; reversing
            // the two calls would persist the old values.
            SaveSettings();
            ConfigStore.GetInstance().Save();
        }
    }

    #endregion

    #region Load and save

    /// <summary>Copies the stored settings into the controls.</summary>
    private void LoadSettings()
    {
        cbOptionsAlwaysOnTop.Checked = ConfigStore.settings.General.AlwaysOnTop;

        checkResultDatabase.ResetStatus();
        checkResultMail.ResetStatus();
        txtConnectionString.Text = ConfigStore.settings.Database.ConnectionString;

        // A protocol that matches neither string falls through to POP3.
        if (ConfigStore.settings.Mail.Protocol == ResourceStrings.GetString(22367))
        {
            rbPop3.Checked = true;
            // rbPop3 is already checked by the designer, so setting Checked again raises no
            // CheckedChanged event. The handler is called directly so that the protocol label and
            // the default port are still set.
            rbPop3_CheckedChanged(this, null);
        }
        else if (ConfigStore.settings.Mail.Protocol == ResourceStrings.GetString(21124))
        {
            rbImap.Checked = true;
            rbImap_CheckedChanged(this, null);
        }
        else
        {
            rbPop3.Checked = true;
            rbPop3_CheckedChanged(this, null);
        }

        chkUseSsl.Checked = ConfigStore.settings.Mail.UseSsl;
        chkRequireAuthentication.Checked = ConfigStore.settings.Mail.RequireAuthentication;
        txtHost.Text = ConfigStore.settings.Mail.Host;
        // The stored port is assigned only after the protocol and SSL controls are set, because
        // their handlers overwrite nudPort with a default port. Port must hold a value, and that
        // value must lie within nudPort's Minimum and Maximum, or NumericUpDown throws.
        nudPort.Value = ConfigStore.settings.Mail.Port.Value;
        txtUserName.Text = ConfigStore.settings.Mail.UserName;
        txtPassword.Text = ConfigStore.settings.Mail.Password;
        txtAccessToken.Text = ConfigStore.settings.Mail.AccessToken;
        txtRefreshToken.Text = ConfigStore.settings.Mail.RefreshToken;
        txtClientId.Text = ConfigStore.settings.Mail.ClientId;
        // Replays the handler so the authentication panel's enabled state matches the loaded check
        // box, even when Checked did not change and no event was raised.
        chkRequireAuthentication_CheckedChanged(this, null);

        chkFolderEnabled.Checked = ConfigStore.settings.Folder.Enabled;
        txtFolder.Text = ConfigStore.settings.Folder.Path;
        // The stored value is bounded to the control's own Minimum and Maximum, because assigning
        // a value outside that range to NumericUpDown throws.
        nudFolderLimit.Value = RangeClamping.ClampNullable(ConfigStore.settings.Folder.Limit, nudFolderLimit.Minimum, nudFolderLimit.Maximum);
        txtFolderPattern.Text = ConfigStore.settings.Folder.Pattern;
        chkFolderEnabled_CheckedChanged(this, null);

        chkCleanupEnabled.Checked = ConfigStore.settings.Folder.CleanupEnabled;
        nudCleanup.Value = RangeClamping.ClampNullable(ConfigStore.settings.Folder.CleanupValue, nudCleanup.Minimum, nudCleanup.Maximum);
        chkCleanupEnabled_CheckedChanged(this, null);

        checkResultFolder.ResetStatus();
    }

    /// <summary>Copies the controls back into the stored settings.</summary>
    private void SaveSettings()
    {
        ConfigStore.settings.General.AlwaysOnTop = cbOptionsAlwaysOnTop.Checked;
        // Text values are trimmed here but not when they are loaded, so stray spaces are dropped
        // the first time the settings are saved.
        ConfigStore.settings.Database.ConnectionString = txtConnectionString.Text.Trim();

        if (rbPop3.Checked)
        {
            ConfigStore.settings.Mail.Protocol = ResourceStrings.GetString(21100);
        }
        else if (rbImap.Checked)
        {
            ConfigStore.settings.Mail.Protocol = ResourceStrings.GetString(21102);
        }

        ConfigStore.settings.Mail.UseSsl = chkUseSsl.Checked;
        ConfigStore.settings.Mail.RequireAuthentication = chkRequireAuthentication.Checked;
        ConfigStore.settings.Mail.Host = txtHost.Text;
        // Truncates the decimal to a ushort.
        ConfigStore.settings.Mail.Port = (ushort)nudPort.Value;
        ConfigStore.settings.Mail.UserName = txtUserName.Text;
        ConfigStore.settings.Mail.Password = txtPassword.Text;
        ConfigStore.settings.Mail.AccessToken = txtAccessToken.Text;
        ConfigStore.settings.Mail.RefreshToken = txtRefreshToken.Text;
        ConfigStore.settings.Mail.ClientId = txtClientId.Text;

        ConfigStore.settings.Folder.Enabled = chkFolderEnabled.Checked;
        ConfigStore.settings.Folder.Limit = (int)nudFolderLimit.Value;
        ConfigStore.settings.Folder.Path = txtFolder.Text.Trim();
        ConfigStore.settings.Folder.Pattern = txtFolderPattern.Text.Trim();
        ConfigStore.settings.Folder.CleanupEnabled = chkCleanupEnabled.Checked;
        ConfigStore.settings.Folder.CleanupValue = (int)nudCleanup.Value;
    }

    /// <summary>Sets the port to the default of the selected protocol and SSL option.</summary>
    private void UpdateDefaultPort()
    {
        // Asks the retriever for the default port of the chosen protocol and SSL setting. Any port
        // the user typed is replaced whenever the protocol or SSL option changes.
        nudPort.Value = MailRetriever.GetDefaultPort(rbImap.Checked ? ProtocolTypeEnum.Imap : ProtocolTypeEnum.Pop3, chkUseSsl.Checked);
    }

    #endregion

    #region Message handlers

    /// <summary>"Save and close" button click handler.</summary>
    private void btnOk_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
    }

    /// <summary>Cancel button handler.</summary>
    private void btnCancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
    }

    /// <summary>Lets the user choose the storage folder.</summary>
    private void btnBrowseFolder_Click(object sender, EventArgs e)
    {
        var fbd = new FolderBrowserDialog();
        fbd.RootFolder = Environment.SpecialFolder.Desktop;
        // With an empty box, the dialog opens at the configured default folder; otherwise it opens
        // at the typed path.
        fbd.SelectedPath = txtFolder.Text == ""
                                 ? ConfigStore.settings.Paths.DefaultFolder
                                 : txtFolder.Text;

        if (fbd.ShowDialog() == DialogResult.OK)
        {
            txtFolder.Text = fbd.SelectedPath;
        }
        fbd.Dispose();
    }

    /// <summary>Tests the entered database connection string.</summary>
    private void btnTestDatabase_Click(object sender, EventArgs e)
    {
        // TestConnection takes no connection string, so the trimmed text is handed to the factory
        // first, and the test then runs against it.
        ConnectionFactory.SetConnectionString(txtConnectionString.Text.Trim());
        checkResultDatabase.ResetStatus();
        btnTestDatabase.Enabled = false;
        Cursor = Cursors.WaitCursor;

        string error;
        // The test runs before the try block. The button is disabled and the wait cursor is shown
        // before it starts, and the finally block restores them afterwards.
        bool success = ConnectionFactory.TestConnection(out error);
        try
        {
            string message;
            if (success)
            {
                message = Resources.DatabaseTestSucceeded;
                // The result text comes from a resource template. A placeholder token is replaced
                // with the tested connection string, and on failure a second token is replaced
                // with the error.
                message = message.Replace(ResourceStrings.GetString(19849), txtConnectionString.Text.Trim());
            }
            else
            {
                message = Resources.DatabaseTestFailed;
                message = message.Replace(ResourceStrings.GetString(19849), txtConnectionString.Text.Trim());
                message = message.Replace(ResourceStrings.GetString(17431), error);
            }
            checkResultDatabase.ShowStatus(success, message);
        }
        catch
        {
        }
        finally
        {
            btnTestDatabase.Enabled = true;
            Cursor = Cursors.Default;
        }
    }

    /// <summary>Tests the connection to the configured mailbox.</summary>
    private void btnTestMail_Click(object sender, EventArgs e)
    {
        bool success = false;
        checkResultMail.ResetStatus();
        btnTestMail.Enabled = false;
        Cursor = Cursors.WaitCursor;
        string error = "";

        // The test uses the values currently in the controls, trimmed, not the stored settings, so
        // unsaved edits can be checked before confirming.
        var connection = new ConnectionSettings
        {
            Host = txtHost.Text.Trim(),
            Port = (ushort)nudPort.Value,
            UseSsl = chkUseSsl.Checked,
            RequireAuthentication = chkRequireAuthentication.Checked,
            UserName = txtUserName.Text.Trim(),
            Password = txtPassword.Text.Trim(),
            AccessToken = txtAccessToken.Text.Trim(),
            RefreshToken = txtRefreshToken.Text.Trim(),
            ClientId = txtClientId.Text.Trim()
        };

        try
        {
            // IMAP is the starting value, so if neither radio button is checked the test uses
            // IMAP.
            ProtocolTypeEnum protocol = ProtocolTypeEnum.Imap;
            if (rbImap.Checked)
            {
                protocol = ProtocolTypeEnum.Imap;
            }
            else if (rbPop3.Checked)
            {
                protocol = ProtocolTypeEnum.Pop3;
            }

            success = MailRetriever.TestConnection(protocol, connection, (short)IntConstants.Value(45), out error);

            // Builds the server text shown in the message as host, then a separator string from
            // the resources, then the port.
            string server = txtHost.Text.Trim() + ResourceStrings.GetString(17530) + nudPort.Value.ToString();
            string message;
            if (success)
            {
                message = Resources.MailboxTestSucceeded;
                message = message.Replace(ResourceStrings.GetString(17498), server);
            }
            else
            {
                message = Resources.MailboxTestFailed;
                message = message.Replace(ResourceStrings.GetString(17498), server);
                message = message.Replace(ResourceStrings.GetString(17524), error);
            }
            checkResultMail.ShowStatus(success, message);
        }
        catch (Exception ex)
        {
            // Any exception from the test or from building the message is shown as a failed check
            // with the exception's text.
            checkResultMail.ShowStatus(false, ex.Message);
        }
        finally
        {
            Cursor = Cursors.Default;
            btnTestMail.Enabled = true;
        }
    }

    /// <summary>Tests whether a file can be written to the storage folder.</summary>
    private void btnTestFolder_Click(object sender, EventArgs e)
    {
        checkResultFolder.ResetStatus();
        Cursor = Cursors.WaitCursor;

        string error;
        // Writes a test file into the trimmed folder path. The error text is used only when the
        // write fails.
        bool success = DirectoryUtil.TryWriteTestFile(txtFolder.Text.Trim(), out error);

        string message;
        if (success)
        {
            message = Resources.FolderTestSucceeded;
            message = message.Replace(ResourceStrings.GetString(18419), txtFolder.Text.Trim());
        }
        else
        {
            message = Resources.FolderTestFailed;
            message = message.Replace(ResourceStrings.GetString(18419), txtFolder.Text.Trim());
            message = message.Replace(ResourceStrings.GetString(27987), error);
        }
        checkResultFolder.ShowStatus(success, message);
        Cursor = Cursors.Default;
    }

    #endregion

    #region Form controls events

    private void chkUseSsl_CheckedChanged(object sender, EventArgs e)
    {
        // Changing SSL resets the port to the default for the current protocol.
        UpdateDefaultPort();
    }

    /// <summary>
    /// RadioButton raises CheckedChanged both when it becomes checked and when it becomes
    /// unchecked, so switching protocol runs both handlers. The last one to run sets the label,
    /// while UpdateDefaultPort reads rbImap.Checked itself.
    /// </summary>
    private void rbPop3_CheckedChanged(object sender, EventArgs e)
    {
        UpdateDefaultPort();
        lblProtocolInfo.Text = Resources.MailProtocolInfoPrefix + ResourceStrings.GetString(27850) + rbPop3.Text + ResourceStrings.GetString(27861);
    }

    private void rbImap_CheckedChanged(object sender, EventArgs e)
    {
        UpdateDefaultPort();
        lblProtocolInfo.Text = Resources.MailProtocolInfoPrefix + ResourceStrings.GetString(27856) + rbImap.Text + ResourceStrings.GetString(27037);
    }

    private void chkRequireAuthentication_CheckedChanged(object sender, EventArgs e)
    {
        pnlAuthentication.Enabled = chkRequireAuthentication.Checked;
    }

    /// <summary>
    /// The folder check box enables or disables every folder control on its page except the
    /// check-result control.
    /// </summary>
    private void chkFolderEnabled_CheckedChanged(object sender, EventArgs e)
    {
        nudFolderLimit.Enabled = chkFolderEnabled.Checked;
        btnTestFolder.Enabled = chkFolderEnabled.Checked;
        btnBrowseFolder.Enabled = chkFolderEnabled.Checked;
        txtFolder.Enabled = chkFolderEnabled.Checked;
        txtFolderPattern.Enabled = chkFolderEnabled.Checked;
    }

    private void chkCleanupEnabled_CheckedChanged(object sender, EventArgs e)
    {
        nudCleanup.Enabled = chkCleanupEnabled.Checked;
    }

    #endregion

    #region Designer

    /// <summary>
    /// Disposing components releases the tool tip and the image list. The other controls are
    /// disposed through the form's Controls collection by base.Dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates every control, suspends layout and begins initialization on the numeric controls
    /// while their properties are applied from the form's resources, nests the controls into tabs
    /// and panels, wires the handlers, and then resumes layout. rbPop3 is checked before its
    /// CheckedChanged handler is attached, so no handler runs here, and the Load and FormClosing
    /// handlers are attached last.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsForm));
        txtConnectionString = new TextBox();
        lblConnectionString = new Label();
        btnTestDatabase = new Button();
        nudPort = new NumericUpDown();
        txtPassword = new TextBox();
        txtUserName = new TextBox();
        txtHost = new TextBox();
        label1 = new Label();
        label2 = new Label();
        label3 = new Label();
        label4 = new Label();
        chkUseSsl = new CheckBox();
        btnTestMail = new Button();
        btnOk = new Button();
        btnCancel = new Button();
        toolTip1 = new ToolTip(components);
        cbOptionsAlwaysOnTop = new CheckBox();
        label5 = new Label();
        txtAccessToken = new TextBox();
        tabControl1 = new TabControl();
        tabPage1 = new TabPage();
        checkResultDatabase = new UserControl_CheckResult();
        tabPage2 = new TabPage();
        pnlMail = new Panel();
        checkResultMail = new UserControl_CheckResult();
        pnlAuthentication = new Panel();
        txtRefreshToken = new TextBox();
        txtClientId = new TextBox();
        label6 = new Label();
        label7 = new Label();
        rbImap = new RadioButton();
        rbPop3 = new RadioButton();
        chkRequireAuthentication = new CheckBox();
        lblProtocolInfo = new Label();
        tabPage3 = new TabPage();
        tabControl2 = new TabControl();
        tabPage4 = new TabPage();
        txtFolderPattern = new TextBox();
        label10 = new Label();
        checkResultFolder = new UserControl_CheckResult();
        btnTestFolder = new Button();
        chkFolderEnabled = new CheckBox();
        label8 = new Label();
        nudFolderLimit = new NumericUpDown();
        txtFolder = new TextBox();
        label9 = new Label();
        btnBrowseFolder = new Button();
        tabPage5 = new TabPage();
        chkCleanupEnabled = new CheckBox();
        label11 = new Label();
        nudCleanup = new NumericUpDown();
        imageList1 = new ImageList(components);
        ((ISupportInitialize)nudPort).BeginInit();
        tabControl1.SuspendLayout();
        tabPage1.SuspendLayout();
        tabPage2.SuspendLayout();
        pnlMail.SuspendLayout();
        pnlAuthentication.SuspendLayout();
        tabPage3.SuspendLayout();
        tabControl2.SuspendLayout();
        tabPage4.SuspendLayout();
        ((ISupportInitialize)nudFolderLimit).BeginInit();
        tabPage5.SuspendLayout();
        ((ISupportInitialize)nudCleanup).BeginInit();
        SuspendLayout();
        // 
        // txtConnectionString
        // 
        resources.ApplyResources(txtConnectionString, ResourceStrings.GetString(7935));
        txtConnectionString.Name = ResourceStrings.GetString(7935);
        // 
        // lblConnectionString
        // 
        resources.ApplyResources(lblConnectionString, ResourceStrings.GetString(33141));
        lblConnectionString.Name = ResourceStrings.GetString(33141);
        // 
        // btnTestDatabase
        // 
        btnTestDatabase.Image = Resources.OkButtonImage;
        resources.ApplyResources(btnTestDatabase, ResourceStrings.GetString(32915));
        btnTestDatabase.Name = ResourceStrings.GetString(32915);
        btnTestDatabase.UseVisualStyleBackColor = true;
        btnTestDatabase.Click += new EventHandler(btnTestDatabase_Click);
        // 
        // nudPort
        // 
        resources.ApplyResources(nudPort, ResourceStrings.GetString(48178));
        nudPort.Maximum = new decimal(new int[] { IntConstants.Value(46), 0, 0, 0 });
        nudPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        nudPort.Name = ResourceStrings.GetString(48178);
        nudPort.Value = new decimal(new int[] { IntConstants.Value(42), 0, 0, 0 });
        // 
        // txtPassword
        // 
        resources.ApplyResources(txtPassword, ResourceStrings.GetString(33666));
        txtPassword.Name = ResourceStrings.GetString(33666);
        // 
        // txtUserName
        // 
        resources.ApplyResources(txtUserName, ResourceStrings.GetString(49050));
        txtUserName.Name = ResourceStrings.GetString(49050);
        // 
        // txtHost
        // 
        resources.ApplyResources(txtHost, ResourceStrings.GetString(7243));
        txtHost.Name = ResourceStrings.GetString(7243);
        // 
        // label1
        // 
        resources.ApplyResources(label1, ResourceStrings.GetString(7292));
        label1.Name = ResourceStrings.GetString(7292);
        // 
        // label2
        // 
        resources.ApplyResources(label2, ResourceStrings.GetString(8032));
        label2.Name = ResourceStrings.GetString(8032);
        // 
        // label3
        // 
        resources.ApplyResources(label3, ResourceStrings.GetString(7825));
        label3.Name = ResourceStrings.GetString(7825);
        // 
        // label4
        // 
        resources.ApplyResources(label4, ResourceStrings.GetString(7859));
        label4.Name = ResourceStrings.GetString(7859);
        // 
        // chkUseSsl
        // 
        resources.ApplyResources(chkUseSsl, ResourceStrings.GetString(7899));
        chkUseSsl.Name = ResourceStrings.GetString(7899);
        chkUseSsl.UseVisualStyleBackColor = true;
        chkUseSsl.CheckedChanged += new EventHandler(chkUseSsl_CheckedChanged);
        // 
        // btnTestMail
        // 
        btnTestMail.Image = Resources.OkButtonImage;
        resources.ApplyResources(btnTestMail, ResourceStrings.GetString(25085));
        btnTestMail.Name = ResourceStrings.GetString(25085);
        btnTestMail.UseVisualStyleBackColor = true;
        btnTestMail.Click += new EventHandler(btnTestMail_Click);
        // 
        // btnOk
        // 
        resources.ApplyResources(btnOk, ResourceStrings.GetString(24955));
        btnOk.Image = Resources.OkButtonImage;
        btnOk.Name = ResourceStrings.GetString(24955);
        btnOk.UseVisualStyleBackColor = true;
        btnOk.Click += new EventHandler(btnOk_Click);
        // 
        // btnCancel
        // 
        resources.ApplyResources(btnCancel, ResourceStrings.GetString(44128));
        btnCancel.Image = Resources.CancelButtonImage;
        btnCancel.Name = ResourceStrings.GetString(44128);
        btnCancel.UseVisualStyleBackColor = true;
        btnCancel.Click += new EventHandler(btnCancel_Click);
        // 
        // cbOptionsAlwaysOnTop
        // 
        resources.ApplyResources(cbOptionsAlwaysOnTop, ResourceStrings.GetString(44958));
        cbOptionsAlwaysOnTop.Name = ResourceStrings.GetString(44958);
        cbOptionsAlwaysOnTop.UseVisualStyleBackColor = true;
        // 
        // label5
        // 
        resources.ApplyResources(label5, ResourceStrings.GetString(44985));
        label5.Name = ResourceStrings.GetString(44985);
        // 
        // txtAccessToken
        // 
        resources.ApplyResources(txtAccessToken, ResourceStrings.GetString(44824));
        txtAccessToken.Name = ResourceStrings.GetString(44824);
        // 
        // tabControl1
        // 
        tabControl1.Controls.Add(tabPage1);
        tabControl1.Controls.Add(tabPage2);
        tabControl1.Controls.Add(tabPage3);
        resources.ApplyResources(tabControl1, ResourceStrings.GetString(25836));
        tabControl1.Name = ResourceStrings.GetString(25836);
        tabControl1.SelectedIndex = 0;
        // 
        // tabPage1
        // 
        tabPage1.Controls.Add(checkResultDatabase);
        tabPage1.Controls.Add(btnTestDatabase);
        tabPage1.Controls.Add(lblConnectionString);
        tabPage1.Controls.Add(txtConnectionString);
        resources.ApplyResources(tabPage1, ResourceStrings.GetString(25624));
        tabPage1.Name = ResourceStrings.GetString(25624);
        tabPage1.UseVisualStyleBackColor = true;
        // 
        // checkResultDatabase
        // 
        resources.ApplyResources(checkResultDatabase, ResourceStrings.GetString(44896));
        checkResultDatabase.Name = ResourceStrings.GetString(44896);
        // 
        // tabPage2
        // 
        tabPage2.Controls.Add(pnlMail);
        tabPage2.Controls.Add(label4);
        resources.ApplyResources(tabPage2, ResourceStrings.GetString(44727));
        tabPage2.Name = ResourceStrings.GetString(44727);
        tabPage2.UseVisualStyleBackColor = true;
        // 
        // pnlMail
        // 
        pnlMail.Controls.Add(checkResultMail);
        pnlMail.Controls.Add(pnlAuthentication);
        pnlMail.Controls.Add(rbImap);
        pnlMail.Controls.Add(rbPop3);
        pnlMail.Controls.Add(chkRequireAuthentication);
        pnlMail.Controls.Add(btnTestMail);
        pnlMail.Controls.Add(chkUseSsl);
        pnlMail.Controls.Add(txtUserName);
        pnlMail.Controls.Add(txtHost);
        pnlMail.Controls.Add(txtPassword);
        pnlMail.Controls.Add(nudPort);
        pnlMail.Controls.Add(lblProtocolInfo);
        pnlMail.Controls.Add(label3);
        pnlMail.Controls.Add(label2);
        pnlMail.Controls.Add(label1);
        resources.ApplyResources(pnlMail, ResourceStrings.GetString(7395));
        pnlMail.Name = ResourceStrings.GetString(7395);
        // 
        // checkResultMail
        // 
        resources.ApplyResources(checkResultMail, ResourceStrings.GetString(7180));
        checkResultMail.Name = ResourceStrings.GetString(7180);
        // 
        // pnlAuthentication
        // 
        pnlAuthentication.Controls.Add(label5);
        pnlAuthentication.Controls.Add(txtAccessToken);
        pnlAuthentication.Controls.Add(txtRefreshToken);
        pnlAuthentication.Controls.Add(txtClientId);
        pnlAuthentication.Controls.Add(label6);
        pnlAuthentication.Controls.Add(label7);
        resources.ApplyResources(pnlAuthentication, ResourceStrings.GetString(7202));
        pnlAuthentication.Name = ResourceStrings.GetString(7202);
        // 
        // txtRefreshToken
        // 
        resources.ApplyResources(txtRefreshToken, ResourceStrings.GetString(25379));
        txtRefreshToken.Name = ResourceStrings.GetString(25379);
        // 
        // txtClientId
        // 
        resources.ApplyResources(txtClientId, ResourceStrings.GetString(25429));
        txtClientId.Name = ResourceStrings.GetString(25429);
        // 
        // label6
        // 
        resources.ApplyResources(label6, ResourceStrings.GetString(25165));
        label6.Name = ResourceStrings.GetString(25165);
        // 
        // label7
        // 
        resources.ApplyResources(label7, ResourceStrings.GetString(25187));
        label7.Name = ResourceStrings.GetString(25187);
        // 
        // rbImap
        // 
        resources.ApplyResources(rbImap, ResourceStrings.GetString(7370));
        rbImap.Name = ResourceStrings.GetString(7370);
        rbImap.UseVisualStyleBackColor = true;
        rbImap.CheckedChanged += new EventHandler(rbImap_CheckedChanged);
        // 
        // rbPop3
        // 
        resources.ApplyResources(rbPop3, ResourceStrings.GetString(25540));
        rbPop3.Checked = true;
        rbPop3.Name = ResourceStrings.GetString(25540);
        rbPop3.TabStop = true;
        rbPop3.UseVisualStyleBackColor = true;
        rbPop3.CheckedChanged += new EventHandler(rbPop3_CheckedChanged);
        // 
        // chkRequireAuthentication
        // 
        resources.ApplyResources(chkRequireAuthentication, ResourceStrings.GetString(25571));
        chkRequireAuthentication.Name = ResourceStrings.GetString(25571);
        chkRequireAuthentication.UseVisualStyleBackColor = true;
        chkRequireAuthentication.CheckedChanged += new EventHandler(chkRequireAuthentication_CheckedChanged);
        // 
        // lblProtocolInfo
        // 
        resources.ApplyResources(lblProtocolInfo, ResourceStrings.GetString(25345));
        lblProtocolInfo.Name = ResourceStrings.GetString(25345);
        // 
        // tabPage3
        // 
        tabPage3.Controls.Add(tabControl2);
        resources.ApplyResources(tabPage3, ResourceStrings.GetString(24745));
        tabPage3.Name = ResourceStrings.GetString(24745);
        tabPage3.UseVisualStyleBackColor = true;
        // 
        // tabControl2
        // 
        tabControl2.Controls.Add(tabPage4);
        tabControl2.Controls.Add(tabPage5);
        resources.ApplyResources(tabControl2, ResourceStrings.GetString(25494));
        tabControl2.Name = ResourceStrings.GetString(25494);
        tabControl2.SelectedIndex = 0;
        // 
        // tabPage4
        // 
        tabPage4.Controls.Add(txtFolderPattern);
        tabPage4.Controls.Add(label10);
        tabPage4.Controls.Add(checkResultFolder);
        tabPage4.Controls.Add(btnTestFolder);
        tabPage4.Controls.Add(chkFolderEnabled);
        tabPage4.Controls.Add(label8);
        tabPage4.Controls.Add(nudFolderLimit);
        tabPage4.Controls.Add(txtFolder);
        tabPage4.Controls.Add(label9);
        tabPage4.Controls.Add(btnBrowseFolder);
        resources.ApplyResources(tabPage4, ResourceStrings.GetString(32946));
        tabPage4.Name = ResourceStrings.GetString(32946);
        // 
        // txtFolderPattern
        // 
        resources.ApplyResources(txtFolderPattern, ResourceStrings.GetString(32977));
        txtFolderPattern.Name = ResourceStrings.GetString(32977);
        // 
        // label10
        // 
        resources.ApplyResources(label10, ResourceStrings.GetString(32830));
        label10.Name = ResourceStrings.GetString(32830);
        // 
        // checkResultFolder
        // 
        resources.ApplyResources(checkResultFolder, ResourceStrings.GetString(26542));
        checkResultFolder.Name = ResourceStrings.GetString(26542);
        // 
        // btnTestFolder
        // 
        btnTestFolder.Image = Resources.OkButtonImage;
        resources.ApplyResources(btnTestFolder, ResourceStrings.GetString(26447));
        btnTestFolder.Name = ResourceStrings.GetString(26447);
        btnTestFolder.UseVisualStyleBackColor = true;
        btnTestFolder.Click += new EventHandler(btnTestFolder_Click);
        // 
        // chkFolderEnabled
        // 
        resources.ApplyResources(chkFolderEnabled, ResourceStrings.GetString(26483));
        chkFolderEnabled.Name = ResourceStrings.GetString(26483);
        chkFolderEnabled.UseVisualStyleBackColor = true;
        chkFolderEnabled.CheckedChanged += new EventHandler(chkFolderEnabled_CheckedChanged);
        // 
        // label8
        // 
        resources.ApplyResources(label8, ResourceStrings.GetString(26317));
        label8.Name = ResourceStrings.GetString(26317);
        // 
        // nudFolderLimit
        // 
        resources.ApplyResources(nudFolderLimit, ResourceStrings.GetString(26225));
        nudFolderLimit.Maximum = new decimal(new int[] { IntConstants.Value(47), 0, 0, 0 });
        nudFolderLimit.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        nudFolderLimit.Name = ResourceStrings.GetString(26225);
        nudFolderLimit.Value = new decimal(new int[] { IntConstants.Value(13), 0, 0, 0 });
        // 
        // txtFolder
        // 
        resources.ApplyResources(txtFolder, ResourceStrings.GetString(25037));
        txtFolder.Name = ResourceStrings.GetString(25037);
        // 
        // label9
        // 
        resources.ApplyResources(label9, ResourceStrings.GetString(26183));
        label9.Name = ResourceStrings.GetString(26183);
        // 
        // btnBrowseFolder
        // 
        btnBrowseFolder.Image = Resources.BrowseFolderImage;
        resources.ApplyResources(btnBrowseFolder, ResourceStrings.GetString(27107));
        btnBrowseFolder.Name = ResourceStrings.GetString(27107);
        btnBrowseFolder.UseVisualStyleBackColor = true;
        btnBrowseFolder.Click += new EventHandler(btnBrowseFolder_Click);
        // 
        // tabPage5
        // 
        tabPage5.Controls.Add(chkCleanupEnabled);
        tabPage5.Controls.Add(label11);
        tabPage5.Controls.Add(nudCleanup);
        resources.ApplyResources(tabPage5, ResourceStrings.GetString(26995));
        tabPage5.Name = ResourceStrings.GetString(26995);
        // 
        // chkCleanupEnabled
        // 
        resources.ApplyResources(chkCleanupEnabled, ResourceStrings.GetString(26797));
        chkCleanupEnabled.Name = ResourceStrings.GetString(26797);
        chkCleanupEnabled.UseVisualStyleBackColor = true;
        chkCleanupEnabled.CheckedChanged += new EventHandler(chkCleanupEnabled_CheckedChanged);
        // 
        // label11
        // 
        resources.ApplyResources(label11, ResourceStrings.GetString(25790));
        label11.Name = ResourceStrings.GetString(25790);
        // 
        // nudCleanup
        // 
        resources.ApplyResources(nudCleanup, ResourceStrings.GetString(49095));
        nudCleanup.Maximum = new decimal(new int[] { IntConstants.Value(47), 0, 0, 0 });
        nudCleanup.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        nudCleanup.Name = ResourceStrings.GetString(49095);
        nudCleanup.Value = new decimal(new int[] { IntConstants.Value(13), 0, 0, 0 });
        // 
        // imageList1
        // 
        imageList1.ColorDepth = ColorDepth.Depth32Bit;
        resources.ApplyResources(imageList1, ResourceStrings.GetString(48933));
        imageList1.TransparentColor = Color.Transparent;
        // 
        // SettingsForm
        // 
        resources.ApplyResources(this, ResourceStrings.GetString(44106));
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(tabControl1);
        Controls.Add(cbOptionsAlwaysOnTop);
        Controls.Add(btnCancel);
        Controls.Add(btnOk);
        Name = ResourceStrings.GetString(27056);
        ShowIcon = false;
        ShowInTaskbar = false;
        FormClosing += new FormClosingEventHandler(SettingsForm_FormClosing);
        Load += new EventHandler(SettingsForm_Load);
        ((ISupportInitialize)nudPort).EndInit();
        tabControl1.ResumeLayout(false);
        tabPage1.ResumeLayout(false);
        tabPage1.PerformLayout();
        tabPage2.ResumeLayout(false);
        tabPage2.PerformLayout();
        pnlMail.ResumeLayout(false);
        pnlMail.PerformLayout();
        pnlAuthentication.ResumeLayout(false);
        pnlAuthentication.PerformLayout();
        tabPage3.ResumeLayout(false);
        tabControl2.ResumeLayout(false);
        tabPage4.ResumeLayout(false);
        tabPage4.PerformLayout();
        ((ISupportInitialize)nudFolderLimit).EndInit();
        tabPage5.ResumeLayout(false);
        tabPage5.PerformLayout();
        ((ISupportInitialize)nudCleanup).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
