// Stand-in for UnityEngine.SystemInfo: what the player knows of the machine it runs on. The
// device's unique id is a hash of the machine's id, so it stays the same on one machine.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		static string uniqueIdentifier;

		public static string deviceModel
		{
			get { return ReadFirstLine("/sys/devices/virtual/dmi/id/product_name") ?? "PC"; }
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (uniqueIdentifier == null)
				{
					string machine = ReadFirstLine("/etc/machine-id") ?? Environment.MachineName;
					uniqueIdentifier = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(machine))).ToLowerInvariant();
				}
				return uniqueIdentifier;
			}
		}

		static string ReadFirstLine(string path)
		{
			try
			{
				string line = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
				return line.Length > 0 ? line : null;
			}
			catch (IOException)
			{
				return null;
			}
			catch (UnauthorizedAccessException)
			{
				return null;
			}
		}
	}
}
