using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;
using Xunit;
using Grid = WorkshopPropertyGrid.WorkshopPropertyGrid;

namespace Workbench.Tests.PropertyGrid
{
    /// <summary>
    /// A device settings class written the way the project's sheet*Properties classes are
    /// (Q48CDL/sheetGPRSProperties.cs), while those are not yet in the default build.
    /// </summary>
    public class LoggerSettings
    {
        [SortedCategory("Remote Connection", 1), SortedProperty(2), DisplayName("TCP Port")]
        [Description("The TCP Port that the basestation is listening on")]
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 65000)]
        public int RemotePort { get; set; } = 5000;

        [SortedCategory("Remote Connection", 1), SortedProperty(1), DisplayName("Remote IP Address")]
        [PropertyFeel("FeelIpAddress")]
        public string RemoteIP { get; set; } = "10.0.0.1";

        [SortedCategory("Network Authentication", 2), SortedProperty(1), DisplayName("PDP Username")]
        public string PDPUserName { get; set; } = "";

        [SortedCategory("Remote Connection", 1), SortedProperty(3), DisplayName("Device Id")]
        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 1, 250 })]
        public int DeviceId { get; set; } = 1;

        [Browsable(false)]
        public int Hidden { get; set; }

        [ValueAddedToProperty("unit", "RemotePort")]
        public string PortUnit { get { return "tcp"; } }
    }

    public class WorkshopPropertyGridTests : IDisposable
    {
        private readonly Form _form = new Form();
        private readonly Grid _grid = new Grid();

        public WorkshopPropertyGridTests()
        {
            _grid.Dock = DockStyle.Fill;
            _form.ClientSize = new System.Drawing.Size(500, 400);
            _form.Controls.Add(_grid);
            _form.Show();
        }

        public void Dispose()
        {
            _form.Dispose();
        }

        private void Type(int id, string text, int thenSelect)
        {
            _grid.SelectProperty(_grid.FindProperty(id));
            ((IInPlaceControl)_grid.InPlaceControl).TextBox.Text = text;
            _grid.SelectProperty(_grid.FindProperty(thenSelect));
        }

        [Fact]
        public void SelectedObjectRowsFollowCategoriesAndSortedPropertiesAndTypedValueReachesObject()
        {
            LoggerSettings settings = new LoggerSettings();
            _grid.SelectedObject = settings;

            string[] rows = _grid.Cast<Property>().Select(p => p.DisplayName).ToArray();
            Assert.Equal(new[] { "Remote Connection", "Remote IP Address", "TCP Port", "Device Id",
                "Network Authentication", "PDP Username" }, rows);
            Assert.Equal("5000", _grid.FindProperty(2).Property.Value.DisplayString);

            int changed = 0;
            _grid.PropertyChanged += (s, e) => changed = e.PropertyEnum.Property.Id;
            Type(2, "8080", 3);
            Assert.Equal(8080, settings.RemotePort);
            Assert.Equal(2, changed);
        }

        [Fact]
        public void PropertyValidatorRangeRejectsOutOfRangeEntryAndKeepsValue()
        {
            LoggerSettings settings = new LoggerSettings { DeviceId = 7 };
            _grid.SelectedObject = settings;
            PropertyValue.ValueValidationResult result = PropertyValue.ValueValidationResult.ValidationOk;
            string message = null;
            _grid.ValueValidation += (s, e) => { result = e.ValueValidationResult; message = e.Message; };

            Type(3, "300", 2);

            Assert.Equal(7, settings.DeviceId);
            Assert.Equal(PropertyValue.ValueValidationResult.ValidationError, result);
            Assert.Equal("300 must be within the range 1 and 250.", message);
            Assert.Equal(3, _grid.SelectedPropertyEnumerator.Property.Id);
        }

        [Fact]
        public void IpAddressFeelRejectsBadOctet()
        {
            LoggerSettings settings = new LoggerSettings();
            _grid.SelectedObject = settings;
            _grid.SelectProperty(_grid.FindProperty(1));
            Control editor = _grid.InPlaceControl;
            editor.Controls.OfType<TextBox>().Last().Text = "300";
            _grid.SelectProperty(_grid.FindProperty(2));
            Assert.Equal("10.0.0.1", settings.RemoteIP);

            editor.Controls.OfType<TextBox>().Last().Text = "9";
            _grid.SelectProperty(_grid.FindProperty(2));
            Assert.Equal("10.0.0.9", settings.RemoteIP);
        }

        [Fact]
        public void AppendedPropertyIsFoundByIdAndAbsentIdGivesRightBound()
        {
            LoggerSettings settings = new LoggerSettings();
            PropertyEnumerator category = _grid.AppendRootCategory(500, "Port Functionality");
            PropertyEnumerator appended = _grid.AppendProperty(category, 501, "Port", settings, "RemotePort", "comment");

            PropertyEnumerator found = _grid.FindProperty(501);
            Assert.True(found == appended);
            Assert.Equal("RemotePort", found.Property.Name);
            Assert.Equal("5000", found.Property.Value.DisplayString);
            Assert.Equal(500, found.Parent.Property.Id);

            PropertyEnumerator absent = _grid.FindProperty(999);
            Assert.True(absent == _grid.RightBound);
            Assert.True(absent == absent.RightBound);
            Assert.Null(absent.Property);
        }

        [Fact]
        public void ListRowTakesChoicesFromDisplayedValuePairsAndWritesTheValue()
        {
            LoggerSettings settings = new LoggerSettings();
            PropertyEnumerator category = _grid.AppendRootCategory(10, "Ports");
            PropertyEnumerator port = _grid.AppendProperty(category, 11, "Port", settings, "RemotePort", "");
            port.Property.Feel = _grid.GetRegisteredFeel("list");
            _grid.DisplayedValuesNeeded += (s, e) => e.DisplayedValuePairs = new object[] { 502, "Modbus", 20000, "DNP3" };

            Assert.Equal(-1, port.Property.Value.SelectedDisplayedValueIndex);
            _grid.SelectProperty(port);
            _grid.InPlaceControl.Controls.OfType<ComboBox>().Single().SelectedIndex = 1;

            Assert.Equal(20000, settings.RemotePort);
            Assert.Equal("DNP3", port.Property.Value.DisplayString);
            Assert.Equal(1, port.Property.Value.SelectedDisplayedValueIndex);
        }

        [Fact]
        public void EnumeratorsWalkChildrenAndAllRowsToTheirBounds()
        {
            _grid.SelectedObject = new LoggerSettings();
            PropertyEnumerator children = _grid.FindProperty(2).Parent.Children;
            int count = 0;
            for (; children != children.RightBound; children.MoveNext())
                count++;
            Assert.Equal(3, count);
            Assert.Equal(3, _grid.FindProperty(2).Parent.Children.Count);

            PropertyEnumerator walk = _grid.FindProperty(3);
            walk.MoveNext();
            Assert.Equal("Network Authentication", walk.Property.DisplayName);
            walk.MoveNext();
            walk.MoveNext();
            Assert.True(walk == _grid.RightBound);
            walk = _grid.FirstProperty;
            walk.MovePrev();
            Assert.True(walk == _grid.LeftBound);
            Assert.False(walk == _grid.RightBound);
        }

        [Fact]
        public void ButtonRowRaisesPropertyButtonClickedAndTheButtonHookedOnceServesEveryRow()
        {
            LoggerSettings settings = new LoggerSettings();
            PropertyEnumerator category = _grid.AppendRootCategory(20, "Outputs");
            for (int id = 21; id <= 22; id++)
                _grid.AppendProperty(category, id, "Output " + id, settings, "PDPUserName", "").Property.Feel = _grid.GetRegisteredFeel("button");
            int clickedId = 0, changedId = 0, hookedClickId = 0;
            bool hooked = false;
            _grid.InPlaceCtrlVisible += (s, e) =>
            {
                PropInPlaceButton btn = e.InPlaceCtrl as PropInPlaceButton;
                btn.ButtonText = "Toggle";
                if (!hooked)
                    btn.Click += (bs, be) => hookedClickId = ((PropInPlaceButton)bs).OwnerPropertyEnumerator.Property.Id;
                hooked = true;
            };
            _grid.PropertyButtonClicked += (s, e) => { clickedId = e.PropertyEnum.Property.Id; e.PropertyChanged = true; };
            _grid.PropertyChanged += (s, e) => changedId = e.PropertyEnum.Property.Id;

            _grid.SelectProperty(_grid.FindProperty(21));
            _grid.SelectProperty(_grid.FindProperty(22));
            Button button = _grid.InPlaceControl.Controls.OfType<Button>().Single();
            Assert.Equal("Toggle", button.Text);
            button.PerformClick();

            Assert.Equal(22, clickedId);
            Assert.Equal(22, changedId);
            Assert.Equal(22, hookedClickId);
        }
    }
}
