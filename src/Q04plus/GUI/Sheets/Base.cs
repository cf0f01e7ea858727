/*
 * A WinForms control that hosts a property grid and a title label, used as the base for the
 * settings sheets. A subclass assigns the view-model `ef` and binds it to the grid. It then calls
 * SheetSelected, which sets the title from the owner's display name and fills in help text. The
 * subclass supplies that help text, or else it is looked up per property in the owner's strings.
 * Grid edits are passed to OnPropertyChanged subscribers and then to the owner. Serial-port
 * drop-downs are filled from the model's settings options, and range validators come from the
 * schema.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Reflection;
using Workbench.Q04plus.GUI.Sheets.ViewModel;

using WorkshopPropertyGrid;
using System.ComponentModel;
using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class Base : Workbench.HandlerBase.CustomSheetBase
    {
        #region Events
        /// <summary>
        /// Backing delegate for OnPropertyChanged. Combining delegates is not atomic, so add and
        /// remove lock on the instance to stop two concurrent subscriptions from overwriting each
        /// other.
        /// </summary>
        private PropertyChangedDelegate ed;
        public event PropertyChangedDelegate OnPropertyChanged
        {
            add
            {
                lock (this)
                {
                    this.ed += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ed -= value;
                }
            }
        }
        #endregion

        #region Data Members
        private IContainer components;
        protected WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        protected Label lblTitle;
        protected Q04plus ee;
        protected Schema m_schema;

        protected ViewModel.ViewModel ef;

        #endregion

        #region UI
        /// <summary>
        /// This constructor leaves the owner and schema null and attaches no grid handlers, so any
        /// method that touches `ee`, `m_schema` or `ef` fails on an instance built this way.
        /// </summary>
        protected Base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Owner and schema are stored first. The grid handlers can only be attached after
        /// InitializeComponent, because pgSettings is created there and would still be null before
        /// it.
        /// </summary>
        protected Base(Q04plus owner, Schema schema)
        {
            ee = owner;
            m_schema = schema;
            InitializeComponent();
            pgSettings.PropertyChanged += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(this.PropertyChanged);
            pgSettings.DisplayedValuesNeeded += new VisualHint.SmartPropertyGrid.PropertyGrid.DisplayedValuesNeededEventHandler(this.DisplayedValuesNeeded);
        }

        /// <summary>
        /// The sheet name is part of the help-string keys built in SetAllHelpComments, so each
        /// subclass that relies on those keys overrides it.
        /// </summary>
        protected virtual string GetSheetName()
        {
            return "Base";
        }

        /// <summary>
        /// Returns "n/a" until a view-model with a model is set. Otherwise the model's description
        /// is mapped to a display name by the owner.
        /// </summary>
        protected virtual string GetSheetTitle()
        {
            if(ef == null || ef.Model == null)
            {
                return "n/a";
            }

            return ee.GetTaskDisplayName(ef.Model.GetDescription(), true);
        }

        protected virtual Model.Model GetModel()
        {
            if(ef == null)
                return null;

            return ef.Model;
        }

        /// <summary>
        /// The `as` cast stores null when data is not a Model, which clears the sheet's model. This
        /// method requires `ef` to be non-null.
        /// </summary>
        protected virtual void SetData(object data)
        {
            ef.Model = data as Model.Model;
        }

        /// <summary>
        /// Subclasses set `ef` and the grid's SelectedObject before calling this, because the title
        /// and the help text are both read from the bound properties.
        /// </summary>
        public override void SheetSelected(object data)
        {
            lblTitle.Text = GetSheetTitle();
            if(!SetHelpComments())
            {
                SetAllHelpComments();
            }
        }

        protected void SubscribeToRtuEvents(string key)
        {
            ee.SubscribeToRtuEvents(key, this);
        }

        public virtual void OnRtuEvent(RtuEvent evt)
        {
        }

        protected virtual bool SetHelpComments()
        {
            return false;
        }

        /// <summary>
        /// Walks from FirstProperty up to, but not including, LastProperty and skips rows with an
        /// empty name. For example, sheet "Base" and property "CommPort" look up the string key
        /// "PropertyHelp_Base_CommPort".
        /// </summary>
        private void SetAllHelpComments()
        {
            PropertyEnumerator enumerator = pgSettings.FirstProperty;

            while(enumerator != pgSettings.LastProperty)
            {
                if(enumerator.Property.Name != "")
                {
                    enumerator.Property.Comment = ee.GetString("PropertyHelp_" + GetSheetName() + "_" + enumerator.Property.Name);
                }
                enumerator.MoveNext();
            }
        }

        /// <summary>
        /// Appends one grid property for each public property of the view-model's runtime type,
        /// after the current last property. Ids run on from that property's id: if it is 10, three
        /// properties get 11, 12 and 13. Each value is read once through reflection, and the
        /// internal name doubles as the display name.
        /// </summary>
        protected void AddProperties(ViewModel.ViewModel anObject)
        {
            PropertyEnumerator enumerator = pgSettings.LastProperty;
            int propertyID = enumerator.Property.Id;

            System.Reflection.PropertyInfo[] pis = anObject.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo pi in pis)
            {
                string name = pi.Name;
                object value = pi.GetValue(anObject, null);

                string propertyName = name;

                pgSettings.AppendManagedProperty(enumerator,   ++propertyID,   propertyName,   pi.PropertyType,   value,   "");
            }
        }

        /// <summary>
        /// CommPort is found by its internal name. The serial settings are found by display name,
        /// so the view-model's label constant must match the grid text exactly.
        /// </summary>
        protected void HideCommPortSettings()
        {
            PropertyEnumerator commPort = FindPropertyByName("CommPort");
            // The grid reports "not found" as RightBound here. FindPropertyByName returns null, so
            // both are checked before ShowProperty.
            if(commPort != null && commPort != pgSettings.RightBound)
            {
                pgSettings.ShowProperty(commPort, false);
            }

            PropertyEnumerator commSettings = FindPropertyByDisplayName(ViewModel.Task.CPortSettingsDefaultsLabel);

            if(commSettings != null)
            {
                pgSettings.ShowProperty(commSettings, false);
            }
        }

        protected void HandleSerialPortSettingsVisibility()
        {
        }

        /// <summary>
        /// External subscribers are notified before the owner, so any state they update is already
        /// in place when the owner reacts.
        /// </summary>
        protected virtual void PropertyChanged(object sender, VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
            if (this.ed != null)
            {
                this.ed(sender, e);
            }

            ee.OnPropertyChanged();
        }

        /// <summary>
        /// Does nothing when the id is not in the grid, which FindProperty reports as its end
        /// bound.
        /// </summary>
        protected void EnableProperty(int propertyId, bool enabled)
        {
            WorkshopPropertyGrid.WorkshopPropertyGrid pg = pgSettings;

            PropertyEnumerator pe = pg.FindProperty(propertyId);
            if(pe != pe.RightBound)
            {
                pg.EnableProperty(pe, enabled);
            }
        }

        /// <summary>
        /// Matches rows by display name, so these strings must equal the DisplayName attributes on
        /// the view-model. Any other property leaves `e` unchanged and keeps its default values.
        /// </summary>
        protected virtual void DisplayedValuesNeeded(object sender, VisualHint.SmartPropertyGrid.DisplayedValuesNeededEventArgs e)
        {
            if(e.PropertyEnum.Property.DisplayName == "Baud Rate")
            {
                e.DisplayedValuePairs = GetOptions("baud rate");
            }
            else if(e.PropertyEnum.Property.DisplayName == "Parity")
            {
                e.DisplayedValuePairs = GetOptions("parity");
            }
            else if(e.PropertyEnum.Property.DisplayName == "Stop Bits")
            {
                e.DisplayedValuePairs = GetOptions("stop bits");
            }
            else if(e.PropertyEnum.Property.DisplayName == ViewModel.Task.CCommPortLabel)
            {
                e.DisplayedValuePairs = GetOptions("comms ports");
            }
        }

        /// <summary>
        /// Returns false when no property has that internal name. Otherwise it asks the grid to
        /// refresh the row's displayed values.
        /// </summary>
        protected bool ResetDisplayedValues(string propertyName)
        {
            PropertyEnumerator pe = FindPropertyByName(propertyName);
            if (pe == null)
            {
                return false;
            }

            pe.Property.Value.ResetDisplayedValues(VisualHint.SmartPropertyGrid.PropertyGrid.ResetDisplayedValuesTriggerMode.RefreshDisplayedValues);

            return true;
        }

        /// <summary>
        /// Builds a flat array that alternates value and label, in the order the entries are
        /// enumerated. A null label falls back to the value's text. For example, entries 9600 (no
        /// label) and 19200 ("19.2k") give [9600, "9600", 19200, "19.2k"].
        /// </summary>
        protected object[] OptionsToArray(Options options)
        {
            object[] ret = new object[options.Entries.Count*2];

            int i = 0;
            foreach(KeyValuePair<dynamic, Options.Entry> pair in options.Entries)
            {
                ret[i++] = pair.Value.Value;
                ret[i++] = pair.Value.Label != null ? pair.Value.Label : pair.Value.Value.ToString();
            }
            
            return ret;
        }

        /// <summary>
        /// Returns an empty array when the model has no settings. Both `ef` and `ef.Model` must be
        /// non-null.
        /// </summary>
        protected object[] GetOptions(string optionsName)
        {
            
            if(ef.Model.Settings == null)
                return new object[]{};

            Options opt = ef.Model.Settings.GetOptions(optionsName);
            return OptionsToArray(opt);
        }

        /// <summary>
        /// Each value is followed by its label, looked up in the owner's strings by the value's
        /// text. For example, [1, 2] gives [1, GetString("1"), 2, GetString("2")].
        /// </summary>
        protected object[] GetDisplayedValuePairs(List<object> values)
        {
            object[] pairs = new object[values.Count*2];
            for (int i = 0; i < values.Count; i++)
            {
                pairs[i * 2] = values[i];
                pairs[(i * 2) + 1] = ee.GetString(values[i].ToString());
            }

            return pairs;
        }
        
        /// <summary>
        /// Sorts the caller's list in place, then keeps values within min..max, both ends included.
        /// Every element must be a boxed int, or the cast throws. For example, [19200, 1200, 9600]
        /// with range 1200..9600 yields [1200, 9600].
        /// </summary>
        protected object[] GetDisplayedValuePairs(List<object> values, int min, int max)
        {
            values.Sort();

            List<object> filteredValues = new List<object>();
            foreach(var val in values)
            {
                if((int)val >= min && (int)val <= max)
                {
                    filteredValues.Add(val);
                }
            }

            return GetDisplayedValuePairs(filteredValues);
        }

        /// <summary>
        /// Returns only the option values, not their labels, in the order the entries are
        /// enumerated.
        /// </summary>
        protected List<object> GetStandardBaudRates()
        {
            Options opt = ef.Model.Settings.GetOptions("baud rate");

            List<object> retVal = new List<object>();

            foreach(KeyValuePair<dynamic, Options.Entry> pair in opt.Entries)
            {
                retVal.Add(pair.Value.Value);
            }

            return retVal;
        }

        /// <summary>
        /// Properties missing from the current sheet are skipped quietly, because
        /// ResetDisplayedValues just returns false for them.
        /// </summary>
        protected void ResetCommPortSettingsDisplayedValues()
        {
            ResetDisplayedValues("CommPort");
            ResetDisplayedValues("BaudRate");
            ResetDisplayedValues("Parity");
            ResetDisplayedValues("DataBits");
            ResetDisplayedValues("StopBits");
        }

        /// <summary>
        /// An unknown property name is ignored rather than reported.
        /// </summary>
        protected void SetPropertyHelp(string propName, string text)
        {
            PropertyEnumerator et = FindPropertyByName(propName);
            if(et == null)
            {
                return;
            }
            et.Property.Comment = text;
        }


        /// <summary>
        /// Scans the grid's items and returns a fresh enumerator for the first property whose
        /// internal name matches. Returns null, not the grid's end bound, when nothing matches.
        /// </summary>
        protected PropertyEnumerator FindPropertyByName(string propName)
        {
            foreach (var obj in pgSettings)
            {
                Property p = obj as Property;
                if (p == null)
                    continue;

                if (p.Name != propName)
                    continue;

                return pgSettings.FindProperty(p.Id);
            }

            return null;
        }

        /// <summary>
        /// Same scan as FindPropertyByName but by display name. If two rows share a label, the
        /// first one found wins.
        /// </summary>
        protected PropertyEnumerator FindPropertyByDisplayName(string propName)
        {
            foreach (var obj in pgSettings)
            {
                Property p = obj as Property;
                if (p == null)
                    continue;

                if (p.DisplayName != propName)
                    continue;

                return pgSettings.FindProperty(p.Id);
            }

            return null;
        }

        /// <summary>
        /// The schema's Min and Max pass through double before the int cast, so fractional bounds
        /// are truncated: 1.9 becomes 1. Nothing is applied when the id is missing.
        /// </summary>
        protected void SetRangeValidator(int propertyId, string[] rangePathInSchema)
        {
            PropertyEnumerator pe = pgSettings.FindProperty(propertyId);
            if(pe != pgSettings.RightBound)
            {
                RangeOption ro = m_schema.GetDiscreteRangeProperty(rangePathInSchema);
                pe.Property.Value.Validator = new PropertyValidatorRange((int)(double)ro.Min, (int)(double)ro.Max);
            }
        }

        /// <summary>
        /// Reads the enum at schema path {rootKey, "com port option"} and labels each value through
        /// the owner's strings.
        /// </summary>
        protected object[] SchemaCommPortsDisplayedValuePairs(string rootKey)
        {
            EnumOption schemaEnum = m_schema.GetEnumProperty(new string[2] {rootKey, "com port option"});
            return GetDisplayedValuePairs(schemaEnum.Enum);
        }

        /// <summary>
        /// Reads the enum at schema path {rootKey, "com port settings", propertyName}.
        /// </summary>
        protected object[] SchemaPortSettingsDisplayedValuePairs(string rootKey, string propertyName)
        {
            EnumOption schemaEnum = m_schema.GetEnumProperty(new string[3] {rootKey, "com port settings", propertyName});
            return GetDisplayedValuePairs(schemaEnum.Enum);
        }

        /// <summary>
        /// Keeps only the supplied values that fall within the schema's range at the same settings
        /// path, sorted ascending.
        /// </summary>
        protected object[] SchemaPortSettingsDisplayedValuePairs(string rootKey, string propertyName, List<object> values)
        {
            RangeOption ro = m_schema.GetDiscreteRangeProperty(new string[3] {rootKey, "com port settings", propertyName});
            return GetDisplayedValuePairs(values, (int)(double)ro.Min, (int)(double)ro.Max);
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        /// <summary>
        /// The grid sits below the title at y = 32 and is anchored on all four sides, so it
        /// stretches with the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.pgSettings = new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.lblTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize) (this.pgSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.pgSettings.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pgSettings.CommentsHeight = 65;
            this.pgSettings.CommentsVisibility = true;
            this.pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlDark;
            this.pgSettings.DisableModeGrayedOut = false;
            this.pgSettings.GridColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Location = new System.Drawing.Point (0, 32);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.Default;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 300);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.NextNavigableProperty;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, (System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(97, 16);
            this.lblTitle.TabIndex = 38;
            // 
            // PropertySheetModbusSlave
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pgSettings);
            this.Name = "PropertySheetModbusSlave";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize) (this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
