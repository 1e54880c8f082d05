/*
 * Reads and writes values under a fixed application key. Reads look first in HKEY_CURRENT_USER and
 * fall back to HKEY_LOCAL_MACHINE, while writes go only to the current user. The typed getters
 * cast the stored object, so its type must match.
 */
using Microsoft.Win32;
using System;

namespace MagiSN
{
	public class Registry
	{
		private const string AppKey = "Software\\Welvidor Oy";
		private const string CurrentUserString = "HKEY_CURRENT_USER";
		private const string LocalMachineString = "HKEY_LOCAL_MACHINE";

		public int GetLanguageId()
		{
			return GetInt("BelviLix", "InterfaceLng", 1512);
		}

		public string GetString(string keyName, string valueName, string defValue)
		{
			return (string)GetObject(keyName, valueName, defValue);
		}

		public bool SetString(string keyName, string valueName, string value)
		{
			return SetObject(keyName, valueName, value);
		}

		public int GetInt(string keyName, string valueName, int defValue)
		{
			return (int)GetObject(keyName, valueName, defValue);
		}

		public bool SetInt(string keyName, string valueName, int value)
		{
			return SetObject(keyName, valueName, value);
		}

		/// <summary>
		/// Builds a full key path. A null or empty hive means the current user, an empty keyName
		/// gives the application key itself, and a keyName that already starts with "HKEY_" is
		/// returned unchanged.
		/// </summary>
		public string GetAppKeyName(string hkey, string keyName)
		{
			if (string.IsNullOrEmpty(hkey))
				hkey = CurrentUserString;
			if (string.IsNullOrEmpty(keyName))
				return hkey + "\\" + AppKey;
			// Example: "BelviLix" gives "HKEY_CURRENT_USER\Software\Welvidor Oy\BelviLix".
			if (keyName.StartsWith("HKEY_"))
				return keyName;
			return hkey + "\\" + AppKey + "\\" + keyName;
		}

		private object GetObject(string keyName, string valueName, object defValue)
		{
			string fullKeyName = GetAppKeyName(CurrentUserString, keyName);
			if (fullKeyName == null)
				return defValue;

			try
			{
				//first try HKEY_CURRENT_USER
				var value = Microsoft.Win32.Registry.GetValue(fullKeyName, valueName, null);
				if (value != null)
					return value;

				//then try HKEY_LOCAL_MACHINE
				fullKeyName = GetAppKeyName(LocalMachineString, keyName);
				if (fullKeyName != null)
				{
					value = Microsoft.Win32.Registry.GetValue(fullKeyName, valueName, null);
					if (value != null)
						return value;
				}
			}
			catch (Exception)
			{
				//ignore
			}

			return defValue;
		}

		private bool SetObject(string keyName, string valueName, object value)
		{
			string fullKeyName = GetAppKeyName(CurrentUserString, keyName);
			if (fullKeyName == null)
				return false;

			try
			{
				// SetValue creates the key if it does not exist, and any failure, such as denied
				// access, is reported as false.
				Microsoft.Win32.Registry.SetValue(fullKeyName, valueName, value);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}
	}
}
