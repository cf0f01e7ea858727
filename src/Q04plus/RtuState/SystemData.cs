/*
 * Holds a snapshot of RTU system state as a model keyed under RtuState. The state covers identity
 * strings, application and bootloader info, supply voltage, error flags, board temperature, reset
 * count, run hours, clock time, network settings and diagnostics categories. Each field starts
 * with a default, so a fresh instance can be read before any values are filled in. Validate
 * accepts any contents.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Workbench.Q04plus.RtuState
{
	public class SystemData : Model.Model
	{
		/// <summary>
		/// GetKeyString returns this constant as the model's key.
		/// </summary>
		public const string CKeySelf = "RtuState";
		public const string CKeySettingsOptionDiagnosticsCategories = "categories";
		public const string CKeySettingsOptionSelfTest = "selfTest";
		public const string CKeySettingsOptionSelfTestTests = "tests";

		public string SerialNumber = "";
		public string MACAddress = "";
		public CApplicationInfo ApplicationInfo = new CApplicationInfo();
		public CApplicationInfo BootloaderInfo = new CApplicationInfo();
		public float SupplyVoltage = 0.0f;
		public CCurrentErrors CurrentErrors = new CCurrentErrors();
		public BoardTemperature Temperature = new BoardTemperature();
		public CResetCounters ResetCounters = new CResetCounters();
		public double RunHours = 0.0;
		public DateTime RTCTime = new DateTime();
		public CNetworkInfo NetworkInfo = new CNetworkInfo();


		public CDiagnosticsCategory DiagnosticsCategories = new CDiagnosticsCategory();


		public class CApplicationInfo
		{
			public string Name;
			public string Version;
			public int Issue;
			public string BuildDate;
			
		}

		public class CCurrentErrors
		{
			/// <summary>
			/// Each of the five error sources starts with a false flag, keyed by the protocol's
			/// name constants. Looking up any of those keys therefore succeeds before any errors
			/// are read.
			/// </summary>
			public Dictionary<string, bool> Flags = new Dictionary<string, bool>();

			public CCurrentErrors()
			{
				Flags[Comms.WorkbenchProtocol.RtuState.ReadCurrentErrors.C_SupplyVoltage] = false;
				Flags[Comms.WorkbenchProtocol.RtuState.ReadCurrentErrors.C_QCommsSlave] = false;
				Flags[Comms.WorkbenchProtocol.RtuState.ReadCurrentErrors.C_IPBMaster] = false;
				Flags[Comms.WorkbenchProtocol.RtuState.ReadCurrentErrors.C_DLP] = false;
				Flags[Comms.WorkbenchProtocol.RtuState.ReadCurrentErrors.C_MODBUSMaster] = false;
			}
		}

		public class BoardTemperature
		{
			public float Min;
			public float Max;
			public float Current;
		}

		public class CResetCounters
		{
			public int Resets;

		}

		public class CRunHours
		{
			public int Hours;
			public int Minutes;
		}

		public class CSelfTestTestResult
		{
			public bool Passed;
			public string Message;
			public string Value;
		}

		public class CNetworkInfo
		{
			/// <summary>
			/// These defaults stay in place until network values are assigned. Hostname starts
			/// empty.
			/// </summary>
			public string Address = "0.0.0.0";
			public string Netmask = "255.255.255.0";
			public string Gateway = "127.0.0.1";
			public string Hostname = "";
		}

		public class CDiagnosticsCategory
		{
			/// <summary>
			/// Both lists start empty rather than null, so callers can enumerate or add to them at
			/// once.
			/// </summary>
			public List<string> enabled = new List<string>();
			public List<string> saved = new List<string>();
		}

		public SystemData(Model.Settings.Settings settings, Model.Schema.Schema schema) : base(settings, schema)
		{
		}

		public override string GetKeyString()
		{
			return CKeySelf;
		}

		public override bool Validate()
		{
			// Always returns true, so no field contents are ever rejected.
			return true;
		}
	}
}
