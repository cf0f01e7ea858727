/*
 * Models one SDI-12 measurement: sensor number, sampling interval, CRC and concurrent-mode flags,
 * a count of values, and a fixed array of eight MeasuredValue entries. LoadDynamicProperties adds
 * all eight values to a property grid as rows with consecutive ids and remembers the first id.
 * After that, each change to NumValues shows only the first NumValues rows. SetValues fills the
 * object from received data and SendWriteSDI12Measurement hands the current state to the packet
 * handler. LoadFromDisk and SaveToDisk move the state to and from an INI file, with one section
 * for the measurement and one for each value in use.
 */
using System;

using Comms.XL4;
using WorkshopPropertyGrid;
using VisualHint.SmartPropertyGrid;
using VellaZa.Controls;
using System.ComponentModel;

namespace Workbench.XL4.SDI12
{
    public class Measurement
    {
        /// <summary>
        /// Sets both the array length and the number of grid rows, so NumValues must stay within 1
        /// to 8, which is the range its validator allows in the grid.
        /// </summary>
        private const int MAX_VALUES = 8;

        /// <summary>
        /// Stays null until LoadDynamicProperties runs, and UpdateVisibleValues returns early while
        /// it is null, so NumValues can be set before any grid exists.
        /// </summary>
        private WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings = null;
        private int _sensorNumber = 0;
        /// <summary>
        /// Set only by the constructor, because MeasurementNumber has no setter and LoadFromDisk
        /// does not read it.
        /// </summary>
        private int _measurementNumber = 0;
        private int _samplingInterval = 1;
        private bool _useCRC = false;
        private bool _modeConcurrent = false;
        private int _raiOffset = 0;
        private int _numValues = 1;

        private MeasuredValue[] _measuredValues = new MeasuredValue[MAX_VALUES];
        /// <summary>
        /// Holds the grid id of the "Measured Value 1" row, and values 2 to 8 follow at +1 to +7;
        /// if id is 40 on entry, the rows take 40 to 47 and id leaves as 48.
        /// </summary>
        private int _measVal1Id = 0;

        public Measurement(int MeasNum)
        {
            _measurementNumber = MeasNum;

            for (int a = 0; a < MAX_VALUES; a++)
            {
                // Every slot is filled here, so later code that indexes the array finds an object
                // at each of the eight positions.
                _measuredValues[a] = new MeasuredValue();
            }
        }

        public void LoadDynamicProperties(WorkshopPropertyGrid.WorkshopPropertyGrid propGrid, PropertyEnumerator rootEnum, ref int id)
        {
            _wpgSettings = propGrid;
            // Captured before the loop advances id, so it names the first appended row.
            _measVal1Id = id;

            for (int a = 0; a < MAX_VALUES; a++)
            {
                // The label and the property name both use a + 1, so the row "Measured Value 3"
                // targets MeasVal3, which is _measuredValues[2].
                _wpgSettings.AppendProperty(rootEnum, id++, string.Format("Measured Value {0}", a + 1), this, string.Format("MeasVal{0}", a + 1), "Defines the scaling required to convert from the transducer to an RAI");
            }

            // Hides surplus rows straight away; with the default count of 1, only "Measured Value
            // 1" stays visible.
            this.UpdateVisibleValues();
        }

        private void UpdateVisibleValues()
        {
            if (_wpgSettings == null)
                return;

            for (int a = 0; a < MAX_VALUES; a++)
            {
                // Relies on the eight rows having consecutive ids starting at _measVal1Id.
                PropertyEnumerator pEnum = _wpgSettings.FindProperty(_measVal1Id + a);
                // With NumValues 3, indices 0 to 2 are shown and 3 to 7 are hidden.
                _wpgSettings.ShowProperty(pEnum, (a < _numValues));
            }
        }

        public void SendWriteSDI12Measurement(XL4PacketHandler packetHandler)
        {
            // All eight entries are passed along with the count, whatever the count is.
            packetHandler.SendWriteSDI12Measurement(_sensorNumber, _measurementNumber, _samplingInterval, _useCRC, _modeConcurrent, _numValues, _measuredValues);
        }

        /// <summary>
        /// Values must hold at least MAX_VALUES entries, because all eight are copied whatever
        /// NumValues is, and a shorter array throws IndexOutOfRangeException. Fields are written
        /// directly, so grid row visibility is not refreshed here.
        /// </summary>
        public void SetValues(int SensorNum, int SamplingInt, bool UseCRC, bool Mode, int NumValues, MeasuredValue[] Values)
        {
            _sensorNumber = SensorNum;
            _samplingInterval = SamplingInt;
            _useCRC = UseCRC;
            _modeConcurrent = Mode;
            _numValues = NumValues;

            for (int a = 0; a < MAX_VALUES; a++)
            {
                // Copies into the existing objects instead of replacing them, so the array keeps
                // the same MeasuredValue instances.
                _measuredValues[a].SetValues(Values[a]);
            }
        }

        /// <summary>
        /// Values go through the properties, so the NumValues setter also updates the visible rows.
        /// Missing keys give sensor 0, interval 1, CRC off, normal mode and one value.
        /// </summary>
        public void LoadFromDisk(string Category, IniFile loadFile)
        {
            this.SensorNumber = loadFile.IniReadInt(Category, "SensorNumber", 0);
            this.SamplingInterval = loadFile.IniReadInt(Category, "SamplingInterval", 1);
            this.UseCRC = loadFile.IniReadBool(Category, "UseCRC", false);
            this.Mode = loadFile.IniReadBool(Category, "Mode", false);
            this.NumValues = loadFile.IniReadInt(Category, "NumValues", 1);

            // Only the first NumValues entries are loaded, and the rest keep their earlier
            // contents; the Category "M1" gives the sections "M1-0", "M1-1" and so on.
            for (int a = 0; a < _numValues; a++)
            {
                _measuredValues[a].LoadFromDisk(string.Format("{0}-{1}", Category, a), loadFile);
            }
        }

        public void SaveToDisk(string Category, IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "SensorNumber", _sensorNumber.ToString());
            saveFile.IniWriteValue(Category, "SamplingInterval", _samplingInterval.ToString());
            saveFile.IniWriteValue(Category, "UseCRC", _useCRC.ToString());
            saveFile.IniWriteValue(Category, "Mode", _modeConcurrent.ToString());
            saveFile.IniWriteValue(Category, "NumValues", _numValues.ToString());

            // Mirrors the load loop, so entries past NumValues are not written.
            for (int a = 0; a < _numValues; a++)
            {
                _measuredValues[a].SaveToDisk(string.Format("{0}-{1}", Category, a), saveFile);
            }
        }

        [SortedProperty(1)]
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255)]
        [Description("The Id of the sensor connected to the SDI bus. Range 0 to 255")]
        [DisplayName("Sensor Number")]
        public int SensorNumber
        {
            get { return _sensorNumber; }
            set { _sensorNumber = value; }
        }

        [SortedProperty(2)]
        [PropertyValidator(typeof(PropertyValidatorRange), 0, 255)]
        [Description("The Id the measurement in relation to this sensor. Range 0 to 255")]
        [DisplayName("Measurement Number")]
        public int MeasurementNumber
        {
            get { return _measurementNumber; }
        }

        /// <summary>
        /// Supplies the unit text shown beside SamplingInterval by its unit look and "editunit"
        /// feel.
        /// </summary>
        [ValueAddedToProperty("unit", "SamplingInterval")]
        public string SamplingIntervalUnit
        {
            get { return "second(s)"; }
        }

        [SortedProperty(3)]
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 65535)]
        [PropertyLook(typeof(PropertyUnitLook))]
        [PropertyFeel("editunit")]
        [Description("How often the sensor is read. Specified in seconds. Range 1 to 65535")]
        [DisplayName("Sampling Interval")]
        public int SamplingInterval
        {
            get { return _samplingInterval; }
            set { _samplingInterval = value; }
        }

        [SortedProperty(4)]
        [PropertyValueDisplayedAs("Yes", "No")]
        [Description("Set this only if this sensor supports CRC.")]
        [DisplayName("Use CRC")]
        public bool UseCRC
        {
            get { return _useCRC; }
            set { _useCRC = value; }
        }

        [SortedProperty(5)]
        [PropertyValueDisplayedAs("Concurrent", "Normal")]
        [Description("Set this only if the sensor supports concurrent readings.")]
        [DisplayName("Mode")]
        public bool Mode
        {
            get { return _modeConcurrent; }
            set { _modeConcurrent = value; }
        }

        /// <summary>
        /// SortedProperty 7 places this row after RAI offset (6) in the grid, although it is
        /// declared before it.
        /// </summary>
        [SortedProperty(7)]
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 8)]
        [Description("Specifies how many values are associated with this measurement. Range 1 to 8")]
        [DisplayName("Number of Values")]
        public int NumValues
        {
            get { return _numValues; }
            set 
            { 
                _numValues = value; 
                // A count changed in the grid shows or hides value rows at once.
                this.UpdateVisibleValues();
            }
        }

        /// <summary>
        /// Neither SaveToDisk nor SendWriteSDI12Measurement includes this value.
        /// </summary>
        [SortedProperty(6)]
        [ReadOnly(true)]
        [Description("The RAI base offset for values within this measurement. Only updated when these setting are uploaded to teh RTU.")]
        [DisplayName("RAI offset")]
        public int RAIOffset
        {
            get { return _raiOffset; }
            set { _raiOffset = value; }
        }

        /// <summary>
        /// Browsable(false) keeps MeasVal1 to MeasVal8 out of the default property list, so they
        /// reach the grid only through the rows appended in LoadDynamicProperties.
        /// </summary>
        [SortedProperty(8)]
        [Browsable(false)]
        [TypeConverter(typeof(MeasuredValueConverter))]
        public MeasuredValue MeasVal1
        {
            get { return _measuredValues[0]; }
            set { _measuredValues[0] = value; }
        }

        [SortedProperty(9)]
        [Browsable(false)]
        [TypeConverter(typeof(MeasuredValueConverter))]
        public MeasuredValue MeasVal2
        {
            get { return _measuredValues[1]; }
            set { _measuredValues[1] = value; }
        }

        [SortedProperty(10)]
        [Browsable(false)]
        [TypeConverter(typeof(MeasuredValueConverter))]
        public MeasuredValue MeasVal3
        {
            get { return _measuredValues[2]; }
            set { _measuredValues[2] = value; }
        }

        [SortedProperty(11)]
        [Browsable(false)]
        [TypeConverter(typeof(MeasuredValueConverter))]
        public MeasuredValue MeasVal4
        {
            get { return _measuredValues[3]; }
            set { _measuredValues[3] = value; }
        }

        [SortedProperty(12)]
        [Browsable(false)]
        [TypeConverter(typeof(MeasuredValueConverter))]
        public MeasuredValue MeasVal5
        {
            get { return _measuredValues[4]; }
            set { _measuredValues[4] = value; }
        }

        [SortedProperty(13)]
        [Browsable(false)]
        [TypeConverter(typeof(MeasuredValueConverter))]
        public MeasuredValue MeasVal6
        {
            get { return _measuredValues[5]; }
            set { _measuredValues[5] = value; }
        }

        [SortedProperty(14)]
        [Browsable(false)]
        [TypeConverter(typeof(MeasuredValueConverter))]
        public MeasuredValue MeasVal7
        {
            get { return _measuredValues[6]; }
            set { _measuredValues[6] = value; }
        }

        [SortedProperty(15)]
        [Browsable(false)]
        [TypeConverter(typeof(MeasuredValueConverter))]
        public MeasuredValue MeasVal8
        {
            get { return _measuredValues[7]; }
            set { _measuredValues[7] = value; }
        }

    }
}
