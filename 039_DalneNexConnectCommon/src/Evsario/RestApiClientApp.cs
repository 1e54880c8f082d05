using System;
using System.Net;
using DalneNex.Connect.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalneNex.Connect.Common.Evsario
{
    /// <summary>The Evsario AHU project and product a session works on.</summary>
    public class CustomData
    {
        public string ProjectId { get; set; }

        public string ProductId { get; set; }
    }

    /// <summary>
    /// Client of the Evsario AHU selection service: hands the duct values of a session to the
    /// service and keeps the address of the AHU selection page the service names for it.
    /// </summary>
    public static class RestApiClientApp
    {
        public static string AhuUrl { get; private set; }

        /// <summary>Starts a session (a new id when none is given) or continues it, posting the duct values.</summary>
        public static void Connect(string url, ref Guid sessionId, string projectId, DuctValues ductValues, bool plainAutoCAD)
        {
            if (string.IsNullOrEmpty(url))
                throw new InvalidOperationException("The Evsario service address is not configured.");
            if (sessionId == Guid.Empty)
                sessionId = Guid.NewGuid();
            var body = JsonConvert.SerializeObject(new { SessionId = sessionId, ProjectId = projectId, DuctValues = ductValues, PlainAutoCAD = plainAutoCAD });
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                var answer = client.UploadString(url.TrimEnd('/') + "/sessions", body);
                var ahuUrl = string.IsNullOrWhiteSpace(answer) ? null : (string)JObject.Parse(answer)["AhuUrl"];
                AhuUrl = ahuUrl ?? url.TrimEnd('/') + "/ahu/" + sessionId;
            }
        }
    }
}
