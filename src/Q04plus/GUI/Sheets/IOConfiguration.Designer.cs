using SmartPropertyGrid = VisualHint.SmartPropertyGrid ;

namespace Workbench.Q04plus.GUI.Sheets
{
	partial class IOConfiguration
	{
		#region Code généré par le Concepteur de composants

		/// <summary> 
		///	Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
			this.SuspendLayout();
			// 
			// IOConfiguration
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "IOConfiguration";
			((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
