namespace Portal
{
    partial class frmPortal
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPortal));
            this.labelX1 = new DevComponents.DotNetBar.LabelX();
            this.TBInPath = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.ButBrowseInPath = new DevComponents.DotNetBar.ButtonX();
            this.btnSave = new DevComponents.DotNetBar.ButtonX();
            this.btnStart = new DevComponents.DotNetBar.ButtonX();
            this.btnSend = new DevComponents.DotNetBar.ButtonX();
            this.fdrDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.timerAttached = new System.Windows.Forms.Timer(this.components);
            this.txtTime = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.labelX5 = new DevComponents.DotNetBar.LabelX();
            this.DGVAttached = new DevComponents.DotNetBar.Controls.DataGridViewX();
            this.ColTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColResult = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DGVError = new DevComponents.DotNetBar.Controls.DataGridViewX();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DGVAttached)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DGVError)).BeginInit();
            this.SuspendLayout();
            // 
            // labelX1
            // 
            this.labelX1.Location = new System.Drawing.Point(21, 22);
            this.labelX1.Name = "labelX1";
            this.labelX1.Size = new System.Drawing.Size(88, 23);
            this.labelX1.TabIndex = 9;
            this.labelX1.Text = "监控目录：";
            this.labelX1.TextAlignment = System.Drawing.StringAlignment.Far;
            // 
            // TBInPath
            // 
            this.TBInPath.Border.Class = "TextBoxBorder";
            this.TBInPath.Location = new System.Drawing.Point(115, 20);
            this.TBInPath.Name = "TBInPath";
            this.TBInPath.Size = new System.Drawing.Size(533, 21);
            this.TBInPath.TabIndex = 1;
            // 
            // ButBrowseInPath
            // 
            this.ButBrowseInPath.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.ButBrowseInPath.Location = new System.Drawing.Point(673, 20);
            this.ButBrowseInPath.Name = "ButBrowseInPath";
            this.ButBrowseInPath.Size = new System.Drawing.Size(82, 29);
            this.ButBrowseInPath.TabIndex = 11;
            this.ButBrowseInPath.TabStop = false;
            this.ButBrowseInPath.Text = "浏览";
            this.ButBrowseInPath.Click += new System.EventHandler(this.ButBrowseInPath_Click);
            // 
            // btnSave
            // 
            this.btnSave.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnSave.Location = new System.Drawing.Point(775, 20);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(82, 29);
            this.btnSave.TabIndex = 11;
            this.btnSave.TabStop = false;
            this.btnSave.Text = "保存";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnStart
            // 
            this.btnStart.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnStart.Location = new System.Drawing.Point(789, 89);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(82, 29);
            this.btnStart.TabIndex = 11;
            this.btnStart.TabStop = false;
            this.btnStart.Text = "开始";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnSend
            // 
            this.btnSend.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnSend.Location = new System.Drawing.Point(460, 89);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(91, 29);
            this.btnSend.TabIndex = 11;
            this.btnSend.TabStop = false;
            this.btnSend.Text = "供应商上传";
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.labelX1);
            this.groupBox2.Controls.Add(this.ButBrowseInPath);
            this.groupBox2.Controls.Add(this.TBInPath);
            this.groupBox2.Controls.Add(this.btnSave);
            this.groupBox2.Location = new System.Drawing.Point(14, 11);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(872, 69);
            this.groupBox2.TabIndex = 12;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "基础设置";
            // 
            // timerAttached
            // 
            this.timerAttached.Interval = 1800000;
            this.timerAttached.Tick += new System.EventHandler(this.timerState_Tick);
            // 
            // txtTime
            // 
            this.txtTime.Border.Class = "TextBoxBorder";
            this.txtTime.Location = new System.Drawing.Point(688, 95);
            this.txtTime.Name = "txtTime";
            this.txtTime.Size = new System.Drawing.Size(81, 21);
            this.txtTime.TabIndex = 10;
            this.txtTime.Text = "30";
            // 
            // labelX5
            // 
            this.labelX5.Location = new System.Drawing.Point(568, 95);
            this.labelX5.Name = "labelX5";
            this.labelX5.Size = new System.Drawing.Size(114, 23);
            this.labelX5.TabIndex = 9;
            this.labelX5.Text = "时间间隔(分钟)：";
            this.labelX5.TextAlignment = System.Drawing.StringAlignment.Far;
            // 
            // DGVAttached
            // 
            this.DGVAttached.AllowUserToAddRows = false;
            this.DGVAttached.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DGVAttached.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.DGVAttached.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DGVAttached.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColTime,
            this.ColResult});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DGVAttached.DefaultCellStyle = dataGridViewCellStyle2;
            this.DGVAttached.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(215)))), ((int)(((byte)(229)))));
            this.DGVAttached.Location = new System.Drawing.Point(14, 124);
            this.DGVAttached.Name = "DGVAttached";
            this.DGVAttached.RowHeadersWidth = 30;
            this.DGVAttached.RowTemplate.Height = 23;
            this.DGVAttached.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DGVAttached.Size = new System.Drawing.Size(537, 288);
            this.DGVAttached.TabIndex = 4571;
            this.DGVAttached.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DGVAttached_CellContentClick);
            // 
            // ColTime
            // 
            this.ColTime.DataPropertyName = "time";
            this.ColTime.HeaderText = "时间";
            this.ColTime.Name = "time";
            this.ColTime.Width = 130;
            // 
            // ColResult
            // 
            this.ColResult.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColResult.DataPropertyName = "result";
            this.ColResult.HeaderText = "结果";
            this.ColResult.Name = "result";
            // 
            // DGVError
            // 
            this.DGVError.AllowUserToAddRows = false;
            this.DGVError.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DGVError.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.DGVError.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DGVError.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn2});
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DGVError.DefaultCellStyle = dataGridViewCellStyle4;
            this.DGVError.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(215)))), ((int)(((byte)(229)))));
            this.DGVError.Location = new System.Drawing.Point(557, 124);
            this.DGVError.Name = "DGVError";
            this.DGVError.RowHeadersWidth = 30;
            this.DGVError.RowTemplate.Height = 23;
            this.DGVError.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DGVError.Size = new System.Drawing.Size(329, 288);
            this.DGVError.TabIndex = 4571;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn2.DataPropertyName = "result";
            this.dataGridViewTextBoxColumn2.HeaderText = "错误信息";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // frmPortal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(898, 423);
            this.Controls.Add(this.DGVError);
            this.Controls.Add(this.DGVAttached);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.labelX5);
            this.Controls.Add(this.txtTime);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmPortal";
            this.Text = "附件上传";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DGVAttached)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DGVError)).EndInit();
            this.ResumeLayout(false);

        }

        private DevComponents.DotNetBar.LabelX labelX1;
        private DevComponents.DotNetBar.Controls.TextBoxX TBInPath;
        private DevComponents.DotNetBar.ButtonX ButBrowseInPath;
        private DevComponents.DotNetBar.ButtonX btnSave;
        private DevComponents.DotNetBar.ButtonX btnStart;
        private DevComponents.DotNetBar.ButtonX btnSend;
        private System.Windows.Forms.FolderBrowserDialog fdrDialog;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Timer timerAttached;
        private DevComponents.DotNetBar.Controls.TextBoxX txtTime;
        private DevComponents.DotNetBar.LabelX labelX5;
        private DevComponents.DotNetBar.Controls.DataGridViewX DGVAttached;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColResult;
        private DevComponents.DotNetBar.Controls.DataGridViewX DGVError;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
    }
}
