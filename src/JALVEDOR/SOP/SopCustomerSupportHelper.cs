/*
 * Builds a plain-text block of support details: the current UTC time, the game name, a fixed
 * version, the player id, language, platform and OS. GetCustomerInfo reads each property at call
 * time and puts each one on its own line.
 */
using System;
using System.Text;

using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.UI;

using UnityEngine;




namespace JALVEDOR.SOP
{
	public class SopCustomerSupportHelper
	{

		/// <summary>
		/// Read fresh on every access, so each call to GetCustomerInfo stamps the current UTC time.
		/// </summary>
		public DateTime UTCTime{
			get{
				return DateTime.UtcNow;
			}
		}

		public string GameName{
            get
            {
                return "Clash of Gangs";
            }
		}

		/// <summary>
		/// A float, so string concatenation prints 1.0f as "1".
		/// </summary>
		public float Version{
			get{
				return 1.0f;
			}
		}

		/// <summary>
		/// The id comes from AuthManager when read, so it reflects whoever is logged in at that
		/// moment.
		/// </summary>
		public long PlayerID{
			get{
				return AuthManager.Instance.JalvedorId;
			}
		}

		public string Language{
			get{
				return SettingServices.Instance.Language;
			}
		}

		public string DeviceType{
			get{
				return Application.platform.ToString();
			}
		}

		public string OSVersion{
			get{
				return UnityEngine.SystemInfo.operatingSystem;
			}
		}

		/// <summary>
		/// Entries are separated by Environment.NewLine, with no newline after the last (OSVersion)
		/// line.
		/// </summary>
		public string GetCustomerInfo(){

			var builder = new StringBuilder();
			builder.Append("UTCTime: " + UTCTime);
			builder.Append( Environment.NewLine );
			builder.Append("GameName: " + GameName);
			builder.Append( Environment.NewLine );
			builder.Append("Version: " + Version);
			builder.Append( Environment.NewLine );
			builder.Append("PlayerID: " + PlayerID);
			builder.Append( Environment.NewLine );
			builder.Append("Language: " + Language);	
			builder.Append( Environment.NewLine );
			builder.Append("DeviceType: " + DeviceType);	
			builder.Append( Environment.NewLine );
			builder.Append("OSVersion: " + OSVersion);	

			return builder.ToString();
		}
	}
}
