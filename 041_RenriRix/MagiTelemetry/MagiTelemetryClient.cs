/*
 * Defines the telemetry client contract and its one implementation, which is created only through
 * CreateClient. SendEvent adds events to a locked list. Close takes the batch and clears it under
 * the lock, then posts it or traces it outside the lock. Nothing leaves the process until Close is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Text;
using MagiTelemetry.Lib.Classes;
using Newtonsoft.Json;

namespace MagiTelemetry.Lib
{
    /// <summary>The telemetry servers a client can report to.</summary>
    public enum Server
    {
        /// <summary>
        /// The member name forms the middle of the app setting key read in Close, giving
        /// MagiTelemetry.Telespan.Url.
        /// </summary>
        Telespan
    }

    public interface ITelemetryClient
    {
        void SendEvent(string eventName, object data);
        void Close();
    }

    /// <summary>
    /// Collects events while the enabler allows it and sends them on Close, as one JSON array
    /// posted to the server's address: the app setting "MagiTelemetry.{Server}.Url". Without
    /// that setting the events are written to the trace.
    /// </summary>
    public class MagiTelemetryClient : ITelemetryClient
    {
        private readonly List<object> events = new List<object>();

        public string AppId { get; }
        public Server Server { get; }
        public MagiTelemetryEnabler Enabler { get; }

        private MagiTelemetryClient(string appId, Server server, MagiTelemetryEnabler enabler)
        {
            AppId = appId;
            Server = server;
            Enabler = enabler;
        }

        public static ITelemetryClient CreateClient(string appId, Server server, MagiTelemetryEnabler enabler)
        {
            return new MagiTelemetryClient(appId, server, enabler);
        }

        public void SendEvent(string eventName, object data)
        {
            // With a null enabler every event is kept. Otherwise the enabler is asked on each
            // call, so turning telemetry off stops later events but keeps the ones already queued.
            if (Enabler != null && !Enabler.IsEnabled())
                return;
            lock (events)
            {
                // Each event is an anonymous object whose members become the JSON keys app, name,
                // time (UTC) and data.
                events.Add(new { app = AppId, name = eventName, time = DateTime.UtcNow, data });
            }
        }

        public void Close()
        {
            string json;
            lock (events)
            {
                // An empty batch posts nothing and skips the settings lookup.
                if (events.Count == 0)
                    return;
                json = JsonConvert.SerializeObject(events);
                // Cleared inside the lock, so events added while the upload runs start a new
                // batch.
                events.Clear();
            }

            string url = ConfigurationManager.AppSettings[$"MagiTelemetry.{Server}.Url"];
            if (string.IsNullOrEmpty(url))
            {
                Trace.WriteLine("MagiTelemetry: " + json);
                return;
            }
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.UploadString(url, json);
                }
            }
            catch (WebException e)
            {
                Trace.WriteLine($"MagiTelemetry: sending to {url} failed: {e.Message}");
            }
        }
    }
}
