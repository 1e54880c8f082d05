// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime namespace: command and extension attributes, errors, the module linker.
using System;
using System.IO;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        UsePickSet = 2,
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal) { }
        public CommandMethodAttribute(string globalName, CommandFlags flags) { GlobalName = globalName; Flags = flags; }
        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    public enum ErrorStatus
    {
        OK = 0,
        NotImplementedYet = 1,
        InvalidInput = 3,
        FileNotFound = 7,
        KeyNotFound = 11,
        DuplicateKey = 12,
        WasErased = 30,
        NullObjectId = 34,
        RegappIdNotFound = 84,
        InvalidIndex = 96,
        NotApplicable = 101,
        BadDxfSequence = 146,
        UnknownHandle = 60,
        NoActiveTransactions = 402,
        NotTopTransaction = 403,
        NoDatabase = 404,
    }

    public class Exception : System.Exception
    {
        public Exception() : this(ErrorStatus.NotApplicable) { }
        public Exception(ErrorStatus errorStatus) : this(errorStatus, errorStatus.ToString()) { }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    /// <summary>Loads native modules. The stand-in cannot run ObjectARX code; it only checks that the module's file is there.</summary>
    public sealed class DynamicLinker
    {
        public int ProductLcid { get; set; } = 1033;

        public bool LoadModule(string fileName, bool printIt, bool asCmd)
        {
            if (!File.Exists(fileName))
                throw new Exception(ErrorStatus.FileNotFound, "Cannot find module " + fileName);
            if (printIt)
                Console.WriteLine("Loaded module " + fileName);
            return true;
        }

    }
}
