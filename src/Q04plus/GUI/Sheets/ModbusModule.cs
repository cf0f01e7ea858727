/*
 * Edits a modbus module in the property grid. On selection, a fresh ViewModel.ModbusModule is
 * bound to the model, and an "Actions" category is built with one row per action plus its Command,
 * Start and Quantity fields. The category's expand state is saved on deselection and restored on
 * the next selection. Edits refresh the "used of allocated" summary strings per I/O type and raise
 * a warning box when points claimed by actions exceed the module's DI, DO, AI or AO counts.
 * Actions are added with a button and deleted from a right-click menu, and both paths keep the
 * model's Actions list, the grid rows and the summary in step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using Workbench.Q04plus.GUI.Sheets.ViewModel ;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema ;
using SmartPropertyGrid = VisualHint.SmartPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets
{
	/// <summary>
	/// This user control allows editing a modbus module and its actions.
	/// It warns the user when the points defined by the actions exceed
	/// the points allocated to the module.
	/// </summary>
	public partial class ModbusModule : ModuleBase
	{
        #region Managed property declarations

		/// <summary>
		/// Id of the property containing the text indicating how many modbus action points are
		/// used against the availability, in the module.
		/// </summary>
		public const int ModbusActionsPointCountSummaryId = 100;

		/// <summary>
		/// Id of the property containing modbus actions (aka buttons).
		/// </summary>
		public const int ModbusActionsPropertyId = 200;

		/// <summary>
		/// Sheet key passed to ee.GetPropertyHelpText together with each property name to look up
		/// this sheet's help texts.
		/// </summary>
		private const string CSheetName = "ModbusModule";

        #endregion

        /// <summary>
        /// Reads the model from the current view model; callers below test the result for null
        /// before using it.
        /// </summary>
        private Model.ModbusModule GetData()
        {
            return ef.GetModel<Model.ModbusModule>();
        }

        /// <summary>
        /// Order matters: PrepareDataAndProperties replaces ef and the grid's object first, then
        /// AddCustomProperties builds the Actions category, which must exist before its saved state
        /// can be reapplied.
        /// </summary>
        public override void SheetSelected( object data)
        {
            Model.ModbusModule mbModule = PrepareDataAndProperties(data);
            AddCustomProperties(mbModule);

            // The saved state is null until SheetDeselected has run once.
            if(m_actionsExpansionState != null)
            {
                SmartPropertyGrid.PropertyEnumerator propEnum = pgSettings.FindProperty(ModbusActionsPropertyId);
                pgSettings.RestorePropertiesStates(propEnum, m_actionsExpansionState);
            }

            // Comment the point count
            SmartPropertyGrid.PropertyEnumerator propEnum2 = pgSettings.FindProperty(1001);
            // The RightBound test skips the comment when no property has id 1001; otherwise the
            // comment goes on the property just before it.
            if(propEnum2 != propEnum2.RightBound)
			{
                propEnum2.MovePrev();
                propEnum2.Property.Comment = "Point count provisioning for future expansion." ;
			}

            base.SheetSelected(data);
		}

		/// <summary>
		/// Captures every state flag of the Actions subtree so the next SheetSelected, which
		/// rebuilds that subtree, can reapply it.
		/// </summary>
		public override void SheetDeselected()
		{
            SmartPropertyGrid.PropertyEnumerator propEnum = pgSettings.FindProperty(ModbusActionsPropertyId);

            m_actionsExpansionState = pgSettings.SavePropertiesStates(propEnum, 
                SmartPropertyGrid.PropertyGrid.PropertyStateFlags.All );
		}

		protected override bool SetHelpComments()
		{
            SetPropertyHelp("Name", ee.GetPropertyHelpText(CSheetName, "Name"));
            // Looked up as "Device Address" to match the display name given to Address in
            // PrepareDataAndProperties.
            SetPropertyHelp("Address", ee.GetPropertyHelpText(CSheetName, "Device Address"));
            return true ;
		}

		protected override void SetValidators()
		{
			// Bounds the property with id 2 by the schema's "modbus slave"/"address" range. Min
			// and Max are cast through double to int, so a bound of 247.9 would become 247; the
			// two-argument validator uses multiple 1.
			SmartPropertyGrid.PropertyEnumerator addresspropEnum = pgSettings.FindProperty(2) ;
			if(addresspropEnum != pgSettings.RightBound)
			{
				SmartPropertyGrid.Property prop = addresspropEnum.Property ;
				string name = prop.Name ;
                RangeOption range = m_schema.GetDiscreteRangeProperty(new string[]{"modbus slave", "address"}) ;
				prop.Value.Validator = new WorkshopPropertyGrid.PropertyValidatorRange(
					(int)(double)range.Min, (int)(double)range.Max) ;
			}
			base.SetValidators() ;
		}

		/// <summary>
		/// Replaces the plain range check with PropertyValidatorPointCount. That validator first
		/// rejects a count below the points that actions of ioType already use, then applies min,
		/// max and multiple.
		/// </summary>
		protected override void AddPointCountValidator(
			int propId, string ioType, int min, int max, int multiple)
		{
			Model.ModbusModule mbModule = ef.GetModel<Model.ModbusModule>();

			SmartPropertyGrid.PropertyEnumerator propEnum = pgSettings.FindProperty(propId) ;
			if(propEnum != propEnum.RightBound)
			{
				propEnum.Property.Value.Validator = new PropertyValidatorPointCount(GetData(), ioType, min, max, multiple);
			}
		}

        #region Data access

		/// <summary>
		/// Each call creates a new view model, so nothing from a previously shown module is carried
		/// over.
		/// </summary>
		protected virtual Model.ModbusModule PrepareDataAndProperties( object data)
        {
            Model.ModbusModule mbModule = data as Model.ModbusModule;
            this.ef = new GUI.Sheets.ViewModel.ModbusModule();
            ef.Model = mbModule;
            this.pgSettings.SelectedObject = this.ef;

            // Renames the first property displayed as "Address" to "Device Address" and stops
            // there.
            SmartPropertyGrid.PropertyEnumerator propEnum = pgSettings.FirstProperty;
            while(propEnum != pgSettings.LastProperty)
			{
                if(propEnum.Property.DisplayName == "Address")
                {
                    propEnum.Property.DisplayName = "Device Address";
                    break;
                }
                propEnum.MoveNext();
			}

			// Null when data was not a Model.ModbusModule.
			return mbModule;
		}

		/// <summary>
		/// Runs the whole-module point check at selection time, so an overrun warning can appear as
		/// soon as the sheet opens.
		/// </summary>
		protected void AddCustomProperties(Model.ModbusModule mbModule)
		{
            AddModbusActions(mbModule);

			// Analyse the module's actions to determine the points to declare.
			mbModule.UpdateIO() ;

            CheckActionsPointCount(mbModule);
		}

		/// <summary>
		/// The category is cleared before refilling, so repeated selections do not stack duplicate
		/// action rows.
		/// </summary>
		private void AddModbusActions(Model.ModbusModule mbModule)
		{
			SmartPropertyGrid.PropertyEnumerator actionsEnum = pgSettings.AppendRootCategory(
                ModbusActionsPropertyId, "Actions");

			pgSettings.ClearUnderProperty(actionsEnum);

			// Each AppendAction takes the next id and returns the one after its last field. The
			// first action gets row 201 and fields 202 to 204 and returns 205, so the second
			// starts at 206.
			int freeId = ModbusActionsPropertyId ;
			foreach(Model.Modbus.Action action in mbModule.Actions)
			{
                freeId = AppendAction(freeId + 1, actionsEnum, action, false);
			}

			UpdateActionPointCountSummary(mbModule);
		}


        /// <summary>
        /// The double braces in the format give literal braces, and D5 pads the start to five
        /// digits. Command label "Read", start 40 and quantity 8 give "{ Read, 00040, 8 }".
        /// </summary>
        private string GetActionLabel(Model.Modbus.Action action)
		{
			Model.Settings.Options modbusCommandsOptions = 
                ef.Model.Settings.GetOptions("modbus commands");
            Model.Settings.Options.Entry entry = 
                modbusCommandsOptions.GetOption(action.Command);
			string fn = entry.Label ;
			return string.Format("{{ {0}, {1:D5}, {2} }}", 
                fn, action.GetEntityNumberStart(), action.Quantity);
		}

        /// <summary>
        /// Supplies the action row's value text, which is empty, so the row shows only its label.
        /// </summary>
        private string GetActionDescription(Model.Modbus.Action action)
		{
			return "" ;
		}

		/// <summary>
		/// Uses four consecutive ids (row, Command, Start, Quantity) and returns the id after
		/// Quantity. The row's Tag holds the action, so PropertyChanged and the context menu can
		/// reach it from the row or from any field's parent.
		/// </summary>
		private int AppendAction(int id
			, SmartPropertyGrid.PropertyEnumerator categoryEnum
			, Model.Modbus.Action action
			, bool expanded)
		{
            // Stored on the action so the delete confirmation quotes the same label the row shows.
            action.Description = GetActionLabel(action);
			string description = GetActionDescription(action);
			SmartPropertyGrid.PropertyEnumerator actionEnum = 
				pgSettings.AppendManagedProperty(categoryEnum, 
					id++, action.Description, typeof(string), description, 
                    ee.GetPropertyHelpText(CSheetName, "Modbusaction"));
			actionEnum.Property.Tag = action ;
			actionEnum.Property.Feel = pgSettings.GetRegisteredFeel("none");

			SmartPropertyGrid.PropertyEnumerator fieldEnum = null ;

			// List the fields.
            fieldEnum = pgSettings.AppendProperty(actionEnum, 
                id++, "Command", 
                action, "Command",
                ee.GetPropertyHelpText(CSheetName, "Command"));
			fieldEnum.Property.Feel = pgSettings.GetRegisteredFeel("list");

			fieldEnum = pgSettings.AppendProperty(actionEnum, 
                id++, "Start", 
                action, "Start",
                ee.GetPropertyHelpText(CSheetName, "Start"));
			// Start is accepted from 1 to 65536 in steps of 1.
			fieldEnum.Property.Value.Validator = 
				new WorkshopPropertyGrid.PropertyValidatorRange(
                1, 65536, 1);

			fieldEnum = pgSettings.AppendProperty(actionEnum, 
                id++, "Quantity", 
                action, "Quantity",
                ee.GetPropertyHelpText(CSheetName, "Quantity"));
			fieldEnum.Property.Value.Validator = 
                new ViewModel.Validator.ModbusActionQuantity (action);

			// Rows rebuilt on selection stay collapsed; a row added with the button is passed true
			// and opens expanded.
			pgSettings.ExpandProperty(actionEnum, expanded);

			return id ;
		}

		private void UpdateActionPropertyDisplayName(
			SmartPropertyGrid.PropertyEnumerator rangeProperty, Model.Modbus.Action range)
		{
            // Recomputes the label after an edit, so changing Quantity from 8 to 10 turns "{ Read,
            // 00040, 8 }" into "{ Read, 00040, 10 }".
            range.Description = GetActionLabel(range) ;
			string summaryString = GetActionDescription(range);
			rangeProperty.Property.DisplayName = range.Description;
			rangeProperty.Property.Value.SetValue(summaryString);
		}

		protected void DisplayedValuesNeeded(object sender, SmartPropertyGrid.DisplayedValuesNeededEventArgs e)
		{
			// Matched by display name, so every action's Command field gets the "modbus commands"
			// list; other properties get no list from this handler.
			if(e.PropertyEnum.Property.DisplayName == "Command")
			{
                e.DisplayedValuePairs = this.GetOptions("modbus commands") ;
            }
		}

		/// <summary>
		/// Update model property if a property value have changed in the property grid. 
		/// </summary>
		/// <param name="sender">
		/// Object which sent the event, typically the property grid.
		/// </param>
		/// <param name="e">
		/// Property Grid event argument, containing information about the property
		/// which value has changed.
		/// </param>
		protected override void PropertyChanged(object sender, SmartPropertyGrid.PropertyChangedEventArgs e)
		{
            // Check if the count of points has been modified, resulting in the point count summary
            // changing being updated accordingly.
			if(e.PropertyEnum.Property.Id == 1001 ||
				e.PropertyEnum.Property.Id == 1002 ||
				e.PropertyEnum.Property.Id == 1003 ||
				e.PropertyEnum.Property.Id == 1004)
			{
                // For ids 1001 to 1004 only the summary strings are rebuilt; a value below what
                // actions already use is rejected earlier by PropertyValidatorPointCount.
                Model.ModbusModule mbModule = GetData() ;
				if(mbModule != null)
				{
                    UpdateActionPointCountSummary(mbModule);
                }
			}
			else if(e.PropertyEnum.Parent != null)
			{
                // Check if there are actions defined outside of the modbus 
                // point count relative to the I/O type of the action
				Model.Modbus.Action action = e.PropertyEnum.Parent.Property.Tag as Model.Modbus.Action ;
				// A parent row whose Tag is an action means an action field was edited. The row is
				// relabelled, the summary recomputed, and only that action's I/O type is checked.
				if(action != null)
				{
                    UpdateActionPropertyDisplayName(e.PropertyEnum.Parent, action);
					Model.ModbusModule mbModule = GetData() ;
					if(mbModule != null)
					{
                        UpdateActionPointCountSummary(mbModule);
                        CheckActionsPointCount(mbModule, action);
                    }
                }
			}

			// The base handler runs after the local updates.
			base.PropertyChanged(sender, e);
		}

		/// <summary>
		/// Update the count of modbus action points.
		/// </summary>
        /// <param name="mbModule">The modbus module to use to access the pre-allocated points count</param>
		private void UpdateActionPointCountSummary(Model.ModbusModule mbModule)
		{
			// Sums Quantity per IOType; types other than DI, DO, AI and AO are not counted. Two DI
			// actions of 8 and 4 on a module with DI 16 give "12 of 16".
			int diCount = 0 ;
			int doCount = 0 ;
			int aiCount = 0 ;
			int aoCount = 0 ;
            foreach(Model.Modbus.Action action in mbModule.Actions)
			{
				switch(action.IOType)
				{
				case "DI":
					diCount += action.Quantity ;
					break ;
				case "DO":
					doCount += action.Quantity ;
					break ;
				case "AI":
					aiCount += action.Quantity ;
					break ;
				case "AO":
					aoCount += action.Quantity ;
					break ;
				}
			}

			// Assumes ef is the ViewModel.ModbusModule created in the constructor or in
			// PrepareDataAndProperties.
			ViewModel.ModbusModule vm = this.ef as ViewModel.ModbusModule ;
			vm.m_SummaryDIs = string.Format("{0} of {1}", diCount, mbModule.DI);
			vm.m_SummaryDOs = string.Format("{0} of {1}", doCount, mbModule.DO);
			vm.m_SummaryAIs = string.Format("{0} of {1}", aiCount, mbModule.AI);
			vm.m_SummaryAOs = string.Format("{0} of {1}", aoCount, mbModule.AO);
		}


		/// <summary>
		/// Check if the actions exceed the module's points count.
		/// </summary>
		private void CheckActionsPointCount(Model.ModbusModule mbModule)
		{
			// Collects every over-allocated I/O type into one list, so a single box reports them
			// all. CountIO("AI") of 10 against AI 8 adds one entry with 10 and 8.
			if(mbModule == null)
				return ;

			List<ActionInfo> warningList = new List<ActionInfo>() ;

			int count = mbModule.CountIO("DI") ;
			if(count > mbModule.DI)
				warningList.Add(
                    new ActionInfo()
					{
						IODescription = "Digital Inputs", 
						ModulePointCount = mbModule.DI, 
						ActionPointCount=count
					}
				) ;

			count = mbModule.CountIO("DO") ;
			if(count > mbModule.DO)
				warningList.Add(
                    new ActionInfo()
					{
						IODescription = "Digital Outputs", 
						ModulePointCount = mbModule.DO, 
						ActionPointCount=count
					}
				) ;

			count = mbModule.CountIO("AI") ;
			if(count > mbModule.AI)
				warningList.Add(
                    new ActionInfo()
					{
						IODescription = "Analogue Inputs", 
						ModulePointCount = mbModule.AI, 
						ActionPointCount=count
					}
				) ;

			count = mbModule.CountIO("AO") ;
			if(count > mbModule.AO)
				warningList.Add(
                    new ActionInfo()
					{
						IODescription = "Analogue Outputs", 
						ModulePointCount = mbModule.AO, 
						ActionPointCount=count
					}
				) ;

			if(warningList.Count > 0)
			{
				WarnTheUser(warningList) ;
			}
		}


		/// <summary>
		/// Checks only the edited action's I/O type. For an IOType outside the four cases,
		/// allowedCount stays 0 and the description empty, so any positive count of that type
		/// warns.
		/// </summary>
		private void CheckActionsPointCount(Model.ModbusModule mbModule, Model.Modbus.Action mbAction)
		{
			int allowedCount = 0 ;
			string ioDescription = "";
			switch(mbAction.IOType)
			{
			case "DI":
				allowedCount = mbModule.DI;
				ioDescription = "Digital Inputs";
				break ;
			case "DO":
				allowedCount = mbModule.DO;
				ioDescription = "Digital Outputs";
				break ;
			case "AI":
				allowedCount = mbModule.AI;
				ioDescription = "Analogue Inputs";
				break ;
			case "AO":
				allowedCount = mbModule.AO;
				ioDescription = "Analogue Outputs";
				break ;
			}

			int count = mbModule.CountIO(mbAction.IOType);
			if(count > allowedCount)
			{
				WarnTheUser(new List<ActionInfo>(){
						new ActionInfo(){IODescription=ioDescription, ActionPointCount=count, ModulePointCount=allowedCount}}) ;
			}
		}


		/// <summary>
		/// Display a MessageBox warning the user that the count of 
		/// points defined by modbus actions exceed the count of [pre-]allocated points.
		/// </summary>
		private bool WarnTheUser(List<ActionInfo> warningList)
		{
			// Builds one paragraph per entry, separated by a blank line, and shows them in a
			// single modal box; callers ignore the returned flag.
			string warning = "" ;
			foreach(ActionInfo ai in warningList)
			{
				warning += string.Format(
					"{2}: the number of points allocated through modbus action definiton ({0}) has exceeded the number of pre-allocated points ({1}).\nThe exceeding points won't be seen by any master unless you extend the point count."
					, ai.ActionPointCount, ai.ModulePointCount, ai.IODescription) ;
				warning += "\n\n" ;
			}

			DialogResult res = MessageBox.Show(warning, "Warning", 
				MessageBoxButtons.OK, MessageBoxIcon.Warning) ;

			return res == DialogResult.OK ;
		}

		private void AddActionButton_Click(object sender, System.EventArgs e) 
		{
			Model.ModbusModule mbModule = GetData();
			if(mbModule == null)
				return ;

            // The action is created from the module's own Settings and Schema and added to the
            // model before its row is appended, so the summary built in AppendAction already
            // includes it.
            Model.Modbus.Action action = new Model.Modbus.Action(
                mbModule.Settings, mbModule.Schema);
			mbModule.Actions.Add(action);

            AppendAction(action);

			// A new action with zero quantity claims no points, so UpdateIO and the overrun check
			// are skipped for it.
			if(action.Quantity > 0)
			{
				mbModule.UpdateIO();
				CheckActionsPointCount(mbModule);
			}
		}

		private void AppendAction(Model.Modbus.Action action)
		{
			// Get the category enumerator
			SmartPropertyGrid.PropertyEnumerator actionsPropEnum = 
                pgSettings.FindProperty(ModbusActionsPropertyId);
			SmartPropertyGrid.PropertyDeepEnumerator deepEnum = 
                actionsPropEnum.GetDeepEnumerator() as SmartPropertyGrid.PropertyDeepEnumerator;

            // Ids follow the highest existing action row; each row uses four ids.
            int freeId = ModbusActionsPropertyId ;
            // Only direct children of the category, the action rows, raise freeId; their field
            // rows have an action row as parent. If the last row is 206, freeId becomes 210 and
            // the new row gets 211. With no actions the new row gets 201, as in AddModbusActions.
            for(deepEnum.MoveNext(); deepEnum != deepEnum.RightBound; deepEnum.MoveNext())
            {
                if(deepEnum.Parent.Property != null && deepEnum.Parent.Property.Id == ModbusActionsPropertyId)
                    freeId = Math.Max(freeId, deepEnum.Property.Id + 4);
            }

            AppendAction(freeId + 1, actionsPropEnum, action, true);

			Model.ModbusModule mbModule = ef.Model as Model.ModbusModule;
			UpdateActionPointCountSummary(mbModule);
		}

		/// <summary>
		/// The menu's only item is "Delete Action", so any click here is a delete request. Tag
		/// holds the action row stored by pgSettings_MouseClick, and each guard below returns
		/// silently when that chain is broken.
		/// </summary>
		private void contextMenuStrip1_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
			if(contextMenuStrip1.Tag == null)
			{
				return ;
			}

			SmartPropertyGrid.PropertyEnumerator propEnum = 
                contextMenuStrip1.Tag as SmartPropertyGrid.PropertyEnumerator ;
			if(propEnum == null)
			{
				return ;
			}

			Model.Modbus.Action action = propEnum.Property.Tag as Model.Modbus.Action ;
			if(action == null)
			{
				return ;
			}

			System.Windows.Forms.ContextMenuStrip cms =
				sender as System.Windows.Forms.ContextMenuStrip ;
			if(cms == null)
			{
				return ;
			}

			// Hidden first so the menu does not stay on screen behind the confirmation box.
			cms.Visible = false ;

			DialogResult dr = MessageBox.Show(
				string.Format(
                "Are you sure you want to delete the specified action ({0})?",
				action.Description), "Information", 
				MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
			
			if(dr == DialogResult.OK)
			{
				Model.ModbusModule mbModule = GetData();
				if(mbModule == null)
					return ;

				// The model is updated before the grid row is removed, and the summary is
				// recomputed last from the shortened Actions list.
				mbModule.Actions.Remove(action) ;
				mbModule.UpdateIO() ;

				pgSettings.DeleteProperty(propEnum) ;

                UpdateActionPointCountSummary(mbModule);
			}
		}

		private void pgSettings_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right)
			{
				SmartPropertyGrid.PropertyEnumerator propEnum = null ;
				Rectangle areaRect = Rectangle.Empty ;
				pgSettings.HitTest(e.Location, ref propEnum, ref areaRect) ;

				// The menu opens only for rows directly under the Actions category (actions, not
				// their fields), and the hit row is kept in Tag for contextMenuStrip1_ItemClicked.
				if(propEnum.Parent.Property != null && propEnum.Parent.Property.Id == ModbusActionsPropertyId)
				{
					this.contextMenuStrip1.Tag = propEnum;
					this.contextMenuStrip1.Show(pgSettings.PointToScreen(e.Location));
				}
			}
		}

        #endregion Data access

    }
}
