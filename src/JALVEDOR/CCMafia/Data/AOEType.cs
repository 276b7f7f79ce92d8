using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    /// <summary>
    /// Zero is an unknown value, so an unset field matches no real splash type.
    /// </summary>
    public enum AOEType
    {
        Unknown0 = 0,
        IndividualProjectiles = 1,
        TargetCenteredSplash = 2,
    }
}
