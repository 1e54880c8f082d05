// Stand-in for AutoCAD's Autodesk.AutoCAD.ApplicationServices(.Core): the application, its documents and their events.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public enum DocumentLockMode { NotLocked = 0, Write = 1, ProtectedAutoWrite = 8 }

    /// <summary>The stand-in has one user, so a lock only marks the scope.</summary>
    public sealed class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs() { }
    }
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public sealed class Document
    {
        GraphicsSystem.Manager graphicsManager;

        internal Document(string name)
        {
            Name = name;
            Database = new Database(true, false);
            Editor = new Editor(this);
        }
        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;
        public GraphicsSystem.Manager GraphicsManager => graphicsManager ?? (graphicsManager = new GraphicsSystem.Manager());

        public event CommandEventHandler CommandWillStart;
        internal void OnCommandWillStart() => CommandWillStart?.Invoke(this, new CommandEventArgs());

        public DocumentLock LockDocument() => new DocumentLock();
        public DocumentLock LockDocument(DocumentLockMode lockMode, string globalCommandName, string localCommandName, bool promptIfFails) => new DocumentLock();

        /// <summary>Queues the text as input, as if typed: the host runs it after the current command.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) =>
            AcadStandIn.Session.Queue(command);
    }

    public sealed class DocumentCollection : IEnumerable
    {
        readonly List<Document> documents = new List<Document>();
        internal DocumentCollection() { }
        public Document MdiActiveDocument { get; private set; }
        public event DocumentCollectionEventHandler DocumentCreated;

        /// <summary>Opens a new empty drawing and makes it the active one.</summary>
        internal Document Add()
        {
            var doc = new Document("Drawing" + (documents.Count + 1) + ".dwg");
            documents.Add(doc);
            MdiActiveDocument = doc;
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            return doc;
        }

        public IEnumerator GetEnumerator() => new List<Document>(documents).GetEnumerator();
    }

    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "ORTHOMODE", (short)0 },
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        /// <summary>
        /// The version is fixed at 24.0 here, while AutoCAD reports the release that is running.
        /// </summary>
        public static Version Version { get; } = new Version(24, 0);
        public static event EventHandler Idle;

        /// <summary>
        /// Only ORTHOMODE is known here, and any other name throws. AutoCAD answers for every
        /// system variable it defines.
        /// </summary>
        public static object GetSystemVariable(string name)
        {
            if (systemVariables.TryGetValue(name, out var value)) return value;
            throw new Exception(ErrorStatus.InvalidInput, "Unknown system variable " + name);
        }

        internal static void OnIdle() => Idle?.Invoke(null, EventArgs.Empty);
    }
}
