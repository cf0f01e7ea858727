// The property grid's jobs on the program's sheets as frmMain shows them: an editor's
// drop-down form, a value its converter cannot name, a sheet whose list lies over its grid, and a
// value that expands into rows (rows found by walking the grid: Start/ModbusSlavePageTests).
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using Xunit;
using static Workbench.Tests.Reflect;
using static Workbench.Tests.Harness;

namespace Workbench.Tests.PropertyGrid
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own frmMain, disposed
    /// afterwards.
    /// </summary>
    public sealed class SheetGridTests : IDisposable
    {
        private readonly frmMain _form = new frmMain();

        public void Dispose()
        {
            _form.Dispose();
        }

        /// <summary>The grid of the sheet frmMain shows for a tree node of a device.</summary>
        private VisualHint.SmartPropertyGrid.PropertyGrid Open(string device, string node)
        {
            // SelectDevice is invoked by name through Reflect, and the grid is read from the
            // sheet's pgSettings field, so both names must match the form and sheet as they stand.
            Call(_form, "SelectDevice", device);
            _form.tvSelectNode(node);
            return (VisualHint.SmartPropertyGrid.PropertyGrid)Field(_form.PropertyGrid.SelectedObject, "pgSettings");
        }

        private static PropertyEnumerator Row(VisualHint.SmartPropertyGrid.PropertyGrid grid, string label)
        {
            // Matches the label itself or the label followed by " (", so a row whose name carries
            // a bracketed suffix is still found. First throws when no row matches.
            return grid.FindProperty(grid.Cast<Property>().First(p => p.DisplayName == label || p.DisplayName.StartsWith(label + " (")).Id);
        }

        [Fact]
        public void AnalogueOutputEditorShowsItsFormUnderTheRowAndItsValueReachesThePoint()
        {
            // The form must be on screen so the drop-down's position can be compared with the
            // grid's.
            _form.Show();
            VisualHint.SmartPropertyGrid.PropertyGrid grid = Open("Q22", "Analogue Outputs");
            PropertyEnumerator output = Row(grid, "Analogue Output:1");
            grid.SelectProperty(output);
            bool shown = false;
            // A Windows Forms timer ticks on this thread, so it can only run while the button
            // click below is still pumping messages. It stands in for the user inside the editor.
            Timer user = new Timer { Interval = 100 };
            user.Tick += delegate
            {
                Workbench.XL4.frmAnalogOutputs editor = Application.OpenForms.Cast<Form>()
                    .SelectMany(f => f.Controls.OfType<Workbench.XL4.frmAnalogOutputs>()).FirstOrDefault();
                // Ticks that come before the editor opens do nothing.
                if (editor == null)
                    return;
                // The drop-down must be visible, and its top must be at or below the in-place
                // control's top on screen.
                shown = editor.Visible && editor.Parent.Visible && editor.Parent.Top >= grid.InPlaceControl.PointToScreen(System.Drawing.Point.Empty).Y;
                ((TextBox)Field(editor, "txtValue")).Text = "5";
                ((Button)Field(editor, "btnOK")).PerformClick();
            };
            user.Start();
            grid.InPlaceControl.Controls.OfType<Button>().Single().PerformClick();
            // Reached only once the click returns, after OK has closed the editor.
            user.Stop();

            Assert.True(shown);
            // 5 (metered) is 5 x 3276.75 telemetry counts.
            Assert.Equal(16383, ((Workbench.XL4.AnalogOutputData)output.Property.Value.GetValue()).TelemetryState);
        }

        [Fact]
        public void Rs485BaudRateNotYetReadShowsAsItsNumber()
        {
            VisualHint.SmartPropertyGrid.PropertyGrid grid = Open("Q22", "RS485");
            // The baud rate is still 0 before any read, and the converter has no name for 0, so
            // the grid shows the number.
            Assert.Equal("0", Row(grid, "Baud Rate").Property.Value.DisplayString);
        }

        /// <summary>
        /// These Xlib calls need libX11 on the machine running the test.
        /// </summary>
        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern bool XTranslateCoordinates(IntPtr display, IntPtr from, IntPtr to, int x, int y, out int toX, out int toY, out IntPtr child);

        [DllImport("libX11.so.6")]
        private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);

        [DllImport("libX11.so.6")]
        private static extern int XFree(IntPtr data);

        [Fact]
        public void DigitalOutputsPageShowsItsPointListOverItsGrid()
        {
            _form.Show();
            Open(Workbench.Q04plus.Q04plus.StaticDeviceShortName, "Digital Outputs");
            Pump(() => false, 800);
            Control page = (Control)_form.PropertyGrid.SelectedObject;
            Control list = (Control)Field(page, "ListContainer");

            // The window a click in the middle of the list reaches, as the X server stacks them.
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            IntPtr root, listWindow, children, hit;
            int count, x, y;
            // The parent window of the list's X window is kept in listWindow. The child list
            // returned by the call is freed at once, since it is not used.
            XQueryTree(display, list.Handle, out root, out listWindow, out children, out count);
            XFree(children);
            // Translating a point within the same window yields, as child, the page's direct child
            // window that contains the point and is topmost in the stacking order. A match
            // therefore means nothing covers the list.
            XTranslateCoordinates(display, page.Handle, page.Handle, list.Left + list.Width / 2, list.Top + list.Height / 2, out x, out y, out hit);
            XCloseDisplay(display);
            Assert.Equal(listWindow, hit);
        }

        [Fact]
        public void Sdi12MeasurementExpandsIntoRowsWhoseEditsReachTheMeasurement()
        {
            VisualHint.SmartPropertyGrid.PropertyGrid grid = Open("Q22", "RS232 A");
            // Setting Port Function to SDI-12 through CommitValue, invoked by name, is what makes
            // the measurement rows appear.
            Call(grid, "CommitValue", Row(grid, "Port Function").Property, "SDI-12");
            PropertyEnumerator measurement = Row(grid, "Measurement 1");
            // Lists only rows that have a value, are shown and sit directly under Measurement 1,
            // in the grid's order.
            Assert.Equal(new[] { "Sensor Number", "Measurement Number", "Sampling Interval", "Use CRC", "Mode", "RAI offset", "Number of Values", "Measured Value 1" },
                grid.Cast<Property>().Where(p => p.Value != null && grid.FindProperty(p.Id).Parent.Property == measurement.Property && Shown(p)).Select(p => p.DisplayName));

            grid.ExpandProperty(measurement, true);
            grid.SelectProperty(Row(grid, "Sensor Number"));
            ((IInPlaceControl)grid.InPlaceControl).TextBox.Text = "7";
            grid.SelectProperty(measurement);

            Assert.Equal(7, ((Workbench.XL4.SDI12.Measurement)measurement.Property.Value.GetValue()).SensorNumber);
            Assert.Equal("7:0 sampled every 1 second(s)", measurement.Property.Value.DisplayString);
        }
    }
}
