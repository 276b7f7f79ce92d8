namespace JALVEDOR.CCMafia.Hero
{
	public class HeroConsts
	{
        // ShareData.
        public const string HERO_SHARE_DATA_ID = "JALVEDOR.SharedData.HeroData";

        /// <summary>
        /// This is the unique ID of the first shipped hero.
        /// </summary>
        public const int HERO_DEFAULT_ID = 441;

        // Constants defined.

        // Hero devours hero num is, Max 5 Hero
        public const int MAX_DEVOURS_HERO_NUM = 5;
        public const int HERO_RECRUIT_MAX_NUM = 3;
        public enum Hero_Hire_Model
        {
            Gold,
            Cred,
            Coin
        }
        //Max number of hero List Has, PerTen usNeed cred.
        public const int MAX_CREATEHERONUM = 5;
        
        public const int HERO_DEADTIME_1 = 10;
        public const int HERO_DEADTIME_2 = 15;
        public const int MAX_LEVELS_PER_SKILLS = 9;
        public const int MAX_LEVELS_PER_TALENT = 5;
        /// <summary>
        /// Talent ID that marks no valid talent.
        /// </summary>
        public const int INVALID_TALENT_ID = 1;
	}
}
