namespace ObnoNor
{
    partial class StartOptionsForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxConfig = new System.Windows.Forms.GroupBox();
            this.comboBoxToolOptions = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.twoModeRadioButton = new System.Windows.Forms.RadioButton();
            this.fourModeRadioButton = new System.Windows.Forms.RadioButton();
            this.threeModeRadioButton = new System.Windows.Forms.RadioButton();
            this.singleModeRadioButton = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.groupBoxConfig.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxConfig
            // 
            this.groupBoxConfig.Controls.Add(this.label1);
            this.groupBoxConfig.Controls.Add(this.comboBoxToolOptions);
            this.groupBoxConfig.Location = new global::System.Drawing.Point(222, 3);
            this.groupBoxConfig.Name = "groupBoxConfig";
            this.groupBoxConfig.Size = new global::System.Drawing.Size(234, 74);
            this.groupBoxConfig.TabIndex = 2;
            this.groupBoxConfig.TabStop = false;
            this.groupBoxConfig.Text = "设置";
            // 
            // comboBoxToolOptions
            // 
            this.comboBoxToolOptions.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxToolOptions.FormattingEnabled = true;
            this.comboBoxToolOptions.Items.AddRange(new object[] {
            "应达利5335（展锐8910DM）",
            "应达利6226（联发科2502）",
            "中科微5335（展锐8910DM）",
            "中科微3335AHD（联芯1501）",
            "中科微6226（联发科2502）",
            "中科微MTK6261",
            "中科微MTK7601",
            "中科微MT3335",
            "中科微MTK2518",
            "中科微MTK2533",
            "中科微MTK2502C",
            "中科微MTK6261D",
            "合宙AIR202_ALLYSTAR",
            "易方达PGS18",
            "合宙Air202_GOKE",
            "MTK_MODEL"});
            this.comboBoxToolOptions.Location = new global::System.Drawing.Point(102, 29);
            this.comboBoxToolOptions.Name = "comboBoxToolOptions";
            this.comboBoxToolOptions.Size = new global::System.Drawing.Size(121, 20);
            this.comboBoxToolOptions.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new global::System.Drawing.Point(19, 32);
            this.label1.Name = "label1";
            this.label1.Size = new global::System.Drawing.Size(77, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "方案＿模组：";
            // 
            // okButton
            // 
            this.okButton.Location = new global::System.Drawing.Point(364, 120);
            this.okButton.Name = "okButton";
            this.okButton.Size = new global::System.Drawing.Size(64, 21);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "确定";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new global::System.EventHandler(this.okButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.fourModeRadioButton);
            this.groupBox1.Controls.Add(this.threeModeRadioButton);
            this.groupBox1.Controls.Add(this.twoModeRadioButton);
            this.groupBox1.Controls.Add(this.singleModeRadioButton);
            this.groupBox1.Location = new global::System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new global::System.Drawing.Size(213, 143);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "升级方式";
            // 
            // twoModeRadioButton
            // 
            this.twoModeRadioButton.AutoSize = true;
            this.twoModeRadioButton.Location = new global::System.Drawing.Point(32, 58);
            this.twoModeRadioButton.Name = "twoModeRadioButton";
            this.twoModeRadioButton.Size = new global::System.Drawing.Size(131, 16);
            this.twoModeRadioButton.TabIndex = 1;
            this.twoModeRadioButton.Text = "升级＿２数据->用户";
            this.twoModeRadioButton.UseVisualStyleBackColor = true;
            // 
            // fourModeRadioButton
            // 
            this.fourModeRadioButton.AutoSize = true;
            this.fourModeRadioButton.Checked = true;
            this.fourModeRadioButton.Location = new global::System.Drawing.Point(32, 119);
            this.fourModeRadioButton.Name = "fourModeRadioButton";
            this.fourModeRadioButton.Size = new global::System.Drawing.Size(137, 16);
            this.fourModeRadioButton.TabIndex = 3;
            this.fourModeRadioButton.TabStop = true;
            this.fourModeRadioButton.Text = "升级＿４数据->用户";
            this.fourModeRadioButton.UseVisualStyleBackColor = true;
            // 
            // threeModeRadioButton
            // 
            this.threeModeRadioButton.AutoSize = true;
            this.threeModeRadioButton.Location = new global::System.Drawing.Point(32, 88);
            this.threeModeRadioButton.Name = "threeModeRadioButton";
            this.threeModeRadioButton.Size = new global::System.Drawing.Size(143, 16);
            this.threeModeRadioButton.TabIndex = 2;
            this.threeModeRadioButton.Text = "升级＿３数据->用户";
            this.threeModeRadioButton.UseVisualStyleBackColor = true;
            // 
            // singleModeRadioButton
            // 
            this.singleModeRadioButton.AutoSize = true;
            this.singleModeRadioButton.Location = new global::System.Drawing.Point(32, 28);
            this.singleModeRadioButton.Name = "singleModeRadioButton";
            this.singleModeRadioButton.Size = new global::System.Drawing.Size(167, 16);
            this.singleModeRadioButton.TabIndex = 0;
            this.singleModeRadioButton.Text = "升级＿ 1 数据 -> 用户";
            this.singleModeRadioButton.UseVisualStyleBackColor = true;
            // 
            // StartOptionsForm
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 12f);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new global::System.Drawing.Size(459, 170);
            this.Controls.Add(this.groupBoxConfig);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StartOptionsForm";
            this.ShowIcon = false;
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "升级方式";
            this.Load += new global::System.EventHandler(this.StartOptionsForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBoxConfig.ResumeLayout(false);
            this.groupBoxConfig.PerformLayout();
            this.ResumeLayout(false);
        }        

        #endregion

        private global::System.Windows.Forms.GroupBox groupBoxConfig;
        private global::System.Windows.Forms.Label label1;
        private global::System.Windows.Forms.Button okButton;
        private global::System.Windows.Forms.ComboBox comboBoxToolOptions;
        private global::System.Windows.Forms.GroupBox groupBox1;
        private global::System.Windows.Forms.RadioButton fourModeRadioButton;
        private global::System.Windows.Forms.RadioButton threeModeRadioButton;
        private global::System.Windows.Forms.RadioButton twoModeRadioButton;
        private global::System.Windows.Forms.RadioButton singleModeRadioButton;
    }
}
