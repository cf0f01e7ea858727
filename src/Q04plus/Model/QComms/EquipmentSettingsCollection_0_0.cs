using System;
using System.Collections.Generic;
using System.Linq;

namespace Workbench.Q04plus.Model.QComms
{
  /// <summary>
  /// Holds per-equipment settings keyed by lower-case name; lookups are case-sensitive, so callers
  /// must pass lower-case keys.
  /// </summary>
  public class EquipmentSettingsCollection_0_0 : Model
  {
    public const string CKeySelf = "EquipmentSettingsCollection";

    Dictionary<string, EquipmentSettings_0_0> m_equipmentSettings;

    public EquipmentSettingsCollection_0_0( Settings.Settings settings, Schema.Schema schema )
      : base( settings, schema )
    {
      m_equipmentSettings = new Dictionary<string, EquipmentSettings_0_0>();

      // Keys are lowered here so the dictionary only ever holds lower-case names.
      m_equipmentSettings[ "cm910".ToLower() ] = new CM910Settings_0_0( settings, schema );
      m_equipmentSettings[ "Q71".ToLower() ] = new Q71Settings_0_0( settings, schema );
      m_equipmentSettings[ "RAW".ToLower() ] = new RawSettings_0_0( settings, schema );
      m_equipmentSettings[ "TAIT".ToLower() ] = new TaitRadioSettings_0_0( settings, schema );
    }

    public Dictionary<string, EquipmentSettings_0_0> Settings
    {
      get { return m_equipmentSettings; }
      set { m_equipmentSettings = value; }
    }

    public override string GetKeyString()
    {
      return EquipmentSettingsCollection_0_0.CKeySelf;
    }

    public override bool Validate()
    {
      return false;
    }

    /// <summary>
    /// Returns null for an unknown equipment name instead of throwing.
    /// </summary>
    public EquipmentSettings_0_0 GetSettings( string equipment )
    {
      if ( m_equipmentSettings.ContainsKey( equipment ) )
        return m_equipmentSettings[ equipment ];
      else
        return null;
    }

    /// <summary>
    /// Returns an object that represent the underlying state of the class instance. This can then be used with
    /// Json.net to serialise the contents as a Json string.
    /// </summary>
    /// <param name="version">The version of the serialisation to produce.</param>
    /// <returns>A generic object that represents the current underlying state of this class instance.</returns>
    public Dictionary<string, object> ToObject( float version, string equipment )
    {
      // Unknown equipment serialises to an empty dictionary rather than null.
      if ( m_equipmentSettings.ContainsKey( equipment ) )
        return m_equipmentSettings[ equipment ].ToObject( version );
      else
        return new Dictionary<string, object>();
    }

    /// <summary>
    /// Reinitialse from object with the specified version number of the serialised object.
    /// </summary>
    /// <param name="obj">The object from Json.net to initialse this instance with.</param>
    /// <param name="version">The passed object version number.</param>
    /// <returns>A boolean indicating whether or not the initialisation was successful.</returns>
    public bool FromObject( object obj, float version, string equipment )
    {
      // Call the base class to setup the Match attributes
      bool result = base.FromObject( obj, version );

      // The base result is returned even when the equipment is unknown and no sub-model is loaded.
      if ( m_equipmentSettings.ContainsKey( equipment ) )
      {
        // If obj is not a JObject this yields null, which is passed on to the sub-model as is.
        Newtonsoft.Json.Linq.JObject json = obj as Newtonsoft.Json.Linq.JObject;

        // And then call the sub component models
        m_equipmentSettings[ equipment ].FromObject( json, version );
      }
      return result;
    }
  } // class EquipmentSettingsCollection_0_0
} // namespace Workbench.Q04plus.Model.QComms
