/*
 * Resource kinds; Gold is zero and default, and Unknown sits last at 2.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    public enum ResourceType
    {
        Gold = 0,
        Crystal = 1,
        Unknown = 2
    }
}
