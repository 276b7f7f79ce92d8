using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    /// <summary>
    /// Zero is Single: one target, no splash.
    /// </summary>
    public enum AOEType
    {
        Single = 0,
        IndividualProjectiles = 1,
        TargetCenteredSplash = 2,
    }
}
