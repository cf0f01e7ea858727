/*
 * Equipment settings for the "RAW" equipment type. The constructor passes that value to
 * EquipmentSettings_0_0, and the node's key is "RAW settings". Validate always succeeds, and
 * ToObject and FromObject hand straight to the base class, so only base-class fields are written
 * and read.
 */
using System.Collections.Generic;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;

namespace Workbench.Q04plus.Model.QComms
{
	public class RawSettings_0_0 : EquipmentSettings_0_0
	{
		public const string CValueEquipment = "RAW";
		public const string CKeySelf = "RAW settings";
		private const string CKeySampleProperty = "a property";
		private string m_aProperty = "";

		public RawSettings_0_0(Settings.Settings settings, Schema.Schema schema)
			:base(CValueEquipment, settings, schema)
		{
		}

		public string SampleProperty
		{
			get
			{
				return m_aProperty;
			}
			set
			{
				m_aProperty = value;
			}
		}
		public override string GetKeyString()
		{
			return CKeySelf;
		}

		public override bool Validate()
		{
			return true;
		}

		public override Dictionary<string, object> ToObject(float version)
		{
			Dictionary<string, object> settingsObject = base.ToObject(version);

			return settingsObject;
		}

		public override bool FromObject(object obj, float version)
		{
			bool success = base.FromObject(obj, version);

			return success;
		}
	}
}
