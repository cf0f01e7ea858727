/*
 * Shows an Rtu's slave tasks, master tasks and IO modules in three list views, and lets the user
 * reorder the IO modules by drag and drop. SheetSelected copies the Rtu's collections into private
 * lists. UpdateDisplay then validates the Rtu and rebuilds each view from entry objects made by
 * the Collect methods. A row is greyed when its entry is disabled, and shaded with a tooltip when
 * validation errors name it. Rows line up by index with the private lists, and both double-click
 * navigation and drag reordering depend on that. A drop moves the module in the view and in
 * m_ioModules, renumbers Order on every module and raises IOModuleListSorted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Workbench.HandlerBase;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Modbus;

namespace Workbench.Q04plus.GUI.Sheets
{
	/// <summary>
	/// Display data for one list row: Enabled false greys the text, and a non-null ErrorDescription
	/// shades the row and becomes its tooltip.
	/// </summary>
	public class CommsOverviewEntry
	{
		public bool Enabled;
		public string DisplayName;
		public string Address;
		public string ComPort;
		public string ComPortInfo;
		public string ErrorDescription;
	}
	/// <summary>
	/// Adds no members; this class and its two subclasses only give the slave and master lists
	/// their own element types.
	/// </summary>
	public class TaskCommsOverviewEntry : CommsOverviewEntry
	{
	}
	public class SlaveCommsOverviewEntry : TaskCommsOverviewEntry
	{
	}

	public class MasterCommsOverviewEntry : TaskCommsOverviewEntry
	{
	}

	/// <summary>
	/// Adds the owner type, owner port and extra-information columns that only the IO module view
	/// shows.
	/// </summary>
	public class ModuleCommsOverviewEntry : CommsOverviewEntry
	{
		public string OwnerType;
		public string OwnerPort;
		public string ExtraInformation;
	}

	public class CommsOverview : CustomSheetBase
	{
		/// <summary>
		/// Backing delegate for IOModuleListSorted; it is null when there are no subscribers, so
		/// UpdateIOModulesOrder checks it before invoking.
		/// </summary>
		private IOModulesListSortedDelegate m_ioModuleListSorted;
		public event IOModulesListSortedDelegate IOModuleListSorted
		{
			add { this.m_ioModuleListSorted += value; }
			remove { this.m_ioModuleListSorted -= value; }
		}

		#region components
		private Label label3;
		private VellaZa.Controls.ListViewFlatHeaders SlavesListView;
		private ColumnHeader SMCH_Name;
		private ColumnHeader SMCH_Comms;
		private ColumnHeader SMCH_AdditionalInfo;
		private VellaZa.Controls.ListViewFlatHeaders IOModulesListView;
		private ColumnHeader MMCH_Name;
		private ColumnHeader MMCH_Type;
		private ColumnHeader MMCH_Port;
		private Label label1;
		private ColumnHeader MMCH_Address;
		private Label label5;
		private VellaZa.Controls.ListViewFlatHeaders MastersListView;
		private ColumnHeader MCH_Name;
		private ColumnHeader MCH_Port;
		private ColumnHeader MCH_AdditionalInfo;
		private Label IOModulesLabel;
        private ColumnHeader MMCH_AdditionalInfo;
        private IContainer components;
		#endregion

		/// <summary>
		/// Foreground for rows whose entry is disabled.
		/// </summary>
		private Color C_DisabledModuleColor = Color.FromArgb(0xB0, 0xB0, 0xB0);
		/// <summary>
		/// Background for rows that have at least one validation error.
		/// </summary>
		private Color C_ErrorModuleColor = Color.FromArgb(0xFF, 0x80, 0x80);

		/// <summary>
		/// The drag handlers are attached here, while the double-click handlers are wired in
		/// InitializeComponent. m_rtu stays null until SheetSelected gets an Rtu, so calling
		/// UpdateDisplay earlier would throw on m_rtu.Validate.
		/// </summary>
		public CommsOverview(Q04plus parent)
		{
			InitializeComponent();
			m_parent = parent;
			IOModulesListView.MouseMove += IOModulesList_MouseMove;
			IOModulesListView.MouseDown += IOModulesList_MouseDown;
			IOModulesListView.DragOver += IOModulesList_DragOver;
			IOModulesListView.DragDrop += IOModulesList_DragDrop;
		}

		/// <summary>
		/// Copies the Rtu's module array into a new list, so reordering m_ioModules never changes
		/// the array that GetModulesList returned.
		/// </summary>
		private void SetIOModules(Dictionary<string, Model.Master> masters)
		{
			IOModule[] allModules = m_rtu.GetModulesList(true);
			m_ioModules = new List<IOModule>(allModules);
		}

		/// <summary>
		/// Row order in the slaves view follows the dictionary's enumeration order, and
		/// double-click maps a row back to a slave through this list's index.
		/// </summary>
		private void SetSlaves(Dictionary<string, Model.Task> slaves)
		{
			m_slaves = new List<Model.Task>();
			foreach (KeyValuePair<string, Model.Task> t in slaves)
			{
				m_slaves.Add(t.Value);
			}
		}

		/// <summary>
		/// Same flattening as SetSlaves; the masters view rows map to this list by index.
		/// </summary>
		private void SetMasters(Dictionary<string, Model.Master> masters)
		{
			m_masters = new List<Model.Master>();
			foreach (KeyValuePair<string, Model.Master> t in masters)
			{
				m_masters.Add(t.Value);
			}
		}

		public string SheetLabel
		{
			get { return "Comms Modules"; }
		}

		/// <summary>
		/// Data that is not an Rtu is ignored, leaving the previous lists and display in place. The
		/// three lists must be filled before UpdateDisplay, because the Collect methods read them.
		/// </summary>
		public override void SheetSelected(object data)
		{
			Rtu rtu = data as Rtu;
			if (rtu == null)
			{
				return;
			}

			m_rtu = rtu;

			SetSlaves(rtu.Slaves);
			SetMasters(rtu.Masters);
			SetIOModules(rtu.Masters);
			UpdateDisplay();
		}

		/// <summary>
		/// Validation runs again on every call, so the colours and tooltips match the model's
		/// current state. Each view is cleared and refilled, and columns are then sized to fit
		/// their headers.
		/// </summary>
		public void UpdateDisplay()
		{
			List<ValidationError> errors = new List<ValidationError>();
			m_rtu.Validate(ref errors);
			m_errors = errors;

			List<SlaveCommsOverviewEntry> slavesOverview = CollectSlavesInfo();
			this.SlavesListView.Items.Clear();
			foreach (var slaveEntry in slavesOverview)
			{
				var listItem = this.SlavesListView.Items.Add(new ListViewItem(slaveEntry.DisplayName));
				listItem.SubItems.Add(slaveEntry.ComPort);
				listItem.SubItems.Add(slaveEntry.ComPortInfo);
				SetItemStyle(listItem, slaveEntry);
			}
			this.SlavesListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);

			List<MasterCommsOverviewEntry> mastersOverview = CollectMastersInfo();
			this.MastersListView.Items.Clear();
			foreach (var masterEntry in mastersOverview)
			{
				var listItem = this.MastersListView.Items.Add(new ListViewItem(masterEntry.DisplayName));
				listItem.SubItems.Add(masterEntry.ComPort);
				listItem.SubItems.Add(masterEntry.ComPortInfo);
				SetItemStyle(listItem, masterEntry);
			}
			this.MastersListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);

			List<ModuleCommsOverviewEntry> modulesOverview = CollectModulesInfo();
			this.IOModulesListView.Items.Clear();
			foreach (var moduleEntry in modulesOverview)
			{
				// Sub-items follow the header order: Name, Type, Port, Address, Additional
				// Information.
				var listItem = this.IOModulesListView.Items.Add(new ListViewItem(moduleEntry.DisplayName));
				listItem.SubItems.Add(moduleEntry.OwnerType);
				listItem.SubItems.Add(moduleEntry.OwnerPort);
				listItem.SubItems.Add(moduleEntry.Address);
				listItem.SubItems.Add(moduleEntry.ExtraInformation);
				SetItemStyle(listItem, moduleEntry);
			} 
			this.IOModulesListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
		}

		/// <summary>
		/// Builds one entry per master, in m_masters order, so row i of the masters view is
		/// m_masters[i].
		/// </summary>
		private List<MasterCommsOverviewEntry> CollectMastersInfo()
		{
			List<MasterCommsOverviewEntry> retVal = new List<MasterCommsOverviewEntry>();

			foreach (Model.Master master in m_masters)
			{
				MasterCommsOverviewEntry entry = new MasterCommsOverviewEntry();
				entry.DisplayName = m_parent.GetTaskDisplayName(master.Name);
				entry.ComPort = master.CommPort;
				entry.ComPortInfo = GetCommPortSettings(master);
				entry.Address = ModuleAddress(master);
				entry.Enabled = master.Enabled;
				entry.ErrorDescription = GetErrorDescription(master);

				retVal.Add(entry);
			}

			return retVal;
		}

		/// <summary>
		/// Builds one entry per slave, in m_slaves order, so row i of the slaves view is
		/// m_slaves[i].
		/// </summary>
		private List<SlaveCommsOverviewEntry> CollectSlavesInfo()
		{
			List<SlaveCommsOverviewEntry> retVal = new List<SlaveCommsOverviewEntry>();

			foreach (Model.Task slave in m_slaves)
			{
				SlaveCommsOverviewEntry entry = new SlaveCommsOverviewEntry();
				entry.DisplayName = m_parent.GetTaskDisplayName(slave.Name);
				entry.ComPort = slave.CommPort;
				entry.ComPortInfo = GetCommPortSettings(slave);
				entry.Address = ModuleAddress(slave);
				entry.Enabled = slave.Enabled;
				entry.ErrorDescription = GetErrorDescription(slave);

				retVal.Add(entry);
			}

			return retVal;
		}

		private List<ModuleCommsOverviewEntry> CollectModulesInfo()
		{
			List<ModuleCommsOverviewEntry> retVal = new List<ModuleCommsOverviewEntry>();

			foreach (IOModule module in m_ioModules)
			{
				// A module whose owner is not a Model.Master is shown as disabled, with "<no
				// master>" as its port.
				var modOwner = (module.Owner as Model.Master);
				ModuleCommsOverviewEntry entry = new ModuleCommsOverviewEntry();
				entry.Enabled = modOwner != null ? modOwner.Enabled : false;
				entry.DisplayName = m_parent.GetIOModuleDisplayName(module);
				entry.OwnerType = m_parent.GetIOModuleTypeDisplayName(module);
				entry.OwnerPort = modOwner != null ? MasterPort(modOwner) : "<no master>";
				entry.Address = ModuleAddress(module);
				entry.ExtraInformation = ModuleAdditionalInformation(module);
				entry.ErrorDescription = GetErrorDescription(module);

				retVal.Add(entry);
			}

			return retVal;
		}

		/// <summary>
		/// The distinct messages of the validation errors that name the item as their source or
		/// their reference, one per line, or null when there are none.
		/// </summary>
		private string GetErrorDescription(object item)
		{
			List<string> messages = new List<string>();
			foreach (ValidationError error in m_errors)
			{
				// Matching is by reference against the error's Source or Ref. Repeated messages
				// are kept once, so two errors with the same text give a single tooltip line.
				if ((error.Source == item || error.Ref == item) && !messages.Contains(error.Message))
				{
					messages.Add(error.Message);
				}
			}
			return messages.Count > 0 ? string.Join("\n", messages.ToArray()) : null;
		}

		/// <summary>
		/// The two styles are independent, so a disabled row with errors gets both. Colours are
		/// never reset here, which works because UpdateDisplay creates fresh items each time.
		/// </summary>
		private void SetItemStyle(ListViewItem item, CommsOverviewEntry entry)
		{
			if (!entry.Enabled)
			{
				item.ForeColor = this.C_DisabledModuleColor;
			}

			if (entry.ErrorDescription != null)
			{
				item.BackColor = this.C_ErrorModuleColor;
				item.ToolTipText = entry.ErrorDescription;
			}
		}

		private string MasterPort(Model.Master task)
		{
			// Placeholder containers have no port of their own, so the Port column is left blank.
			if (task is Model.PlaceHolderContainer)
			{
				return string.Empty;
			}
			
			return task.CommPort;
		}

		/// <summary>
		/// Placeholders show their one-based position, so Index 0 shows as "1". Types other than
		/// comms modules and placeholders get an empty address.
		/// </summary>
		private string ModuleAddress(IOModule module)
		{
			if (module is CommsIOModule)
			{
				CommsIOModule commsModule = module as CommsIOModule;
				int address = commsModule.Address;
				return address.ToString();
			}
			else if (module is Model.PlaceHolder)
			{
				return (module.Index + 1).ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Only Slave and Server tasks have an address; any other task type gives an empty string.
		/// </summary>
		private string ModuleAddress(Model.Task slave)
		{
			if (slave is Model.Slave)
			{
				Model.Slave modbusSlave = slave as Model.Slave;
				int address = modbusSlave.Address;
				return address.ToString();
			}
			else if (slave is Model.Server)
			{
				Model.Server server = slave as Model.Server;
				return server.Address.ToString();
			}

			return string.Empty;
		}

		/// <summary>
		/// Only ModbusMaster and IPBMaster have an address; any other master type gives an empty
		/// string.
		/// </summary>
		private string ModuleAddress(Model.Master master)
		{
			if (master is Model.ModbusMaster)
			{
				Model.ModbusMaster modbusMaster = master as Model.ModbusMaster;
				int address = modbusMaster.Address;
				return address.ToString();
			}
			else if (master is Model.IPBMaster)
			{
				Model.IPBMaster ipbMaster = master as Model.IPBMaster;
				return ipbMaster.Address.ToString();
			}

			return string.Empty;
		}

		private string GetCommPortSettings(Model.Task task)
		{
			// The exact, case-sensitive port values "none" and "ethernet" have no serial settings
			// to show.
			if (task.CommPort == "none")
			{
				return string.Empty;
			}

			if (task.CommPort == "ethernet")
			{
				return string.Empty;
			}

			ComPortSettings settings = task.CommPortSettings;
			if (settings == null)
			{
				return string.Empty;
			}
			
			// For example, BaudRate 9600, DataBits 8, Parity "N" and StopBits 1 give "9600, 8, N,
			// 1".
			List<string> portSettings = new List<string>();
			portSettings.Add(settings.BaudRate.ToString());
			portSettings.Add(settings.DataBits.ToString());
			portSettings.Add(settings.Parity);
			portSettings.Add(settings.StopBits.ToString());

			string retVal = string.Join(", ", portSettings.ToArray());
			return retVal;
		}

		private string ModuleAdditionalInformation(IOModule ioModule)
		{
			if (ioModule is Model.ModbusModule)
			{
				List<string> additionalInformation = new List<string>();
				Model.ModbusModule module = ioModule as Model.ModbusModule;
				foreach (Workbench.Q04plus.Model.Modbus.Action entry in module.Actions)
				{
					// The doubled braces print literal braces, and D5 zero-pads to five digits, so
					// a range from 1 to 10 becomes "{ 00001 - 00010 }". The ranges are joined with
					// ", ".
					var info = string.Format("{{ {0:D5} - {1:D5} }}", entry.GetEntityNumberStart(), entry.GetEntityNumberEnd());
					additionalInformation.Add(info);
				}

				return string.Join(", ", additionalInformation.ToArray());
			}
			else if (ioModule is Model.PlaceHolder)
			{
				// Placeholders list their four IO counts instead of entity ranges.
				return string.Format("DI: {0}, DO: {1}, AI: {2}, AO: {3}", 
					ioModule.DI, 
					ioModule.DO, 
					ioModule.AI, 
					ioModule.AO);
			}

			return string.Empty;
		}

		private Q04plus m_parent;

		private List<ValidationError> m_errors = new List<ValidationError>();
		private List<Model.Task> m_slaves;
		private List<Model.Master> m_masters;

		private List<IOModule> m_ioModules;
		private Rtu m_rtu;

		/// <summary>
		/// Drag state. The rectangle surrounds the mouse-down point, and Rectangle.Empty means no
		/// drag is pending. The two indices are the pressed row and the target row.
		/// </summary>
		private Rectangle m_dragBoxFromMouseDown;
		private int m_rowIndexFromMouseDown;
		private int m_rowIndexOfItemUnderMouseToDrop;

		// Item drag and drop
		void IOModulesList_MouseMove(object sender, MouseEventArgs e)
		{
			// Only a left-button move can start a drag.
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				// If the mouse moves outside the rectangle, start the drag.
				if (m_dragBoxFromMouseDown != Rectangle.Empty &&
					!m_dragBoxFromMouseDown.Contains(e.X, e.Y))
				{

					// Proceed with the drag and drop, passing in the list item.
					IOModulesListView.DoDragDrop(IOModulesListView.Items[m_rowIndexFromMouseDown], DragDropEffects.Move);
				}
			}
		}

		void IOModulesList_MouseDown(object sender, MouseEventArgs e)
		{
			ListViewItem item = IOModulesListView.HitTest(e.X, e.Y).Item;
			if (item == null)
			{
				// Reset the rectangle if the mouse is not over an item in the ListView.
				m_dragBoxFromMouseDown = Rectangle.Empty;
				return;
			}
			// Get the index of the item the mouse is below.
			m_rowIndexFromMouseDown = item.Index;

			if (m_rowIndexFromMouseDown != -1)
			{
				// Remember the point where the mouse down occurred.
				// The DragSize indicates the size that the mouse can move
				// before a drag event should be started.                
				Size dragSize = SystemInformation.DragSize;

				// Create a rectangle using the DragSize, with the mouse position being
				// at the center of the rectangle.
				m_dragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
			}
			else
			{
				// Reset the rectangle if the mouse is not over an item in the ListView.
				m_dragBoxFromMouseDown = Rectangle.Empty;
			}
		}

		/// <summary>
		/// Any dragged data over the module view is accepted as a move. DragDrop relies on this
		/// when it checks for Move.
		/// </summary>
		void IOModulesList_DragOver(object sender, DragEventArgs e)
		{
			// We need to say that it is okay to drop the item
			// on the current location. These are properties of
			// the DragEventArgs parameter e.
			e.Effect = DragDropEffects.Move;
		}

		void IOModulesList_DragDrop(object sender, DragEventArgs e)
		{
            // Drop coordinates arrive in screen space and must be converted before the hit test.
            Point cp = IOModulesListView.PointToClient(new Point(e.X, e.Y));
            ListViewItem item = IOModulesListView.HitTest(cp.X, cp.Y).Item;
			if (item != null)
			{
				m_rowIndexOfItemUnderMouseToDrop = item.Index;
			}
			else
			{
				// A drop below the last row targets Count-1. After the removal the list is one
				// shorter, so the insert appends: with 4 rows, dragging row 1 to empty space gives
				// target 3, which becomes the end of the 3 remaining rows.
				m_rowIndexOfItemUnderMouseToDrop = IOModulesListView.Items.Count - 1;
			}
            
            if (e.Effect == DragDropEffects.Move)
            {            
				// The target index is taken before the removal, so a downward drag lands just
				// after the hovered row. With rows A B C D, dropping A on C (index 2) removes A to
				// give B C D, then inserts at 2 to give B C A D.
				item = IOModulesListView.Items[m_rowIndexFromMouseDown];
                IOModulesListView.Items.RemoveAt(m_rowIndexFromMouseDown);
                IOModulesListView.Items.Insert(m_rowIndexOfItemUnderMouseToDrop, item);
                UpdateIOModulesOrder(m_rowIndexFromMouseDown, m_rowIndexOfItemUnderMouseToDrop);
			}
		}

		/// <summary>
		/// Repeats the view's remove-and-insert on m_ioModules so that row indices keep matching
		/// the list. It then renumbers Order from 0 in list order and notifies subscribers with the
		/// reordered list.
		/// </summary>
		private void UpdateIOModulesOrder(int initialIdx, int finalIdx)
		{
			IOModule module = m_ioModules[initialIdx];
			m_ioModules.RemoveAt(initialIdx);
			m_ioModules.Insert(finalIdx, module);
			int order = 0;
			foreach (IOModule m in m_ioModules)
			{
				m.Order = order++;
			}

			if (m_ioModuleListSorted != null)
			{
				m_ioModuleListSorted(m_ioModules);
			}
		}

		/// <summary>
		/// The selected row index is used directly on m_slaves, which holds because rows are built
		/// from that list in order. Any exception from the lookup or navigation is swallowed.
		/// </summary>
		private void SlavesListView_DoubleClick(object sender, EventArgs e)
		{
			if (SlavesListView.SelectedItems.Count == 0)
			{
				return;
			}

			try
			{
				int index = SlavesListView.SelectedIndices[0];
				Model.Task slave = m_slaves[index];
				m_parent.GoToPage(slave.Name);
			}
			catch (Exception )
			{
				// Nothing... index out of bounds, probably.
			}
		}

		/// <summary>
		/// Same row-to-list mapping, using m_masters.
		/// </summary>
		private void MastersListView_DoubleClick(object sender, EventArgs e)
		{
			if (MastersListView.SelectedItems.Count == 0)
			{
				return;
			}

			try
			{
				int index = MastersListView.SelectedIndices[0];
				Model.Master master = m_masters[index];
				m_parent.GoToPage(master.Name);
			}
			catch (Exception )
			{
				// Nothing... index out of bounds, probably.
			}
		}

		/// <summary>
		/// Same row-to-list mapping, using m_ioModules. A drag reorder keeps this valid because it
		/// changes the list and the view alike.
		/// </summary>
		private void IOModulesListView_DoubleClick(object sender, EventArgs e)
		{
			if (IOModulesListView.SelectedItems.Count == 0)
			{
				return;
			}

			try
			{
				int index = IOModulesListView.SelectedIndices[0];
				var module = m_ioModules[index];
				m_parent.GoToModulePage(module);
			}
			catch (Exception )
			{
				// Nothing... index out of bounds, probably.
				// Could be because we are clicking on the right side of the IO list
			}
		}

		/// <summary>
		/// Dispose components
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes designer-created components only when called from Dispose rather than a
			// finalizer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Forms Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.ListViewGroup listViewGroup11 = new System.Windows.Forms.ListViewGroup("Masters", System.Windows.Forms.HorizontalAlignment.Left);
			System.Windows.Forms.ListViewGroup listViewGroup12 = new System.Windows.Forms.ListViewGroup("Slaves", System.Windows.Forms.HorizontalAlignment.Left);
			System.Windows.Forms.ListViewGroup listViewGroup9 = new System.Windows.Forms.ListViewGroup("Masters", System.Windows.Forms.HorizontalAlignment.Left);
			System.Windows.Forms.ListViewGroup listViewGroup10 = new System.Windows.Forms.ListViewGroup("Slaves", System.Windows.Forms.HorizontalAlignment.Left);
			System.Windows.Forms.ListViewItem listViewItem21 = new System.Windows.Forms.ListViewItem(new string[] {
            "QCOMS Slave",
            "Enabled",
            "RS232A",
            "12"}, -1);
			System.Windows.Forms.ListViewItem listViewItem22 = new System.Windows.Forms.ListViewItem("QCOMS Master");
			System.Windows.Forms.ListViewGroup listViewGroup13 = new System.Windows.Forms.ListViewGroup("Masters", System.Windows.Forms.HorizontalAlignment.Left);
			System.Windows.Forms.ListViewGroup listViewGroup14 = new System.Windows.Forms.ListViewGroup("Slaves", System.Windows.Forms.HorizontalAlignment.Left);
			this.label3 = new System.Windows.Forms.Label();
			this.SlavesListView = new VellaZa.Controls.ListViewFlatHeaders();
			this.SMCH_Name = new System.Windows.Forms.ColumnHeader();
			this.SMCH_Comms = new System.Windows.Forms.ColumnHeader();
			this.SMCH_AdditionalInfo = new System.Windows.Forms.ColumnHeader();
			this.IOModulesListView = new VellaZa.Controls.ListViewFlatHeaders();
			this.MMCH_Name = new System.Windows.Forms.ColumnHeader();
			this.MMCH_Type = new System.Windows.Forms.ColumnHeader();
			this.MMCH_Port = new System.Windows.Forms.ColumnHeader();
			this.MMCH_Address = new System.Windows.Forms.ColumnHeader();
			this.MMCH_AdditionalInfo = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.MastersListView = new VellaZa.Controls.ListViewFlatHeaders();
			this.MCH_Name = new System.Windows.Forms.ColumnHeader();
			this.MCH_Port = new System.Windows.Forms.ColumnHeader();
			this.MCH_AdditionalInfo = new System.Windows.Forms.ColumnHeader();
			this.IOModulesLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(8, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(82, 16);
			this.label3.TabIndex = 37;
			this.label3.Text = "Slave Tasks";
			// 
			// SlavesListView
			// 
			this.SlavesListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.SlavesListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.SlavesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.SMCH_Name,
            this.SMCH_Comms,
            this.SMCH_AdditionalInfo});
			this.SlavesListView.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SlavesListView.FullRowSelect = true;
			this.SlavesListView.GridLines = true;
			listViewGroup11.Header = "Masters";
			listViewGroup11.Name = "MastersListViewGroupHeader";
			listViewGroup12.Header = "Slaves";
			listViewGroup12.Name = "SlavesListViewGroupHeader";
			this.SlavesListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup11,
            listViewGroup12});
			this.SlavesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.SlavesListView.Location = new System.Drawing.Point(0, 33);
			this.SlavesListView.Name = "SlavesListView";
			this.SlavesListView.ShowGroups = false;
			this.SlavesListView.ShowItemToolTips = true;
			this.SlavesListView.Size = new System.Drawing.Size(533, 123);
			this.SlavesListView.TabIndex = 45;
			this.SlavesListView.UseCompatibleStateImageBehavior = false;
			this.SlavesListView.View = System.Windows.Forms.View.Details;
			this.SlavesListView.DoubleClick += new System.EventHandler(this.SlavesListView_DoubleClick);
			// 
			// SMCH_Name
			// 
			this.SMCH_Name.Text = "Name";
			this.SMCH_Name.Width = 84;
			// 
			// SMCH_Comms
			// 
			this.SMCH_Comms.Text = "Comms";
			// 
			// SMCH_AdditionalInfo
			// 
			this.SMCH_AdditionalInfo.Text = "Additional Info";
			this.SMCH_AdditionalInfo.Width = 210;
			// 
			// IOModulesListView
			// 
			this.IOModulesListView.AllowDrop = true;
			this.IOModulesListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.IOModulesListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.IOModulesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.MMCH_Name,
            this.MMCH_Type,
            this.MMCH_Port,
            this.MMCH_Address,
            this.MMCH_AdditionalInfo});
			this.IOModulesListView.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.IOModulesListView.FullRowSelect = true;
			this.IOModulesListView.GridLines = true;
			listViewGroup9.Header = "Masters";
			listViewGroup9.Name = "MastersListViewGroupHeader";
			listViewGroup10.Header = "Slaves";
			listViewGroup10.Name = "SlavesListViewGroupHeader";
			this.IOModulesListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup9,
            listViewGroup10});
			this.IOModulesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			listViewItem21.StateImageIndex = 0;
			listViewItem22.StateImageIndex = 0;
			this.IOModulesListView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem21,
            listViewItem22});
			this.IOModulesListView.Location = new System.Drawing.Point(0, 358);
			this.IOModulesListView.Name = "IOModulesListView";
			this.IOModulesListView.ShowGroups = false;
			this.IOModulesListView.ShowItemToolTips = true;
			this.IOModulesListView.Size = new System.Drawing.Size(533, 194);
			this.IOModulesListView.TabIndex = 46;
			this.IOModulesListView.UseCompatibleStateImageBehavior = false;
			this.IOModulesListView.View = System.Windows.Forms.View.Details;
			this.IOModulesListView.DoubleClick += new System.EventHandler(this.IOModulesListView_DoubleClick);
			// 
			// MMCH_Name
			// 
			this.MMCH_Name.Text = "Name";
			this.MMCH_Name.Width = 84;
			// 
			// MMCH_Type
			// 
			this.MMCH_Type.Text = "Type";
			this.MMCH_Type.Width = 51;
			// 
			// MMCH_Port
			// 
			this.MMCH_Port.Text = "Port";
			this.MMCH_Port.Width = 67;
			// 
			// MMCH_Address
			// 
			this.MMCH_Address.Text = "Address";
			this.MMCH_Address.Width = 253;
			// 
			// MMCH_AdditionalInfo
			// 
			this.MMCH_AdditionalInfo.Text = "Additional Information";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 164);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 16);
			this.label1.TabIndex = 47;
			this.label1.Text = "Master Tasks";
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label5.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label5.Location = new System.Drawing.Point(14, 516);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(504, 23);
			this.label5.TabIndex = 44;
			this.label5.Text = "Click on the Module line for additional information or to edit its settings.";
			// 
			// MastersListView
			// 
			this.MastersListView.AllowDrop = true;
			this.MastersListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.MastersListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MastersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.MCH_Name,
            this.MCH_Port,
            this.MCH_AdditionalInfo});
			this.MastersListView.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MastersListView.FullRowSelect = true;
			this.MastersListView.GridLines = true;
			listViewGroup13.Header = "Masters";
			listViewGroup13.Name = "MastersListViewGroupHeader";
			listViewGroup14.Header = "Slaves";
			listViewGroup14.Name = "SlavesListViewGroupHeader";
			this.MastersListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup13,
            listViewGroup14});
			this.MastersListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.MastersListView.Location = new System.Drawing.Point(0, 189);
			this.MastersListView.Name = "MastersListView";
			this.MastersListView.ShowGroups = false;
			this.MastersListView.ShowItemToolTips = true;
			this.MastersListView.Size = new System.Drawing.Size(533, 138);
			this.MastersListView.TabIndex = 48;
			this.MastersListView.UseCompatibleStateImageBehavior = false;
			this.MastersListView.View = System.Windows.Forms.View.Details;
			this.MastersListView.DoubleClick += new System.EventHandler(this.MastersListView_DoubleClick);
			// 
			// MCH_Name
			// 
			this.MCH_Name.Text = "Name";
			this.MCH_Name.Width = 84;
			// 
			// MCH_Port
			// 
			this.MCH_Port.Text = "Port";
			this.MCH_Port.Width = 67;
			// 
			// MCH_AdditionalInfo
			// 
			this.MCH_AdditionalInfo.Text = "Additional Info";
			this.MCH_AdditionalInfo.Width = 253;
			// 
			// IOModulesLabel
			// 
			this.IOModulesLabel.AutoSize = true;
			this.IOModulesLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.IOModulesLabel.Location = new System.Drawing.Point(8, 335);
			this.IOModulesLabel.Name = "IOModulesLabel";
			this.IOModulesLabel.Size = new System.Drawing.Size(131, 16);
			this.IOModulesLabel.TabIndex = 49;
			this.IOModulesLabel.Text = "Module IO ordering";
			// 
			// CommsOverview
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.IOModulesLabel);
			this.Controls.Add(this.MastersListView);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.IOModulesListView);
			this.Controls.Add(this.SlavesListView);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label3);
			this.Name = "CommsOverview";
			this.Size = new System.Drawing.Size(533, 552);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
