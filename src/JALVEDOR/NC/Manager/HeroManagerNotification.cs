/*
 * Lists the notification keys for hero management, mostly as request and response pairs: the hero
 * list, hero creation, talent reroll and its confirmation, hero locking, consuming heroes and
 * adding hero slots. Revive, star upgrade, building binding and base protection appear only as
 * requests, and a battle-death key ends the list.
 */
namespace JALVEDOR.NC.Manager
{
    public static class HeroManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.HeroManager.";

		public const string REQUST_HERO_LIST						= PREFIX+"REQEUST_HERO_LIST";
		public const string RECEIVED_HERO_LIST						= PREFIX+"RECEIVED_HERO_LIST";

        public const string HERO_RESPONSE_CREATEHERO                = PREFIX + "HERO_RESPONSE_CREATEHERO";
        public const string HERO_REQUEST_CREATEHERO                 = PREFIX + "HERO_MSG_REQUEST_CREATEHERO";

        /// <summary>
        /// Rerolling a talent takes two steps, as the comments state: this pair covers the reroll
        /// itself, and the confirm pair below covers replacing the talent.
        /// </summary>
        public const string HERO_REQUEST_REROLL_TALENT              = PREFIX + "HERO_REQUEST_REROLL_TALENT";//重随天赋请求
        public const string HERO_RESPONSE_REROLL_TALENT             = PREFIX + "HERO_RESONSE_REROLL_TALENT";//重随天赋返回

        public const string HERO_REQUEST_CONFIRM_REROLL_TALENT      = PREFIX + "HERO_REQUEST_CONFIRM_REROLL_TALENT";//重随天赋替换请求
        public const string HERO_RESPONSE_CONFIRM_REROLL_TALENT     = PREFIX + "HERO_RESPONSE_CONFIRM_REROLL_TALENT";//重随天赋替换返回

        public const string HERO_REQUEST_ISLOCK_HERO                = PREFIX + "HERO_REQUEST_ISLOCK_HERO";//是否锁住英雄请求
        public const string HERO_RESPONSE_ISLOCK_HERO               = PREFIX + "HERO_RESONSE_ISLOCK_HERO";//是否锁住英雄返回

        public const string HERO_REQUEST_CONSUME_HERO               = PREFIX + "HERO_REQUEST_CONSUME_HERO";//消耗英雄请求
        public const string HERO_RESPONSE_CONSUME_HERO              = PREFIX + "HERO_RESONSE_CONSUME_HERO";//消耗英雄返回

        /// <summary>
        /// No response constant is declared here for this key, nor for the upgrade-star,
        /// building-bind and set-base requests below.
        /// </summary>
        public const string HERO_REQUEST_REVIVE_HERO                = PREFIX + "HERO_REQUEST_REVIVE_HERO";//复活英雄请求
        
        public const string HERO_REQUEST_UPGRADESTAR_HERO           = PREFIX + "HERO_REQUEST_UPGRADESTAR_HERO";//英雄升星请求

        public const string HERO_REQUEST_BUILDING_BIND_HERO         = PREFIX + "HERO_REQUEST_BUILDING_BIND_HERO";//建筑绑定英雄 领主台

        public const string HERO_REQUEST_ADD_NEW_HERO_GRID          = PREFIX + "HERO_REQUEST_ADD_NEW_HERO_GRID";
        public const string HERO_RESPONSE_ADD_NEW_HERO_GRID          = PREFIX + "HERO_RESPONSE_ADD_NEW_HERO_GRID";

        public const string HERO_REQUEST_SET_BASE                   = PREFIX + "HERO_REQUEST_SET_BASE";//开启基地保护buff


        #region 战斗死亡
        /// <summary>战斗死亡重生</summary>
        public const string HERO_KILLED                             = "HERO_KILLED";
        #endregion
    }
}
