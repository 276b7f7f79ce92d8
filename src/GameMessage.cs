/*
 * Defines the fixed binary layouts of the game's network messages and of the records nested inside
 * them, covering heroes, magic upgrades, ectype data, achievement and active tasks, rewards,
 * battles and consortia. Each message class carries a NetworkMsgAttr whose CCMafiaMsgTypeId is its
 * NetworkMsgType value cast to ushort. Request classes derive from BaseRequestMsg and response
 * classes from BaseMsg. Most classes use sequential layout with Pack = 1, so fields are marshaled
 * in declaration order with no padding, and that order is the wire order. Constructors allocate
 * each ByValArray field at its SizeConst length, and some also fill the slots with fresh element
 * objects.
 */
using System;
using System.Runtime.InteropServices;

#region MSG_RESP_REFRESHHEROTALENT2
/// <summary>
/// Under Pack = 1 the own fields are Type (4 bytes), HeroIndexId (4) and TalentId (1), 9 bytes with
/// no padding after the single byte, so reordering or retyping a field changes the wire format.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_REFRESHHEROTALENT2)]
public class MSG_RESP_REFRESHHEROTALENT2 : BaseMsg
{
  public int Type; 
  public int HeroIndexId; 
  public Byte TalentId; 
}
#endregion

#region MSG_RESP_TAKEHERO
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_TAKEHERO)]
public class MSG_RESP_TAKEHERO : BaseMsg
{
  public int HeroId; 
  /// <summary>
  /// TalentId is a 4-byte int here, while the talent refresh response above carries a talent id as
  /// one byte.
  /// </summary>
  public int TalentId; 
  public int HeroIndexId; 
}
#endregion

#region MSG_RESP_RELIVEHERO
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_RELIVEHERO)]
public class MSG_RESP_RELIVEHERO : BaseMsg
{
  public int HeroIndexId; 
}
#endregion

#region 魔法技能请求
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_MAGICINFO)]
public class MSG_REQUEST_MAGICINFO : BaseRequestMsg
{
}
#endregion

#region 魔法技能信息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_MAGICINFO)]
public class MSG_RESP_MAGICINFO : BaseMsg
{
  public uint UpgradeEndTime; 
  public Int64 UserId; 
  public int NeedTime; 
  public int UpgradeMagicId; 
  /// <summary>
  /// CompleteMagicLen sits ahead of CompleteMagic, which is always marshaled as 10 ints (40 bytes)
  /// whatever this length field holds.
  /// </summary>
  public int CompleteMagicLen; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)] public int[] CompleteMagic; 
  /// <summary>
  /// Data is likewise marshaled as 20 inline MSG_RESP_MAGICINFO_TEMP records next to DataLen.
  /// </summary>
  public int DataLen; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)] public MSG_RESP_MAGICINFO_TEMP[] Data; 

  /// <summary>
  /// Fills all 20 Data slots with new objects so no slot is null; the scalars are then set to zero,
  /// which is already their default value.
  /// </summary>
  public MSG_RESP_MAGICINFO()
  {
    CompleteMagic = new int[10];
    Data = new MSG_RESP_MAGICINFO_TEMP[20];
    for(int i = 0; i < 20; ++i)
    {
      Data[i] = new MSG_RESP_MAGICINFO_TEMP();
    }
    DataLen = 0;
    UpgradeEndTime = 0;
    UserId = 0;
    NeedTime = 0;
    UpgradeMagicId = 0;
    CompleteMagicLen = 0;
  }
}
#endregion

#region 魔法技能升级请求
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_UPGRADEMAGIC)]
public class MSG_REQUEST_UPGRADEMAGIC : BaseRequestMsg
{
  public int magicID; 
}
#endregion

#region 魔法技能升级返回
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_UPGRADEMAGIC)]
public class MSG_RESP_UPGRADEMAGIC : BaseMsg
{
  public int magicID; 
  public int needTime; 
}
#endregion

#region 魔法技能立即升级请求
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_SPEEDUPGRADEMAGIC)]
public class MSG_REQUEST_SPEEDUPGRADEMAGIC : BaseRequestMsg
{
}
#endregion

#region 魔法技能升级完成
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_UPGRADEMAGICCOMPLETE)]
public class MSG_RESP_UPGRADEMAGICCOMPLETE : BaseMsg
{
  public int magicID; 
}
#endregion

#region 购买魔法升级道具
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_BUYMAGICPROPS)]
public class MSG_REQUEST_BUYMAGICPROPS : BaseRequestMsg
{
  public int magicID; 
}
#endregion

#region 购买魔法升级道具返回
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_BUYMAGICPROPS)]
public class MSG_RESP_BUYMAGICPROPS : BaseMsg
{
  public int magicID; 
}
#endregion

#region 大世界副本地图
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_ECTYPEINFO)]
public class MSG_REQUEST_ECTYPEINFO : BaseRequestMsg
{
  public int EctypeId; 
}
#endregion

#region 大世界副本地图返回
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_ECTYPEINFO)]
public class MSG_RESP_ECTYPEINFO : BaseMsg
{
  public int EctypeId; 
}
#endregion

#region 通关信息
/// <summary>
/// DataLen precedes UserId here, the reverse of the achievement and active task responses, so field
/// order cannot be copied between these classes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_PASSECTYPE)]
public class MSG_RESP_PASSECTYPE : BaseMsg
{
  public int DataLen; 
  public Int64 UserId; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)] public MSG_RESP_PASSECTYPE_TEMP[] Data; 

  /// <summary>
  /// Allocates the 250 slots but creates no element objects, so each entry starts null until it is
  /// assigned.
  /// </summary>
  public MSG_RESP_PASSECTYPE()
  {
    Data = new MSG_RESP_PASSECTYPE_TEMP[250];
  }
}
#endregion

#region 副笨建筑信息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_ECTYPEBUILDING)]
public class MSG_RESP_ECTYPEBUILDING : BaseMsg
{
  /// <summary>
  /// EndFlag and DataLen are unsigned 16-bit values, 4 bytes together ahead of the 80 building
  /// records.
  /// </summary>
  public UInt16 EndFlag; 
  public UInt16 DataLen; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)] public EctypeBuilding[] Data; 

  /// <summary>
  /// The constructor is private, so code outside this class cannot create the message with new; it
  /// allocates 80 slots and leaves them null.
  /// </summary>
  private MSG_RESP_ECTYPEBUILDING()
  {
    Data = new EctypeBuilding[80];
  }
}
#endregion

#region 副笨小兵信息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_ECTYPESOLDIER)]
public class MSG_RESP_ECTYPESOLDIER : BaseMsg
{
  /// <summary>
  /// The soldier message uses signed 16-bit EndFlag and DataLen, so either field holds at most
  /// 32767 and larger values read back as negative.
  /// </summary>
  public Int16 EndFlag; 
  public Int16 DataLen; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 120)] public EctypeSoldier[] Data; 

  public MSG_RESP_ECTYPESOLDIER()
  {
    Data = new EctypeSoldier[120];
  }
}
#endregion

#region 副笨英雄的信息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_ECTYPEHERO)]
public class MSG_RESP_ECTYPEHERO : BaseMsg
{
  /// <summary>
  /// DataLen is an unsigned 32-bit count and this message has no end flag, unlike the building and
  /// soldier lists.
  /// </summary>
  public uint DataLen; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)] public EctypeHero[] Data; 

  public MSG_RESP_ECTYPEHERO()
  {
    Data = new EctypeHero[80];
  }
}
#endregion

#region 客户端请求进入副本次数修改
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_ADDECTYPENUM)]
public class MSG_REQUEST_ADDECTYPENUM : BaseRequestMsg
{
}
#endregion

#region 服务器返回进入副本次数修改
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_ADDECTYPENUM)]
public class MSG_RESP_ADDECTYPENUM : BaseMsg
{
  public int EctypeNum; 
  public uint EctypeRefreshTime; 
}
#endregion

#region 成就任务请求
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_ACHIEVEMENTINFO)]
public class MSG_REQUEST_ACHIEVEMENTINFO : BaseRequestMsg
{
}
#endregion

#region 历史战绩信息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_ACHIEVEMENTINFO)]
public class MSG_RESP_ACHIEVEMENTINFO : BaseMsg
{
  public int DataLen; 
  public Int64 UserId; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)] public AchievementTask[] Data; 

  /// <summary>
  /// Sets UserId and DataLen to zero and creates 100 AchievementTask objects so each slot is
  /// non-null.
  /// </summary>
  public MSG_RESP_ACHIEVEMENTINFO()
  {
    UserId = 0;
    DataLen = 0;
    Data = new AchievementTask[100];
    for(int i = 0; i < 100; ++i)
    {
      Data[i] = new AchievementTask();
    }
  }
}
#endregion

#region 成就任务更新
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_UPDATEACHIEVEMENT)]
public class MSG_RESP_UPDATEACHIEVEMENT : BaseMsg
{
  /// <summary>
  /// Data has no initializer in this class, so on a fresh instance it is null until assigned.
  /// </summary>
  public AchievementTask Data; 
}
#endregion

#region 请求成就任务奖励
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_GAINACHIEVEMENTAWARD)]
public class MSG_REQUEST_GAINACHIEVEMENTAWARD : BaseRequestMsg
{
  public int TaskId; 
}
#endregion

#region 返回活跃任务列表
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_ACTIVETASKINFO)]
public class MSG_RESP_ACTIVETASKINFO : BaseMsg
{
  public int DataLen; 
  public Int64 UserId; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)] public AchievementTask[] Data; 

  /// <summary>
  /// Unlike the achievement list, this constructor leaves DataLen and UserId at their default zero
  /// without setting them; it still fills all 100 slots.
  /// </summary>
  public MSG_RESP_ACTIVETASKINFO()
  {
    Data = new AchievementTask[100];
    for(int i = 0; i < 100; ++i)
    {
      Data[i] = new AchievementTask();
    }
  }
}
#endregion

#region 活跃任务
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_ACTIVETASKCOMMENT_TEMP
{
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public Byte[] Name; 
  /// <summary>
  /// Comment's length comes from CCMafiaMsgConstants.ACTIVETASKCOMMENT_LENGTH, so changing that
  /// constant changes this record's size and every offset after it.
  /// </summary>
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.ACTIVETASKCOMMENT_LENGTH)] public Byte[] Comment; 
  public UInt32 MaxNum; 
  public UInt32 Credit; 
  public UInt32 HeroChip; 
  public UInt32 Honor; 
  /// <summary>
  /// With the default ANSI character set of StructLayout, a char marshals as one byte, so Hide
  /// takes a single byte on the wire rather than two.
  /// </summary>
  public char Hide; 
  public Byte OrderID; 
  public Byte TaskId; 
  public Byte MarkID; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)] public Byte[] Reserve; 

  /// <summary>
  /// Allocates all three byte buffers at their declared sizes so the record marshals at full
  /// length.
  /// </summary>
  public MSG_RESP_ACTIVETASKCOMMENT_TEMP()
  {
    Name = new byte[32];
    Comment = new byte[CCMafiaMsgConstants.ACTIVETASKCOMMENT_LENGTH];
    Reserve = new byte[20];
  }
}
#endregion

#region 请求返回活跃任务描述信息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_ACTIVETASKCOMMENT)]
public class MSG_RESP_ACTIVETASKCOMMENT : BaseMsg
{
  public int DataLen; 
  /// <summary>
  /// The slot count comes from CCMafiaMsgConstants.MSG_RESP_ACTIVETASKCOMMENT_TEMP_COUNT, which the
  /// constructor also uses, so the array size and the marshaled size stay in step.
  /// </summary>
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MSG_RESP_ACTIVETASKCOMMENT_TEMP_COUNT)] public MSG_RESP_ACTIVETASKCOMMENT_TEMP[] Data; 

  public MSG_RESP_ACTIVETASKCOMMENT()
  {
    // Only the array is created; its elements stay null until assigned.
    Data = new MSG_RESP_ACTIVETASKCOMMENT_TEMP[CCMafiaMsgConstants.MSG_RESP_ACTIVETASKCOMMENT_TEMP_COUNT];
  }
}
#endregion

#region 客服端请求激活活跃任务
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_COMPLETEACTIVETASK)]
public class MSG_REQUEST_COMPLETEACTIVETASK : BaseRequestMsg
{
  public int TaskId; 
}
#endregion

#region 客服端请求领取活跃任务奖励
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_GAINACTIVETASKAWARD)]
public class MSG_REQUEST_GAINACTIVETASKAWARD : BaseRequestMsg
{
  public int TaskId; 
}
#endregion

#region 更新某一个成就/活跃任务
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_UPDATEACTIVETASK)]
public class MSG_RESP_UPDATEACTIVETASK : BaseMsg
{
  public AchievementTask Data; 

  /// <summary>
  /// Unlike MSG_RESP_UPDATEACHIEVEMENT, this constructor creates the AchievementTask up front, so
  /// Data is not null on a fresh instance.
  /// </summary>
  public MSG_RESP_UPDATEACTIVETASK()
  {
    Data = new AchievementTask();
  }
}
#endregion

#region 请求领取积分财富奖励
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_GAINCASHAWARD)]
public class MSG_REQUEST_GAINCASHAWARD : BaseRequestMsg
{
  /// <summary>
  /// Type and Id are single bytes, so each can only carry values from 0 to 255.
  /// </summary>
  public Byte Type; 
  public Byte Id; 
}
#endregion

#region 返回积分财富奖励
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_GAINCASHAWARD)]
public class MSG_RESP_GAINCASHAWARD : BaseMsg
{
  public UInt32 CashRewardInfo; 
}
#endregion

#region 请求领取每日登陆奖励
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_GAINDAILYAWARD)]
public class MSG_REQUEST_GAINDAILYAWARD : BaseRequestMsg
{
}
#endregion

#region 返回每日登陆奖励
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_GAINDAILYAWARD)]
public class MSG_RESP_GAINDAILYAWARD : BaseMsg
{
  /// <summary>
  /// Both values are single bytes, giving 2 bytes of own fields.
  /// </summary>
  public Byte ContinueLoginDay; 
  public Byte LoginGainAward; 
}
#endregion

#region MSG_REQUEST_FINISHBATTLE
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_FINISHBATTLE)]
public class MSG_REQUEST_FINISHBATTLE : BaseRequestMsg
{
  /// <summary>
  /// Own fields are two 8-byte ids and a 4-byte time, 20 bytes in all.
  /// </summary>
  public Int64 UserId; 		//攻击者用户ID
  public Int64 ObjUserId; 	//防御者用户ID
	public uint ProtectEndTime;   //保护结束时间,不受保护的情况填0;每日首次免保护填1
}
#endregion

#region MSG_RESP_FINISHBATTLE
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_FINISHBATTLE)]
public class MSG_RESP_FINISHBATTLE : BaseMsg
{
  public byte WinFlag; 
  public sbyte FinishFlag; 
  public sbyte LayHeroLen; 
  public sbyte Reserve; 
  /// <summary>
  /// With Pack = 1 the four leading byte-sized fields take offsets 0 to 3, so ReportId starts at
  /// offset 4 of this class's fields.
  /// </summary>
  public uint ReportId; 
  public int HeroExp; 
  public int HeroChip; 
  public int Money; 
  public int Crystal; 
  public int AttackerWinPoint; 
  /// <summary>
  /// Content is 256 signed bytes at offset 28; LayHeroIndexId (10 bytes) follows at 284, Reserve2
  /// at 294 and LayHeroExp (10 uints, 40 bytes) at 296, for 336 bytes of own fields.
  /// </summary>
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public sbyte[] Content; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)] public Byte[] LayHeroIndexId; 
  public short Reserve2; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)] public uint[] LayHeroExp; 

  /// <summary>
  /// Allocates the three arrays at the sizes their MarshalAs attributes declare.
  /// </summary>
  public MSG_RESP_FINISHBATTLE()
  {
    Content = new sbyte[256];
    LayHeroIndexId = new byte[10];
    LayHeroExp = new UInt32[10];
  }
}
#endregion

#region 请求攻击方战斗爆兵
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_ATTACKERBATTLELOSING)]
public class MSG_REQUEST_ATTACKERBATTLELOSING : BaseRequestMsg
{
  /// <summary>
  /// The attacker and defender requests share the same three-int layout of 12 bytes,
  /// BuildingIndexId, Type and Id, and differ only in the message id on their attribute.
  /// </summary>
  public int BuildingIndexId; 
  public int Type; 
  public int Id; 
}
#endregion

#region 请求防御方战斗爆兵
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_DEFENDERBATTLELOSING)]
public class MSG_REQUEST_DEFENDERBATTLELOSING : BaseRequestMsg
{
  public int BuildingIndexId; 
  public int Type; 
  public int Id; 
}
#endregion

#region 请求开始战斗
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_BEGINBATTLE)]
public class MSG_REQUEST_BEGINBATTLE : BaseRequestMsg
{
}
#endregion

#region 请求回去战斗
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_CHECKBATTLETIME)]
public class MSG_REQUEST_CHECKBATTLETIME : BaseRequestMsg
{
  public int PassTime; 
  public Byte Version; 
  /// <summary>
  /// SoldierLen, HeroLen and HeroLen2 are single bytes, so each count is limited to 0 to 255, while
  /// the constructor creates the arrays with 20, 10 and 10 slots.
  /// </summary>
  public Byte SoldierLen; 
  public Byte HeroLen; 
  public Byte HeroLen2; 
  public MSG_CHECKBATTLESOLDIER[] SoldierData; 
  public MSG_CHECKBATTLEHERO[] HeroData; 
  public MSG_CHECKBATTLEHERO2[] HeroData2; 
	public sbyte Reserve1; 
  public sbyte Reserve2; 
  public sbyte Reserve3; 
  public sbyte Reserve4; 

  /// <summary>
  /// Creates 20 soldier objects, but HeroData and HeroData2 get only 10 null slots each, so a hero
  /// entry must be assigned before its fields are set.
  /// </summary>
  public MSG_REQUEST_CHECKBATTLETIME()
  {
    SoldierData = new MSG_CHECKBATTLESOLDIER[20];
    for(int i = 0; i < 20; ++i)
    {
      SoldierData[i] = new MSG_CHECKBATTLESOLDIER();
    }
    HeroData = new MSG_CHECKBATTLEHERO[10];
    HeroData2 = new MSG_CHECKBATTLEHERO2[10];
  }
}
#endregion

#region MSG_CHECKBATTLESOLDIER
/// <summary>
/// Soldier entry for SoldierData; HP and Attack are unsigned 16-bit values from 0 to 65535, and the
/// other four fields fit in one byte each.
/// </summary>
public class MSG_CHECKBATTLESOLDIER
{
  public ushort HP; 
  public ushort Attack; 
  public Byte Level; 
  public Byte SoldierId; 
  public Byte Range; 
  public Byte Attack_Speed; 
}
#endregion

#region MSG_CHECKBATTLEHERO
/// <summary>
/// Hero entry for HeroData, made of four single-byte values.
/// </summary>
public class MSG_CHECKBATTLEHERO
{
  public Byte Type; 
  public Byte Level; 
  public Byte SkillLevel; 
  public Byte HeroIndexId; 
}
#endregion

#region MSG_CHECKBATTLEHERO2
/// <summary>
/// Hero entry for HeroData2; four bytes, three ushorts and one short add up to 12 bytes in
/// declaration order.
/// </summary>
public class MSG_CHECKBATTLEHERO2
{
  public Byte Move_Speed; 
  public Byte Range; 
  public Byte HP_Grow; 
  public Byte Attack_Grow; 
  public ushort HeroId; 
  public ushort HP; 
  public ushort Attack; 
  public short Reserve; 
}
#endregion

#region 战斗中使用英雄
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_BATTLELAYHERO)]
public class MSG_REQUEST_BATTLELAYHERO : BaseRequestMsg
{
  public int HeroIndexId; 
}
#endregion

#region 获取战争资源
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_GETBATTLERESOURCE)]
public class MSG_REQUEST_GETBATTLERESOURCE : BaseRequestMsg
{
  /// <summary>
  /// DataLen precedes a 32-slot array whose constructor leaves every slot null.
  /// </summary>
  public int DataLen; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public MSG_REQUEST_GETBATTLERESOURCE_TEMP[] Data; 

  public MSG_REQUEST_GETBATTLERESOURCE()
  {
    Data = new MSG_REQUEST_GETBATTLERESOURCE_TEMP[32];
  }
}
#endregion

#region 请求点击用户进入战斗地图
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_BATTLEPLAYER)]
public class MSG_REQUEST_BATTLEPLAYER : BaseRequestMsg
{
  public Int64 UserId; 		//攻击者用户ID
  public Int64 ObjUserId; 	//防御者用户ID
}
#endregion

#region MSG_RESP_BATTLEPLAYER
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_BATTLEPLAYER)]
public class MSG_RESP_BATTLEPLAYER : BaseMsg
{
  /// <summary>
  /// ErrorCode comes first in this response, ahead of the same attacker and defender ids the
  /// request carries.
  /// </summary>
  public int ErrorCode; 
  public Int64 UserId; 		//攻击者用户ID
  public Int64 ObjUserId; 	//防御者用户ID
  public int DbServerId; 
  public uint ReportId; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public Byte[] ConsortiaName; 
  public Byte ConsortiaHeadId; 

  /// <summary>
  /// Allocates ConsortiaName at 32 bytes to match its SizeConst.
  /// </summary>
  public MSG_RESP_BATTLEPLAYER()
  {
    ConsortiaName = new byte[32];
  }
}
#endregion

#region MSG_REQUEST_CREATECONSORTIA
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_CREATECONSORTIA)]
public class MSG_REQUEST_CREATECONSORTIA : BaseRequestMsg
{
  public Int64 UserId; 
  /// <summary>
  /// Name and Proclaim are raw 32- and 256-byte buffers; their text encoding is up to the code that
  /// fills them.
  /// </summary>
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public Byte[] Name; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public Byte[] Proclaim; 
  public int LimitBattlePower; 
  public Byte HeadId; 

  public MSG_REQUEST_CREATECONSORTIA()
  {
    Name = new byte[32];
    Proclaim = new byte[256];
  }
}
#endregion

#region MSG_RESP_CREATECONSORTIA
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_CREATECONSORTIA)]
public class MSG_RESP_CREATECONSORTIA : BaseMsg
{
  /// <summary>
  /// The response repeats the request's Name, Proclaim, LimitBattlePower and HeadId with the same
  /// sizes, and adds ErrorCode, ConsortiaId and two rank ids.
  /// </summary>
  public int ErrorCode; 
  public Int64 UserId; 
  public int ConsortiaId; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public Byte[] Name; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public Byte[] Proclaim; 
  public int LimitBattlePower; 
  public Byte HeadId; 
  public int WealthRankId; 
  public int BattlePowerRankId; 

  public MSG_RESP_CREATECONSORTIA()
  {
    Name = new byte[32];
    Proclaim = new byte[256];
  }
}
#endregion

#region MSG_REQUEST_JOINCONSORTIA
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_JOINCONSORTIA)]
public class MSG_REQUEST_JOINCONSORTIA : BaseRequestMsg
{
  public Int64 UserId; 
  public int ConsortiaId; 
}
#endregion

#region MSG_RESP_JOINCONSORTIA
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_JOINCONSORTIA)]
public class MSG_RESP_JOINCONSORTIA : BaseMsg
{
  public int ErrorCode; 
  public Int64 UserId; 
  public int CoolingTime; 
}
#endregion

#region MSG_REQUEST_JOINCONSORTIA2
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_JOINCONSORTIA2)]
public class MSG_REQUEST_JOINCONSORTIA2 : BaseRequestMsg
{
  /// <summary>
  /// Same layout as MSG_REQUEST_JOINCONSORTIA, UserId then ConsortiaId, 12 bytes; only the message
  /// id on the attribute differs.
  /// </summary>
  public Int64 UserId; 
  public int ConsortiaId; 
}
#endregion

#region MSG_RESP_JOINCONSORTIA2
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_JOINCONSORTIA2)]
public class MSG_RESP_JOINCONSORTIA2 : BaseMsg
{
  /// <summary>
  /// Matches MSG_RESP_JOINCONSORTIA field for field: ErrorCode, UserId and CoolingTime, 16 bytes.
  /// </summary>
  public int ErrorCode; 
  public Int64 UserId; 
  public int CoolingTime; 
}
#endregion

#region 军团聊天播报
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_CONSORTIACHATBRO)]
public class MSG_RESP_CONSORTIACHATBRO : BaseMsg
{
  public int ConsortiaId; 
  public Int64 UserId; 
  public Int64 ConsortiaLeaderId; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public Byte[] Name; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public Byte[] ConsortiaLeader; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public Byte[] Proclaim; 
  public int ThrowWealth; //军团捐献数量
  public int Wealth; 
  /// <summary>
  /// With Pack = 1 the own fields total 359 bytes: ids and text buffers take 340, the three 4-byte
  /// values 12, four single bytes 4, BufferId 2 and Job 1.
  /// </summary>
  public uint LimitBattlePower; 
  public Byte Type; 
  public Byte HeadId; 
  public Byte Level; 
  public Byte Reserve; 
  public short BufferId; // -1表示无魔法加成
  public Byte Job; //玩家职业，0 无职业 1 自由人 2 智者 3 统治者 4 工匠

  /// <summary>
  /// Allocates the three text buffers at their SizeConst lengths.
  /// </summary>
  public MSG_RESP_CONSORTIACHATBRO()
  {
    Name = new byte[32];
    ConsortiaLeader = new byte[32];
    Proclaim = new byte[256];
  }
}
#endregion

#region MSG_REQUEST_CONSORTIADELMEMBER
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_CONSORTIADELMEMBER)]
public class MSG_REQUEST_CONSORTIADELMEMBER : BaseRequestMsg
{
  public Int64 UserId; 
  public Int64 DelUserId; 
}
#endregion

#region MSG_RESP_CONSORTIADELMEMBER
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_CONSORTIADELMEMBER)]
public class MSG_RESP_CONSORTIADELMEMBER : BaseMsg
{
  public int ErrorCode; 
  public Int64 UserId; 
}
#endregion

#region 排行军团列表
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_RANKCONSORTIA)]
public class MSG_REQUEST_RANKCONSORTIA : BaseRequestMsg
{
  public Int64 UserId; 
  public int Type; 
  public int PageId; 
  /// <summary>
  /// SearchName is a 32-byte buffer sent after Type and PageId; the constructor allocates it at
  /// that size.
  /// </summary>
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public Byte[] SearchName; 

  public MSG_REQUEST_RANKCONSORTIA()
  {
    SearchName = new byte[32];
  }
}
#endregion

#region 军团结构信息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_RANKCONSORTIA_TEMP
{
  /// <summary>
  /// Each record is 88 bytes under Pack = 1: two 32-byte names, five 4-byte numbers and four single
  /// bytes.
  /// </summary>
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public Byte[] ConsortiaName; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public Byte[] Name; 
  public int ConsortiaId; 
  public int ConsortiaRankId; 
  /// <summary>
  /// Wealth is unsigned, while BattlePower and LimitBattlePower are signed ints.
  /// </summary>
  public uint Wealth; 
  public int BattlePower; 
  public int LimitBattlePower; 
  public Byte Level; 
  public Byte Member; 
  public Byte MaxMember; 
  public Byte HeadId; 

  public MSG_RESP_RANKCONSORTIA_TEMP()
  {
    ConsortiaName = new byte[32];
    Name = new byte[32];
  }
}
#endregion

#region 返回排行军团列表
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_RANKCONSORTIA)]
public class MSG_RESP_RANKCONSORTIA : BaseMsg
{
  public Int64 UserId; 
  public int Type; 
  public int PageId; 
  /// <summary>
  /// ConsortiaCount and DataLen are separate ints ahead of Data, which is always marshaled as 10
  /// records, 880 bytes, regardless of DataLen.
  /// </summary>
  public int ConsortiaCount; 
  public int DataLen; 
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)] public MSG_RESP_RANKCONSORTIA_TEMP[] Data; 

  /// <summary>
  /// Fills all 10 slots with new records, each of which allocates its own two name buffers.
  /// </summary>
  public MSG_RESP_RANKCONSORTIA()
  {
    Data = new MSG_RESP_RANKCONSORTIA_TEMP[10];
    for(int i = 0; i < 10; ++i)
    {
      Data[i] = new MSG_RESP_RANKCONSORTIA_TEMP();
    }
  }
}
#endregion
