namespace Workbench.XL4
{
    partial class sheetTesting
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.cbSDRAM = new System.Windows.Forms.CheckBox();
            this.btnAll = new System.Windows.Forms.Button();
            this.btnNone = new System.Windows.Forms.Button();
            this.btnRun = new System.Windows.Forms.Button();
            this.cbNORFlash = new System.Windows.Forms.CheckBox();
            this.cbAnalog = new System.Windows.Forms.CheckBox();
            this.cbDigitalIO = new System.Windows.Forms.CheckBox();
            this.cb232BOC = new System.Windows.Forms.CheckBox();
            this.cb232AOC = new System.Windows.Forms.CheckBox();
            this.cb485 = new System.Windows.Forms.CheckBox();
            this.cbEthernet = new System.Windows.Forms.CheckBox();
            this.cbTemp = new System.Windows.Forms.CheckBox();
            this.cbRTC = new System.Windows.Forms.CheckBox();
            this.cbMAC = new System.Windows.Forms.CheckBox();
            this.cb232BSC = new System.Windows.Forms.CheckBox();
            this.cb232ASC = new System.Windows.Forms.CheckBox();
            this.cbNVRAM = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblSDRAM = new System.Windows.Forms.Label();
            this.lblNORFlash = new System.Windows.Forms.Label();
            this.lblNVRAM = new System.Windows.Forms.Label();
            this.lblDigital = new System.Windows.Forms.Label();
            this.lblAnalog = new System.Windows.Forms.Label();
            this.lbl232ASC = new System.Windows.Forms.Label();
            this.lbl232BOC = new System.Windows.Forms.Label();
            this.lbl232AOC = new System.Windows.Forms.Label();
            this.lbl485 = new System.Windows.Forms.Label();
            this.lblEthernet = new System.Windows.Forms.Label();
            this.lblTemp = new System.Windows.Forms.Label();
            this.lblRTC = new System.Windows.Forms.Label();
            this.lblMAC = new System.Windows.Forms.Label();
            this.lbl232BSC = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(97, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "XL4 Self Tests";
            // 
            // cbSDRAM
            // 
            this.cbSDRAM.AutoSize = true;
            this.cbSDRAM.Location = new System.Drawing.Point(23, 50);
            this.cbSDRAM.Name = "cbSDRAM";
            this.cbSDRAM.Size = new System.Drawing.Size(89, 17);
            this.cbSDRAM.TabIndex = 1;
            this.cbSDRAM.Text = "SDRAM Test";
            this.cbSDRAM.UseVisualStyleBackColor = true;
            // 
            // btnAll
            // 
            this.btnAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAll.Location = new System.Drawing.Point(12, 394);
            this.btnAll.Name = "btnAll";
            this.btnAll.Size = new System.Drawing.Size(98, 24);
            this.btnAll.TabIndex = 20;
            this.btnAll.Text = "Select All";
            this.btnAll.UseVisualStyleBackColor = true;
            this.btnAll.Click += new System.EventHandler(this.btnAll_Click);
            // 
            // btnNone
            // 
            this.btnNone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnNone.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnNone.Location = new System.Drawing.Point(126, 394);
            this.btnNone.Name = "btnNone";
            this.btnNone.Size = new System.Drawing.Size(98, 24);
            this.btnNone.TabIndex = 21;
            this.btnNone.Text = "Select None";
            this.btnNone.UseVisualStyleBackColor = true;
            this.btnNone.Click += new System.EventHandler(this.btnNone_Click);
            // 
            // btnRun
            // 
            this.btnRun.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRun.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRun.Location = new System.Drawing.Point(374, 394);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(98, 24);
            this.btnRun.TabIndex = 22;
            this.btnRun.Text = "Run Tests";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // cbNORFlash
            // 
            this.cbNORFlash.AutoSize = true;
            this.cbNORFlash.Location = new System.Drawing.Point(23, 72);
            this.cbNORFlash.Name = "cbNORFlash";
            this.cbNORFlash.Size = new System.Drawing.Size(102, 17);
            this.cbNORFlash.TabIndex = 23;
            this.cbNORFlash.Text = "NOR Flash Test";
            this.cbNORFlash.UseVisualStyleBackColor = true;
            // 
            // cbAnalog
            // 
            this.cbAnalog.AutoSize = true;
            this.cbAnalog.Location = new System.Drawing.Point(23, 138);
            this.cbAnalog.Name = "cbAnalog";
            this.cbAnalog.Size = new System.Drawing.Size(95, 17);
            this.cbAnalog.TabIndex = 25;
            this.cbAnalog.Text = "Analogue Test";
            this.cbAnalog.UseVisualStyleBackColor = true;
            // 
            // cbDigitalIO
            // 
            this.cbDigitalIO.AutoSize = true;
            this.cbDigitalIO.Location = new System.Drawing.Point(23, 116);
            this.cbDigitalIO.Name = "cbDigitalIO";
            this.cbDigitalIO.Size = new System.Drawing.Size(93, 17);
            this.cbDigitalIO.TabIndex = 24;
            this.cbDigitalIO.Text = "Digital IO Test";
            this.cbDigitalIO.UseVisualStyleBackColor = true;
            // 
            // cb232BOC
            // 
            this.cb232BOC.AutoSize = true;
            this.cb232BOC.Location = new System.Drawing.Point(23, 226);
            this.cb232BOC.Name = "cb232BOC";
            this.cb232BOC.Size = new System.Drawing.Size(154, 17);
            this.cb232BOC.TabIndex = 29;
            this.cb232BOC.Text = "RS232 B Open Circuit Test";
            this.cb232BOC.UseVisualStyleBackColor = true;
            // 
            // cb232AOC
            // 
            this.cb232AOC.AutoSize = true;
            this.cb232AOC.Location = new System.Drawing.Point(23, 204);
            this.cb232AOC.Name = "cb232AOC";
            this.cb232AOC.Size = new System.Drawing.Size(154, 17);
            this.cb232AOC.TabIndex = 28;
            this.cb232AOC.Text = "RS232 A Open Circuit Test";
            this.cb232AOC.UseVisualStyleBackColor = true;
            // 
            // cb485
            // 
            this.cb485.AutoSize = true;
            this.cb485.Location = new System.Drawing.Point(23, 182);
            this.cb485.Name = "cb485";
            this.cb485.Size = new System.Drawing.Size(83, 17);
            this.cb485.TabIndex = 27;
            this.cb485.Text = "RS485 Test";
            this.cb485.UseVisualStyleBackColor = true;
            // 
            // cbEthernet
            // 
            this.cbEthernet.AutoSize = true;
            this.cbEthernet.Location = new System.Drawing.Point(23, 160);
            this.cbEthernet.Name = "cbEthernet";
            this.cbEthernet.Size = new System.Drawing.Size(90, 17);
            this.cbEthernet.TabIndex = 26;
            this.cbEthernet.Text = "Ethernet Test";
            this.cbEthernet.UseVisualStyleBackColor = true;
            // 
            // cbTemp
            // 
            this.cbTemp.AutoSize = true;
            this.cbTemp.Location = new System.Drawing.Point(23, 336);
            this.cbTemp.Name = "cbTemp";
            this.cbTemp.Size = new System.Drawing.Size(146, 17);
            this.cbTemp.TabIndex = 34;
            this.cbTemp.Text = "Temperature Sensor Test";
            this.cbTemp.UseVisualStyleBackColor = true;
            // 
            // cbRTC
            // 
            this.cbRTC.AutoSize = true;
            this.cbRTC.Location = new System.Drawing.Point(23, 314);
            this.cbRTC.Name = "cbRTC";
            this.cbRTC.Size = new System.Drawing.Size(128, 17);
            this.cbRTC.TabIndex = 33;
            this.cbRTC.Text = "Real Time Clock Test";
            this.cbRTC.UseVisualStyleBackColor = true;
            // 
            // cbMAC
            // 
            this.cbMAC.AutoSize = true;
            this.cbMAC.Location = new System.Drawing.Point(23, 292);
            this.cbMAC.Name = "cbMAC";
            this.cbMAC.Size = new System.Drawing.Size(114, 17);
            this.cbMAC.TabIndex = 32;
            this.cbMAC.Text = "MAC Address Test";
            this.cbMAC.UseVisualStyleBackColor = true;
            // 
            // cb232BSC
            // 
            this.cb232BSC.AutoSize = true;
            this.cb232BSC.Location = new System.Drawing.Point(23, 270);
            this.cb232BSC.Name = "cb232BSC";
            this.cb232BSC.Size = new System.Drawing.Size(153, 17);
            this.cb232BSC.TabIndex = 31;
            this.cb232BSC.Text = "RS232 B Short Circuit Test";
            this.cb232BSC.UseVisualStyleBackColor = true;
            // 
            // cb232ASC
            // 
            this.cb232ASC.AutoSize = true;
            this.cb232ASC.Location = new System.Drawing.Point(23, 248);
            this.cb232ASC.Name = "cb232ASC";
            this.cb232ASC.Size = new System.Drawing.Size(153, 17);
            this.cb232ASC.TabIndex = 30;
            this.cb232ASC.Text = "RS232 A Short Circuit Test";
            this.cb232ASC.UseVisualStyleBackColor = true;
            // 
            // cbNVRAM
            // 
            this.cbNVRAM.AutoSize = true;
            this.cbNVRAM.Location = new System.Drawing.Point(23, 94);
            this.cbNVRAM.Name = "cbNVRAM";
            this.cbNVRAM.Size = new System.Drawing.Size(89, 17);
            this.cbNVRAM.TabIndex = 35;
            this.cbNVRAM.Text = "NVRAM Test";
            this.cbNVRAM.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(112, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(286, 16);
            this.label2.TabIndex = 36;
            this.label2.Text = "Select the tests to perform and press Run Tests";
            // 
            // lblSDRAM
            // 
            this.lblSDRAM.AutoSize = true;
            this.lblSDRAM.Location = new System.Drawing.Point(205, 51);
            this.lblSDRAM.Name = "lblSDRAM";
            this.lblSDRAM.Size = new System.Drawing.Size(61, 13);
            this.lblSDRAM.TabIndex = 37;
            this.lblSDRAM.Text = "Test Result";
            // 
            // lblNORFlash
            // 
            this.lblNORFlash.AutoSize = true;
            this.lblNORFlash.Location = new System.Drawing.Point(205, 73);
            this.lblNORFlash.Name = "lblNORFlash";
            this.lblNORFlash.Size = new System.Drawing.Size(61, 13);
            this.lblNORFlash.TabIndex = 38;
            this.lblNORFlash.Text = "Test Result";
            // 
            // lblNVRAM
            // 
            this.lblNVRAM.AutoSize = true;
            this.lblNVRAM.Location = new System.Drawing.Point(205, 95);
            this.lblNVRAM.Name = "lblNVRAM";
            this.lblNVRAM.Size = new System.Drawing.Size(61, 13);
            this.lblNVRAM.TabIndex = 39;
            this.lblNVRAM.Text = "Test Result";
            // 
            // lblDigital
            // 
            this.lblDigital.AutoSize = true;
            this.lblDigital.Location = new System.Drawing.Point(205, 117);
            this.lblDigital.Name = "lblDigital";
            this.lblDigital.Size = new System.Drawing.Size(61, 13);
            this.lblDigital.TabIndex = 40;
            this.lblDigital.Text = "Test Result";
            // 
            // lblAnalog
            // 
            this.lblAnalog.AutoSize = true;
            this.lblAnalog.Location = new System.Drawing.Point(205, 139);
            this.lblAnalog.Name = "lblAnalog";
            this.lblAnalog.Size = new System.Drawing.Size(61, 13);
            this.lblAnalog.TabIndex = 41;
            this.lblAnalog.Text = "Test Result";
            // 
            // lbl232ASC
            // 
            this.lbl232ASC.AutoSize = true;
            this.lbl232ASC.Location = new System.Drawing.Point(205, 249);
            this.lbl232ASC.Name = "lbl232ASC";
            this.lbl232ASC.Size = new System.Drawing.Size(61, 13);
            this.lbl232ASC.TabIndex = 46;
            this.lbl232ASC.Text = "Test Result";
            // 
            // lbl232BOC
            // 
            this.lbl232BOC.AutoSize = true;
            this.lbl232BOC.Location = new System.Drawing.Point(205, 227);
            this.lbl232BOC.Name = "lbl232BOC";
            this.lbl232BOC.Size = new System.Drawing.Size(61, 13);
            this.lbl232BOC.TabIndex = 45;
            this.lbl232BOC.Text = "Test Result";
            // 
            // lbl232AOC
            // 
            this.lbl232AOC.AutoSize = true;
            this.lbl232AOC.Location = new System.Drawing.Point(205, 205);
            this.lbl232AOC.Name = "lbl232AOC";
            this.lbl232AOC.Size = new System.Drawing.Size(61, 13);
            this.lbl232AOC.TabIndex = 44;
            this.lbl232AOC.Text = "Test Result";
            // 
            // lbl485
            // 
            this.lbl485.AutoSize = true;
            this.lbl485.Location = new System.Drawing.Point(205, 183);
            this.lbl485.Name = "lbl485";
            this.lbl485.Size = new System.Drawing.Size(61, 13);
            this.lbl485.TabIndex = 43;
            this.lbl485.Text = "Test Result";
            // 
            // lblEthernet
            // 
            this.lblEthernet.AutoSize = true;
            this.lblEthernet.Location = new System.Drawing.Point(205, 161);
            this.lblEthernet.Name = "lblEthernet";
            this.lblEthernet.Size = new System.Drawing.Size(61, 13);
            this.lblEthernet.TabIndex = 42;
            this.lblEthernet.Text = "Test Result";
            // 
            // lblTemp
            // 
            this.lblTemp.AutoSize = true;
            this.lblTemp.Location = new System.Drawing.Point(205, 337);
            this.lblTemp.Name = "lblTemp";
            this.lblTemp.Size = new System.Drawing.Size(61, 13);
            this.lblTemp.TabIndex = 50;
            this.lblTemp.Text = "Test Result";
            // 
            // lblRTC
            // 
            this.lblRTC.AutoSize = true;
            this.lblRTC.Location = new System.Drawing.Point(205, 315);
            this.lblRTC.Name = "lblRTC";
            this.lblRTC.Size = new System.Drawing.Size(61, 13);
            this.lblRTC.TabIndex = 49;
            this.lblRTC.Text = "Test Result";
            // 
            // lblMAC
            // 
            this.lblMAC.AutoSize = true;
            this.lblMAC.Location = new System.Drawing.Point(205, 293);
            this.lblMAC.Name = "lblMAC";
            this.lblMAC.Size = new System.Drawing.Size(61, 13);
            this.lblMAC.TabIndex = 48;
            this.lblMAC.Text = "Test Result";
            // 
            // lbl232BSC
            // 
            this.lbl232BSC.AutoSize = true;
            this.lbl232BSC.Location = new System.Drawing.Point(205, 271);
            this.lbl232BSC.Name = "lbl232BSC";
            this.lbl232BSC.Size = new System.Drawing.Size(61, 13);
            this.lbl232BSC.TabIndex = 47;
            this.lbl232BSC.Text = "Test Result";
            // 
            // sheetTesting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTemp);
            this.Controls.Add(this.lblRTC);
            this.Controls.Add(this.lblMAC);
            this.Controls.Add(this.lbl232BSC);
            this.Controls.Add(this.lbl232ASC);
            this.Controls.Add(this.lbl232BOC);
            this.Controls.Add(this.lbl232AOC);
            this.Controls.Add(this.lbl485);
            this.Controls.Add(this.lblEthernet);
            this.Controls.Add(this.lblAnalog);
            this.Controls.Add(this.lblDigital);
            this.Controls.Add(this.lblNVRAM);
            this.Controls.Add(this.lblNORFlash);
            this.Controls.Add(this.lblSDRAM);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbNVRAM);
            this.Controls.Add(this.cbTemp);
            this.Controls.Add(this.cbRTC);
            this.Controls.Add(this.cbMAC);
            this.Controls.Add(this.cb232BSC);
            this.Controls.Add(this.cb232ASC);
            this.Controls.Add(this.cb232BOC);
            this.Controls.Add(this.cb232AOC);
            this.Controls.Add(this.cb485);
            this.Controls.Add(this.cbEthernet);
            this.Controls.Add(this.cbAnalog);
            this.Controls.Add(this.cbDigitalIO);
            this.Controls.Add(this.cbNORFlash);
            this.Controls.Add(this.btnRun);
            this.Controls.Add(this.btnNone);
            this.Controls.Add(this.btnAll);
            this.Controls.Add(this.cbSDRAM);
            this.Controls.Add(this.label1);
            this.Name = "sheetTesting";
            this.Size = new System.Drawing.Size(488, 442);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cbSDRAM;
        private System.Windows.Forms.Button btnAll;
        private System.Windows.Forms.Button btnNone;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.CheckBox cbNORFlash;
        private System.Windows.Forms.CheckBox cbAnalog;
        private System.Windows.Forms.CheckBox cbDigitalIO;
        private System.Windows.Forms.CheckBox cb232BOC;
        private System.Windows.Forms.CheckBox cb232AOC;
        private System.Windows.Forms.CheckBox cb485;
        private System.Windows.Forms.CheckBox cbEthernet;
        private System.Windows.Forms.CheckBox cbTemp;
        private System.Windows.Forms.CheckBox cbRTC;
        private System.Windows.Forms.CheckBox cbMAC;
        private System.Windows.Forms.CheckBox cb232BSC;
        private System.Windows.Forms.CheckBox cb232ASC;
        private System.Windows.Forms.CheckBox cbNVRAM;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblSDRAM;
        private System.Windows.Forms.Label lblNORFlash;
        private System.Windows.Forms.Label lblNVRAM;
        private System.Windows.Forms.Label lblDigital;
        private System.Windows.Forms.Label lblAnalog;
        private System.Windows.Forms.Label lbl232ASC;
        private System.Windows.Forms.Label lbl232BOC;
        private System.Windows.Forms.Label lbl232AOC;
        private System.Windows.Forms.Label lbl485;
        private System.Windows.Forms.Label lblEthernet;
        private System.Windows.Forms.Label lblTemp;
        private System.Windows.Forms.Label lblRTC;
        private System.Windows.Forms.Label lblMAC;
        private System.Windows.Forms.Label lbl232BSC;
    }
}
