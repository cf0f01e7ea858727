namespace Workbench.Q04plus.Model
{
    /// <summary>
    /// A placeholder module: reserves IO points in the data table without any comms behind them.
    /// </summary>
    public class PlaceHolder : IOModule
    {
        public const string CKeySelf = "placeholder";

        public PlaceHolder(Settings.Settings settings, Schema.Schema schema, Model owner)
            : base(settings, schema, owner, true, CCommsTypePlaceHolder)
        {
        }

        public override string GetKeyString()
        {
            return CKeySelf;
        }
    }
}
