/*
 * Abstract model base that adds no state of its own; its memento is exactly the dictionary the
 * base Model builds for the requested version.
 */
using System.Collections.Generic;

namespace Workbench.Q04plus.Model
{
  public abstract class DataTableMapping : Model
  {
    #region "Constructors"
    public DataTableMapping(Settings.Settings settings, Schema.Schema schema)
      : base(settings, schema)
    {
    }
    #endregion

    #region "Mementos"
    public override Dictionary<string, object> ToObject(float version)
    {
      Dictionary<string, object> theMemento = base.ToObject(version);

      // we don't have any simple members to remember

      return theMemento;
    }
    #endregion
  }
}
