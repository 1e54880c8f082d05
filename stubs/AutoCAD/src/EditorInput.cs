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
    public enum PromptStatus { None = 5000, OK = 5100, Modeless = 5027, Other = 5028, Error = -5001, Cancel = -5002, Keyword = -5005 }

    public class Keyword
    {
        internal Keyword(string global, string local, string display, bool visible, bool enabled)
        { GlobalName = global; LocalName = local ?? global; DisplayName = display ?? LocalName; Visible = visible; Enabled = enabled; }
        public string GlobalName { get; }
        public string LocalName { get; }
        public string DisplayName { get; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
    }

    public class KeywordCollection : IEnumerable
    {
        readonly List<Keyword> keywords = new List<Keyword>();
        public int Count => keywords.Count;
        public Keyword this[int index] => keywords[index];
        public string Default { get; set; }
        public void Add(string globalName) => Add(globalName, globalName, globalName, true, true);
        public void Add(string globalName, string localName) => Add(globalName, localName, localName, true, true);
        public void Add(string globalName, string localName, string displayName) => Add(globalName, localName, displayName, true, true);
        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled) =>
            keywords.Add(new Keyword(globalName, localName, displayName, visible, enabled));
        public void Clear() => keywords.Clear();
        public IEnumerator GetEnumerator() => keywords.GetEnumerator();

        /// <summary>The keyword the answer names (whole name or leading part), or null.</summary>
        internal Keyword Match(string answer)
        {
            if (string.IsNullOrEmpty(answer)) return null;
            var a = answer.TrimStart('_');
            return keywords.FirstOrDefault(k => k.Enabled && (string.Equals(k.GlobalName, a, StringComparison.OrdinalIgnoreCase) || string.Equals(k.LocalName, a, StringComparison.OrdinalIgnoreCase)))
                ?? keywords.FirstOrDefault(k => k.Enabled && k.LocalName.StartsWith(a, StringComparison.OrdinalIgnoreCase));
        }
        internal string Suffix => keywords.Count == 0 ? "" : " [" + string.Join("/", keywords.Where(k => k.Visible).Select(k => k.DisplayName)) + "]";
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;
        public void SetMessageAndKeywords(string messageAndKeywords, string globalKeywords)
        {
            Message = messageAndKeywords;
            foreach (var k in (globalKeywords ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) Keywords.Add(k);
        }
        internal string Text => Message + (AppendKeywordsToMessage ? Keywords.Suffix : "");
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public PromptPointOptions(string messageAndKeywords, string globalKeywords) : base(null) { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public bool UseDashedLine { get; set; }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public class PromptDistanceOptions : PromptOptions
    {
        public PromptDistanceOptions(string message) : base(message) { }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public bool AllowNone { get; set; }
        public bool AllowNegative { get; set; }
        public bool AllowZero { get; set; } = true;
        public double DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        public bool Only2d { get; set; }
    }

    public class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowNegative { get; set; } = true;
        public bool AllowZero { get; set; } = true;
        public double DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
    }

    public class PromptIntegerOptions : PromptOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowNegative { get; set; } = true;
        public bool AllowZero { get; set; } = true;
        public int DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        public int LowerLimit { get; set; } = int.MinValue;
        public int UpperLimit { get; set; } = int.MaxValue;
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public bool AllowSpaces { get; set; } = true;
        public string DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords) : base(null) { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        readonly List<Tuple<Type, bool>> allowed = new List<Tuple<Type, bool>>();
        string rejectMessage = "Invalid object";
        public PromptEntityOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowObjectOnLockedLayer { get; set; }
        public void SetRejectMessage(string message) => rejectMessage = message;
        public void AddAllowedClass(Type type, bool exactMatch) => allowed.Add(Tuple.Create(type, exactMatch));
        public void RemoveAllowedClass(Type type) => allowed.RemoveAll(a => a.Item1 == type);
        internal string Reject(DBObject obj) =>
            allowed.Count == 0 || allowed.Any(a => a.Item2 ? obj.GetType() == a.Item1 : a.Item1.IsInstanceOfType(obj)) ? null : rejectMessage;
    }

    public class SelectionTextInputEventArgs : EventArgs
    {
        internal SelectionTextInputEventArgs(string input) { Input = input; }
        public string Input { get; }
        internal List<ObjectId> Added { get; } = new List<ObjectId>();
        public void AddObjects(ObjectId[] ids) => Added.AddRange(ids);
    }
    public delegate void SelectionTextInputEventHandler(object sender, SelectionTextInputEventArgs e);

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects";
        public string MessageForRemoval { get; set; } = "Remove objects";
        public bool SingleOnly { get; set; }
        public bool SinglePickInSpace { get; set; }
        public bool AllowDuplicates { get; set; }
        public bool RejectObjectsOnLockedLayers { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public event SelectionTextInputEventHandler KeywordInput;
        internal SelectionTextInputEventArgs OnKeyword(string input)
        {
            var e = new SelectionTextInputEventArgs(input);
            KeywordInput?.Invoke(this, e);
            return e;
        }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
        public override string ToString() => Status + (StringResult == null ? "" : " " + StringResult);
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

    public class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus status, string s, int value) : base(status, s) { Value = value; }
        public int Value { get; }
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
        public int Count => items.Count;
        public SelectedObject this[int index] => items[index];
        public ObjectId[] GetObjectIds() => items.Select(i => i.ObjectId).ToArray();
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class InputPointContext
    {
        internal InputPointContext(Point3d p) { RawPoint = p; ComputedPoint = p; }
        public Point3d RawPoint { get; }
        public Point3d ComputedPoint { get; }
    }

    public class PointMonitorEventArgs : EventArgs
    {
        internal PointMonitorEventArgs(Point3d p) { Context = new InputPointContext(p); }
        public InputPointContext Context { get; }
        public void AppendToolTipText(string text) => Session.Output.WriteLine("[Tooltip] " + text);
    }
    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    /// <summary>Each prompt writes its message and reads its answer from the next input line (EOF or *Cancel* cancels).</summary>
    public sealed class Editor
    {
        internal Editor(Document document) { Document = document; }
        public Document Document { get; }
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        public event PointMonitorEventHandler PointMonitor;

        public void WriteMessage(string message) => Session.Write(message);
        public void WriteMessage(string message, params object[] parameter) => Session.Write(string.Format(message, parameter));

        string Ask(string prompt, out PromptStatus status)
        {
            var answer = Session.Prompt(prompt);
            status = answer == null || answer.Trim() == "*Cancel*" ? PromptStatus.Cancel : answer.Trim().Length == 0 ? PromptStatus.None : PromptStatus.OK;
            return answer?.Trim();
        }

        static bool TryNumber(string s, out double d) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);

        internal static bool TryPoint(string s, out Point3d p)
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
            if (options.Keywords.Match(a) is Keyword k) return new PromptPointResult(PromptStatus.Keyword, k.GlobalName, Point3d.Origin);
            if (!TryPoint(a, out var p)) return new PromptPointResult(PromptStatus.Error, a, Point3d.Origin);
            PointMonitor?.Invoke(this, new PointMonitorEventArgs(p));
            return new PromptPointResult(PromptStatus.OK, null, p);
        }

        public PromptPointResult GetCorner(string message, Point3d basePoint) => GetPoint(new PromptPointOptions(message) { BasePoint = basePoint, UseBasePoint = true });

        /// <summary>A number, or a point whose distance from the base point is taken.</summary>
        public PromptDoubleResult GetDistance(string message) => GetDistance(new PromptDistanceOptions(message));
        public PromptDoubleResult GetDistance(PromptDistanceOptions options)
        {
            var a = Ask(options.Text, out var status);
            if (status == PromptStatus.None && options.UseDefaultValue) return new PromptDoubleResult(PromptStatus.OK, null, options.DefaultValue);
            if (status != PromptStatus.OK) return new PromptDoubleResult(status, null, 0);
            if (options.Keywords.Match(a) is Keyword k) return new PromptDoubleResult(PromptStatus.Keyword, k.GlobalName, 0);
            double d;
            if (options.UseBasePoint && TryPoint(a, out var p)) d = options.BasePoint.DistanceTo(p);
            else if (!TryNumber(a, out d)) return new PromptDoubleResult(PromptStatus.Error, a, 0);
            if (d < 0 && !options.AllowNegative || d == 0 && !options.AllowZero) return new PromptDoubleResult(PromptStatus.Error, a, d);
            return new PromptDoubleResult(PromptStatus.OK, null, d);
        }

        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));
        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            var a = Ask(options.Text, out var status);
            if (status == PromptStatus.None && options.UseDefaultValue) return new PromptDoubleResult(PromptStatus.OK, null, options.DefaultValue);
            if (status != PromptStatus.OK) return new PromptDoubleResult(status, null, 0);
            if (options.Keywords.Match(a) is Keyword k) return new PromptDoubleResult(PromptStatus.Keyword, k.GlobalName, 0);
            if (!TryNumber(a, out var d) || d < 0 && !options.AllowNegative || d == 0 && !options.AllowZero) return new PromptDoubleResult(PromptStatus.Error, a, 0);
            return new PromptDoubleResult(PromptStatus.OK, null, d);
        }

        public PromptIntegerResult GetInteger(string message) => GetInteger(new PromptIntegerOptions(message));
        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            var a = Ask(options.Text, out var status);
            if (status == PromptStatus.None && options.UseDefaultValue) return new PromptIntegerResult(PromptStatus.OK, null, options.DefaultValue);
            if (status != PromptStatus.OK) return new PromptIntegerResult(status, null, 0);
            if (options.Keywords.Match(a) is Keyword k) return new PromptIntegerResult(PromptStatus.Keyword, k.GlobalName, 0);
            if (!int.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) || i < options.LowerLimit || i > options.UpperLimit
                || i < 0 && !options.AllowNegative || i == 0 && !options.AllowZero)
                return new PromptIntegerResult(PromptStatus.Error, a, 0);
            return new PromptIntegerResult(PromptStatus.OK, null, i);
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));
        public PromptResult GetString(PromptStringOptions options)
        {
            var a = Ask(options.Text, out var status);
            if (status == PromptStatus.None) return new PromptResult(PromptStatus.OK, options.UseDefaultValue ? options.DefaultValue : "");
            if (status != PromptStatus.OK) return new PromptResult(status, null);
            return new PromptResult(PromptStatus.OK, options.AllowSpaces ? a : a.Split(' ')[0]);
        }

        public PromptResult GetKeywords(string message, params string[] globalKeywords)
        {
            var o = new PromptKeywordOptions(message);
            foreach (var k in globalKeywords) o.Keywords.Add(k);
            return GetKeywords(o);
        }
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            var a = Ask(options.Text, out var status);
            if (status == PromptStatus.None && options.Keywords.Default != null) return new PromptResult(PromptStatus.OK, options.Keywords.Default);
            if (status != PromptStatus.OK) return new PromptResult(status, null);
            if (options.Keywords.Match(a) is Keyword k) return new PromptResult(PromptStatus.OK, k.GlobalName);
            return options.AllowArbitraryInput ? new PromptResult(PromptStatus.OK, a) : new PromptResult(PromptStatus.Error, a);
        }

        /// <summary>The answer is an entity handle (hex), optionally followed by the picked point.</summary>
        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            var a = Ask(options.Text, out var status);
            if (status != PromptStatus.OK) return new PromptEntityResult(status, null, ObjectId.Null, Point3d.Origin);
            if (options.Keywords.Match(a) is Keyword k) return new PromptEntityResult(PromptStatus.Keyword, k.GlobalName, ObjectId.Null, Point3d.Origin);
            var parts = a.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (!TryEntity(parts[0], out var id)) return new PromptEntityResult(PromptStatus.Error, a, ObjectId.Null, Point3d.Origin);
            var reject = options.Reject(id.Obj);
            if (reject != null) { WriteMessage("\n" + reject); return new PromptEntityResult(PromptStatus.Error, a, ObjectId.Null, Point3d.Origin); }
            var picked = parts.Length > 1 && TryPoint(parts[1], out var p) ? p : ((Entity)id.Obj).Bounds?.MinPoint ?? Point3d.Origin;
            return new PromptEntityResult(PromptStatus.OK, null, id, picked);
        }

        bool TryEntity(string handle, out ObjectId id)
        {
            id = ObjectId.Null;
            if (!long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var h)) return false;
            return Document.Database.TryGetObjectId(new Handle(h), out id) && !id.IsErased && id.Obj is Entity;
        }

        /// <summary>The answer lists entity handles (hex) split by spaces or commas; a keyword goes to KeywordInput.</summary>
        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions());
        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            var a = Ask(options.MessageForAdding + options.Keywords.Suffix, out var status);
            if (status == PromptStatus.Cancel) return new PromptSelectionResult(PromptStatus.Cancel, null);
            var ids = new List<ObjectId>();
            foreach (var token in (a ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (options.Keywords.Match(token) is Keyword k) { ids.AddRange(options.OnKeyword(k.GlobalName).Added); continue; }
                if (!TryEntity(token, out var id)) { WriteMessage("\n*Invalid selection* " + token); continue; }
                if (filter != null && !filter.Accepts((Entity)id.Obj)) continue;
                if (options.AllowDuplicates || !ids.Contains(id)) ids.Add(id);
                if (options.SingleOnly) break;
            }
            if (options.SingleOnly && ids.Count > 1) ids.RemoveRange(1, ids.Count - 1);
            return ids.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        public PromptSelectionResult SelectAll() => SelectAll(null);
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            var ids = Document.Database.GetAllObjects().OfType<Entity>()
                .Where(e => !e.IsErased && e.OwnerId == Document.Database.CurrentSpaceId && (filter == null || filter.Accepts(e))).Select(e => e.ObjectId).ToList();
            return ids.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        ObjectId[] implied = new ObjectId[0];
        public void SetImpliedSelection(ObjectId[] selectedObjects) => implied = selectedObjects ?? new ObjectId[0];
        public PromptSelectionResult SelectImplied() =>
            implied.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(implied));

        ViewportTableRecord ActiveViewport =>
            (ViewportTableRecord)((ViewportTable)Document.Database.ViewportTableId.Obj)["*Active"].Obj;

        /// <summary>A copy of the active viewport's view.</summary>
        public ViewTableRecord GetCurrentView()
        {
            var vp = ActiveViewport;
            return new ViewTableRecord { CenterPoint = vp.CenterPoint, Height = vp.Height, Width = vp.Width, Target = vp.Target, ViewDirection = vp.ViewDirection, ViewTwist = vp.ViewTwist };
        }

        public void SetCurrentView(ViewTableRecord value)
        {
            var vp = ActiveViewport;
            vp.CenterPoint = value.CenterPoint; vp.Height = value.Height; vp.Width = value.Width; vp.Target = value.Target;
            vp.ViewDirection = value.ViewDirection; vp.ViewTwist = value.ViewTwist;
        }

        public void UpdateTiledViewportsInDatabase() { }
        public void UpdateTiledViewportsFromDatabase() { }
        public void Regen() { }
        public void UpdateScreen() { }

        /// <summary>Runs a command now; the further values answer its prompts.</summary>
        public void Command(params object[] parameter) => Session.RunNested(parameter);

        /// <summary>Runs the jig once: its prompts read one answer, then the entity is updated.</summary>
        public PromptResult Drag(Jig jig)
        {
            var prompts = new JigPrompts(this);
            var status = jig.Sample(prompts);
            if (prompts.Last == null) return new PromptResult(PromptStatus.Error, null);
            if (prompts.Last.Status == PromptStatus.OK && status != SamplerStatus.Cancel) jig.Apply();
            return new PromptResult(status == SamplerStatus.Cancel ? PromptStatus.Cancel : prompts.Last.Status, prompts.Last.StringResult);
        }
    }

    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }

    [Flags]
    public enum UserInputControls
    {
        Accept3dCoordinates = 128, AcceptMouseUpAsPoint = 256, AcceptOtherInputString = 2048, AnyBlankTerminatesInput = 512,
        DoNotEchoCancelForCtrlC = 4, DoNotUpdateLastPoint = 8, GovernedByOrthoMode = 1, GovernedByUCSDetect = 4096,
        InitialBlankTerminatesInput = 1024, NoDwgLimitsChecking = 16, NoNegativeResponseAccepted = 64, NoZDirectionOrtho = 8192,
        NoZeroResponseAccepted = 32, NullResponseAccepted = 2, UseBasePointElevation = 16384,
    }

    public class JigPromptOptions
    {
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public UserInputControls UserInputControls { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }
    public class JigPromptPointOptions : JigPromptOptions
    {
        public JigPromptPointOptions() { }
        public JigPromptPointOptions(string message) { Message = message; }
    }
    public class JigPromptDistanceOptions : JigPromptOptions
    {
        public JigPromptDistanceOptions() { }
        public JigPromptDistanceOptions(string message) { Message = message; }
    }
    public class JigPromptAngleOptions : JigPromptOptions
    {
        public JigPromptAngleOptions() { }
        public JigPromptAngleOptions(string message) { Message = message; }
    }

    public class JigPrompts
    {
        readonly Editor editor;
        internal JigPrompts(Editor editor) { this.editor = editor; }
        internal PromptResult Last { get; private set; }

        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            var o = new PromptPointOptions(options.Message) { BasePoint = options.BasePoint, UseBasePoint = options.UseBasePoint };
            foreach (Keyword k in options.Keywords) o.Keywords.Add(k.GlobalName, k.LocalName, k.DisplayName);
            var r = editor.GetPoint(o);
            Last = r;
            return r;
        }
        public PromptPointResult AcquirePoint(string message) => AcquirePoint(new JigPromptPointOptions(message));

        public PromptDoubleResult AcquireDistance(JigPromptDistanceOptions options)
        {
            var o = new PromptDistanceOptions(options.Message) { BasePoint = options.BasePoint, UseBasePoint = options.UseBasePoint };
            foreach (Keyword k in options.Keywords) o.Keywords.Add(k.GlobalName, k.LocalName, k.DisplayName);
            var r = editor.GetDistance(o);
            Last = r;
            return r;
        }

        public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
        {
            var r = editor.GetDouble(new PromptDoubleOptions(options.Message));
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

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Keeps the entities whose DXF type name (code 0) and layer (code 8) match; '*' and ',' lists are allowed.</summary>
    public class SelectionFilter
    {
        readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] value) { values = value ?? new TypedValue[0]; }
        public TypedValue[] GetFilter() => values;

        internal bool Accepts(Entity e)
        {
            foreach (var v in values)
            {
                if (v.TypeCode == 0 && !Matches(DxfName(e), (string)v.Value)) return false;
                if (v.TypeCode == 8 && !Matches(e.Layer, (string)v.Value)) return false;
                if (v.TypeCode == 2 && e is BlockReference br && !Matches(br.Name, (string)v.Value)) return false;
            }
            return true;
        }

        static bool Matches(string name, string pattern) =>
            pattern.Split(',').Any(p => System.Text.RegularExpressions.Regex.IsMatch(name ?? "", "^" + System.Text.RegularExpressions.Regex.Escape(p.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase));

        static string DxfName(Entity e) =>
            e is BlockReference ? "INSERT" : e is Polyline ? "LWPOLYLINE" : e is AttributeDefinition ? "ATTDEF" : e is AttributeReference ? "ATTRIB"
            : e is DBText ? "TEXT" : e is Solid3d ? "3DSOLID" : e is MLeader ? "MULTILEADER" : e.GetType().Name.ToUpperInvariant();
    }
}
