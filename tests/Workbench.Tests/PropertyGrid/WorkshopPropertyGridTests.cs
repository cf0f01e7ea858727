// WorkshopPropertyGrid's rules (src/WorkshopPropertyGrid), through the XL4 Battery sheet as frmMain
// shows it: Low Trip Delay takes 1 to 255 seconds. A value out of range stays in the editor with the
// range balloon over it, which goes when a value is accepted or the sheet is left; a text that is no
// number gets the in-place error box.
using System;
using System.Linq;
using System.Windows.Forms;
using Skybound.VisualTips;
using VisualHint.SmartPropertyGrid;
using Xunit;
using static Workbench.Tests.Reflect;

namespace Workbench.Tests.PropertyGrid
{
    public sealed class WorkshopPropertyGridTests : IDisposable
    {
        private readonly frmMain _form = new frmMain();
        private readonly VisualHint.SmartPropertyGrid.PropertyGrid _grid;
        private readonly Workbench.XL4.sheetBatteryProperties _battery;

        public WorkshopPropertyGridTests()
        {
            _form.Show();
            Call(_form, "SelectDevice", "Q22");
            _form.tvSelectNode("Battery");
            _grid = (VisualHint.SmartPropertyGrid.PropertyGrid)Field(_form.PropertyGrid.SelectedObject, "pgSettings");
            _battery = (Workbench.XL4.sheetBatteryProperties)_grid.SelectedObject;
        }

        public void Dispose()
        {
            _form.Dispose();
        }

        private PropertyEnumerator Row(string label)
        {
            return _grid.FindProperty(_grid.Cast<Property>().First(p => p.DisplayName == label).Id);
        }

        /// <summary>Types a Low Trip Delay and moves on to the row above, as a user does.</summary>
        private void TypeDelay(string text)
        {
            _grid.SelectProperty(Row("Low Trip Delay"));
            ((IInPlaceControl)_grid.InPlaceControl).TextBox.Text = text;
            _grid.SelectProperty(Row("Low Voltage Trip"));
        }

        [Fact]
        public void RangeBalloonShowsOverTheEditorUntilAValueIsAcceptedOrTheSheetIsLeft()
        {
            VisualTipProvider balloon = (VisualTipProvider)Field(_grid, "vtp");

            TypeDelay("400");
            Assert.True(balloon.IsTipDisplayed);
            Assert.Equal("400 must be within the range 1 and 255.", ((VisualTip)Field(_grid, "visualTip")).Text);
            Assert.Equal("Low Trip Delay", _grid.SelectedPropertyEnumerator.Property.DisplayName);

            TypeDelay("40");
            Assert.False(balloon.IsTipDisplayed);
            Assert.Equal(40, _battery.LowTripDelay);

            TypeDelay("400");
            Assert.True(balloon.IsTipDisplayed);
            _form.tvSelectNode("LED Error Masks");
            Assert.False(balloon.IsTipDisplayed);
        }

        [Fact]
        public void TextThatIsNoNumberGetsTheInPlaceErrorBox()
        {
            string box = null;
            Timer close = new Timer { Interval = 100 };
            close.Tick += delegate
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    box = open.Text;
                    open.Close();
                }
            };
            close.Start();
            TypeDelay("ten");
            close.Stop();

            Assert.Equal("Properties window", box);
            Assert.Equal(1, _battery.LowTripDelay);
        }
    }
}
