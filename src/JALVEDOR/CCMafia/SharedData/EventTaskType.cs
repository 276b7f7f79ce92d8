/*
 * Three event task kinds: Normal (0, the default), Shop (1) and Web (2).
 */
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.SharedData
{
    public enum EventTaskType
    {
        Normal = 0,
        Shop = 1,
        Web = 2,
    }
}
