/*
 * Builds and checks the SQL Server connection string for the setup wizard page, then hands it to
 * SetupInfo when Next is pressed. Init fills the controls from SetupInfo.ConnStr, and almost every
 * control event calls SetObjectFromControls, which rebuilds _builder plus the real and displayed
 * strings and turns Next off. Only cmdTest_Click turns Next back on, after the connection opens
 * and the table list fits the install type. The page shares state with the wizard through
 * SetupInfo and AppHelper.UpdateButtonState, and it also has a custom mode where the typed string
 * is used as it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.Common;

namespace ZaltaVel.Setup
{
    public partial class ctrl_SelectDbConn_Sql : System.Windows.Forms.UserControl, ISetupCtrl
    {
        /// <summary>
        /// Copied from SetupInfo in Init; it picks the title and which table check cmdTest_Click
        /// runs.
        /// </summary>
        DbInstallType _dbInstallType = DbInstallType.None;
        /// <summary>
        /// Toggled by cmdEdit_Click; while true the connection-string box is the source and the
        /// separate fields are ignored.
        /// </summary>
        bool _useCustomConnStr = false;
        /// <summary>
        /// Lets Init run its setup once, so going Back and then forward to this page keeps what the
        /// user entered.
        /// </summary>
        bool _initCalled = false;

        /// <summary>
        /// Same as _realConnString except that any password is replaced by its Jumble() result;
        /// this is what is shown and what goes to SetupInfo.CryptConnStr.
        /// </summary>
        string _fakeConnString = "";
        /// <summary>
        /// The string that is actually tested and saved as SetupInfo.ConnStr, with the password as
        /// typed.
        /// </summary>
        string _realConnString = "";

        public ctrl_SelectDbConn_Sql()
        {
            InitializeComponent();
            // Next starts off and stays off until a Test succeeds.
            BtnNextEnabled = false;
        }

        public void Init()
        {
            // The status text is set on every visit, before the once-only guard below.
            AppHelper.SetStatusText("Status: Sql Database Setup.");

            if (_initCalled)
                return;

            _initCalled = true;
            _dbInstallType = SetupInfo.DbInstallType;

            if (_dbInstallType == DbInstallType.Sql_New)
                lblTitle.Text = "MS SQL Server Setup (New DB)";

            if (_dbInstallType == DbInstallType.Sql_Existing)
                lblTitle.Text = "MS SQL Server Setup (Existing DB)";

            //get initial values for connection string from this screen
            _builder = new SqlConnectionStringBuilder();

            // With no saved string the page starts with Windows authentication checked and all
            // text fields empty.
            if (String.IsNullOrEmpty(SetupInfo.ConnStr))
            {
                //initial startup values so conn string gets created
                txtServerName.Text = "";
                cboDatabase.Text = "";
                txtUser.Text = "";
                txtPass.Text = "";
                chkTrustedConnection.Checked = true;
                chkPersistSecurity.Checked = false;
            }
            else
            {
                //load from SetupInfo if available
                _builder.ConnectionString = SetupInfo.ConnStr;
                // Read from a copy, since each assignment rebuilds _builder from the controls.
                var saved = new SqlConnectionStringBuilder(SetupInfo.ConnStr);

                txtServerName.Text = saved.DataSource;
                cboDatabase.Text = saved.InitialCatalog;

                txtUser.Text = saved.UserID;
                txtPass.Text = saved.Password;

                chkTrustedConnection.Checked = saved.IntegratedSecurity;
                chkPersistSecurity.Checked = saved.PersistSecurityInfo;
            }

            // Setting a text box to the value it already holds may raise no change event, so this
            // call makes sure both strings are built even when nothing changed.
            SetObjectFromControls();
        }

        public bool InitCalled
        { get { return _initCalled; } }

        public bool CanLoad
        {
            get
            {
                // DalType is lowercased first, so "SQL" or "Sql" also lets the page load, but only
                // for the two SQL install types.
                return ((SetupInfo.DalType.ToLower() == "sql") && ((SetupInfo.DbInstallType == DbInstallType.Sql_New) ||
                    (SetupInfo.DbInstallType == DbInstallType.Sql_Existing)));
            }
        }

        public bool BtnNextVisible
        { get { return true; } }

        /// <summary>
        /// Set to true in one place only, at the end of a fully passing cmdTest_Click.
        /// </summary>
        public bool BtnNextEnabled
        { get; private set; }

        public bool BtnBackVisible
        { get { return true; } }

        public bool BtnBackEnabled
        { get { return true; } }

        /// <summary>
        /// Fields are taken from _builder, which holds the real password; the encoded string is
        /// kept separately in CryptConnStr.
        /// </summary>
        public bool BtnNextClicked()
        {
            SetupInfo.Sql_ServerName = _builder.DataSource;
            SetupInfo.Sql_DatabaseName = _builder.InitialCatalog;
            SetupInfo.Sql_User = _builder.UserID;
            SetupInfo.Sql_Pass = _builder.Password;
            SetupInfo.Sql_PersistSecurity = _builder.PersistSecurityInfo;
            SetupInfo.Sql_TrustedConnection = _builder.IntegratedSecurity;
            SetupInfo.ConnStr = _realConnString;
            SetupInfo.CryptConnStr = _fakeConnString;

            return true;
        }

        public bool BtnBackClicked()
        {
            return true;
        }

        /// <summary>
        /// Runs on almost every edit, so any change voids an earlier successful Test by turning
        /// Next off at the end.
        /// </summary>
        private void SetObjectFromControls()
        {
            if (_useCustomConnStr)
            {
                _realConnString = txtConnString.Text;
                _fakeConnString = txtConnString.Text;
            }
            else
            {
                _builder.DataSource = txtServerName.Text;
                _builder.InitialCatalog = cboDatabase.Text;

                _builder.PersistSecurityInfo = chkPersistSecurity.Checked;
                _builder.IntegratedSecurity = chkTrustedConnection.Checked;

                // With trusted connection the user and password are cleared in _builder only; the
                // text boxes keep their text, so unchecking brings them back.
                if (chkTrustedConnection.Checked)
                {
                    lblUser.Visible = false;
                    lblPass.Visible = false;
                    txtUser.Visible = false;
                    txtPass.Visible = false;

                    _builder.UserID = "";
                    _builder.Password = "";
                }
                else
                {
                    lblUser.Visible = true;
                    lblPass.Visible = true;
                    txtUser.Visible = true;
                    txtPass.Visible = true;

                    // Trimmed, so a password typed as " abc " is stored as "abc".
                    _builder.UserID = txtUser.Text.Trim();
                    _builder.Password = txtPass.Text.Trim();
                }

                _realConnString = _builder.ConnectionString;
                _fakeConnString = _builder.ConnectionString;

                // For password "abc", _realConnString contains Password=abc, _builder's password
                // is briefly set to "abc".Jumble() to capture _fakeConnString, then set back to
                // "abc" so _builder and later tests use the real value. With no password both
                // strings are equal.
                if (!String.IsNullOrEmpty(_builder.Password))
                {
                    string temp = _builder.Password;
                    _builder.Password = _builder.Password.Jumble();
                    _fakeConnString = _builder.ConnectionString;
                    _builder.Password = temp;
                }
                
                // This raises txtConnString_TextChanged, which returns early because custom mode
                // is off, so the real string is not overwritten with the displayed one.
                txtConnString.Text = _fakeConnString;
            }

            BtnNextEnabled = false;
            AppHelper.UpdateButtonState();
        }

        private void cmdFindDatabase_Click(object sender, EventArgs e)
        {
            // Listing databases needs only a user name; the password may be empty here, unlike in
            // cmdTest_Click.
            if (!chkTrustedConnection.Checked)
            {
                if (txtUser.Text.Length == 0)
                {
                    System.Windows.Forms.MessageBox.Show("Please set the user name.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    AppHelper.SetStatusText("Please set the user name.");
                    return;
                }
            }

            SetObjectFromControls();

            // The connection is opened first so that a bad server or login gives a clear status
            // instead of a failed listing.
            Exception error = SqlHelper.TestConnection(_builder.ConnectionString);
            if (error == null)
                AppHelper.SetStatusText("Status: Connection to database instance succeeded.");
            else
            {
                AppHelper.SetStatusText("Status: Could not retrieve DB list. Connection Failed: " + error.Message);
                return;
            }


            LoadDatabaseNameCombo();
        }

        private void LoadDatabaseNameCombo()
        {
            try
            {
                // Any exception from listing, including a failed connection, ends in the catch
                // below and only updates the status.
                List<string> databases = SqlHelper.GetDatabaseNames(_builder.ConnectionString, true);

                // An empty result leaves the existing combo items as they were.
                if (databases.Count == 0)
                {
                    AppHelper.SetStatusText("Status: No databases found.  Check the user permissions.");
                    return;
                }

                cboDatabase.Items.Clear();
                // Sorted with the default string comparer before the combo is refilled.
                databases = databases.OrderBy(i => i).ToList();
                databases.ForEach(i => cboDatabase.Items.Add(i));
                AppHelper.SetStatusText("Status: Databasenames loaded.");
            }
            catch (Exception err)
            {
                AppHelper.SetStatusText("Status: Could not retrieve DB list. Operation Failed: " + err.Message);
            }
        }

        private void cmdTest_Click(object sender, EventArgs e)
        {
            //get connection string from controls
            if (!chkTrustedConnection.Checked)
            {
                // SQL authentication needs both a user and a password before a test is tried.
                if ((txtUser.Text.Length == 0) || (txtPass.Text.Length == 0) )
                {
                    System.Windows.Forms.MessageBox.Show("Please set the user name and/or password.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    AppHelper.SetStatusText("Please set the user name and/or password.");
                    return;   
                }
            }

            SetObjectFromControls();

            // Uses _realConnString, so in custom mode the typed string is tested exactly as
            // entered.
            Exception error = SqlHelper.TestConnection(_realConnString);
            if (error == null)
                AppHelper.SetStatusText("Status: Test Connection Success.");
            else
            {
                MessageBox.Show(this, "Test Connection failed with : " + error.Message, "Test Result", MessageBoxButtons.OK, MessageBoxIcon.Error);
                AppHelper.SetStatusText("Status: Test Connection Failed: " + error.Message);
                
                BtnNextEnabled = false;
                AppHelper.UpdateButtonState();

                return;
            }

            // A new install needs an empty database: one table or more blocks Next.
            if (_dbInstallType == DbInstallType.Sql_New)
            {
                //new schema - check if it's empty
                try
                {
                    List<string> items = SqlHelper.GetTableNames(_realConnString);
                    // Every failing branch turns Next off again and returns, so only a full pass
                    // reaches the final enable.
                    if (items.Count > 0)
                    {
                        MessageBox.Show(this, "The Database contains Tables. The database must be empty.", "Test Result", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        AppHelper.SetStatusText("Status: This database contains tables.  The database must be empty.");

                        BtnNextEnabled = false;
                        AppHelper.UpdateButtonState();

                        return;
                    }
                }
                catch (Exception err)
                {
                    MessageBox.Show(this, "Test Connection failed with : " + err.Message, "Test Result", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    AppHelper.SetStatusText("Status: Could not retrieve Table list. Operation Failed: " + err.Message);
                                        
                    BtnNextEnabled = false;
                    AppHelper.UpdateButtonState();
                    
                    return;
                }

                MessageBox.Show(this, "Test Connection Success! The database is empty and ready for schema deployment.", "Test Result", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            if (_dbInstallType == DbInstallType.Sql_Existing)
            {
                try
                {
                    List<string> items = SqlHelper.GetTableNames(_realConnString);

                    // An existing install must have both of these tables; the name match is exact
                    // and case-sensitive.
                    if (!(items.Contains("FaxInfoInbound") && items.Contains("FaxInfoOutbound")))
                    {
                        MessageBox.Show(this, "The Database does not contain the expected OSA schema.  This is not an existing OSA database.", "Test Result", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        AppHelper.SetStatusText("Status: OSA Schema not found.");

                        BtnNextEnabled = false;
                        AppHelper.UpdateButtonState();

                        return;
                    }
                }
                catch (Exception err)
                {
                    MessageBox.Show(this, "Test Connection failed with : " + err.Message, "Test Result", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    AppHelper.SetStatusText("Status: Could not retrieve DB schema. Operation Failed: " + err.Message);

                    BtnNextEnabled = false;
                    AppHelper.UpdateButtonState();

                    return;
                }

                MessageBox.Show(this, "Test Connection Success!  The expected OSA schema ws found.", "Test Result", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            // Reached after a successful connection and the check for the install type; other
            // install types skip the table checks entirely.
            BtnNextEnabled = true;
            AppHelper.UpdateButtonState();
        }

        private void cmdEdit_Click(object sender, EventArgs e)
        {
            // Each click flips the mode; the fields are disabled while the connection-string box
            // is editable, and the reverse.
            _useCustomConnStr = !_useCustomConnStr;
            txtServerName.Enabled = !_useCustomConnStr;
            cboDatabase.Enabled = !_useCustomConnStr;
            txtUser.Enabled = !_useCustomConnStr;
            txtPass.Enabled = !_useCustomConnStr;            
            txtConnString.ReadOnly = !_useCustomConnStr;
        }

        private void txtConnString_TextChanged(object sender, EventArgs e)
        {
            // In field mode the box is written by SetObjectFromControls, so its change events must
            // not overwrite the real string.
            if (!_useCustomConnStr)
                return;

            _realConnString = txtConnString.Text;
            _fakeConnString = txtConnString.Text;

            // As with the fields, an edited string must pass Test again before Next.
            BtnNextEnabled = false;
            AppHelper.UpdateButtonState();
        }

        /// <summary>
        /// The handlers below all rebuild the connection strings from the current control values on
        /// each change or focus loss.
        /// </summary>
        private void chkTrustedConnection_CheckedChanged(object sender, EventArgs e)
        {
            SetObjectFromControls();
        }

        private void chkPersistSecurity_CheckedChanged(object sender, EventArgs e)
        {
            SetObjectFromControls();
        }

        private void txtServerName_TextChanged(object sender, EventArgs e)
        {
            SetObjectFromControls();
        }

        private void txtServerName_Leave(object sender, EventArgs e)
        {
            SetObjectFromControls();
        }

        private void txtUserName_Leave(object sender, EventArgs e)
        {
            SetObjectFromControls();
        }

        private void txtUser_TextChanged(object sender, EventArgs e)
        {
            SetObjectFromControls();
        }

        private void txtPassword_Leave(object sender, EventArgs e)
        {
            SetObjectFromControls();
        }

        private void txtPass_TextChanged(object sender, EventArgs e)
        {
            SetObjectFromControls();
        }

        private void cboDatabase_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetObjectFromControls();
        }

        private void cboDatabase_TextChanged(object sender, EventArgs e)
        {
            SetObjectFromControls();
        }

        private void cboDatabase_Leave(object sender, EventArgs e)
        {
            SetObjectFromControls();
        }

        /// <summary>
        /// Opening the database list tries a connection only when the server and, for SQL
        /// authentication, the user and password are filled in.
        /// </summary>
        private void cboDatabase_Enter(object sender, EventArgs e)
        {
            if (txtServerName.Text == "")
                return;

            if ((txtUser.Text == "") && !chkTrustedConnection.Checked)
                return;

            if ((txtPass.Text == "") && !chkTrustedConnection.Checked)
                return;

            SetObjectFromControls();
            // On failure nothing is shown and the list keeps its old items; on success
            // LoadDatabaseNameCombo refills it from _builder.
            Exception error = SqlHelper.TestConnection(_realConnString);
            if (error == null)
                LoadDatabaseNameCombo();

        }
    }
}
