// Stand-in for the publisher platform (SOP): its guest accounts and their access keys, in memory.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Server
{
	/// <summary>
	/// One account per guest device. Each sign-in issues a fresh access key, valid for the time the
	/// client asks for; the previous key of that account stops working.
	/// </summary>
	public class PlatformAccounts
	{
		#region Constants

		/// <summary>
		/// The secret a guest sign-in is signed with: m_data = md5(m_guest + this + m_key), the
		/// public_key_login the game carries.
		/// </summary>
		public const string LOGIN_PUBLIC_KEY = "YOUR_LOGIN_PUBLIC_KEY";

		/// <summary>
		/// The secret a bind is signed with: m_data = md5(signed_key + b_key + this + m_key +
		/// s_type), the public_key_bind the game carries.
		/// </summary>
		public const string BIND_PUBLIC_KEY = "YOUR_BIND_PUBLIC_KEY";

		#endregion

		#region Variables

		private readonly Dictionary<string, long> idsByGuest = new Dictionary<string, long>();
		private readonly Dictionary<long, string> keysById = new Dictionary<long, string>();
		private readonly Dictionary<string, (long Id, long End)> keys = new Dictionary<string, (long Id, long End)>();
		private long lastId;

		#endregion

		#region Properties

		/// <summary>
		/// The account ids by the third-party account bound to them ("platform:account"). Lock the
		/// state to change it while the server runs.
		/// </summary>
		public Dictionary<string, long> Bindings { get; } = new Dictionary<string, long>();

		#endregion

		#region Public Methods

		/// <summary>
		/// Signs a guest device in: its account id (a new one for a new device) and a new key, or
		/// -1 with no key when pSignature does not match.
		/// </summary>
		public long SignInGuest(string pGuest, string pSalt, string pSignature, long pKeepTime, out string pKey)
		{
			pKey = null;
			if (Md5Hex(pGuest + LOGIN_PUBLIC_KEY + pSalt) != pSignature)
			{
				return -1;
			}
			long aId;
			if (!idsByGuest.TryGetValue(pGuest, out aId))
			{
				aId = ++lastId;
				idsByGuest[pGuest] = aId;
			}
			pKey = NewKey(aId, pKeepTime);
			return aId;
		}

		/// <summary>
		/// Signs in the account bound to the account pBoundId of the platform pType, signed as
		/// md5(pGuest + LOGIN_PUBLIC_KEY + pSalt + pGameId): its id and a new key, or -1 with no key
		/// when the signature does not match or no account is bound to pBoundId.
		/// </summary>
		public long SignInBound(string pBoundId, string pType, string pGuest, string pSalt, string pGameId, string pSignature, long pKeepTime, out string pKey)
		{
			pKey = null;
			long aId;
			if (Md5Hex(pGuest + LOGIN_PUBLIC_KEY + pSalt + pGameId) != pSignature || !Bindings.TryGetValue(pType + ":" + pBoundId, out aId))
			{
				return -1;
			}
			pKey = NewKey(aId, pKeepTime);
			return aId;
		}

		/// <summary>
		/// The account of a key that has not expired, or 0.
		/// </summary>
		public long IdOfKey(string pKey)
		{
			(long Id, long End) aKey;
			if (pKey == null || !keys.TryGetValue(pKey, out aKey) || aKey.End <= GameState.Now())
			{
				return 0;
			}
			return aKey.Id;
		}

		/// <summary>
		/// Binds as the unsigned Bind does, or gives 0 when the signature does not match.
		/// </summary>
		public long Bind(string pKey, string pBoundId, string pType, string pSalt, string pSignature)
		{
			return Md5Hex(pKey + pBoundId + BIND_PUBLIC_KEY + pSalt + pType) == pSignature ? Bind(pKey, pBoundId, pType) : 0;
		}

		/// <summary>
		/// Binds the account of the live key pKey to the account pBoundId of the platform pType:
		/// the account id, 0 when the key is not live or pBoundId is empty, or -1 when pBoundId is
		/// already bound to another account.
		/// </summary>
		public long Bind(string pKey, string pBoundId, string pType)
		{
			long aId = IdOfKey(pKey);
			string aBound = pType + ":" + pBoundId;
			long aOwner;
			if (aId == 0 || pBoundId.Length == 0)
			{
				return 0;
			}
			if (Bindings.TryGetValue(aBound, out aOwner) && aOwner != aId)
			{
				return -1;
			}
			Bindings[aBound] = aId;
			return aId;
		}

		/// <summary>
		/// Whether the third-party account pBoundId, of any platform, is bound to an account.
		/// </summary>
		public bool IsBound(string pBoundId)
		{
			foreach (string aBound in Bindings.Keys)
			{
				if (aBound.Substring(aBound.IndexOf(':') + 1) == pBoundId)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Whether the login server lets pUserId in with pKey: a platform account needs its live
		/// key; an id the platform never issued (a developer's fixed id, signed in with SOP off)
		/// is let in as it is.
		/// </summary>
		public bool Accepts(long pUserId, string pKey)
		{
			return !keysById.ContainsKey(pUserId) || IdOfKey(pKey) == pUserId;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// A new key for the account pId, live for pKeepTime seconds; its previous key stops working.
		/// </summary>
		private string NewKey(long pId, long pKeepTime)
		{
			string aOldKey;
			if (keysById.TryGetValue(pId, out aOldKey))
			{
				keys.Remove(aOldKey);
			}
			string aKey = Guid.NewGuid().ToString("N");
			keysById[pId] = aKey;
			keys[aKey] = (pId, GameState.Now() + pKeepTime);
			return aKey;
		}

		private static string Md5Hex(string pText)
		{
			return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(pText)));
		}

		#endregion
	}
}
