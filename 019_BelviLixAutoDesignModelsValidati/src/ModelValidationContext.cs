using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.Models.Validation
{
    /// <summary>
    /// Holds a stack of (name, index) pairs that render as a dotted path such as
    /// "Parameter.Space.Terminals[2]"; the root is pushed first and so sits at the bottom.
    /// </summary>
    public class ModelValidationContext
    {
        public static string Separator { get;  } = ".";
        private readonly Stack<(string context, string index)> contextStack = new Stack<(string, string)>();

        public ModelValidationContext(string rootContext, string index = "")
        {
            // A null or empty root leaves the stack empty, so the path starts with the first
            // pushed name.
            if (!string.IsNullOrEmpty(rootContext))
                contextStack.Push((rootContext,index));
            ProprietaryValidationSet = new ProprietaryValidationSet();
        }

        public ProprietaryValidationSet ProprietaryValidationSet { get; set; }

        /// <summary>
        /// Get context as a string, with indexes if useIndexes is true
        /// Reverse order in stack because path should start from root passage then contextStack 
        /// </summary>
        /// <param name="useIndexes"></param>
        /// <returns></returns>
        public string GetContextString(bool useIndexes = true)
        {
            // With an empty stack the path is the empty string, which CopyByContext then matches
            // only against an empty key.
            if (!contextStack.Any()) return string.Empty;
            bool first = true;
            if (contextStack.Count > 1)
            {
                // Reverse yields root first; the fold returns each joined prefix with an empty
                // index, so only the root's index is applied through the first flag and every
                // later element is rendered with its own index.
                return contextStack.Reverse().Aggregate((a, b) =>
                {
                    // Example: ("Parameter",""), ("Space",""), ("Terminals","3") with indexes
                    // gives "Parameter.Space.Terminals[3]".
                    string aContextStr = ContextTupleAsString(a, first && useIndexes);
                    if (first) first = false;
                    return (ConcatenateContext(aContextStr, ContextTupleAsString(b, useIndexes)),string.Empty);
                }).Item1;
            }
            return ContextTupleAsString(contextStack.Peek(), useIndexes);
        }

        /// <summary>
        /// Push additional context to stack using optional index
        /// </summary>
        /// <param name="toPush"></param>
        /// <param name="index"></param>
        public void PushContext(string toPush, string index = "")
        {
            // Null or empty names are dropped, so they never add an empty segment between
            // separators.
            if (string.IsNullOrEmpty(toPush)) return;
            contextStack.Push((toPush, index));
        }

        public void SetIndexForCurrent(string index)
        {
            // Replacing the index means popping and pushing again, because stack entries cannot be
            // edited in place.
            if (contextStack.Count == 0) return;
            var popped = PopContext();
            PushContext(popped.context, index);
        }

        public void ClearIndexForCurrent()
        {
            SetIndexForCurrent(string.Empty);
        }
        /// <summary>
        /// Peek a context including an addtional string
        /// Can be used to construct spesific string in validation function
        /// </summary>
        /// <param name="additional"></param>
        /// <param name="applyIndex"></param>
        /// <param name="additionalIndex"></param>
        /// <returns></returns>
        public string PeekContextString(string additional, bool applyIndex = true, string additionalIndex = "")
        {
            if (string.IsNullOrEmpty(additional))
                return GetContextString(applyIndex);
            // The extra segment takes the same index flag as the base path, so its index shows
            // only when applyIndex is true.
            string additionalAsString = ContextTupleAsString((additional, additionalIndex), applyIndex);
            return ConcatenateContext(GetContextString(applyIndex), additionalAsString);
        }
        
        /// <summary>
        /// Get and remove the latest entry from context stack
        /// </summary>
        /// <returns></returns>
        public (string context, string index) PopContext()
        {
            // Popping an empty stack returns empty strings instead of throwing, which lets
            // SetIndexForCurrent and callers pop without checking.
            if (!contextStack.Any())
                return (string.Empty, string.Empty);
            return contextStack.Pop();
        }

        /// <summary>
        /// Context is constructed from provided strings
        /// </summary>
        /// <param name="contexts"></param>
        /// <returns></returns>
        public static ModelValidationContext ConstructFromContextStrings(params string[] contexts)
        {
            var context = new ModelValidationContext(string.Empty);
            foreach (var contextName in contexts)
            {
                context.PushContext(contextName);
            }

            return context;
        }

        /// <summary>
        /// Contained Validation Set can have multiple context keys
        /// We need to pick correct one on runtime
        /// </summary>
        /// <returns></returns>
        public ProprietaryValidationSet ValidationSetForCurrentContext()
        {
            // Null when no set is assigned; otherwise only the validators whose key equals the
            // current unindexed path.
            return ProprietaryValidationSet?.CopyByContext(this);
        }
        
        private string ConcatenateContext(string baseContext, string addContext)
        {
            // An empty base adds no leading separator.
            if (!string.IsNullOrEmpty(baseContext))
                return baseContext + Separator + addContext;
            return addContext;
        }

        private static string ContextTupleAsString((string context, string index) context, bool useIndex)
        {
            // The index is appended only when requested and present, e.g. "Terminals" with "0"
            // gives "Terminals[0]".
            if (useIndex && !string.IsNullOrEmpty(context.index))
                return context.context + "[" + context.index + "]";
            return context.context;
        }
    }
}
