/// <summary>
/// Defines fixed numeric codes, byte-packed record layouts, option enums and interface contracts
/// for the game; there is no executable logic and no shared state. The nested Opcode enum assigns a
/// 16-bit number to each message name, grouped into blocks of hundreds. The Pack = 1 structs pin
/// field order and width, so Marshal can turn them into byte blocks and back with no padding. The
/// other enums and interfaces are independent declarations: currency, maintenance state, Tapjoy ad
/// callbacks, test results, turret aiming, grid placement, tween options, A* search hooks and asset
/// context. None of them calls another, so no call order applies.
/// </summary>
public static class CCMafiaMsgType {
    /// <summary>
    /// Backed by ushort, so every code must fit in 0..65535 and takes two bytes when stored.
    /// _MSG_INVALID is 0, which is also default(Opcode), so a zero-initialised field reads as
    /// invalid rather than as a real message. Values are unique, and changing one renumbers that
    /// message for every reader of the code.
    /// </summary>
    public enum Opcode : ushort {
        _MSG_INVALID = 0,
        /// <summary>
        /// The 500–534 block holds the codes whose names carry server roles (login, game, user,
        /// charge, center, db). After 534 the numbering jumps to 600, leaving 535–599 unassigned.
        /// </summary>
        _MSG_SERVER_REGISTER = 500,
        _MSG_GAMESERVER_CONNECTINFO = 501,
        _MSG_CLIENT_LOGINTOL = 502,
        _MSG_CLIENT_LOGINTOG = 503,
        _MSG_LOGINSERVER_VALIDATE = 504,
        _MSG_GAMESERVER_LOGINRESP = 505,
        _MSG_GAMESERVER_USERCLOSE = 506,
        _MSG_DBSERVER_ROLEINFO = 507,
        _MSG_GAMESERVER_ROLEINFO = 508,
        _MSG_USERSERVER_ROLEINFORESP = 509,
        _MSG_USERSERVER_UPDATEFRIENDSTATUS = 510,
        _MSG_CHARGESERVER_PAYMENT = 511,
        _MSG_CHARGESERVER_PAYMENTRESP = 512,
        _MSG_GAMESERVER_SENDGIFT = 513,
        _MSG_GAMESERVER_USERLEVEL = 514,
        _MSG_GAMESERVER_USERLEVELRESP = 515,
        _MSG_GAMESERVER_REGISTERTOCS = 516,
        _MSG_SERVER_KEEPACTIVE = 517,
        _MSG_CENTERSERVER_REGISTERGS = 518,
        _MSG_CENTERSERVER_REGISTERGSRESP = 519,
        _MSG_CHARGESERVER_GAMESERVERLIST = 520,
        _MSG_GAMESERVER_GAMESERVERLIST = 521,
        _MSG_GAMESERVER_LOGINLOG = 522,
        _MSG_CLIENT_GAMESERVERLIST = 523,
        _MSG_USERSERVER_DBSERVERID = 524,
        _MSG_GAMESERVER_USERSTATUS = 525,
        _MSG_USERSERVER_USERSTATUS = 526,
        _MSG_USERSERVER_UPDATELEVEL = 527,
        _MSG_CENTERSERVER_GETREFRESHMATCHNUM = 528,
        _MSG_GAMESERVER_CLOSE = 529,
        _MSG_GAMESERVER_GETUSERDATA = 530,
        _MSG_USERSERVER_GETDBSERVERID = 531,
        _MSG_USERSERVER_GETDBSERVERIDRESP = 532,
        _MSG_CLIENT_LOGINTOLRESP = 533,
        _MSG_CHARGESERVER_BUYGOODSLOG = 534,
        /// <summary>
        /// A separate 600–606 block, all under the CHARGESERVER prefix.
        /// </summary>
        _MSG_CHARGESERVER_GMBULLETIN = 600,
        _MSG_CHARGESERVER_SENDGIFT = 601,
        _MSG_CHARGESERVER_GMBAN = 602,
        _MSG_CHARGESERVER_DISCONNECTPLAYER = 603,
        _MSG_CHARGESERVER_GMSTOPCHAT = 604,
        _MSG_CHARGESERVER_USERSTATUS = 605,
        _MSG_CHARGESERVER_USERSTATUSRESP = 606,
        /// <summary>
        /// Client codes start at 1000. Requests are often followed directly by a response one
        /// higher, as in 1010 REQUEST_RANKINFO and 1011 RESP_RANKINFO, but this is not a rule: 1012
        /// REQUEST_CHAT pairs by name with 1025 RESP_CHAT.
        /// </summary>
        _MSG_REQUEST_CREATEROLE = 1000,
        _MSG_RESP_CREATEROLE = 1001,
        _MSG_RESP_ERROR_RETURN = 1002,
        _MSG_REQUEST_ACTIVE = 1003,
        _MSG_RESP_ACTIVE = 1004,
        _MSG_REQUEST_PLAYERINFO = 1005,
        _MSG_RESP_UPDATE_MONEY = 1006,
        _MSG_RESP_CHARGESUCCEEDTOPLAYER = 1007,
        _MSG_RESP_UPDATECREDIT = 1008,
        _MSG_RESP_UPDATERANK = 1009,
        _MSG_REQUEST_RANKINFO = 1010,
        _MSG_RESP_RANKINFO = 1011,
        _MSG_REQUEST_CHAT = 1012,
        _MSG_REQUEST_GETWORLDCHAT = 1013,
        _MSG_RESP_GETWORLDCHAT = 1014,
        _MSG_REQUEST_CHOOSEPLAYER = 1015,
        _MSG_REQUEST_CLIENTINITOVER = 1016,
        _MSG_REQUEST_BATTLEPLAYER = 1017,
        _MSG_RESP_BATTLEPLAYER = 1018,
        _MSG_REQUEST_FINISHBATTLE = 1019,
        _MSG_RESP_FINISHBATTLE = 1020,
        _MSG_REQUEST_UPDATEGUIDE = 1021,
        _MSG_REQUEST_CENTERSERVER = 1022,
        _MSG_RESP_UPDATECHOOSEPLAYERSOLDIER = 1023,
        _MSG_RESP_UPDATECHOOSEPLAYERRES = 1024,
        _MSG_RESP_CHAT = 1025,
        /// <summary>
        /// The 1100 block begins with CHAT_MESSAGE, which has neither prefix. The rest are email
        /// codes from 1101 to 1112.
        /// </summary>
        _MSG_CHAT_MESSAGE = 1100,
        _MSG_REQUEST_SENDEMAIL = 1101,
        _MSG_REQUEST_EMAILINFO = 1102,
        _MSG_RESP_EMAILINFO = 1103,
        _MSG_REQUEST_DELETEEMAIL = 1104,
        _MSG_REQUEST_READEMAIL = 1105,
        _MSG_RESP_READEMAIL = 1106,
        _MSG_REQUEST_EMAILGOODS = 1107,
        _MSG_RESP_EMAILGOODS = 1108,
        _MSG_RESP_UPDATEEMAILDB = 1109,
        _MSG_RESP_SENDEMAIL = 1110,
        _MSG_RESP_EMAILINFODB = 1111,
        _MSG_RESP_NEWEMAILNOTICE = 1112,
        /// <summary>
        /// Friend codes run from 1200 to 1213. Code 1211 uses the USERSERVER prefix even though it
        /// sits inside this client block.
        /// </summary>
        _MSG_REQUEST_ADDFRIEND = 1200,
        _MSG_RESP_ADDFRIEND = 1201,
        _MSG_REQUEST_DELFRIEND = 1202,
        _MSG_RESP_DELFRIEND = 1203,
        _MSG_REQUEST_FRIENDLIST = 1204,
        _MSG_RESP_FRIENDLIST = 1205,
        _MSG_RESP_FRIENDINFO = 1206,
        _MSG_RESP_ADDFRIENDAUTH = 1207,
        _MSG_REQUEST_FRIENDSTATUS = 1208,
        _MSG_RESP_FRIENDSTATUS = 1209,
        _MSG_RESP_FRIENDDB = 1210,
        _MSG_USERSERVER_DELFRIEND = 1211,
        _MSG_REQUEST_ADDENEMY = 1212,
        _MSG_RESP_ADDENEMY = 1213,
        /// <summary>
        /// Building codes run from 1300 to 1336. DELETEBUILD (1307/1308) and DELETEBUILDING
        /// (1325/1326) are distinct values, so the similar names must not be swapped.
        /// </summary>
        _MSG_REQUEST_CREATEBUILD = 1300,
        _MSG_RESP_CREATEBUILD = 1301,
        _MSG_REQUEST_BUILDINFO = 1302,
        _MSG_RESP_BUILDINFO = 1303,
        _MSG_RESP_BUILDCOMPLETE = 1304,
        _MSG_REQUEST_CANCELBUILD = 1305,
        _MSG_RESP_CANCELBUILD = 1306,
        _MSG_REQUEST_DELETEBUILD = 1307,
        _MSG_RESP_DELETEBUILD = 1308,
        _MSG_REQUEST_BUILDCREATING = 1309,
        _MSG_RESP_BUILDCREATING = 1310,
        _MSG_REQUEST_SPEEDBUILDING = 1311,
        _MSG_RESP_SPEEDBUILDING = 1312,
        _MSG_REQUEST_MOVEBUILD = 1313,
        _MSG_RESP_MOVEBUILD = 1314,
        _MSG_RESP_BUILDINGDEATHCOMPLETE = 1315,
        _MSG_RESP_CREATEBUILDINFO = 1316,
        _MSG_RESP_BUILDINFOFRIEND = 1317,
        _MSG_RESP_BUILDINFODB = 1318,
        _MSG_REQUEST_GAINRESBUILDING = 1319,
        _MSG_RESP_GAINRESBUILDING = 1320,
        _MSG_REQUEST_CHANGEBUILDING = 1321,
        _MSG_RESP_CHANGEBUILDING = 1322,
        _MSG_REQUEST_FILLSTORAGECREDIT = 1323,
        _MSG_RESP_FILLSTORAGECREDIT = 1324,
        _MSG_REQUEST_DELETEBUILDING = 1325,
        _MSG_RESP_DELETEBUILDING = 1326,
        _MSG_RESP_DELBUILDCOMPLETE = 1327,
        _MSG_REQUEST_ADDBUILDINGQUEUE = 1328,
        _MSG_RESP_ADDBUILDINGQUEUE = 1329,
        _MSG_RESP_REPAIRBUILDCOMPLETE = 1330,
        _MSG_REQUEST_BUILDINGSHOPING = 1331,
        _MSG_RESP_BUILDINGSHOPING = 1332,
        _MSG_REQUEST_UPGRADEWALL = 1333,
        _MSG_RESP_UPGRADEWALL = 1334,
        _MSG_REQUEST_BUILDINGBINDHERO = 1335,
        _MSG_RESP_BUILDINGBINDHERO = 1336,
        /// <summary>
        /// Soldier codes run from 1400 to 1417. The two speed-up requests, 1414 and 1415, have no
        /// RESP partner in this enum.
        /// </summary>
        _MSG_REQUEST_SOLDIERINFO = 1400,
        _MSG_RESP_SOLDIERINFO = 1401,
        _MSG_RESP_SOLDIERINFODB = 1402,
        _MSG_REQUEST_CREATESOLDIER = 1403,
        _MSG_RESP_CREATESOLDIER = 1404,
        _MSG_REQUEST_CANCELSOLDIER = 1405,
        _MSG_RESP_CANCELSOLDIER = 1406,
        _MSG_RESP_SOLDIERCOMPLETE = 1407,
        _MSG_REQUEST_BUILDSOLDIERINFO = 1408,
        _MSG_RESP_BUILDSOLDIERINFO = 1409,
        _MSG_RESP_SOLDIERLEVEL = 1410,
        _MSG_REQUEST_UPGRADESOLDIER = 1411,
        _MSG_RESP_UPGRADESOLDIER = 1412,
        _MSG_RESP_UPGRADESOLDIERCOMPLETE = 1413,
        _MSG_REQUEST_SPEEDSOLDIER = 1414,
        _MSG_REQUEST_SPEEDUPGRADESOLDIER = 1415,
        _MSG_REQUEST_DELETESOLDIER = 1416,
        _MSG_RESP_DELETESOLDIER = 1417,
        /// <summary>
        /// Hero codes run from 1500 to 1521. REFRESHHEROTALENT (1514/1515) and REFRESHHEROTALENT2
        /// (1520/1521) are separate pairs.
        /// </summary>
        _MSG_REQUEST_HEROINFO = 1500,
        _MSG_RESP_HEROINFO = 1501,
        _MSG_REQUEST_CREATEHERO = 1502,
        _MSG_RESP_CREATEHERO = 1503,
        _MSG_REQUEST_SETHEROBASE = 1504,
        _MSG_RESP_SETHEROBASE = 1505,
        _MSG_REQUEST_UPGRADEHERO = 1506,
        _MSG_RESP_UPGRADEHERO = 1507,
        _MSG_REQUEST_UPGRADEHEROSTAR = 1508,
        _MSG_RESP_UPGRADEHEROSTAR = 1509,
        _MSG_REQUEST_EXCHANGEHEROCHIP = 1510,
        _MSG_RESP_EXCHANGEHEROCHIP = 1511,
        _MSG_REQUEST_ADDHEROGRID = 1512,
        _MSG_RESP_ADDHEROGRID = 1513,
        _MSG_REQUEST_REFRESHHEROTALENT = 1514,
        _MSG_RESP_REFRESHHEROTALENT = 1515,
        _MSG_REQUEST_TAKEHERO = 1516,
        _MSG_RESP_TAKEHERO = 1517,
        _MSG_REQUEST_RELIVEHERO = 1518,
        _MSG_RESP_RELIVEHERO = 1519,
        _MSG_REQUEST_REFRESHHEROTALENT2 = 1520,
        _MSG_RESP_REFRESHHEROTALENT2 = 1521,
        /// <summary>
        /// Magic codes run from 1600 to 1607. The last request, 1607, has no matching RESP member.
        /// </summary>
        _MSG_REQUEST_UPGRADEMAGIC = 1600,
        _MSG_RESP_UPGRADEMAGIC = 1601,
        _MSG_RESP_UPGRADEMAGICCOMPLETE = 1602,
        _MSG_REQUEST_MAGICINFO = 1603,
        _MSG_RESP_MAGICINFO = 1604,
        _MSG_REQUEST_BUYMAGICPROPS = 1605,
        _MSG_RESP_BUYMAGICPROPS = 1606,
        _MSG_REQUEST_SPEEDUPGRADEMAGIC = 1607,
        /// <summary>
        /// Racing codes run from 1700 to 1715. RACINRANK is spelled as it stands and must be
        /// referenced with that spelling.
        /// </summary>
        _MSG_REQUEST_UPDATERACINGHERO = 1700,
        _MSG_RESP_UPDATERACINGHERO = 1701,
        _MSG_REQUEST_RACINGINFO = 1702,
        _MSG_RESP_RACINGINFO = 1703,
        _MSG_REQUEST_RACINGBATTLE = 1704,
        _MSG_RESP_RACINGBATTLE = 1705,
        _MSG_REQUEST_RACINGAWARD = 1706,
        _MSG_RESP_RACINGAWARD = 1707,
        _MSG_REQUEST_RACINGHERO = 1708,
        _MSG_RESP_RACINGHERO = 1709,
        _MSG_REQUEST_RACINGREPORT = 1710,
        _MSG_REQUEST_RACINGBATTLEEND = 1711,
        _MSG_REQUEST_ADDRACINGNUM = 1712,
        _MSG_RESP_ADDRACINGNUM = 1713,
        _MSG_REQUEST_RACINRANK = 1714,
        _MSG_RESP_RACINRANK = 1715,
        /// <summary>
        /// Ectype codes use 1800–1808. The next block starts at 1830, leaving 1809–1829 unassigned.
        /// </summary>
        _MSG_REQUEST_ECTYPEINFO = 1800,
        _MSG_RESP_ECTYPEINFO = 1801,
        _MSG_REQUEST_PASSECTYPE = 1802,
        _MSG_RESP_PASSECTYPE = 1803,
        _MSG_RESP_ECTYPEBUILDING = 1804,
        _MSG_RESP_ECTYPESOLDIER = 1805,
        _MSG_RESP_ECTYPEHERO = 1806,
        _MSG_REQUEST_ADDECTYPENUM = 1807,
        _MSG_RESP_ADDECTYPENUM = 1808,
        /// <summary>
        /// The INSTANCE sub-range runs from 1830 to 1839 inside the 1800 hundred.
        /// </summary>
        _MSG_REQUEST_INSTANCE_INFO = 1830,
        _MSG_RESP_INSTANCE_INFO = 1831,
        _MSG_RESP_INSTANCE_SOLDIER = 1832,
        _MSG_RESP_INSTANCE_HERO = 1833,
        _MSG_RESP_INSTANCE_STATUS = 1834,
        _MSG_REQUEST_INSTANCE_REWARD = 1835,
        _MSG_RESP_INSTANCE_REWARD = 1836,
        _MSG_REQUEST_INSTANCE_GATEWAY = 1837,
        _MSG_REQUEST_INSTANCE_RANK = 1838,
        _MSG_RESP_INSTANCE_RANK = 1839,
        /// <summary>
        /// Achievement and task codes run from 1900 to 1925.
        /// </summary>
        _MSG_REQUEST_ACHIEVEMENTINFO = 1900,
        _MSG_RESP_ACHIEVEMENTINFO = 1901,
        _MSG_REQUEST_GAINACHIEVEMENTAWARD = 1902,
        _MSG_RESP_GAINACHIEVEMENTAWARD = 1903,
        _MSG_RESP_UPDATEACHIEVEMENT = 1904,
        _MSG_REQUEST_GAINCASHAWARD = 1905,
        _MSG_RESP_GAINCASHAWARD = 1906,
        _MSG_RESP_ACTIVETASKINFO = 1907,
        _MSG_REQUEST_GAINACTIVETASKAWARD = 1908,
        _MSG_RESP_UPDATEACTIVETASK = 1909,
        _MSG_RESP_ACTIVETASKCOMMENT = 1910,
        _MSG_REQUEST_COMPLETEACTIVETASK = 1911,
        _MSG_REQUEST_GAINDAILYAWARD = 1912,
        _MSG_RESP_GAINDAILYAWARD = 1913,
        _MSG_RESP_EXTBATTLETASKINFO = 1914,
        _MSG_REQUEST_GETBATTLETASK = 1915,
        _MSG_RESP_UPDATEBATTLETASK = 1916,
        _MSG_REQUEST_GAINBATTLETASKAWARD = 1917,
        _MSG_REQUEST_GAINONLINEAWARD = 1918,
        _MSG_RESP_GAINONLINEAWARD = 1919,
        _MSG_REQUEST_SPEEDBATTLETASK = 1920,
        _MSG_REQUEST_REFRESHBATTLETASK = 1921,
        _MSG_RESP_REMAINTIMETASKAWARD = 1922,
        _MSG_REQUEST_DONATERESOURCETASK = 1923,
        _MSG_REQUEST_DONATESOLDIERTASK = 1924,
        _MSG_RESP_DONATESOLDIERTASK = 1925,
        /// <summary>
        /// Battle codes run from 2000 to 2011. Code 2006 carries the CENTERSERVER prefix among
        /// client-style names.
        /// </summary>
        _MSG_REQUEST_ATTACKERBATTLELOSING = 2000,
        _MSG_REQUEST_DEFENDERBATTLELOSING = 2001,
        _MSG_RESP_BATTLELOSINGSOLDIER = 2002,
        _MSG_RESP_BATTLELOSINGBUILDING = 2003,
        _MSG_REQUEST_BATTLELDEATHAWARD = 2004,
        _MSG_RESP_BATTLELDEATHAWARD = 2005,
        _MSG_CENTERSERVER_ENDBATTLE = 2006,
        _MSG_REQUEST_BATTLELAYHERO = 2007,
        _MSG_REQUEST_GETBATTLERESOURCE = 2008,
        _MSG_REQUEST_BEGINBATTLE = 2009,
        _MSG_REQUEST_BATTLELAYSOLDIER = 2010,
        _MSG_REQUEST_CHECKBATTLETIME = 2011,
        /// <summary>
        /// Only two codes sit at 2050 and 2051, both RESP with no REQUEST counterpart. 2012–2049
        /// are unassigned.
        /// </summary>
        _MSG_RESP_FIGHTINIT = 2050,
        _MSG_RESP_FIGHTSECTION = 2051,
        /// <summary>
        /// Consortia codes run from 2200 to 2293, the largest block. 2293 is the highest value in
        /// the enum.
        /// </summary>
        _MSG_REQUEST_CONSORTIAINFO = 2200,
        _MSG_RESP_CONSORTIAINFO = 2201,
        _MSG_REQUEST_CONSORTIAPROCLAIM = 2202,
        _MSG_RESP_CONSORTIAPROCLAIM = 2203,
        _MSG_REQUEST_CREATECONSORTIA = 2204,
        _MSG_RESP_CREATECONSORTIA = 2205,
        _MSG_REQUEST_CONSORTIAMYSELF = 2206,
        _MSG_RESP_CONSORTIAMYSELF = 2207,
        _MSG_REQUEST_CONSORTIAMEMBER = 2208,
        _MSG_RESP_CONSORTIAMEMBER = 2209,
        _MSG_REQUEST_EDITCONSORTIA = 2210,
        _MSG_RESP_EDITCONSORTIA = 2211,
        _MSG_REQUEST_CONSORTIAPRESENT = 2212,
        _MSG_RESP_CONSORTIAPRESENT = 2213,
        _MSG_REQUEST_CONSORTIADELMEMBER = 2214,
        _MSG_RESP_CONSORTIADELMEMBER = 2215,
        _MSG_REQUEST_JOINCONSORTIA = 2216,
        _MSG_RESP_JOINCONSORTIA = 2217,
        _MSG_RESP_CONSORTIADELMEMBERBRO = 2218,
        _MSG_REQUEST_CONSORTIASETJOB = 2219,
        _MSG_RESP_CONSORTIASETJOB = 2220,
        _MSG_REQUEST_CONSORTIAGIVEN = 2221,
        _MSG_RESP_CONSORTIAGIVEN = 2222,
        _MSG_REQUEST_CONSORTIABUYBUFFERINFO = 2223,
        _MSG_RESP_CONSORTIABUYBUFFERINFO = 2224,
        _MSG_REQUEST_CONSORTIABUYBUFFER = 2225,
        _MSG_RESP_CONSORTIABUYBUFFER = 2226,
        _MSG_REQUEST_CONSORTIAUPDATEJOBNAME = 2227,
        /// <summary>
        /// JOINCONSORTIA2 (2228/2229) is a separate pair from JOINCONSORTIA (2216/2217).
        /// </summary>
        _MSG_REQUEST_JOINCONSORTIA2 = 2228,
        _MSG_RESP_JOINCONSORTIA2 = 2229,
        _MSG_REQUEST_CONSORTIAUPGRADE = 2230,
        _MSG_RESP_CONSORTIAUPGRADE = 2231,
        _MSG_REQUEST_SEARCHCONSORTIA = 2232,
        _MSG_REQUEST_CONSORTIABRO = 2233,
        _MSG_RESP_CONSORTIABRO = 2234,
        _MSG_REQUEST_GETCONSORTIAAWARD = 2235,
        _MSG_RESP_GETCONSORTIAAWARD = 2236,
        _MSG_REQUEST_RESEARCHCONSORTIATALENT = 2237,
        _MSG_RESP_RESEARCHCONSORTIATALENT = 2238,
        _MSG_REQUEST_CONSORTIASHOPINFO = 2239,
        _MSG_RESP_CONSORTIASHOPINFO = 2240,
        _MSG_REQUEST_RANKCONSORTIA = 2241,
        _MSG_RESP_RANKCONSORTIA = 2242,
        _MSG_REQUEST_CONSORTIAINVITE = 2243,
        _MSG_RESP_CONSORTIAINVITE = 2244,
        _MSG_REQUEST_CONSORTIAINVITEOK = 2245,
        _MSG_RESP_CONSORTIAINVITEOK = 2246,
        _MSG_REQUEST_SETCONSORTIAIINVITELEVEL = 2247,
        _MSG_RESP_SETCONSORTIAIINVITELEVEL = 2248,
        _MSG_REQUEST_CONSORTIALOTTERY = 2249,
        _MSG_RESP_CONSORTIALOTTERY = 2250,
        _MSG_REQUEST_CONSORTIAAWARDINFO = 2251,
        _MSG_RESP_CONSORTIAAWARDINFO = 2252,
        _MSG_REQUEST_CONSORTIAUPDATEVALUE = 2253,
        _MSG_REQUEST_CONSORTIAINVITEPLAYER = 2254,
        _MSG_RESP_CONSORTIAINVITEPLAYER = 2255,
        _MSG_REQUEST_ACCEPTCONSORTIAINVITE = 2256,
        _MSG_RESP_CONSORTIACHATBRO = 2257,
        _MSG_RESP_CONSORTIAHOURNOTIFY = 2258,
        _MSG_REQUEST_CONSORTIAUPGRADECRYSTAL = 2259,
        _MSG_REQUEST_CONSORTIAADDMONEY = 2260,
        _MSG_RESP_CONSORTIAADDMONEY = 2261,
        _MSG_REQUEST_CONSORTIABATTLEAWARD = 2262,
        _MSG_RESP_CONSORTIABATTLEAWARD = 2263,
        _MSG_REQUEST_CONSORTIAUPDATESTORAGE = 2264,
        _MSG_REQUEST_CONSORTIAUNIONINFO = 2265,
        _MSG_RESP_CONSORTIAUNIONINFO = 2266,
        _MSG_REQUEST_CONSORTIAUNION = 2267,
        _MSG_RESP_CONSORTIAUNION = 2268,
        _MSG_REQUEST_CONSORTIAHIREINFO = 2269,
        _MSG_RESP_CONSORTIAHIREINFO = 2270,
        _MSG_REQUEST_CONSORTIAHIRE = 2271,
        _MSG_RESP_CONSORTIAHIRE = 2272,
        _MSG_REQUEST_CONSORTIAUNIONHOUR = 2273,
        _MSG_RESP_CONSORTIAUNIONHOUR = 2274,
        _MSG_REQUEST_CONSORTIAVOTEINFO = 2275,
        _MSG_RESP_CONSORTIAVOTEINFO = 2276,
        _MSG_REQUEST_CONSORTIAVOTE = 2277,
        _MSG_RESP_CONSORTIAVOTE = 2278,
        _MSG_REQUEST_BUYCONSORTIASHOP = 2279,
        _MSG_RESP_BUYCONSORTIASHOP = 2280,
        _MSG_RESP_CONSORTIASHOPRECORD = 2281,
        _MSG_REQUEST_OPENCONSORTIABOSS = 2282,
        _MSG_RESP_OPENCONSORTIABOSS = 2283,
        _MSG_REQUEST_CONSORTIABOSSINFO = 2284,
        _MSG_RESP_CONSORTIABOSSINFO = 2285,
        _MSG_REQUEST_ENTERCONSORTIABOSS = 2286,
        _MSG_RESP_ENTERCONSORTIABOSS = 2287,
        _MSG_REQUEST_ATTACKCONSORTIABOSSHP = 2288,
        _MSG_RESP_CONSORTIABOSSAWARD = 2289,
        _MSG_REQUEST_CONSORTIAAUTHUSER = 2290,
        _MSG_RESP_CONSORTIAAUTHUSER = 2291,
        _MSG_REQUEST_DEALCONSORTIAAUTHUSER = 2292,
        _MSG_RESP_DEALCONSORTIAAUTHUSER = 2293
    }
}

/// <summary>
/// Sequential layout with Pack = 1 puts the fields in declaration order with no padding: 4 + 2 + 2
/// + 2 + 1 + 1 = 12 bytes. Reordering or retyping a field changes the byte layout.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct EctypeBuilding {
    public int Storage;
    public ushort IndexId;
    public ushort PosX;
    public ushort PosY;
    public byte Level;
    public byte BuildingId;
}

/// <summary>
/// Packed size is 2 + 2 + 1 + 1 + 1 = 7 bytes. Without Pack = 1, the 2-byte alignment of the ushort
/// and short fields would round the struct up to 8, so the attribute is what keeps it at 7.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct EctypeHero {
    public ushort BuildingIndexId;
    /// <summary>
    /// Signed 16-bit, so hero ids range from -32768 to 32767, unlike the unsigned BuildingIndexId
    /// before it.
    /// </summary>
    public short HeroId;
    public byte Level;
    public byte HeroIndexId;
    public byte SkillLevel;
}

/// <summary>
/// Packed size is 2 + 2 + 2 + 1 + 1 = 8 bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct EctypeSoldier {
    public ushort BuildingIndexId;
    public short SoldierId;
    public ushort Num;
    public byte Level;
    /// <summary>
    /// This sbyte brings the record to a whole 8 bytes.
    /// </summary>
    public sbyte Reserve;
}

/// <summary>
/// Marshalled size is 32 + 32 + 8 + 4 + 4 = 80 bytes. The byte[] fields make the struct
/// non-blittable, so it must go through Marshal rather than a raw memory copy.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct FriendChatUserInfo {
    /// <summary>
    /// ByValArray stores the array inline as exactly 32 bytes in the marshalled form. A new struct
    /// holds null here until an array is assigned.
    /// </summary>
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] ConsortiaName;
    /// <summary>
    /// 64-bit id placed after the two inline 32-byte arrays, at offset 64.
    /// </summary>
    public long UserId;
    public int BattlePower;
    public int ConsortiaId;
}

/// <summary>
/// Member names are ISO 4217 currency codes. default(GameCurrency) is USD, because USD is 0.
/// </summary>
public enum GameCurrency {
    USD = 0,
    CAD = 1,
    EUR = 2,
    TWD = 3,
    RUB = 4
}

/// <summary>
/// None is 0, so an uninitialised value means no maintenance state.
/// </summary>
public enum GameMaintenanceType {
    None = 0,
    Maintenance = 1,
    Update = 2,
    UpdatePop = 3,
    Bulletin = 4,
    AskingQuit = 5
}

/// <summary>
/// Only TopLeftCoords has a setter; size, blocked area and defend range are read-only through this
/// contract.
/// </summary>
public interface IGridEntity {
    Point2D Size { get; }
    Point2D TopLeftCoords { get; set; }
    Rectangle NonWalkableArea { get; }
    int DefendRange { get; }
}

/// <summary>
/// Exposes whether the tip is aimed and the Unity Transform that a projectile is launched from.
/// </summary>
public interface IGunTip {
    bool IsAimed { get; }
    UnityEngine.Transform ProjectileLaunchTransform { get; }
}

/// <summary>
/// Tapjoy callbacks, in which each method receives the TapjoyEvent concerned, so one listener can
/// tell several events apart. Failure reports an error string, and readiness reports an int status.
/// </summary>
public interface ITapjoyEvent {
    void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable);
    void SendEventFailed(TapjoyEvent tapjoyEvent, string error);
    void ContentIsReady(TapjoyEvent tapjoyEvent, int status);
    void ContentDidAppear(TapjoyEvent tapjoyEvent);
    void ContentDidDisappear(TapjoyEvent tapjoyEvent);
    void DidRequestAction(TapjoyEvent tapjoyEvent, TapjoyEventRequest tapjoyEventRequest);
}

/// <summary>
/// Read-only view of one Unity test outcome, including its state, timing in Duration and any
/// StackTrace text.
/// </summary>
public interface ITestResult {
    UnityTest.TestResultState ResultState { get; }
    string Message { get; }
    bool Executed { get; }
    string Name { get; }
    string FullName { get; }
    string Id { get; }
    bool IsSuccess { get; }
    double Duration { get; }
    string StackTrace { get; }
}

/// <summary>
/// UpdateAim takes a world-space target plus an AimingAlgorithm. GetTurrets returns an IGunTip
/// array that callers can check for IsAimed.
/// </summary>
public interface ITurretedAimer {
    void UpdateAim(UnityEngine.Vector3 pTarget, AimingAlgorithm pAimAlgorithm);
    IGunTip[] GetTurrets();
    bool CanFire();
}

/// <summary>
/// This struct has no StructLayout attribute, but C# structs are sequential by default, and two
/// 4-byte ints give 8 bytes with no padding either way.
/// </summary>
public struct MSG_REQUEST_GETBATTLERESOURCE_TEMP {
    public int BuildingIndexId;
    public int Value;
}

/// <summary>
/// Packed size is 4 + 4 + 2 + 2 + 2 + 1 + 1 = 16 bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_BUILDINFO_TEMP {
    public int SpareTime;
    public int Storage;
    public ushort PosX;
    public ushort PosY;
    public ushort IndexId;
    public byte BuildingId;
    /// <summary>
    /// LevelId is signed, ranging from -128 to 127, while BuildingId beside it is unsigned.
    /// </summary>
    public sbyte LevelId;
}

/// <summary>
/// Packed size is 2 + 2 + 4 = 8 bytes. NeedTime starts at offset 4.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_BUILDSOLDIERINFO_TEMP {
    public ushort Id;
    public ushort Num;
    public int NeedTime;
}

/// <summary>
/// Marshalled size is 8 + 1 + 1 + 6 = 16 bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_FRIENDSTATUS_TEMP {
    public long Friend;
    public byte GameServerId;
    public byte DelFlag;
    /// <summary>
    /// Reseve is an inline 6-byte block that brings the record to 16 bytes. As with the other
    /// ByValArray fields, it is null in a new struct until assigned.
    /// </summary>
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6)]
    public byte[] Reseve;
}

/// <summary>
/// Packed size is 4 + 4 + 4 + 2 + 1 + 1 = 16 bytes. The three uint fields cannot hold negative
/// values.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_HEROINFO_TEMP {
    public uint Exp;
    public uint SkillExp;
    public uint DeathEndTime;
    public short HeroId;
    public byte IndexId;
    public byte TalentId;
}

/// <summary>
/// Two ushorts give a 4-byte record, with LevelId first.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_MAGICINFO_TEMP {
    public ushort LevelId;
    public ushort MagicId;
}

/// <summary>
/// Packed size is 2 + 1 + 1 = 4 bytes. Star is unsigned, from 0 to 255.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_PASSECTYPE_TEMP {
    public ushort EctypeId;
    public byte Star;
    public sbyte Reserve;
}

/// <summary>
/// Two ushorts give a 4-byte record.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_SOLDIERINFO_TEMP {
    public ushort Id;
    public ushort Num;
}

/// <summary>
/// Packed size is 2 + 1 + 1 = 4 bytes. Reserve here is a byte, whereas the other Reserve fields are
/// sbyte.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_SOLDIERLEVEL_TEMP {
    public ushort SoldierId;
    public byte Level;
    public byte Reserve;
}

/// <summary>
/// Each member carries its pixel size as a Description attribute, which can be read through
/// reflection. The numeric values 0–2 do not encode the size.
/// </summary>
public enum TapjoyDisplayAdSize {
    [System.ComponentModel.Description("320x50")]
    SIZE_320X50 = 0,
    [System.ComponentModel.Description("640x100")]
    SIZE_640X100 = 1,
    [System.ComponentModel.Description("768x90")]
    SIZE_768X90 = 2
}

/// <summary>
/// Values run from 0 to 2, so default(TapjoyViewType) is OFFERWALL.
/// </summary>
public enum TapjoyViewType {
    OFFERWALL = 0,
    FULL_SCREEN_AD = 1,
    VIDEO_AD = 2
}

/// <summary>
/// Numbering starts at 1, so default(TargetingType), which is 0, matches no named member.
/// </summary>
public enum TargetingType {
    OnTarget = 1,
    OnArea = 2
}

namespace AnimationOrTween {
    /// <summary>
    /// Signed values let the sign carry the direction, and Toggle is 0 and the default. For
    /// example, -(int)Forward equals (int)Reverse, which is -1.
    /// </summary>
    public enum Direction {
        Reverse = -1,
        Toggle = 0,
        Forward = 1
    }

    /// <summary>
    /// The values mirror Direction: -1 goes with Reverse and 1 with Forward, so the two enums can
    /// be compared through their integer values.
    /// </summary>
    public enum DisableCondition {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1
    }

    /// <summary>
    /// DoNothing is 0 and the default.
    /// </summary>
    public enum EnableCondition {
        DoNothing = 0,
        EnableThenPlay = 1
    }

    /// <summary>
    /// Values run from 0 to 13, and OnClick is 0 and the default. The True and False variants are
    /// separate members from the plain OnHover, OnPress, OnActivate and OnSelect.
    /// </summary>
    public enum Trigger {
        OnClick = 0,
        OnHover = 1,
        OnPress = 2,
        OnHoverTrue = 3,
        OnHoverFalse = 4,
        OnPressTrue = 5,
        OnPressFalse = 6,
        OnActivate = 7,
        OnActivateTrue = 8,
        OnActivateFalse = 9,
        OnDoubleClick = 10,
        OnSelect = 11,
        OnSelectTrue = 12,
        OnSelectFalse = 13
    }
}

namespace JALVEDOR.AI {
    /// <summary>
    /// GetNeighbours returns nothing. It writes neighbours and their costs into the two collections
    /// the caller passes in, and it also receives the parent and the goal node.
    /// </summary>
    public interface AStarEnvironment<NodeType> {
        float HeuristicCost(NodeType pNode, NodeType pGoal);
        bool GoalReached(NodeType pNode, NodeType pGoal);
        void GetNeighbours(NodeType pNode, NodeType pParent, NodeType pGoal, System.Collections.Generic.ICollection<NodeType> pNeighboursOUT, System.Collections.Generic.ICollection<float> pCostsOUT);
    }

    /// <summary>
    /// Maps between caller node types and AStarNode in both directions. AddAStarNode takes g, h and
    /// f as separate arguments, so this contract leaves it to the caller to supply f rather than
    /// deriving it, and p_open records whether the new node starts open.
    /// </summary>
    public interface AStarStorage<NodeType> {
        void BeginNewQuery();
        NodeType GetMapNode(AStarNode p_aStarNode);
        AStarNode GetAStarNode(NodeType p_node);
        AStarNode AddAStarNode(NodeType p_node, AStarNode p_parent, float p_g, float p_h, float p_f, bool p_open);
    }
}

namespace JALVEDOR.CCMafia.Asset {
    /// <summary>
    /// Base is 0 and the default context.
    /// </summary>
    public enum GameAssetContext {
        Base = 0,
        Battle = 1,
        Loading = 2
    }
}
