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
    public enum DocumentLockMode { NotLocked = 0, AutoWrite = 1, NotLockedCommandWrite = 2, Read = 4, ProtectedAutoWrite = 8, ExclusiveWrite = 32, Write = 64 }

    public sealed class DocumentLock : IDisposable
    {
        readonly Document document;
        internal DocumentLock(Document document, DocumentLockMode mode) { this.document = document; document.LockMode = mode; }
        public void Dispose() { document.LockMode = DocumentLockMode.NotLocked; }
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public sealed class Document
    {
        internal Document(string name)
        {
            Name = name;
            Database = new Database(true, false) { Filename = name };
            Editor = new Editor(this);
        }
        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;
        public bool IsActive => Core.Application.DocumentManager.MdiActiveDocument == this;
        public DocumentLockMode LockMode { get; internal set; }
        public Hashtable UserData { get; } = new Hashtable();
        GraphicsSystem.Manager graphicsManager;
        public GraphicsSystem.Manager GraphicsManager => graphicsManager ?? (graphicsManager = new GraphicsSystem.Manager(this));

        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event CommandEventHandler CommandCancelled;

        internal void OnCommandWillStart(string name) => CommandWillStart?.Invoke(this, new CommandEventArgs(name));
        internal void OnCommandEnded(string name, bool cancelled) =>
            (cancelled ? CommandCancelled : CommandEnded)?.Invoke(this, new CommandEventArgs(name));

        public DocumentLock LockDocument() => new DocumentLock(this, DocumentLockMode.Write);
        public DocumentLock LockDocument(DocumentLockMode lockMode, string globalCommandName, string localCommandName, bool promptIfFails) =>
            new DocumentLock(this, lockMode);

        /// <summary>Queues the text as input, as if typed: the host runs it after the current command.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) =>
            AcadStandIn.Session.Queue(command);
    }

    public sealed class DocumentCollection : IEnumerable
    {
        readonly List<Document> documents = new List<Document>();
        internal DocumentCollection() { }
        public int Count => documents.Count;
        public Document MdiActiveDocument { get; set; }
        public bool IsApplicationContext => false;
        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentActivated;

        /// <summary>Opens a new empty drawing and makes it the active one.</summary>
        public Document Add(string templateFileName)
        {
            var doc = new Document("Drawing" + (documents.Count + 1) + ".dwg");
            documents.Add(doc);
            MdiActiveDocument = doc;
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            return doc;
        }

        public Document GetDocument(Database db) => documents.Find(d => d.Database == db);
        public IEnumerator GetEnumerator() => new List<Document>(documents).GetEnumerator();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "ORTHOMODE", (short)0 }, { "OSMODE", (short)0 }, { "CMDECHO", (short)1 }, { "FILEDIA", (short)1 }, { "CLAYER", "0" },
            { "INSUNITS", (short)4 }, { "LUNITS", (short)2 }, { "TILEMODE", (short)1 }, { "PICKFIRST", (short)1 }, { "LOCALE", "ENU" },
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static Version Version { get; } = new Version(24, 0);
        public static event EventHandler Idle;
        public static event EventHandler QuitWillStart;

        public static object GetSystemVariable(string name)
        {
            if (systemVariables.TryGetValue(name, out var value)) return value;
            throw new Exception(ErrorStatus.InvalidInput, "Unknown system variable " + name);
        }

        public static void SetSystemVariable(string name, object value)
        {
            if (!systemVariables.ContainsKey(name)) throw new Exception(ErrorStatus.InvalidInput, "Unknown system variable " + name);
            systemVariables[name] = value;
        }

        internal static void OnIdle() => Idle?.Invoke(null, EventArgs.Empty);
        internal static void OnQuit() => QuitWillStart?.Invoke(null, EventArgs.Empty);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static Version Version => Core.Application.Version;
        public static event EventHandler Idle { add => Core.Application.Idle += value; remove => Core.Application.Idle -= value; }
        public static event EventHandler QuitWillStart { add => Core.Application.QuitWillStart += value; remove => Core.Application.QuitWillStart -= value; }
        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);

        /// <summary>Prints the alert; the stand-in has no window to show it in.</summary>
        public static void ShowAlertDialog(string message) => AcadStandIn.Session.Output.WriteLine("[Alert] " + message);
    }
}
