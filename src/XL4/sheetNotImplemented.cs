/*
 * Placeholder sheet holding a single bold "Not Implemented" label centred across its width; it has
 * no data handling of its own.
 */
using WorkshopPropertyGrid;
using Workbench;
using System.Windows.Forms;

namespace Workbench.XL4
{
    public class sheetNotImplemented : HandlerBase.CustomSheetBase
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;

        public sheetNotImplemented()
            : base()
        {
            InitializeComponent();
        }

        #region Designer code
        /// <summary>
        /// Disposes the designer container only when disposing is true, then lets the base class
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(3, 190);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(485, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Not Implemented";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // sheetNotImplemented
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Name = "sheetNotImplemented";
            this.Size = new System.Drawing.Size(488, 442);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
