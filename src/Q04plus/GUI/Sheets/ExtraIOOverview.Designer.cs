namespace Workbench.Q04plus.GUI.Sheets
{
  partial class ExtraIOOverview
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
      if ( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup( "Masters", System.Windows.Forms.HorizontalAlignment.Left );
      System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup( "Slaves", System.Windows.Forms.HorizontalAlignment.Left );
      this.LabelTitle = new System.Windows.Forms.Label();
      this.IOModulesListView = new VellaZa.Controls.ListViewFlatHeaders();
      this.MMCH_Name = new System.Windows.Forms.ColumnHeader();
      this.MMCH_DI = new System.Windows.Forms.ColumnHeader();
      this.MMCH_DO = new System.Windows.Forms.ColumnHeader();
      this.MMCH_AI = new System.Windows.Forms.ColumnHeader();
      this.MMCH_AO = new System.Windows.Forms.ColumnHeader();
      this.label5 = new System.Windows.Forms.Label();
      this.MMCH_DIRange = new System.Windows.Forms.ColumnHeader();
      this.MMCH_DORange = new System.Windows.Forms.ColumnHeader();
      this.MMCH_AIRange = new System.Windows.Forms.ColumnHeader();
      this.MMCH_AORange = new System.Windows.Forms.ColumnHeader();
      this.SuspendLayout();
      // 
      // LabelTitle
      // 
      this.LabelTitle.AutoSize = true;
      this.LabelTitle.Font = new System.Drawing.Font( "Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
      this.LabelTitle.Location = new System.Drawing.Point( 8, 8 );
      this.LabelTitle.Name = "LabelTitle";
      this.LabelTitle.Size = new System.Drawing.Size( 130, 16 );
      this.LabelTitle.TabIndex = 37;
      this.LabelTitle.Text = "Extra IO Summary";
      // 
      // IOModulesListView
      // 
      this.IOModulesListView.AllowDrop = true;
      this.IOModulesListView.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                  | System.Windows.Forms.AnchorStyles.Left )
                  | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.IOModulesListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.IOModulesListView.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.MMCH_Name,
            this.MMCH_DI,
            this.MMCH_DIRange,
            this.MMCH_DO,
            this.MMCH_DORange,
            this.MMCH_AI,
            this.MMCH_AIRange,
            this.MMCH_AO,
            this.MMCH_AORange} );
      this.IOModulesListView.Font = new System.Drawing.Font( "Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
      this.IOModulesListView.FullRowSelect = true;
      this.IOModulesListView.GridLines = true;
      listViewGroup1.Header = "Masters";
      listViewGroup1.Name = "MastersListViewGroupHeader";
      listViewGroup2.Header = "Slaves";
      listViewGroup2.Name = "SlavesListViewGroupHeader";
      this.IOModulesListView.Groups.AddRange( new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1,
            listViewGroup2} );
      this.IOModulesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.IOModulesListView.Location = new System.Drawing.Point( 0, 27 );
      this.IOModulesListView.Name = "IOModulesListView";
      this.IOModulesListView.ShowGroups = false;
      this.IOModulesListView.Size = new System.Drawing.Size( 533, 525 );
      this.IOModulesListView.TabIndex = 46;
      this.IOModulesListView.UseCompatibleStateImageBehavior = false;
      this.IOModulesListView.View = System.Windows.Forms.View.Details;
      this.IOModulesListView.DoubleClick += new System.EventHandler( this.IOModulesListView_DoubleClick );
      // 
      // MMCH_Name
      // 
      this.MMCH_Name.Text = "Name";
      this.MMCH_Name.Width = 84;
      // 
      // MMCH_DI
      // 
      this.MMCH_DI.Text = "DI";
      this.MMCH_DI.Width = 51;
      // 
      // MMCH_DO
      // 
      this.MMCH_DO.Text = "DO";
      this.MMCH_DO.Width = 67;
      // 
      // MMCH_AI
      // 
      this.MMCH_AI.Text = "AI";
      this.MMCH_AI.Width = 253;
      // 
      // MMCH_AO
      // 
      this.MMCH_AO.Text = "AO";
      // 
      // label5
      // 
      this.label5.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left )
                  | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.label5.Font = new System.Drawing.Font( "Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
      this.label5.Location = new System.Drawing.Point( 14, 516 );
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size( 504, 23 );
      this.label5.TabIndex = 44;
      this.label5.Text = "Click on the Module line for additional information or to edit its settings.";
      // 
      // MMCH_DIRange
      // 
      this.MMCH_DIRange.Text = "Range";
      // 
      // MMCH_DORange
      // 
      this.MMCH_DORange.Text = "Range";
      // 
      // MMCH_AIRange
      // 
      this.MMCH_AIRange.Text = "Range";
      // 
      // MMCH_AORange
      // 
      this.MMCH_AORange.Text = "Range";
      // 
      // ExtraIOOverview
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add( this.IOModulesListView );
      this.Controls.Add( this.label5 );
      this.Controls.Add( this.LabelTitle );
      this.Name = "ExtraIOOverview";
      this.Size = new System.Drawing.Size( 533, 552 );
      this.ResumeLayout( false );
      this.PerformLayout();
    }

    private System.Windows.Forms.Label LabelTitle;
    private VellaZa.Controls.ListViewFlatHeaders IOModulesListView;
    private System.Windows.Forms.ColumnHeader MMCH_Name;
    private System.Windows.Forms.ColumnHeader MMCH_DI;
    private System.Windows.Forms.ColumnHeader MMCH_DO;
    private System.Windows.Forms.ColumnHeader MMCH_AI;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.ColumnHeader MMCH_AO;
    private System.Windows.Forms.ColumnHeader MMCH_DIRange;
    private System.Windows.Forms.ColumnHeader MMCH_DORange;
    private System.Windows.Forms.ColumnHeader MMCH_AIRange;
    private System.Windows.Forms.ColumnHeader MMCH_AORange;
  }
}
