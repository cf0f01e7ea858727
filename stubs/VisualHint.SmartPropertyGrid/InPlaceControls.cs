// Stand-in for VisualHint Smart PropertyGrid: the in-place editors placed over the value of the
// selected row, one per feel (text box, list, check box, button, IPv4 address).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>Base of the in-place editors: knows its row and hands edits to the grid.</summary>
    public abstract class InPlaceControlBase : UserControl, IInPlaceControl
    {
        internal PropertyGrid Grid;
        internal Property Row;
        private string _loadedText;

        public TextBox TextBox { get; protected set; }

        public PropertyEnumerator OwnerPropertyEnumerator
        {
            get { return new PropertyDeepEnumerator(Grid, Row); }
        }

        internal void Attach(PropertyGrid grid, Property row)
        {
            Grid = grid;
            Row = row;
            Font = grid.Font;
            BackColor = SystemColors.Window;
        }

        /// <summary>Shows the row's current value.</summary>
        internal virtual void LoadValue()
        {
            if (TextBox != null)
            {
                TextBox.Text = EditText();
                _loadedText = EditedText;
            }
        }

        /// <summary>The value as text, without unit or mask.</summary>
        protected string EditText()
        {
            SpgSfpeAdapter.PropertyTimeSpanLook span = Row.Look as SpgSfpeAdapter.PropertyTimeSpanLook;
            object value = Row.Value.GetValue();
            return span != null && value is TimeSpan ? SpgSfpeAdapter.PropertyTimeSpanLook.Text((TimeSpan)value) : Row.Value.DisplayString;
        }

        internal virtual string EditedText
        {
            get { return TextBox != null ? TextBox.Text : null; }
        }

        internal virtual bool IsDirty
        {
            get { return TextBox != null && !TextBox.ReadOnly && EditedText != _loadedText; }
        }

        internal void FocusEditor()
        {
            if (TextBox != null)
            {
                TextBox.Focus();
                TextBox.SelectAll();
            }
            else if (Controls.Count > 0)
                Controls[0].Focus();
        }

        /// <summary>Enter commits, Escape restores, Up and Down commit and move to the next row.</summary>
        protected void HookKeys(Control control)
        {
            control.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    if (IsDirty)
                        Grid.CommitText(Row, EditedText);
                    e.SuppressKeyPress = true;
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    LoadValue();
                    e.SuppressKeyPress = true;
                }
                else if ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && !(control is ComboBox))
                {
                    if (!IsDirty || Grid.CommitText(Row, EditedText))
                        Grid.MoveSelection(e.KeyCode == Keys.Up ? -1 : 1);
                    e.SuppressKeyPress = true;
                }
            };
        }

        protected TextBox NewTextBox()
        {
            TextBox textBox = new TextBox();
            textBox.BorderStyle = BorderStyle.None;
            HookKeys(textBox);
            return textBox;
        }
    }

    /// <summary>Text box for edit, maskededit, editunit (unit shown after it), editpwd and time spans.</summary>
    internal class InPlaceTextBox : InPlaceControlBase
    {
        private readonly Label _unit = new Label();

        internal InPlaceTextBox(bool password)
        {
            TextBox = NewTextBox();
            if (password)
                TextBox.PasswordChar = '\u25CF';
            _unit.AutoSize = true;
            _unit.Dock = DockStyle.Right;
            Controls.Add(TextBox);
            Controls.Add(_unit);
        }

        internal override void LoadValue()
        {
            base.LoadValue();
            string unit = Row.Value.Unit;
            _unit.Text = unit ?? "";
            _unit.Visible = unit != null;
            OnLayout(new LayoutEventArgs(this, null));
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int unitWidth = _unit.Visible ? _unit.PreferredWidth : 0;
            TextBox.SetBounds(2, Math.Max(0, (Height - TextBox.Height) / 2 + 1), Math.Max(10, Width - unitWidth - 4), TextBox.Height);
        }
    }

    /// <summary>Drop-down list of the row's displayed values; a choice is stored at once.</summary>
    internal class InPlaceList : InPlaceControlBase
    {
        private readonly ComboBox _combo = new ComboBox();
        private List<KeyValuePair<object, string>> _values;
        private bool _loading;

        internal InPlaceList()
        {
            _combo.DropDownStyle = ComboBoxStyle.DropDownList;
            _combo.FlatStyle = FlatStyle.Flat;
            _combo.Dock = DockStyle.Fill;
            _combo.SelectedIndexChanged += (s, e) =>
            {
                if (!_loading && _combo.SelectedIndex >= 0)
                    Grid.CommitValue(Row, _values[_combo.SelectedIndex].Key);
            };
            HookKeys(_combo);
            Controls.Add(_combo);
        }

        internal override void LoadValue()
        {
            _loading = true;
            _values = Row.Value.GetDisplayedValues();
            _combo.Items.Clear();
            foreach (KeyValuePair<object, string> pair in _values)
                _combo.Items.Add(pair.Value);
            _combo.SelectedIndex = Row.Value.SelectedDisplayedValueIndex;
            _loading = false;
        }
    }

    /// <summary>Check box showing the row's true/false text; a click is stored at once.</summary>
    internal class InPlaceCheckBox : InPlaceControlBase
    {
        private readonly CheckBox _check = new CheckBox();
        private bool _loading;

        internal InPlaceCheckBox()
        {
            _check.Dock = DockStyle.Fill;
            _check.Padding = new Padding(2, 0, 0, 0);
            _check.CheckedChanged += (s, e) =>
            {
                if (!_loading)
                    Grid.CommitValue(Row, _check.Checked);
            };
            Controls.Add(_check);
        }

        internal override void LoadValue()
        {
            _loading = true;
            object value = Row.Value.GetValue();
            _check.Checked = value is bool && (bool)value;
            _check.Text = Row.Value.DisplayString;
            _loading = false;
        }

        internal void Toggle()
        {
            _check.Checked = !_check.Checked;
        }
    }

    /// <summary>
    /// A button after the row's text (read-only for the button feel and UITypeEditors). A click raises
    /// the grid's PropertyButtonClicked (or runs the row's UITypeEditor), then this control's Click.
    /// </summary>
    public class PropInPlaceButton : InPlaceControlBase
    {
        private readonly Button _button = new RowButton();

        internal PropInPlaceButton(bool textReadOnly)
        {
            SuspendLayout();
            _button.Text = "...";
            _button.Click += (s, e) =>
            {
                Grid.OnInPlaceButtonClicked(Row);
                OnClick(e);
            };
            TextBox = NewTextBox();
            TextBox.ReadOnly = textReadOnly;
            TextBox.BackColor = SystemColors.Window;
            Controls.Add(_button);
            Controls.Add(TextBox);
            ResumeLayout();
        }

        public string ButtonText
        {
            get { return _button.Text; }
            set { _button.Text = value; PerformLayout(); }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int width = Math.Min(Width / 2, Math.Max(22, TextRenderer.MeasureText(_button.Text, Font).Width + 12));
            _button.SetBounds(Width - width, 0, width, Height);
            TextBox.SetBounds(2, Math.Max(0, (Height - TextBox.Height) / 2 + 1), Math.Max(10, Width - width - 4), TextBox.Height);
        }
    }

    /// <summary>A button drawn by hand, so that its caption fits the height of a row.</summary>
    internal class RowButton : Button
    {
        private bool _pressed;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            ControlPaint.DrawButton(e.Graphics, ClientRectangle,
                (_pressed ? ButtonState.Pushed : ButtonState.Normal) | (Enabled ? 0 : ButtonState.Inactive));
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? SystemColors.ControlText : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
        }
    }

    /// <summary>Four octet fields of a dotted IPv4 address held in a string.</summary>
    internal class InPlaceIpAddress : InPlaceControlBase
    {
        private readonly TextBox[] _octets = new TextBox[4];
        private string _loaded;

        internal InPlaceIpAddress()
        {
            for (int i = 0; i < 4; i++)
            {
                _octets[i] = NewTextBox();
                _octets[i].MaxLength = 3;
                _octets[i].TextAlign = HorizontalAlignment.Center;
                int next = i + 1;
                _octets[i].KeyPress += (s, e) =>
                {
                    if (e.KeyChar == '.' && next < 4)
                    {
                        _octets[next].Focus();
                        _octets[next].SelectAll();
                        e.Handled = true;
                    }
                };
            }
            Controls.AddRange(_octets);
            TextBox = _octets[0];
        }

        internal override void LoadValue()
        {
            string[] parts = (Row.Value.DisplayString ?? "").Split('.');
            for (int i = 0; i < 4; i++)
                _octets[i].Text = i < parts.Length ? parts[i] : "";
            _loaded = EditedText;
        }

        internal override string EditedText
        {
            get { return string.Join(".", Array.ConvertAll(_octets, t => t.Text.Trim())); }
        }

        internal override bool IsDirty
        {
            get { return EditedText != _loaded; }
        }

        internal static bool IsAddress(string text)
        {
            string[] parts = (text ?? "").Split('.');
            byte b;
            return parts.Length == 4 && Array.TrueForAll(parts, p => p.Length > 0 && byte.TryParse(p, out b));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int w = OctetWidth;
            for (int i = 1; i < 4; i++)
                TextRenderer.DrawText(e.Graphics, ".", Font, new Rectangle(2 + i * w - 4, 0, 6, Height), ForeColor, TextFormatFlags.VerticalCenter);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int w = OctetWidth;
            for (int i = 0; i < 4; i++)
                _octets[i].SetBounds(2 + i * w, Math.Max(0, (Height - _octets[i].Height) / 2 + 1), w - 6, _octets[i].Height);
        }

        private int OctetWidth
        {
            get { return Math.Min((Width - 4) / 4, TextRenderer.MeasureText("0000", Font).Width + 6); }
        }
    }
}
