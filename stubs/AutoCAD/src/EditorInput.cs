// Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput: the Editor, whose prompts read their answers from the host's input lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AcadStandIn;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, OK = 5100, Error = -5001, Cancel = -5002, Keyword = -5005 }

    public class KeywordCollection
    {
        sealed class Keyword { public string Global, Local, Display; public bool Visible, Enabled; }
        readonly List<Keyword> keywords = new List<Keyword>();

        public void Add(string globalName) => Add(globalName, globalName, globalName, true, true);
        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled) =>
            keywords.Add(new Keyword { Global = globalName, Local = localName, Display = displayName, Visible = visible, Enabled = enabled });

        /// <summary>The global name of the keyword the answer names (whole local name or its leading part), or null.</summary>
        internal string Match(string answer)
        {
            if (string.IsNullOrEmpty(answer)) return null;
            var a = answer.TrimStart('_');
            var k = keywords.FirstOrDefault(x => x.Enabled && (string.Equals(x.Global, a, StringComparison.OrdinalIgnoreCase) || string.Equals(x.Local, a, StringComparison.OrdinalIgnoreCase)))
                ?? keywords.FirstOrDefault(x => x.Enabled && x.Local.Length > 0 && x.Local.StartsWith(a, StringComparison.OrdinalIgnoreCase));
            return k?.Global;
        }
        internal string Suffix => keywords.Any(k => k.Visible) ? " [" + string.Join("/", keywords.Where(k => k.Visible).Select(k => k.Display)) + "]" : "";
        internal void CopyTo(KeywordCollection other) => other.keywords.AddRange(keywords);
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        internal string Text => Message + Keywords.Suffix;
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
    }

    public class PromptDistanceOptions : PromptOptions
    {
        public PromptDistanceOptions(string message) : base(message) { }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
    }

    public class SelectionTextInputEventArgs : EventArgs
    {
        internal SelectionTextInputEventArgs() { }
    }
    public delegate void SelectionTextInputEventHandler(object sender, SelectionTextInputEventArgs e);

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects";
        public bool SingleOnly { get; set; }
        /// <summary>
        /// GetSelection in this stub never reads this, so setting it changes nothing.
        /// </summary>
        public bool SinglePickInSpace { get; set; }
        public bool AllowDuplicates { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public event SelectionTextInputEventHandler KeywordInput;
        /// <summary>
        /// The event args carry no text, so a handler cannot tell which keyword was typed.
        /// AutoCAD's SelectionTextInputEventArgs gives it in Input.
        /// </summary>
        internal void OnKeyword() => KeywordInput?.Invoke(this, new SelectionTextInputEventArgs());
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, string s, Point3d value) : base(status, s) { Value = value; }
        public Point3d Value { get; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, string s, double value) : base(status, s) { Value = value; }
        public double Value { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, string s, ObjectId id, Point3d picked) : base(status, s) { ObjectId = id; PickedPoint = picked; }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public class SelectionSet : IEnumerable
    {
        readonly List<SelectedObject> items;
        internal SelectionSet(IEnumerable<ObjectId> ids) { items = ids.Select(i => new SelectedObject(i)).ToList(); }
        public SelectedObject this[int index] => items[index];
        public ObjectId[] GetObjectIds() => items.Select(i => i.ObjectId).ToArray();
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class InputPointContext
    {
        internal InputPointContext(Point3d p) { RawPoint = p; }
        public Point3d RawPoint { get; }
    }

    public class PointMonitorEventArgs : EventArgs
    {
        internal PointMonitorEventArgs(Point3d p) { Context = new InputPointContext(p); }
        public InputPointContext Context { get; }
    }
    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    /// <summary>Each prompt writes its message and reads its answer from the next input line (end of input or *Cancel* cancels, an empty line is None).</summary>
    public sealed class Editor
    {
        readonly Document document;
        internal Editor(Document document) { this.document = document; }
        /// <summary>
        /// This is only stored here: no prompt converts its answers through it. In AutoCAD, setting
        /// it changes the current UCS that point input is given in.
        /// </summary>
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        /// <summary>
        /// This is raised only once per accepted GetPoint answer, including inside jigs, with the
        /// typed point as RawPoint. AutoCAD raises it on each cursor move.
        /// </summary>
        public event PointMonitorEventHandler PointMonitor;

        public void WriteMessage(string message) => Session.Write(message);

        static string Ask(string prompt, out PromptStatus status)
        {
            var answer = Session.Prompt(prompt);
            status = answer == null || answer.Trim() == "*Cancel*" ? PromptStatus.Cancel : answer.Trim().Length == 0 ? PromptStatus.None : PromptStatus.OK;
            return answer?.Trim();
        }

        static bool TryNumber(string s, out double d) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);

        /// <summary>A point written x,y or x,y,z.</summary>
        static bool TryPoint(string s, out Point3d p)
        {
            p = Point3d.Origin;
            var parts = s.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < parts.Length; i++) if (!TryNumber(parts[i].Trim(), out v[i])) return false;
            p = new Point3d(v[0], v[1], v[2]);
            return true;
        }

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            var a = Ask(options.Text, out var status);
            if (status != PromptStatus.OK) return new PromptPointResult(status, null, Point3d.Origin);
            if (options.Keywords.Match(a) is string k) return new PromptPointResult(PromptStatus.Keyword, k, Point3d.Origin);
            if (!TryPoint(a, out var p)) return new PromptPointResult(PromptStatus.Error, a, Point3d.Origin);
            PointMonitor?.Invoke(this, new PointMonitorEventArgs(p));
            return new PromptPointResult(PromptStatus.OK, null, p);
        }

        /// <summary>A number, or a point whose distance from the base point is taken.</summary>
        public PromptDoubleResult GetDistance(PromptDistanceOptions options)
        {
            var a = Ask(options.Text, out var status);
            if (status != PromptStatus.OK) return new PromptDoubleResult(status, null, 0);
            if (options.Keywords.Match(a) is string k) return new PromptDoubleResult(PromptStatus.Keyword, k, 0);
            // The base point is used only when UseBasePoint is set. Without it, an answer written
            // as a point is not a number and gives Error.
            if (options.UseBasePoint && TryPoint(a, out var p)) return new PromptDoubleResult(PromptStatus.OK, null, options.BasePoint.DistanceTo(p));
            return TryNumber(a, out var d) ? new PromptDoubleResult(PromptStatus.OK, null, d) : new PromptDoubleResult(PromptStatus.Error, a, 0);
        }

        /// <summary>The whole answer line; an empty line gives an empty string.</summary>
        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));
        public PromptResult GetString(PromptStringOptions options)
        {
            var a = Ask(options.Text, out var status);
            if (status == PromptStatus.Cancel) return new PromptResult(status, null);
            return new PromptResult(PromptStatus.OK, a);
        }

        /// <summary>The answer is an entity handle (hex), optionally followed by the picked point.</summary>
        public PromptEntityResult GetEntity(string message)
        {
            var a = Ask(message, out var status);
            if (status != PromptStatus.OK) return new PromptEntityResult(status, null, ObjectId.Null, Point3d.Origin);
            var parts = a.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (!TryEntity(parts[0], out var id)) return new PromptEntityResult(PromptStatus.Error, a, ObjectId.Null, Point3d.Origin);
            var picked = parts.Length > 1 && TryPoint(parts[1], out var p) ? p : ((Entity)id.Obj).Bounds?.MinPoint ?? Point3d.Origin;
            return new PromptEntityResult(PromptStatus.OK, null, id, picked);
        }

        bool TryEntity(string handle, out ObjectId id)
        {
            id = ObjectId.Null;
            if (!long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var h)) return false;
            return document.Database.TryGetObjectId(new Handle(h), out id) && !id.IsErased && id.Obj is Entity;
        }

        /// <summary>The pick-first set: the host starts each command from its input line, with nothing selected beforehand.</summary>
        public PromptSelectionResult SelectImplied() => new PromptSelectionResult(PromptStatus.Error, null);

        /// <summary>The answer lists entity handles (hex) split by spaces or commas; a keyword raises KeywordInput.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            var a = Ask(options.MessageForAdding + options.Keywords.Suffix, out var status);
            if (status == PromptStatus.Cancel) return new PromptSelectionResult(PromptStatus.Cancel, null);
            var ids = new List<ObjectId>();
            foreach (var token in (a ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (options.Keywords.Match(token) != null) { options.OnKeyword(); continue; }
                if (!TryEntity(token, out var id)) { WriteMessage("*Invalid selection* " + token + "\n"); continue; }
                if (options.AllowDuplicates || !ids.Contains(id)) ids.Add(id);
                // With SingleOnly, the loop stops after the first valid handle, and later tokens
                // are never read. A keyword token before it still raises KeywordInput.
                if (options.SingleOnly) break;
            }
            return ids.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        /// <summary>A copy of the active viewport's view.</summary>
        public ViewTableRecord GetCurrentView()
        {
            var vp = (ViewportTableRecord)((ViewportTable)document.Database.ViewportTableId.Obj)["*Active"].Obj;
            return new ViewTableRecord { Height = vp.Height, Width = vp.Width, Target = vp.Target, ViewDirection = vp.ViewDirection, ViewTwist = vp.ViewTwist };
        }

        /// <summary>The viewport records are the views themselves here, so there is nothing to copy.</summary>
        public void UpdateTiledViewportsInDatabase() { }

        /// <summary>Runs a command now; the further values answer its prompts.</summary>
        public void Command(params object[] parameter) => Session.RunNested(parameter);

        /// <summary>Runs the jig once: its prompt reads one answer, then the jig updates (or draws) its entities.</summary>
        public PromptResult Drag(Jig jig)
        {
            var prompts = new JigPrompts(this);
            var status = jig.Sample(prompts);
            if (prompts.Last == null) return new PromptResult(PromptStatus.Error, null);
            // The entities are updated only when the answer parsed as OK and the sampler did not
            // cancel. A keyword, an empty line or an unparsable answer leaves them as they were.
            if (prompts.Last.Status == PromptStatus.OK && status != SamplerStatus.Cancel) jig.Apply();
            return new PromptResult(status == SamplerStatus.Cancel ? PromptStatus.Cancel : prompts.Last.Status, prompts.Last.StringResult);
        }
    }

    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }

    [Flags]
    public enum UserInputControls
    {
        GovernedByOrthoMode = 1, NullResponseAccepted = 2, NoNegativeResponseAccepted = 64, Accept3dCoordinates = 128, UseBasePointElevation = 16384,
    }

    public class JigPromptOptions
    {
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public UserInputControls UserInputControls { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }
    public class JigPromptPointOptions : JigPromptOptions { }
    public class JigPromptAngleOptions : JigPromptOptions { }

    public class JigPrompts
    {
        readonly Editor editor;
        internal JigPrompts(Editor editor) { this.editor = editor; }
        internal PromptResult Last { get; private set; }

        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            var o = new PromptPointOptions(options.Message);
            options.Keywords.CopyTo(o.Keywords);
            var r = editor.GetPoint(o);
            Last = r;
            return r;
        }

        /// <summary>An angle answered in degrees; the result is in radians.</summary>
        public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
        {
            var o = new PromptDistanceOptions(options.Message);
            options.Keywords.CopyTo(o.Keywords);
            var r = editor.GetDistance(o);
            Last = r;
            return r.Status == PromptStatus.OK ? new PromptDoubleResult(PromptStatus.OK, null, r.Value * Math.PI / 180) : r;
        }
    }

    public abstract class Jig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        internal SamplerStatus Sample(JigPrompts prompts) => Sampler(prompts);
        internal abstract void Apply();
    }

    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        public Entity Entity { get; }
        protected abstract bool Update();
        internal override void Apply() => Update();
    }
}
