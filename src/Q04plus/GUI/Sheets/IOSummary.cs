/*
 * Shows a read-only table of the IO on a Q04plus unit, with one row per expansion module followed
 * by a blank row and a totals row. SheetSelected takes the Rtu model handed in by the sheet host
 * and rebuilds the list through SetupIOSummaryList. That method walks the modules in the order
 * GetModulesList returns them and keeps running offsets, so each module's points get consecutive
 * numbers. GetIOText turns a count and an offset into a range label. The load, save, disk and
 * button members return fixed values or do nothing, so the sheet changes no data.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using VellaZa.Controls;

using Workbench.HandlerBase;
using Workbench.Q04plus.Model;

namespace Workbench.Q04plus.GUI.Sheets
{
    /// <summary>
    /// Summary of configured IO for a Q04plus unit
    /// </summary>
    public class IOSummary : CustomSheetBase
    {
        #region Constructor(s)

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="Parent"></param>
        public IOSummary(Q04plus Parent) : base()
        {
            // Builds the list view and its ten columns before the owner is stored, so lvModuleList
            // exists before anything uses it.
            InitializeComponent();

            // SetupIOSummaryList asks the owner for the totals label, so the owner must be set
            // before the sheet is selected.
            m_owner = Parent;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Do stuff
        /// </summary>
        private void InitialisePacketHandlers()
        {

        }

        /// <summary>
        /// Sheet is selected indicator
        /// </summary>
        /// <param name="data"></param>
        public override void SheetSelected(Object data)
        {
            // record the RTU configuration
            m_rtuModel = data as Rtu;

            // populate summary list view
            SetupIOSummaryList();
        }
        /// <summary>
        /// Setup the list view control for the summary names
        /// </summary>
        public void SetupIOSummaryList()
        {
            // Add all of our expansion modules to the list view
            int nTotalDIs = 0;
            int nTotalDOs = 0;
            int nTotalAIs = 0;
            int nTotalAOs = 0;

            // Offsets count the points of each type used by earlier modules, so a row's range
            // starts right after the previous module's range. Example: modules with 8 and then 4
            // DIs get ranges 1 - 8 and 9 - 12.
            int nDIOff = 0;
            int nDOOff = 0;
            int nAIOff = 0;
            int nAOOff = 0;

            // Rows and point numbering both follow the order of this array.
            IOModule[] IOModules = m_rtuModel.GetModulesList(false);

            // Clear the listview
            lvModuleList.Items.Clear();

            // loops thourgh added IO modules to count the IO Types
            foreach (IOModule ioModule in IOModules)
            {
                nTotalDIs += ioModule.DI;
                nTotalDOs += ioModule.DO;
                nTotalAIs += ioModule.AI;
                nTotalAOs += ioModule.AO;

                // Write out all of our IO information                                        
                ListViewItem item = new ListViewItem(ioModule.Name);

                
                // Without this, WinForms draws every sub-item in the item's own colours and
                // ignores the grey ForeColor set below.
                item.UseItemStyleForSubItems = false;
                // set the type
                item.SubItems.Add(ioModule.GetDescription());

                ListViewItem.ListViewSubItem sub;
                // The column headed DI gets the range label, and the untitled column after it gets
                // the raw count in grey. The same pair repeats for DO, AI and AO, matching the
                // column order set in InitializeComponent.
                sub = item.SubItems.Add(GetIOText(ioModule.DI, nDIOff));
                sub = item.SubItems.Add(ioModule.DI.ToString());
                sub.ForeColor = C_DisabledModuleColor;

                item.SubItems.Add(GetIOText(ioModule.DO, nDOOff));
                sub = item.SubItems.Add(ioModule.DO.ToString());
                sub.ForeColor = C_DisabledModuleColor;

                item.SubItems.Add(GetIOText(ioModule.AI, nAIOff));
                sub = item.SubItems.Add(ioModule.AI.ToString());
                sub.ForeColor = C_DisabledModuleColor;

                item.SubItems.Add(GetIOText(ioModule.AO, nAOOff));
                sub = item.SubItems.Add(ioModule.AO.ToString());
                sub.ForeColor = C_DisabledModuleColor;

                lvModuleList.Items.Add(item);

                // Offsets advance only after the row is written, because this row's range must
                // start from the points used before this module.
                nDIOff += ioModule.DI;
                nDOOff += ioModule.DO;
                nAIOff += ioModule.AI;
                nAOOff += ioModule.AO;
            }

            // add empty
            lvModuleList.Items.Add("");

            // totals
            ListViewItem totals = new ListViewItem();                     
            // The totals row follows the module layout, with empty range cells and each total in
            // the count column. It sets no grey colour, so the totals draw in the normal text
            // colour. Only the Totals label goes through GetString; the Native text is used as it
            // stands.
            totals.Text = m_owner.GetString(C_Totals);
            totals.SubItems.Add(C_NativeIO);
            totals.SubItems.Add(string.Empty);
            totals.SubItems.Add(nTotalDIs.ToString());
            totals.SubItems.Add(string.Empty);
            totals.SubItems.Add(nTotalDOs.ToString());
            totals.SubItems.Add(string.Empty);
            totals.SubItems.Add(nTotalAIs.ToString());
            totals.SubItems.Add(string.Empty);
            totals.SubItems.Add(nTotalAOs.ToString());
            lvModuleList.Items.Add(totals);
            lvModuleList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
        }

        /// <summary>
        /// Format the IO text for the display
        /// </summary>
        /// <param name="ioCount"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        private string GetIOText(int ioCount, int offset)
        {
            // A count of zero yields an empty label, so a module with none of this type leaves its
            // range cell blank.
            String ioText = "";

            if (ioCount != 0)
            {
                // The format places only arguments 1 and 2, the first and last point numbers.
                // Example: count 4 at offset 8 gives "9 - 12".
                ioText = String.Format("{1} - {2}", ioCount, offset + 1, offset + ioCount);
            }

            return (ioText);
        }

        /// <summary>
        /// Sheet deselected
        /// </summary>
        public override void SheetDeselected()
        {


        }

        /// <summary>
        /// Returns whether AI is differential
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        private bool IsAIDifferential(int idx)
        {
            return (false);
        }

        /// <summary>
        /// Returns whether AI is an output
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        private bool IsAIAnOutput(int idx)
        {
            return (false);
        }
    
        /// <summary>
        /// Loads the data
        /// </summary>
        /// <returns></returns>
        public int LoadRTUData()
        {
            // Reports 1 without reading anything; the list content comes only from SheetSelected.
            return (1);
        }

        /// <summary>
        /// Save the data
        /// </summary>
        /// <returns></returns>
        public int SaveRTUData()
        {
            // Save any changes made
            SaveIPBChanges();

            return (1);
        }

        /// <summary>
        /// Save and IPB changes
        /// </summary>
        private void SaveIPBChanges()
        {

        }


        /// <summary>
        /// Enables any buttons as required
        /// </summary>
        private void EnableButtons()
        {

        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
        }

        private void lvModuleList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // EnableButtons has an empty body, so a selection change has no effect.
            EnableButtons();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
        }

        private void btnRemoveAll_Click(object sender, EventArgs e)
        {
        }

        private void btnAddCancel_Click(object sender, EventArgs e)
        {
        }

        private void btnAddOK_Click(object sender, EventArgs e)
        {
        }

        public void SaveToDisk(IniFile saveFile)
        {
        }

        public void LoadFromDisk(IniFile loadFile)
        {
        }

        #endregion

        #region Control Disposition

        protected override void Dispose(bool disposing)
        {

            // InitializeComponent never assigns components, so the check stops Dispose from
            // dereferencing null. The list view is disposed with the base control's child
            // controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the columns in display order: name, type, then a titled and an untitled column
        /// for each of DI, DO, AI and AO. The list is anchored on all sides so it grows with the
        /// sheet. It uses Details view with full-row, single-row selection and headers that cannot
        /// be clicked.
        /// </summary>
        private void InitializeComponent()
        {
            this.lvModuleList = new System.Windows.Forms.ListView();
            this.IOCH_Name = new System.Windows.Forms.ColumnHeader();
            this.IOCH_Type = new System.Windows.Forms.ColumnHeader();
            this.IOCH_DI = new System.Windows.Forms.ColumnHeader();
            this.IOCH_DIRange = new System.Windows.Forms.ColumnHeader();
            this.IOCH_DO = new System.Windows.Forms.ColumnHeader();
            this.IOCH_DORange = new System.Windows.Forms.ColumnHeader();
            this.IOCH_AI = new System.Windows.Forms.ColumnHeader();
            this.IOCH_AIRange = new System.Windows.Forms.ColumnHeader();
            this.IOCH_AO = new System.Windows.Forms.ColumnHeader();
            this.IOCH_AORange = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lvModuleList
            // 
            this.lvModuleList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvModuleList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.IOCH_Name,
            this.IOCH_Type,
            this.IOCH_DI,
            this.IOCH_DIRange,
            this.IOCH_DO,
            this.IOCH_DORange,
            this.IOCH_AI,
            this.IOCH_AIRange,
            this.IOCH_AO,
            this.IOCH_AORange});
            this.lvModuleList.Font = new System.Drawing.Font("Arial", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lvModuleList.FullRowSelect = true;
            this.lvModuleList.GridLines = true;
            this.lvModuleList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvModuleList.Location = new System.Drawing.Point(0, 0);
            this.lvModuleList.MultiSelect = false;
            this.lvModuleList.Name = "lvModuleList";
            this.lvModuleList.ShowGroups = false;
            this.lvModuleList.Size = new System.Drawing.Size(543, 756);
            this.lvModuleList.TabIndex = 23;
            this.lvModuleList.UseCompatibleStateImageBehavior = false;
            this.lvModuleList.View = System.Windows.Forms.View.Details;
            // 
            // IOCH_Name
            // 
            this.IOCH_Name.Text = "Name";
            this.IOCH_Name.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.IOCH_Name.Width = 100;
            // 
            // IOCH_Type
            // 
            this.IOCH_Type.Text = "Type";
            this.IOCH_Type.Width = 40;
            // 
            // IOCH_DI
            // 
            this.IOCH_DI.Text = "DI";
            this.IOCH_DI.Width = 40;
            // 
            // IOCH_DIRange
            // 
            this.IOCH_DIRange.Text = "";
            // 
            // IOCH_DO
            // 
            this.IOCH_DO.Text = "DO";
            this.IOCH_DO.Width = 40;
            // 
            // IOCH_DORange
            // 
            this.IOCH_DORange.Text = "";
            // 
            // IOCH_AI
            // 
            this.IOCH_AI.Text = "AI";
            this.IOCH_AI.Width = 40;
            // 
            // IOCH_AIRange
            // 
            this.IOCH_AIRange.Text = "";
            // 
            // IOCH_AO
            // 
            this.IOCH_AO.Text = "AO";
            this.IOCH_AO.Width = 25;
            // 
            // IOCH_AORange
            // 
            this.IOCH_AORange.Text = "";
            // 
            // IOSummary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvModuleList);
            this.Name = "IOSummary";
            this.Size = new System.Drawing.Size(543, 756);
            this.ResumeLayout(false);

        }

        #endregion
        #region Control Definitions

        /// <summary>
        /// Grey used for the per-module count cells; it only shows because each item turns off
        /// UseItemStyleForSubItems.
        /// </summary>
        private System.Drawing.Color C_DisabledModuleColor = System.Drawing.Color.FromArgb(176, 176, 176);

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ListView lvModuleList;
        private System.Windows.Forms.ColumnHeader IOCH_Type;
        private System.Windows.Forms.ColumnHeader IOCH_Name;
        private System.Windows.Forms.ColumnHeader IOCH_DI;
        private System.Windows.Forms.ColumnHeader IOCH_DO;
        private System.Windows.Forms.ColumnHeader IOCH_AI;
        private System.Windows.Forms.ColumnHeader IOCH_AO;
        private System.Windows.Forms.ColumnHeader IOCH_DIRange;
        private System.Windows.Forms.ColumnHeader IOCH_DORange;
        private System.Windows.Forms.ColumnHeader IOCH_AIRange;
        private System.Windows.Forms.ColumnHeader IOCH_AORange;
        #endregion

        #region Private Data

        // Stuff from the model
        private Rtu m_rtuModel;
        /// <summary>
        /// Set once in the constructor and used to turn the Totals constant into display text.
        /// </summary>
        private Q04plus m_owner;

        // Constants
        private const String C_Totals = "Totals";
        private const String C_NativeIO = "Native";
        private const String C_PlaceHolders = "Place Holders";

        private const String Category = "IPB";

        #endregion           
    }
}
