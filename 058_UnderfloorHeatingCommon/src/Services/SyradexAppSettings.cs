/*
 * Supplies plugin settings through IAppSettings by looking keys up in a fixed in-memory table of
 * storage, container, database and collection names; callers get the text or null.
 */
using System.Collections.Generic;
using UnderfloorHeating.Common.Interfaces;

namespace UnderfloorHeating.Common.Services
{
	/// <summary>
	/// Application settings used in the plugin.
	/// </summary>
	public class SyradexAppSettings : IAppSettings
	{
		/// <summary>
		/// One static table serves every instance, and keys match case-sensitively.
		/// </summary>
		private static Dictionary<string, string> _values = new Dictionary<string, string>
		{
			["blobConnectionString"] = "DefaultEndpointsProtocol=https;AccountName=examplestorage;AccountKey=<storage-account-key>;EndpointSuffix=core.windows.net",

			["blobContainerFor2DShapeRecognitionName"] = "routerengineinputdata",
			["blobContainerForRouterEngineInputName"] = "routedata",
			["blobContainerForRouterEnginePreviewName"] = "routedatapreviews",

			["mlDatabaseName"] = "RouteData",

			["resultCollectionName"] = "Results",
			["trainingDataCollectionName"] = "TrainingData",
			["roomModelCollectionName"] = "RoomModels",
			["roomShapeCollectionName"] = "RoomShapes",

			["cosmosdbConnectionString"] = "mongodb://<db-user>:<db-password>@documentdb.example:10255/?ssl=true&replicaSet=globaldb&maxIdleTimeMS=120000&appName=@exampleapp@",
		};

		public string GetSetting(string key)
		{
			// An unknown key yields null instead of the indexer's KeyNotFoundException; a null key
			// still throws.
			if (!_values.ContainsKey(key))
			{
				return null;
			}

			return _values[key];
		}
	}
}
