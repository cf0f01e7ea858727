namespace Workbench.Q04plus.Model
{
    /// <summary>
    /// Base for client tasks: masters that reach their IO modules over the network, so they keep
    /// no serial port of their own.
    /// </summary>
    public abstract class Client : Master
    {
        public Client(Settings.Settings settings, Schema.Schema schema, string commsType)
            : base(settings, schema, commsType)
        {
            CommPort = CValueComPortEthernet;
        }

        public override string GetDescription()
        {
            return CommsType + " Client";
        }
    }
}
