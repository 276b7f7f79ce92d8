/*
 * Five battle sound-effect channels, GunShot through Explosion, with implicit values 0 to 4.
 */
using JALVEDOR.CCMafia.Audio;

namespace JALVEDOR.CCMafia.Audio
{
    public enum BattleSoundEffectsChannel
    {
        GunShot,
        Death,
        Punch,
        Missile,
        Explosion
    }
}
