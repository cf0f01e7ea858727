/*
 * Calibration sheet for analogue inputs: it points the shared IOCalibration sheet at the
 * configuration's RAICalibration list and sets the poller to read inputs. The overrides supply the
 * title, the help sheet name, the drawn list, single points by index and the whole points
 * collection. Each of these reads the same list through ef.Model, and PointDescription labels each
 * point with its two calibration values.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.GUI;

namespace Workbench.Q04plus.GUI.Sheets
{
	public class AICalibration : IOCalibration
	{
		private const string CSheetName = "analogue input calibration"; // Name of the sheet in the mapped help file for context_sensitive help

		public AICalibration(Q04plus parent, Schema schema, int pollingInterval)
			: base(parent, schema, pollingInterval)
		{
			// The direction, together with the poller's IO type, decides which read each polling
			// tick sends.
			this.m_poller.ADirection = DataPoller.Direction.Input;
		}
		protected override string GetSheetTitle()
		{
			return "Analogue Inputs - Calibration";
		}

		protected override string GetSheetName()
		{
			return CSheetName;
		}

		protected override bool SetHelpComments()
		{
			// Returns true without registering any property help text.
			return true;
		}

		protected override void PopulateView(Workbench.Q04plus.Model.RtuSpecific configuration, ViewMode viewMode)
		{
			// The grid is cleared first so that redrawing does not leave rows from an earlier
			// list.
			this.pgSettings.Clear();
			this.DrawIOList(configuration.RAICalibration, "Analogue Inputs", "Analogue Input", viewMode);
		}

		protected override string PointDescription(AIOPointCalibration dataPoint)
		{
			// Example: Value1 2 and Value2 18 are shown as "10%: 2, 90%: 18".
			return String.Format("10%: {0}, 90%: {1}", dataPoint.Value1.ToString(), dataPoint.Value2.ToString());
		}

		protected override AIOPointCalibration GetPointReference(int idx)
		{
			// The model is read again on each call, so idx refers to RAICalibration as it is now;
			// the element is cast with as and is null if it is not an AIOPointCalibration.
			Workbench.Q04plus.Model.RtuSpecific configuration = ef.Model as Workbench.Q04plus.Model.RtuSpecific;

			Workbench.Q04plus.Model.AIOPointCalibration point = configuration.RAICalibration[idx] as Workbench.Q04plus.Model.AIOPointCalibration;
			return point;
		}

		protected override List<IOPointConfiguration> GetPointsCollection()
		{
			Workbench.Q04plus.Model.RtuSpecific config = this.ef.Model as Workbench.Q04plus.Model.RtuSpecific;
			return config.RAICalibration;
		}
	}
}
