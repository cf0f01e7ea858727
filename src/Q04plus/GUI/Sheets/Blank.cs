/*
 * User control that shows a bold title and a body text, both taken from a BlankPageInfo when the
 * sheet is selected.
 */
using System.Windows.Forms;

using Workbench.HandlerBase;
using Workbench.Q04plus.GUI.Sheets.ViewModel ;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema ;

namespace Workbench.Q04plus.GUI.Sheets
{
    public partial class Blank : CustomSheetBase
    {
        protected Q04plus m_owner;

        public Blank(Q04plus owner)
        {
            this.InitializeComponent();
            m_owner = owner;
        }

        public override void SheetSelected(object data)
        {
            // Any other data, including null, leaves both labels as they were.
            BlankPageInfo page = data as BlankPageInfo;
            if (page == null) return;
            Title = page.Title;
            Text = page.Text;
        }

        public string Title { 
            set {
                this.TitleLabel.Text = value;
            } 
        }

        /// <summary>
        /// Write-only; it sets the body label rather than the control's own Text.
        /// </summary>
        public string Text {
            set {
                this.TextLabel.Text = value; 
            }
        }
    }
}
