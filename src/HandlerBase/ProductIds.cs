/*
 * Holds the product identifier string constant for the Q04Plus.
 */
namespace Workbench.HandlerBase
{
    internal class ProductIds
    {
        public const string Q04Plus = "0x002C";
    }
}
