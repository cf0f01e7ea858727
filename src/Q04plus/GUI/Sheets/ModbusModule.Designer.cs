namespace Workbench.Q04plus.GUI.Sheets {
    partial class ModbusModule {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if( disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.AddActionButton = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteActionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.ToolTipMode = VisualHint.SmartPropertyGrid.PropertyGrid.ToolTipModes.ToolTipsOnLabels;
            // 
            // AddActionButton
            // 
            this.AddActionButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.AddActionButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.AddActionButton.Location = new System.Drawing.Point(361, 360);
            this.AddActionButton.Name = "AddActionButton";
            this.AddActionButton.Size = new System.Drawing.Size(98, 24);
            this.AddActionButton.TabIndex = 39;
            this.AddActionButton.Text = "Add Action";
            this.AddActionButton.UseVisualStyleBackColor = true;
            this.AddActionButton.Click += new System.EventHandler(this.AddActionButton_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteActionToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(144, 26);
            // 
            // deleteActionToolStripMenuItem
            // 
            this.deleteActionToolStripMenuItem.Name = "deleteActionToolStripMenuItem";
            this.deleteActionToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.deleteActionToolStripMenuItem.Text = "Delete Action";
            // 
            // ModbusModule
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.AddActionButton);
            this.Name = "ModbusModule";
            this.Controls.SetChildIndex(this.pgSettings, 0);
            this.Controls.SetChildIndex(this.AddActionButton, 0);
            this.Controls.SetChildIndex(this.lblTitle, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Line of sight

        #region Data members

        private object m_actionsExpansionState;
        private System.Windows.Forms.Button AddActionButton;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem deleteActionToolStripMenuItem;
        #endregion Data members

        #region The creator & initialiser

		/// <summary>
		/// The constructor and the initialiser of this sheet.
		/// </summary>
		/// <param name="owner">The owner of this class.</param>
		/// <param name="schema">The <tt>Schema</tt> object, allowing to
		/// access the data <tt>Range</tt>s, as well as the rest of the schema itself.
		/// Can be <c>null</c>.</param>
		public ModbusModule( Q04plus owner, Model.Schema.Schema schema)		: base( owner, schema)
		{
			this.InitializeComponent();

			this.ef = new ViewModel.ModbusModule() ;

			this.pgSettings.MouseClick +=new System.Windows.Forms.MouseEventHandler(pgSettings_MouseClick);
			this.pgSettings.DisplayedValuesNeeded += new VisualHint.SmartPropertyGrid.PropertyGrid.DisplayedValuesNeededEventHandler(DisplayedValuesNeeded);
			this.contextMenuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(contextMenuStrip1_ItemClicked);
		}
        #endregion The creator and the initialiser

        #endregion Line of sight

        #region Nested Types

        #region PropertyValidatorPointCount

        public class PropertyValidatorPointCount : WorkshopPropertyGrid.PropertyValidatorRange
        {
            private Model.ModbusModule m_mbModule;
        
            private string m_ioType;


            public PropertyValidatorPointCount(Model.ModbusModule mbModule, string ioType, int min, int max, int multiple) : base(min, max, multiple)
            {
                m_mbModule = mbModule;
                m_ioType = ioType;
            }


            /// <summary>
            /// Check the enumerated property value against the count of points
            /// used by the modbus actions, then against the authorised range.
            /// </summary>
            /// <param name="value">The new value.</param>
            /// <param name="modify">If the value is found invalid, either set it to 
            /// the max or min of the authorised range if <paramref name="modify"/> is <c>true</c>
            /// or leave it unchanged if <paramref name="modify"/> is <c>false</c>.</param>
            /// <returns><c>true</c> if the value is valid, 
            /// <c>false</c> otherwise.</returns>
            public override bool Check(object value, bool modify)
            {
                // If null don't try to do anything.
                if(value == null)
                    // Say that it's ok.
                    return true ;

                // if there is no enumerator then 
                if(Enumerator == null)
                {
                    throw (new System.NullReferenceException("The constructor of the validator should have been passed an enumerator on the corresponding property.")) ;
                }

                int val = (int)value ;
                Enumerator.Property.Value.GetValue() ;

                int minPoints = m_mbModule.CountIO(m_ioType) ;

                if(val < minPoints)
                {
                    Message = string.Format("The number of (pre)allocated points must be greater than or equal to the number of points defined by the modbus actions (currently {0})", minPoints);
                    return false ;
                }

                Message = "";
                return base.Check(value, modify);
            }
        }
        #endregion PropertyValidatorPointCount

		private class ActionInfo
		{
			public string IODescription;
			public int ActionPointCount;
			public int ModulePointCount;
		}

        #endregion Nested Types
    }
}
