/*
 * Lets a machine identified by PCNO send contact details to a web service for server-side
 * approval. The PCNO constructor looks the machine up once and stores the rows in tabs. A single
 * row pre-fills the text boxes, more than one row shows a warning, and no row leaves them blank.
 * On submit, the fields are checked, then tabs decides whether ADDPCNO or UpdatePCNO is called.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using System.Management;
using System.Text.RegularExpressions;
namespace Portal
{
    public class UserSubmit : DevComponents.DotNetBar.Office2007Form
    {
        /// <summary>
        /// Filled only by the PCNO constructor and never reloaded, so repeated submits in one
        /// dialog always take the same insert-or-update branch.
        /// </summary>
        private DataTable tabs = new DataTable();
        private Portal.DocAttachedService.WebAttached loginBLL = new Portal.DocAttachedService.WebAttached();
        private string PCNO;//计算机物理地址
        private System.ComponentModel.IContainer components = null;
        private Label lblJIngao;
        private Label lblJIngao2;
        private Label label5;
        private Label label6;
        private Label lbl_Company;
        private Label lblTishi;
        private TextBox txtuserName;
        private TextBox txtPhone;
        private TextBox txtCompany;
        private Button btn_submit;
        private Button btn_close;
        private Button btn_c;
        private TextBox txtUser;
        public UserSubmit()
        {
            InitializeComponent();
        }
        public UserSubmit(string PCNO)
        {
            InitializeComponent();
            this.PCNO = PCNO;
            // Runs after InitializeComponent, so these values overwrite designer defaults, such as
            // the hidden txtUser's "Admin".
            tabs = loginBLL.checkToPCNO(PCNO, 0, "webclient", Brivora.Brivora.AddKey("webclient"));
            if (tabs.Rows.Count == 1)
            {
                txtCompany.Text = tabs.Rows[0]["Company"].ToString();
                txtPhone.Text = tabs.Rows[0]["phone"].ToString();
                txtUser.Text = tabs.Rows[0]["NiCheng"].ToString();
                txtuserName.Text = tabs.Rows[0]["name"].ToString();
            }
            else if (tabs.Rows.Count > 1)
            {
                MessageBoxEx.Show("本机授权信息出现异常,与软件提供商联系!");
            }
        }

        //关闭
        private void btn_close_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        //重置
        private void btn_c_Click(object sender, EventArgs e)
        {
            // txtUser is hidden and not cleared, so it keeps its loaded or default value after a
            // reset.
            txtCompany.Text = "";
            txtPhone.Text = "";
            txtuserName.Text = "";
        }
        //确认
        private void btn_submit_Click(object sender, EventArgs e)
        {
            // Text that is only whitespace counts as filled in.
            if (PCNO != "" && txtCompany.Text != "" && txtPhone.Text != "" && txtUser.Text != "" && txtuserName.Text != "")
            {
                long ht = 0;
                // "13800138000" passes as 11 parseable characters, and "010-80808099" passes the
                // regex: a leading 0, two area digits, an optional dash, then 8 digits.
                if ((txtPhone.Text.Length == 11 && long.TryParse(txtPhone.Text, out ht)) ||
                    (Regex.IsMatch(txtPhone.Text, @"^0\d{2,3}-?\d{7,8}$")))//固定电话
                {
                    int ts = 0;
                    // No row at construction means this machine has not applied yet, so a new
                    // record is added; otherwise the existing one is updated.
                    if (tabs.Rows.Count == 0)
                    {
                        ts = loginBLL.ADDPCNO(PCNO, txtCompany.Text, txtPhone.Text, txtUser.Text, txtuserName.Text, "webclient", Brivora.Brivora.AddKey("webclient"));
                        // Only a return of 1 is reported; any other value closes the branch
                        // silently.
                        if (ts == 1)
                            MessageBoxEx.Show("本机申请提交成功,请等待服务器端的审批!");
                    }
                    else
                    {
                        ts = loginBLL.UpdatePCNO(PCNO, txtCompany.Text, txtPhone.Text, txtUser.Text, txtuserName.Text, "webclient", Brivora.Brivora.AddKey("webclient"));
                        if (ts == 1)
                            MessageBoxEx.Show("再次提交申请信息成功,请等待服务器端的审批!");
                    }
                }
                else
                {
                    MessageBoxEx.Show("座机号格式不正确(格式:01080808099)，请重新输入！");
                }
            }
            else
            {
                MessageBoxEx.Show("以上信息不能为空！");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: txtUser is invisible and starts as "Admin", and btn_close also carries
        /// DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblJIngao = new System.Windows.Forms.Label();
            this.lblJIngao2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lbl_Company = new System.Windows.Forms.Label();
            this.lblTishi = new System.Windows.Forms.Label();
            this.txtuserName = new System.Windows.Forms.TextBox();
            this.txtPhone = new System.Windows.Forms.TextBox();
            this.txtCompany = new System.Windows.Forms.TextBox();
            this.btn_submit = new System.Windows.Forms.Button();
            this.btn_close = new System.Windows.Forms.Button();
            this.btn_c = new System.Windows.Forms.Button();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblJIngao
            // 
            this.lblJIngao.AutoSize = true;
            this.lblJIngao.Font = new System.Drawing.Font("黑体", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblJIngao.ForeColor = System.Drawing.Color.Red;
            this.lblJIngao.Location = new System.Drawing.Point(12, 53);
            this.lblJIngao.Name = "lblJIngao";
            this.lblJIngao.Size = new System.Drawing.Size(572, 21);
            this.lblJIngao.TabIndex = 0;
            this.lblJIngao.Text = "1)如果没有授权,请输入您的联系方式,提交本机物理地址(PCNO)给服务器端管理人员,请他们授权!";
            // 
            // lblJIngao2
            // 
            this.lblJIngao2.AutoSize = true;
            this.lblJIngao2.Font = new System.Drawing.Font("黑体", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblJIngao2.ForeColor = System.Drawing.Color.Red;
            this.lblJIngao2.Location = new System.Drawing.Point(30, 18);
            this.lblJIngao2.Name = "lblJIngao2";
            this.lblJIngao2.Size = new System.Drawing.Size(76, 21);
            this.lblJIngao2.TabIndex = 1;
            this.lblJIngao2.Text = "紧急公告";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(79, 154);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(65, 12);
            this.label5.TabIndex = 4;
            this.label5.Text = "开拓者姓名:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(79, 196);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(65, 12);
            this.label6.TabIndex = 5;
            this.label6.Text = "开拓者座机:";
            // 
            // lbl_Company
            // 
            this.lbl_Company.AutoSize = true;
            this.lbl_Company.Location = new System.Drawing.Point(49, 110);
            this.lbl_Company.Name = "lbl_Company";
            this.lbl_Company.Size = new System.Drawing.Size(95, 12);
            this.lbl_Company.TabIndex = 2;
            this.lbl_Company.Text = "开拓者所属单位:";
            // 
            // lblTishi
            // 
            this.lblTishi.AutoSize = true;
            this.lblTishi.Font = new System.Drawing.Font("黑体", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblTishi.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.lblTishi.Location = new System.Drawing.Point(48, 303);
            this.lblTishi.Name = "lblTishi";
            this.lblTishi.Size = new System.Drawing.Size(487, 14);
            this.lblTishi.TabIndex = 6;
            this.lblTishi.Text = "2)如果已授权,点击“关闭“按钮，再次双击save.exe,开启免费下载文献之旅（示例：www.sciencedirect.com）！";
            // 
            // txtuserName
            // 
            this.txtuserName.Location = new System.Drawing.Point(162, 151);
            this.txtuserName.Name = "txtuserName";
            this.txtuserName.Size = new System.Drawing.Size(279, 21);
            this.txtuserName.TabIndex = 1;
            // 
            // txtPhone
            // 
            this.txtPhone.Location = new System.Drawing.Point(162, 193);
            this.txtPhone.Name = "txtPhone";
            this.txtPhone.Size = new System.Drawing.Size(279, 21);
            this.txtPhone.TabIndex = 2;
            // 
            // txtCompany
            // 
            this.txtCompany.Location = new System.Drawing.Point(162, 107);
            this.txtCompany.Name = "txtCompany";
            this.txtCompany.Size = new System.Drawing.Size(279, 21);
            this.txtCompany.TabIndex = 0;
            // 
            // btn_submit
            // 
            this.btn_submit.Location = new System.Drawing.Point(100, 243);
            this.btn_submit.Name = "btn_submit";
            this.btn_submit.Size = new System.Drawing.Size(75, 23);
            this.btn_submit.TabIndex = 11;
            this.btn_submit.Text = "提交";
            this.btn_submit.UseVisualStyleBackColor = true;
            this.btn_submit.Click += new System.EventHandler(this.btn_submit_Click);
            // 
            // btn_c
            // 
            this.btn_c.Location = new System.Drawing.Point(239, 243);
            this.btn_c.Name = "btn_c";
            this.btn_c.Size = new System.Drawing.Size(75, 23);
            this.btn_c.TabIndex = 12;
            this.btn_c.Text = "重置";
            this.btn_c.UseVisualStyleBackColor = true;
            this.btn_c.Click += new System.EventHandler(this.btn_c_Click);
            // 
            // btn_close
            // 
            this.btn_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_close.Location = new System.Drawing.Point(377, 243);
            this.btn_close.Name = "btn_close";
            this.btn_close.Size = new System.Drawing.Size(75, 23);
            this.btn_close.TabIndex = 13;
            this.btn_close.Text = "关闭";
            this.btn_close.UseVisualStyleBackColor = true;
            this.btn_close.Click += new System.EventHandler(this.btn_close_Click);
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(564, 362);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(20, 21);
            this.txtUser.TabIndex = 3;
            this.txtUser.Text = "Admin";
            this.txtUser.Visible = false;
            // 
            // UserSubmit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(600, 387);
            this.Controls.Add(this.btn_close);
            this.Controls.Add(this.btn_c);
            this.Controls.Add(this.btn_submit);
            this.Controls.Add(this.txtCompany);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.txtPhone);
            this.Controls.Add(this.txtuserName);
            this.Controls.Add(this.lblTishi);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.lbl_Company);
            this.Controls.Add(this.lblJIngao2);
            this.Controls.Add(this.lblJIngao);
            this.DoubleBuffered = true;
            this.Name = "UserSubmit";
            this.Text = "Portal系统开拓者授权(Admin)";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
