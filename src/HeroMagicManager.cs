/*
 * Declares a class with a constructor, CastSpeel and Update, each with an empty body.
 */
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Data;

public class HeroMagicManager
{
    public HeroMagicManager()
    {
        
    }

    public void CastSpeel()
    {
        
    }

    public void Update()
    {

    }
}
