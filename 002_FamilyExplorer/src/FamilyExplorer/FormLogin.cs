/*
 * A login dialog that first checks that a web service answers, then sends the user name and a
 * hashed or cached password to it and turns the returned string array into a MyUser. On a
 * successful login the form sets DialogResult to OK, so callers can show it modally and then read
 * GetUser. The user name and, if the checkbox is ticked, a password value are written back through
 * SettingsStore; Load reads them again the next time. A hidden panel on the same form collects the
 * details for a new account and sends them to the service.
 */
using System;
using System.Windows.Forms;
using FamilyExplorer.RemoteFamilyService;

namespace FamilyExplorer
{
    public class FormLogin : Form
    {
        # region Constructor and Destructor

        public FormLogin()
        {
            InitializeComponent();

            // The service address comes from settings, so the proxy points at whatever URL was
            // stored before the form was built.
            string url = SettingsStore.GetPrimarySetting();
            remoteservice.Url = url;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components!=null)
            {
                components.Dispose();
            }

            base.Dispose (disposing);
        }

        #endregion // Constructor and Destructor

        #region Properties

        /// <summary>
        /// Stays null until a login succeeds and passes the browse check.
        /// </summary>
        public MyUser GetUser
        {
            get { return user; }
        }

        #endregion // Properties

        #region Private Stuff

        private WebService remoteservice = new WebService();
        private MyUser user;
        /// <summary>
        /// Holds the password value cached by an earlier login; set back to null once the user
        /// types in the password box.
        /// </summary>
        private string NewPassword = null;
        private string savedUserName = string.Empty;
        private System.ComponentModel.IContainer components = null;


        #endregion // Private Stuff

        #region Event Handler

        private void originalUI_btU_Login_Click(object sender, EventArgs e)
        {
            try
            {
                // HelloWorld is only a reachability probe; any exception stops the login before
                // credentials are sent.
                remoteservice.HelloWorld();
            }
            catch (Exception)
            {
                MessageBox.Show("Web Service is not available.");
                return;
            }

            try
            {
                string pwd = HashHelper.ComputeMd5Hash(txtPassword.Text);
                // A cached value replaces the fresh hash only while the checkbox is still ticked,
                // so the placeholder text in the box is never what gets sent in that case.
                if (!String.IsNullOrEmpty(NewPassword)
                    && NewPwdCache.Checked)
                {
                    pwd = NewPassword;
                }

                string[] result = remoteservice.GetUser2(
                    txtUserName.Text.Trim(), pwd);

                // A null array means the service rejected the credentials; a short or malformed
                // array instead throws in the conversions below and ends in the generic failure
                // message.
                if (result == null)
                {
                    MessageBox.Show("User or password invalid");
                    return;
                }
                user = new MyUser();
                // Fields are read by position: 0 to 4 are permission flags, 6 the password value,
                // 7 the role, 8 the name.
                user.At_Brouse = Convert.ToBoolean(result[0]);
                user.At_Delete = Convert.ToBoolean(result[1]);
                user.At_DownLoad = Convert.ToBoolean(result[2]);
                user.At_Edit = Convert.ToBoolean(result[3]);
                user.At_Upload = Convert.ToBoolean(result[4]);
                user.Pwd = result[6];
                user.Role = Convert.ToInt32(result[7]);
                user.UserName = result[8];

                // Without the browse flag the form stays open and DialogResult is not set,
                // although user is already filled in.
                if (!user.At_Brouse)
                {
                    MessageBox.Show("你没有权限非权限打开此文件");
                    return;
                }

                SettingsStore.WriteSetting(ConstName.User_Name, txtUserName.Text);
                if (NewPwdCache.Checked)
                {
                    // The value stored is the one the service returned, and the next login sends
                    // it unchanged in place of a new hash.
                    SettingsStore.WriteSetting(ConstName.User_Password, result[6]);
                }
                else
                {
                    SettingsStore.WriteSetting(ConstName.User_Password, string.Empty);
                }


                DialogResult = DialogResult.OK;
            }
            catch (Exception)
            {
                MessageBox.Show("用户名或密码错误，登录失败！");
            }
        }

        private void originalUI_btU_Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;

        }

        private void originalUI_lF_Login_Load(object sender, EventArgs e)
        {
            // SettingsStore values are read here and not in the constructor, so they are filled in
            // just before the form is first shown.
            savedUserName = SettingsStore.ReadSetting(ConstName.User_Name);
            NewPassword = SettingsStore.ReadSetting(ConstName.User_Password);
            if (!String.IsNullOrEmpty(savedUserName))
            {
                txtUserName.Text = savedUserName;
            }
            if (!String.IsNullOrEmpty(NewPassword))
            {
                NewPwdCache.Checked = true;
                txtPassword.Text = "not previous password";
            }
            // The handler is attached only after the placeholder is written, so filling in the
            // placeholder does not wipe the cache.
            txtPassword.TextChanged +=
                new EventHandler(txtPassword_TextChanged);
        }

        private void txtPassword_TextChanged(object sender, EventArgs e)
        {
            // The first edit after a cached login empties the whole box and forgets the cached
            // value; the TextChanged raised by Clear finds the box empty and does nothing.
            if (!string.IsNullOrEmpty(NewPassword)
                && !string.IsNullOrEmpty(txtPassword.Text))
            {
                txtPassword.Clear();
                NewPassword = null;
                SettingsStore.WriteSetting(ConstName.User_Password, string.Empty);
            }
        }

        private void originalUI_btU_CreateUser_Click(object sender, EventArgs e)
        {
            try
            {
                remoteservice.HelloWorld();
            }
            catch (Exception)
            {
                MessageBox.Show("Web Service is not available.");
                return;
            }

            this.panel1.Visible = true;
        }

        private void originalUI_btU_OkCreateUser_Click(object sender, EventArgs e)
        {
            // Earlier error marks are cleared first so that only the current failure is shown.
            error_CreateUser.SetError(txt_NewPwd, string.Empty);
            error_CreateUser.SetError(txt_NewUserName, string.Empty);
            error_CreateUser.SetError(txt_RepeatPassword, string.Empty);
            if (string.IsNullOrEmpty(txt_NewUserName.Text.Trim()))
            {
                error_CreateUser.SetError(txt_NewUserName, "New User's Name is Invalid");
                return;
            }
            if (string.IsNullOrEmpty(txt_RepeatPassword.Text))
            {
                error_CreateUser.SetError(txt_RepeatPassword, "New User's Passwrod is InValid");
                return;
            }
            // Only the repeat box is checked for being empty; the equality test then rejects an
            // empty first box unless both are empty.
            if (txt_NewPwd.Text != txt_RepeatPassword.Text)
            {
                error_CreateUser.SetError(txt_NewPwd, "Two password is different");
                return;
            }

            try
            {
                if (!remoteservice.CreateUser(
                    txt_NewUserName.Text.Trim(),
                    HashHelper.ComputeMd5Hash(txt_RepeatPassword.Text),
                    Txt_Comment.Text.Trim(),
                    txt_Email.Text.Trim()))
                {
                    MessageBox.Show("创建新账号失败,创建失败或账号已经存在,请用其它账号名");
                }
                else
                {
                    MessageBox.Show("创建新账号成功,请登陆系统");
                }

                // The panel closes after any answer from the service, success or not, but stays
                // open when the call throws.
                this.panel1.Visible = false;
            }
            catch (Exception)
            {
                MessageBox.Show("Web Service is not available.");
            }
        }

        private void originalUI_btU_CancelCreateUser_Click(object sender, EventArgs e)
        {
            this.panel1.Visible = false;
        }
        #endregion // Event Handler

        #region Windows Form Designer generated code

        /// <summary>
        /// The creation panel starts hidden and sits over the login controls; Load is wired here,
        /// so the cached settings are read when the form first loads.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txt_lb_Username = new System.Windows.Forms.Label();
            this.Label3 = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btn_Login = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.btn_CreateUser = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btu_cancelCreateUser = new System.Windows.Forms.Button();
            this.btu_OkCreateuser = new System.Windows.Forms.Button();
            this.txt_NewPwd = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txt_RepeatPassword = new System.Windows.Forms.TextBox();
            this.txt_NewUserName = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.error_CreateUser = new System.Windows.Forms.ErrorProvider(this.components);
            this.NewPwdCache = new System.Windows.Forms.CheckBox();
            this.Txt_Comment = new System.Windows.Forms.TextBox();
            this.Label1 = new System.Windows.Forms.Label();
            this.txt_Email = new System.Windows.Forms.TextBox();
            this.Label2 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.error_CreateUser)).BeginInit();
            this.SuspendLayout();
            // 
            // originalUI_lb_Username
            // 
            this.txt_lb_Username.AutoSize = true;
            this.txt_lb_Username.Location = new System.Drawing.Point(28, 29);
            this.txt_lb_Username.Name = "originalUI_lb_Username";
            this.txt_lb_Username.Size = new System.Drawing.Size(47, 12);
            this.txt_lb_Username.TabIndex = 0;
            this.txt_lb_Username.Text = "用户名：";
            // 
            // originalUI_lb_Password
            // 
            this.Label3.AutoSize = true;
            this.Label3.Location = new System.Drawing.Point(28, 65);
            this.Label3.Name = "originalUI_lb_Password";
            this.Label3.Size = new System.Drawing.Size(47, 12);
            this.Label3.TabIndex = 1;
            this.Label3.Text = "密   码：";
            // 
            // originalUI_tB_UserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(91, 26);
            this.txtUserName.Name = "originalUI_tB_UserName";
            this.txtUserName.Size = new System.Drawing.Size(143, 21);
            this.txtUserName.TabIndex = 2;
            // 
            // originalUI_tB_Password
            // 
            this.txtPassword.Location = new System.Drawing.Point(91, 62);
            this.txtPassword.Name = "originalUI_tB_Password";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(143, 21);
            this.txtPassword.TabIndex = 3;
            // 
            // originalUI_btU_Login
            // 
            this.btn_Login.Location = new System.Drawing.Point(30, 131);
            this.btn_Login.Name = "originalUI_btU_Login";
            this.btn_Login.Size = new System.Drawing.Size(75, 23);
            this.btn_Login.TabIndex = 4;
            this.btn_Login.Text = "登录";
            this.btn_Login.UseVisualStyleBackColor = true;
            this.btn_Login.Click += new System.EventHandler(originalUI_btU_Login_Click);
            // 
            // originalUI_btU_Cancel
            // 
            this.btn_Cancel.Location = new System.Drawing.Point(192, 131);
            this.btn_Cancel.Name = "originalUI_btU_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_Cancel.TabIndex = 5;
            this.btn_Cancel.Text = "取消";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(originalUI_btU_Cancel_Click);
            // 
            // originalUI_btU_CreateUser
            // 
            this.btn_CreateUser.Location = new System.Drawing.Point(111, 131);
            this.btn_CreateUser.Name = "originalUI_btU_CreateUser";
            this.btn_CreateUser.Size = new System.Drawing.Size(75, 23);
            this.btn_CreateUser.TabIndex = 6;
            this.btn_CreateUser.Text = "新建用户";
            this.btn_CreateUser.UseVisualStyleBackColor = true;
            this.btn_CreateUser.Click += new System.EventHandler(originalUI_btU_CreateUser_Click);
            // 
            // originalUI_pC_CreateUser
            // 
            this.panel1.Controls.Add(this.txt_Email);
            this.panel1.Controls.Add(this.Label2);
            this.panel1.Controls.Add(this.Txt_Comment);
            this.panel1.Controls.Add(this.Label1);
            this.panel1.Controls.Add(this.btu_cancelCreateUser);
            this.panel1.Controls.Add(this.btu_OkCreateuser);
            this.panel1.Controls.Add(this.txt_NewPwd);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.txt_RepeatPassword);
            this.panel1.Controls.Add(this.txt_NewUserName);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Location = new System.Drawing.Point(12, 5);
            this.panel1.Name = "originalUI_pC_CreateUser";
            this.panel1.Size = new System.Drawing.Size(266, 160);
            this.panel1.TabIndex = 7;
            this.panel1.Visible = false;
            // 
            // originalUI_btU_CancelCreateUser
            // 
            this.btu_cancelCreateUser.Location = new System.Drawing.Point(153, 129);
            this.btu_cancelCreateUser.Name = "originalUI_btU_CancelCreateUser";
            this.btu_cancelCreateUser.Size = new System.Drawing.Size(75, 23);
            this.btu_cancelCreateUser.TabIndex = 11;
            this.btu_cancelCreateUser.Text = "取消";
            this.btu_cancelCreateUser.UseVisualStyleBackColor = true;
            this.btu_cancelCreateUser.Click += new System.EventHandler(originalUI_btU_CancelCreateUser_Click);
            // 
            // originalUI_btU_OkCreateUser
            // 
            this.btu_OkCreateuser.Location = new System.Drawing.Point(22, 129);
            this.btu_OkCreateuser.Name = "originalUI_btU_OkCreateUser";
            this.btu_OkCreateuser.Size = new System.Drawing.Size(75, 23);
            this.btu_OkCreateuser.TabIndex = 10;
            this.btu_OkCreateuser.Text = "视图";
            this.btu_OkCreateuser.UseVisualStyleBackColor = true;
            this.btu_OkCreateuser.Click += new System.EventHandler(originalUI_btU_OkCreateUser_Click);
            // 
            // originalUI_tB_NewPwd
            // 
            this.txt_NewPwd.Location = new System.Drawing.Point(85, 52);
            this.txt_NewPwd.Name = "originalUI_tB_NewPwd";
            this.txt_NewPwd.PasswordChar = '*';
            this.txt_NewPwd.Size = new System.Drawing.Size(143, 21);
            this.txt_NewPwd.TabIndex = 9;
            // 
            // originalUI_lb_RepeatPassword
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(8, 55);
            this.label8.Name = "originalUI_lb_RepeatPassword";
            this.label8.Size = new System.Drawing.Size(59, 12);
            this.label8.TabIndex = 8;
            this.label8.Text = "确认密码：";
            // 
            // originalUI_tB_RepeatPassword
            // 
            this.txt_RepeatPassword.Location = new System.Drawing.Point(85, 27);
            this.txt_RepeatPassword.Name = "originalUI_tB_RepeatPassword";
            this.txt_RepeatPassword.PasswordChar = '*';
            this.txt_RepeatPassword.Size = new System.Drawing.Size(143, 21);
            this.txt_RepeatPassword.TabIndex = 7;
            // 
            // originalUI_tB_NewUserName
            // 
            this.txt_NewUserName.Location = new System.Drawing.Point(85, 2);
            this.txt_NewUserName.Name = "originalUI_tB_NewUserName";
            this.txt_NewUserName.Size = new System.Drawing.Size(143, 21);
            this.txt_NewUserName.TabIndex = 6;
            // 
            // originalUI_lb_NewPassword
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(20, 30);
            this.label9.Name = "originalUI_lb_NewPassword";
            this.label9.Size = new System.Drawing.Size(47, 12);
            this.label9.TabIndex = 5;
            this.label9.Text = "密   码：";
            // 
            // originalUI_lb_NewUserName
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(20, 5);
            this.label6.Name = "originalUI_lb_NewUserName";
            this.label6.Size = new System.Drawing.Size(47, 12);
            this.label6.TabIndex = 4;
            this.label6.Text = "用户名：";
            // 
            // originalUI_eP_CreateUser
            // 
            this.error_CreateUser.ContainerControl = this;
            // 
            // originalUI_ckB_NewPwdCache
            // 
            this.NewPwdCache.AutoSize = true;
            this.NewPwdCache.Location = new System.Drawing.Point(91, 89);
            this.NewPwdCache.Name = "originalUI_ckB_NewPwdCache";
            this.NewPwdCache.Size = new System.Drawing.Size(72, 16);
            this.NewPwdCache.TabIndex = 8;
            this.NewPwdCache.Text = "记住密码";
            this.NewPwdCache.UseVisualStyleBackColor = true;
            // 
            // txt_Comment
            // 
            this.Txt_Comment.Location = new System.Drawing.Point(85, 77);
            this.Txt_Comment.Name = "originalUI_tB_Comment";
            this.Txt_Comment.Size = new System.Drawing.Size(143, 21);
            this.Txt_Comment.TabIndex = 13;
            // 
            // originalUI_lb_Comment
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(32, 80);
            this.Label1.Name = "originalUI_lb_Comment";
            this.Label1.Size = new System.Drawing.Size(35, 12);
            this.Label1.TabIndex = 12;
            this.Label1.Text = "备注：";
            // 
            // originalUI_tB_Email
            // 
            this.txt_Email.Location = new System.Drawing.Point(85, 102);
            this.txt_Email.Name = "originalUI_tB_Email";
            this.txt_Email.Size = new System.Drawing.Size(143, 21);
            this.txt_Email.TabIndex = 15;
            // 
            // originalUI_lb_Email
            // 
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(32, 105);
            this.Label2.Name = "originalUI_lb_Email";
            this.Label2.Size = new System.Drawing.Size(35, 12);
            this.Label2.TabIndex = 14;
            this.Label2.Text = "邮箱：";
            // 
            // originalUI_lF_Login
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(291, 177);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btn_CreateUser);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_Login);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.txt_lb_Username);
            this.Controls.Add(this.NewPwdCache);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "originalUI_lF_Login";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "登录";
            this.TopMost = true;
            this.Load += new System.EventHandler(originalUI_lF_Login_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.error_CreateUser)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion // Windows Form Designer generated code




        private Label txt_lb_Username;
        private Label Label3;
        private TextBox txtUserName;
        private TextBox txtPassword;
        private Button btn_Login;
        private Button btn_Cancel;
        private Button btn_CreateUser;
        private Panel panel1;
        private Button btu_cancelCreateUser;
        private Button btu_OkCreateuser;
        private TextBox txt_NewPwd;
        private Label label8;
        private TextBox txt_RepeatPassword;
        private Label label9;
        private Label label6;
        private TextBox txt_NewUserName;
        private ErrorProvider error_CreateUser;
        private CheckBox NewPwdCache;
        private TextBox Txt_Comment;
        private Label Label1;
        private TextBox txt_Email;
        private Label Label2;

    }
}
