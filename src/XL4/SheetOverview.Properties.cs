/*
 * Holds RTU overview values for display in a SmartPropertyGrid: firmware details, reset counters,
 * status and health flags. Plain values are stored by their setters. The DLP, COS and health-flag
 * entries are worked out on each read from two write-only flag words. Category and property order
 * come from the SortedCategory and SortedProperty attributes, not from declaration order. Each
 * temperature gets a °C unit through a companion property.
 */
using System;
using VisualHint.SmartPropertyGrid;

namespace Workbench.XL4
{
  class SheetOverviewProperties
  {
    /// <summary>
    /// Counters and flag words start at 0, so before any update every health flag reads OK and DLP
    /// reads "No DLP installed".
    /// </summary>
    private int _clockResets;
    private int _externalResets;
    private int _powerResets;
    private int _healthFlags;
    private int _enabledFlags;
    /// <summary>
    /// These defaults are what the grid shows until the setters are called.
    /// </summary>
    private string _macAddress = "??????";
    private string _serialNo = "****";
    private string _bootRev = "N/A";
    private string _issueRev = "N/A";
    private string _issueNum = "N/A";
    private string _issueDate = "N/A";
    private int _temperature;
    private int _minTemp;
    private int _maxTemp;

    #region ReadOnly attributes from u-Talk

  /// <summary>
  /// Write-only, so the flag words are never shown directly; the string properties below decode
  /// them.
  /// </summary>
  public int HealthFlags
  {
    set { _healthFlags = value; }
  }

  public int EnabledFlags
  {
    set { _enabledFlags = value; }
  }
    #endregion

    /// <summary>
    /// SortedCategory puts Firmware Details first; RTU Status is 2, System Resets 3 and RTU Health
    /// Flags 4.
    /// </summary>
    [System.ComponentModel.Category("Firmware Details")]
    [System.ComponentModel.ReadOnly(true)]
    [SortedProperty(1)]
    [System.ComponentModel.Description("Unique identifier for this RTU. This identifier is required when purchasing option codes.")]
    [SortedCategory("Firmware Details", 1)]
    [System.ComponentModel.DisplayName("Serial Number")]
    public string SerialNo { get { return _serialNo; } set { _serialNo = value; } }

    [System.ComponentModel.Category("Firmware Details")]
    [SortedProperty(2)]
    [System.ComponentModel.DisplayName("Issue Revision")]
    [System.ComponentModel.Description("The overall issue version number for the installed firmware.")]
    [System.ComponentModel.ReadOnly(true)]
    public string IssueRev { get { return _issueRev; } set { _issueRev = value; } }

    /// <summary>
    /// Kept as a string like the other firmware details, so the "N/A" default fits the type.
    /// </summary>
    [System.ComponentModel.Category("Firmware Details")]
    [System.ComponentModel.Description("The internal firmware number. An issue number of 9999 represents a field test release.")]
    [System.ComponentModel.ReadOnly(true)]
    [SortedProperty(3)]
    [System.ComponentModel.DisplayName("Issue Number")]
    public string IssueNum { get { return _issueNum; } set { _issueNum = value; } }

    [System.ComponentModel.Category("Firmware Details")]
    [System.ComponentModel.Description("The date of issue for this build of firmware.")]
    [System.ComponentModel.ReadOnly(true)]
    [SortedProperty(4)]
    [System.ComponentModel.DisplayName("Issue Date")]
    public string IssueDate { get { return _issueDate; } set { _issueDate = value; } }

    [System.ComponentModel.Category("Firmware Details")]
    [System.ComponentModel.ReadOnly(true)]
    [SortedProperty(5)]
    [System.ComponentModel.DisplayName("Boot Strap Revision")]
    [System.ComponentModel.Description("The firmware revision for the boot strap loader.")]
    public string BootRev { get { return _bootRev; } set { _bootRev = value; } }

    [System.ComponentModel.Category("Firmware Details")]
    [System.ComponentModel.ReadOnly(true)]
    [SortedProperty(6)]
    [System.ComponentModel.DisplayName("MAC Address")]
    [System.ComponentModel.Description("A globally unique address for this device.")]
    public string MACAddress { get { return _macAddress; } set { _macAddress = value; } }

    /// <summary>
    /// Display names do not follow the property names: ExternalResets shows as "Power Resets",
    /// ClockResets as "Watchdog Resets" and PowerResets as "Software Resets".
    /// </summary>
    [System.ComponentModel.Category("System Resets")]
    [SortedProperty(20)]
    [System.ComponentModel.DisplayName("Power Resets")]
    [System.ComponentModel.Description("The number of times the RTU has reset due to an external reset. Power supply brown outs etc.")]
    [System.ComponentModel.ReadOnly(true)]
    [SortedCategory("System Resets", 3)]
    public int ExternalResets { get { return _externalResets; } set { _externalResets = value; } }

    [System.ComponentModel.Category("System Resets")]
    [SortedProperty(22)]
    [System.ComponentModel.DisplayName("Software Resets")]
    [System.ComponentModel.Description("The number resets caused by software.")]
    [System.ComponentModel.ReadOnly(true)]
    public int PowerResets { get { return _powerResets; } set { _powerResets = value; } }

    /// <summary>
    /// SortedProperty 21 places this between ExternalResets (20) and PowerResets (22).
    /// </summary>
    [System.ComponentModel.Category("System Resets")]
    [SortedProperty(21)]
    [System.ComponentModel.DisplayName("Watchdog Resets")]
    [System.ComponentModel.Description("The number of times the RTU has reset due to internal watchdog timeouts.")]
    [System.ComponentModel.ReadOnly(true)]
    public int ClockResets { get { return _clockResets; } set { _clockResets = value; } }

    [System.ComponentModel.Category("RTU Status")]
    [SortedProperty(10)]
    [System.ComponentModel.DisplayName("DLP")]
    [System.ComponentModel.Description("Indicates if the DLP is loaded and/or executing.")]
    [System.ComponentModel.ReadOnly(true)]
    [SortedCategory("RTU Status", 2)]
    public string DLP
    {
      // Bit 0x0020 must be set before bit 0x0002 is checked. For example, 0x0022 gives "Running",
      // 0x0020 gives "Stopped", and 0x0002 alone gives "No DLP installed".
      get
      {
        if ((this._enabledFlags & 0x0020) == 0) return "No DLP installed";
        if ((this._enabledFlags & 0x0002) != 0) return "Running";
        else return "Stopped";
      }
    }

    [System.ComponentModel.Category("RTU Status")]
    [System.ComponentModel.ReadOnly(true)]
    [SortedProperty(11)]
    [System.ComponentModel.DisplayName("Change Of State (COS)")]
    [System.ComponentModel.Description("If change of state is enabled then the RTU will send unsolicited IO update packets to the base station.")]
    public string COSEnabled
    {
      get
      {
        // Only bit 0x0004 of the enabled flags matters; 0x0006 reads "Enabled" and 0x0002 reads
        // "Disabled".
        if ((this._enabledFlags & 0x0004) != 0) return "Enabled";
        else return "Disabled";
      }
    }

    /// <summary>
    /// ValueAddedToProperty attaches this string as the "unit" value of Temperature, for
    /// PropertyUnitLook to display next to the number.
    /// </summary>
    [ValueAddedToProperty("unit", "Temperature")]
    public string TemperatureUnit { get { return "°C"; } }
    /// <summary>
    /// Body temperature of SOC processor
    /// </summary>
    [SortedProperty(12)]
    [PropertyLook(typeof(PropertyUnitLook))]
    [System.ComponentModel.Category("RTU Status")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Description("The current temperature as reported by the CPU of the RTU")]
    [System.ComponentModel.DisplayName("Module Temperature")]
    public int Temperature { get { return _temperature; } set { _temperature = value; } }

    /// <summary>
    /// Uses the same pairing as TemperatureUnit, keyed to MinTemperature by name, so renaming that
    /// property breaks the link.
    /// </summary>
    [ValueAddedToProperty("unit", "MinTemperature")]
    public string MinTemperatureUnit { get { return "°C"; } }
    [PropertyLook(typeof(PropertyUnitLook))]
    [SortedProperty(13)]
    [System.ComponentModel.Category("RTU Status")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Description("The lowest temperature as reported by the CPU of the RTU since the last time the statistic were reset.")]
    [System.ComponentModel.DisplayName("Module Temperature (min)")]
    public int MinTemperature { get { return _minTemp; } set { _minTemp = value; } }

    [ValueAddedToProperty("unit", "MaxTemperature")]
    public string MaxTemperatureUnit { get { return "°C"; } }
    [PropertyLook(typeof(PropertyUnitLook))]
    [SortedProperty(14)]
    [System.ComponentModel.Category("RTU Status")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Description("The highest temperature as reported by the CPU of the RTU since the last time the statistic were reset.")]
    [System.ComponentModel.DisplayName("Module Temperature (max)")]
    public int MaxTemperature { get { return _maxTemp; } set { _maxTemp = value; } }

    /// <summary>
    /// Health flags read the opposite way from the enabled flags: a clear bit means OK and a set
    /// bit means FAIL. For example, 0x0011 shows Main Comms and Analogue Inputs as FAIL and the
    /// other two as OK.
    /// </summary>
    [SortedProperty(30)]
    [System.ComponentModel.DisplayName("Main Comms")]
    [System.ComponentModel.Description("Indicates the success of the last Change of State attempt when communicating to DATRAN using the VellaZa Comms protocol.")]
    [System.ComponentModel.ReadOnly(true)]
    [SortedCategory("RTU Health Flags", 4)]
    public string HFMainComms
    {
      get
      {
        // Tests bit 0x0001 only; the other bits belong to the entries below.
        if ((this._healthFlags & 0x0001) == 0) return "OK";
        else return "FAIL";
      }
    }

    [System.ComponentModel.Category("RTU Health Flags")]
    [SortedProperty(31)]
    [System.ComponentModel.DisplayName("Peripheral Comms")]
    [System.ComponentModel.Description("Indicates the success communicating with a peripheral device via the RS485 port.")]
    [System.ComponentModel.ReadOnly(true)]
    public string HFPeripheralComms
    {
      get
      {
        // Bit 0x0080 is the highest bit decoded from the health flags.
        if ((this._healthFlags & 0x0080) == 0) return "OK";
        else return "FAIL";
      }
    }

    [System.ComponentModel.Category("RTU Health Flags")]
    [SortedProperty(32)]
    [System.ComponentModel.DisplayName("Analogue Inputs")]
    [System.ComponentModel.Description("Indicates that at least one of the Analogue Inputs is out of range (as selected via the Error LED Masks settings).")]
    [System.ComponentModel.ReadOnly(true)]
    public string HFAnalog
    {
      get
      {
        // Bit 0x0010 covers all analogue inputs together, so one set bit marks the whole group as
        // FAIL.
        if ((this._healthFlags & 0x0010) == 0) return "OK";
        else return "FAIL";
      }
    }

    [System.ComponentModel.Category("RTU Health Flags")]
    [SortedProperty(33)]
    [System.ComponentModel.DisplayName("Digital Outputs")]
    [System.ComponentModel.Description("Indicates that at least one of the Digital Outputs is open circuit (as selected via the Error LED Masks settings).")]
    [System.ComponentModel.ReadOnly(true)]
    public string HFDigital
    {
      get
      {
        // Bit 0x0020 has the same value that marks an installed DLP in the enabled flags, but here
        // it is read from the health flags.
        if ((this._healthFlags & 0x0020) == 0) return "OK";
        else return "FAIL";
      }
    }

  }
}
