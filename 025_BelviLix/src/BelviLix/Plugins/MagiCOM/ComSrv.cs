/*
 * Wraps a running BelviLix COM server in a class whose server-calling methods all follow the same
 * steps: take a shared static lock, check that the needed interface was obtained, forward the
 * call, record a readable call string and pass the status to CheckComResult. The constructor
 * resolves the server once and keeps up to two interface references, one for the base API and one
 * for the 202107 API. CheckLoaded tests whichever interface a call needs, and if it is missing it
 * writes a message into the call string and the call returns early. Most wrappers pass negative
 * server codes through and turn any other code into 0. The remaining types are a rich exception
 * built from the server's XML error text and plain holders for pipe and duct series.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace BelviLix.Plugins.MagiCOM
{
	public class MagiCOM
	{
		/// <summary>
		/// Static, so calls made through different MagiCOM instances are serialized as well.
		/// CheckComResult re-enters it through GetLastError, which works because a C# lock is
		/// re-entrant on the same thread.
		/// </summary>
		static object mLockObject = new object();
		/// <summary>
		/// Base API reference, used by every wrapper except GetDatasetStreamAsBase64.
		/// </summary>
		PelsaVik.IBelviLix201104 mMc;
		/// <summary>
		/// Non-null only when the server object also implements the 202107 interface.
		/// </summary>
		PelsaVik.IBelviLix202107 mMc202107;

		bool mTrackCalls;
		bool mLogEverything;
		/// <summary>
		/// Error logging starts on, so by default every wrapper records its call string.
		/// </summary>
		bool mLogErrors = true;
		/// <summary>
		/// Shared by all wrappers, so it holds the last recorded call or the message CheckLoaded
		/// left, never a history of calls.
		/// </summary>
		string mCallTrackerStr = string.Empty;

		public MagiCOM()
		{
			try
			{
				lock (mLockObject)
				{
					// The same COM object is cast to both interfaces with as, so either reference
					// is null when that interface is not implemented, without an exception.
					object comObject = AcadStandIn.ActiveObjects.ByProgId["PelsaVik.BelviLix"];
					mMc = comObject as PelsaVik.IBelviLix201104;
					mMc202107 = comObject as PelsaVik.IBelviLix202107;
				}
			}
			catch
			{
				mMc = null;
			}
			// Runs outside the lock so that GetLastCallString returns "BelviLix is not loaded"
			// straight after construction when the server was not found.
			CheckLoaded();
		}

		public bool TrackCalls
		{
			get
			{
				return mTrackCalls;
			}

			set
			{
				// Turning off any one of the three flags clears the call string, even when another
				// flag is still on.
				if (!value)
				{
					mCallTrackerStr = string.Empty;
				}

				mTrackCalls = value;
			}
		}

		public bool LogErrors
		{
			get
			{
				return mLogErrors;
			}

			set
			{
				if (!value)
				{
					mCallTrackerStr = string.Empty;
				}

				mLogErrors = value;
			}
		}

		public bool McComInstanceCreated
		{
			get { return mMc != null; }
		}

		public bool LogEverything
		{
			get
			{
				return mLogEverything;
			}

			set
			{
				if (!value)
				{
					mCallTrackerStr = string.Empty;
				}

				mLogEverything = value;
			}
		}

		public bool IsLoaded()
		{
			return mMc != null;
		}

		public bool Is2022UR1OrNewerLoaded()
		{
			return mMc202107 != null;
		}

		/// <summary>
		/// Not locked, and it does not call the server.
		/// </summary>
		public string GetLastCallString()
		{
			return mCallTrackerStr;
		}

		/// <summary>
		/// When unloaded this returns the "not loaded" message CheckLoaded leaves in the call
		/// string, without calling the server.
		/// </summary>
		public string GetLastError()
		{
			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return mCallTrackerStr;
				}

				return mMc.getLastError();
			}
		}

		public int GetVersion()
		{
			lock (mLockObject)
			{
				// Returns 0 early when the server is absent; the other int wrappers return -1 and
				// leave their out values at the preset ones, without calling the server.
				if (!CheckLoaded())
				{
					return 0;
				}

				// Unlike the other wrappers, the raw server value is returned without being
				// clamped to 0.
				int ret = mMc.getVersion();
				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = "int getVersion()";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);
				return ret;
			}
		}

		public int GetPartAtt(string partHandle, string attName, out string attrValue)
		{
			// Out values are preset so they have a defined value when the server is not loaded
			// and before the server call fills them.
			attrValue = "";

			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}

				// The call string is built after this call so that it shows the value the server
				// returned in the out parameter.
				int ret = mMc.getPartAtt(partHandle, attName, out attrValue);

				// When none of the three flags is set, the call string is not refreshed and keeps
				// whatever an earlier call or CheckLoaded left there.
				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = "int getPartAtt ( '" + partHandle + "', '" + attName + "', out '" + attrValue + "' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				// Only negative codes carry meaning for callers: a server result of 3 returns 0,
				// and -5 returns -5.
				return (ret < 0 ? ret : 0);
			}
		}

		public int SetPartAtt(string partHandle, string attName, string attrValue)
		{
			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.setPartAtt(partHandle, attName, attrValue);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = "int setPartAtt ( '" + partHandle + "', '" + attName + "', '" + attrValue + "' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int GetPartAttPoint(string partHandle, string attName, out double x, out double y, out double z)
		{
			x = 0;
			y = 0;
			z = 0;

			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.getPartAttPoint(partHandle, attName, out x, out y, out z);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = $"int getPartAttPoint ( '{partHandle}', '{attName}', out {x}, out {y}, out {z} )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int SetPartAttPoint(string partHandle, string attName, double x, double y, double z)
		{

			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.setPartAttPoint(partHandle, attName, x, y, z);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = $"int setPartAttPoint ( '{partHandle}', '{attName}', out {x}, out {y}, out {z} )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int GetPartAttDouble(string partHandle, string attName, out double attrValue)
		{
			attrValue = 0.0;
			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.getPartAttDouble(partHandle, attName, out attrValue);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = $"int getPartAttDouble ( '{partHandle}', '{attName}', out '{attrValue}' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int SetPartAttDouble(string partHandle, string attName, double attrValue)
		{
			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.setPartAttDouble(partHandle, attName, attrValue);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = $"int setPartAttDouble ( '{partHandle}', '{attName}', out '{attrValue}' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int CreatePart(string xmlParams, out string partHandle)
		{
			partHandle = "";

			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.createPart(xmlParams, out partHandle);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = "int createPart ( '" + xmlParams + "', out '" + partHandle + "' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int SelectPart(string xmlParams, out string handleList)
		{
			handleList = "";

			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.selectPart(xmlParams, out handleList);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = "int selectPart ( '" + xmlParams + "', out '" + handleList + "' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int CreateConnectionStub(string xmlParams, out string partHandle)
		{
			partHandle = "";

			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.createConnectionStub(xmlParams, out partHandle);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = "int createConnectionStub ( '" + xmlParams + "', out '" + partHandle + "' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int SetBinVariableSize(int index, int sizeInBytes)
		{
			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.setBinVariableSize(index, sizeInBytes);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = $"int setBinVariableSize ( {index}, {sizeInBytes} )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int SetBinVariableData(int index, int offsetInBytes, string hexData)
		{
			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.setBinVariableData(index, offsetInBytes, hexData);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					// Only the first 32 characters of the hex data go into the call string. For
					// example, 40 characters are cut to 32, and "..." is appended whether or not
					// the data was cut.
					string hexPreview = hexData != null && hexData.Length > 32 ? hexData.Substring(0, 32) : hexData;
					mCallTrackerStr = $"int setBinVariableData ( {index}, {offsetInBytes}, '{hexPreview}...' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int FreeBinVariable(int index)
		{
			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.freeBinVariable(index);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = $"int freeBinVariable ( {index} )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int ManageProductData(string xmlParams)
		{
			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.manageProductData(xmlParams);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = "int manageProductData ( '" + xmlParams + "' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int ErasePart(string xmlParams)
		{
			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.erasePart(xmlParams);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = "int erasePart ( '" + xmlParams + "' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int MovePart(string xmlParams)
		{
			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.movePart(xmlParams);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = "int movePart ( '" + xmlParams + "' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int ManageCalculationDatabase(string xmlParams, out string xmlResults)
		{
			xmlResults = "";

			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.manageCalculationDatabase(xmlParams, out xmlResults);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = "int manageCalculationDatabase ( '" + xmlParams + "', out '" + xmlResults + "' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int SelectProduct(string xmlParams)
		{
			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.selectProduct(xmlParams);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = "int SelectProduct ( '" + xmlParams + "' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int Calculate(string xmlParams)
		{
			lock (mLockObject)
			{
				if (!CheckLoaded())
				{
					return -1;
				}
				int ret = mMc.calculate(xmlParams);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = "int calculate ( '" + xmlParams + "' )";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		public int GetDatasetStreamAsBase64(out string datasetQpdStreamBase64)
		{
			datasetQpdStreamBase64 = "";

			lock (mLockObject)
			{
				// Checks for the 202107 interface rather than the base one, so an older server
				// yields the "Newer version" message instead of "not loaded".
				if (!CheckLoaded(202107))
				{
					return -1;
				}
				// CheckComResult afterwards still reads the error text through the base interface.
				int ret = mMc202107.getProductQpdStreamAsBase64(out datasetQpdStreamBase64);

				if (mTrackCalls || mLogErrors || mLogEverything)
				{
					mCallTrackerStr = "int getProductQpdStreamAsBase64()";
				}

				string errorMsg;
				CheckComResult(ret, out errorMsg);

				return (ret < 0 ? ret : 0);
			}
		}

		/// <summary>
		/// Only 201104 and 202107 are recognised, and any other value counts as not loaded. If the
		/// base API is present, a request for 202107 records "Newer version of BelviLix (API
		/// 202107) is required". If the base API is absent, it records "BelviLix is not loaded".
		/// </summary>
		bool CheckLoaded(int apiVersion = 201104)
		{
			bool isLoaded = false;
			switch (apiVersion)
			{
				case 201104:
					isLoaded = IsLoaded();
					break;

				case 202107:
					isLoaded = Is2022UR1OrNewerLoaded();
					break;
			}

			if (!isLoaded)
			{
				mCallTrackerStr = (apiVersion > 201104 && IsLoaded() ? $"Newer version of BelviLix (API {apiVersion}) is required" : "BelviLix is not loaded");
			}

			return isLoaded;
		}

		void CheckComResult(int err, out string errorMessage)
		{
			// Runs on every result, success included, so each wrapped call makes a second server
			// call for the last error.
			string lastErr = errorMessage = GetLastError();
			// Fallback text, for example "int getVersion() return -3. " followed by the server's
			// error text.
			string errStr = mCallTrackerStr + " return " + err.ToString() + ". " + lastErr;

			if (err < 0)
			{
				if (mLogErrors)
				{
					string formattedMsg = string.Empty;
					try
					{
						// Expects the last error to be XML. The inner texts of all ErrorMsg
						// elements are joined with newlines, and a parse failure is ignored so
						// that the fallback below applies.
						XmlDocument errorDocument = new XmlDocument();
						errorDocument.LoadXml(lastErr);
						XmlNodeList elements = errorDocument.GetElementsByTagName("ErrorMsg");
						foreach (XmlNode item in elements)
						{
							if (formattedMsg.Length > 0) { formattedMsg += "\n"; }
							formattedMsg += item.InnerText;
						}
					}
					catch { }
					if (formattedMsg == string.Empty) { formattedMsg = errStr; }
					MagiCOMException comException = new MagiCOMException(formattedMsg, err, lastErr, mCallTrackerStr);
				}
			}
		}
	}

	/// <summary>
	/// Carries the server's error code, raw last-error text and recorded call string alongside the
	/// formatted message, with Source fixed to "BelviLix COM".
	/// </summary>
	[Serializable]
	public class MagiCOMException : Exception
	{
		public MagiCOMException(string message, int errorCode, string lastError, string callString)
			: base(message)
		{
			Source = "BelviLix COM";
			ErrorCode = errorCode;
			CallString = callString;
			LastError = lastError;
		}

		public int ErrorCode { get; private set; }
		public string CallString { get; private set; }
		public string LastError { get; private set; }
	}

	/// <summary>
	/// Holds a series' identifiers and its list of sizes. Only Sizes is a public field, so it can
	/// be replaced after construction.
	/// </summary>
	public class MagiProjPipeSerie
	{
		public List<MagiProjPipeSerieSize> Sizes;

		public MagiProjPipeSerie(string id, string name, string userCode, List<MagiProjPipeSerieSize> sizes)
		{
			ID = id;
			Name = name;
			UserCode = userCode;
			Sizes = sizes;
		}

		public string ID { get; protected set; }
		public string Name { get; protected set; }
		public string UserCode { get; protected set; }
		/// <summary>
		/// With UserCode "P1" and Name "Steel" this gives: P1 "Steel".
		/// </summary>
		public string Title { get { return UserCode + " \"" + Name + "\""; } }
	}

	/// <summary>
	/// Adds no members and is built exactly like its base class.
	/// </summary>
	public class MagiProjDuctSerie : MagiProjPipeSerie
	{
		public MagiProjDuctSerie(string id, string name, string userCode, List<MagiProjPipeSerieSize> sizes) : base(id, name, userCode, sizes)
		{
		}
	}

	public class Utils
	{
		public Utils()
		{
		}
	}
}
