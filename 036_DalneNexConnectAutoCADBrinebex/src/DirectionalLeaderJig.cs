/*
 * Lets the user drag the end of an MLeader out from a fixed start point in AutoCAD. Sampler reads
 * the cursor position into end. Update builds the leader's text and single leader line the first
 * time end moves away from start, and afterwards only moves that line's last vertex. On each
 * update, the dogleg is turned toward the side the user dragged to.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public class DirectionalLeaderJig : EntityJig
    {
        private readonly string text;
        private Point3d start;
        private Point3d end;
        /// <summary>
        /// Both indexes come from the one-time AddLeader and AddLeaderLine calls and are reused on
        /// every later update.
        /// </summary>
        private int index;
        private int lineIndex;
        private bool started;

        public DirectionalLeaderJig(string txt, Point3d start, MLeader leader)
            : base(leader)
        {
            text = txt;
            this.start = start;
            end = start;
            started = false;
        }

        protected override SamplerStatus Sampler(JigPrompts jigPrompts)
        {
            var jigOptions = new JigPromptPointOptions
            {
                UserInputControls = UserInputControls.NoNegativeResponseAccepted | UserInputControls.Accept3dCoordinates,
                Message = "\nSelect position"
            };

            var res = jigPrompts.AcquirePoint(jigOptions);

            // An unchanged point returns NoChange so AutoCAD skips Update for that sample.
            if (end == res.Value)
            {
                return SamplerStatus.NoChange;
            }

            if (res.Status == PromptStatus.OK)
            {
                end = res.Value;
                return SamplerStatus.OK;
            }

            return SamplerStatus.Cancel;
        }

        protected override bool Update()
        {
            var leader = (MLeader)Entity;

            if (!started)
            {
                // Nothing is added until the cursor is farther than the EqualPoint tolerance from
                // start, so a zero-length leader line is never created.
                if (start.DistanceTo(end) > Tolerance.Global.EqualPoint)
                {
                    leader.ContentType = ContentType.MTextContent;
                    var mText = new MText
                    {
                        Contents = text,
                        TextHeight = 125,
                    };

                    leader.MText = mText;

                    // Arrowhead is 12% of the text height: 125 * 0.12 = 15.
                    leader.ArrowSize = 125 * 0.12;
                    index = leader.AddLeader();
                    lineIndex = leader.AddLeaderLine(index);
                    leader.AddFirstVertex(lineIndex, start);
                    leader.AddLastVertex(lineIndex, end);

                    started = true;
                }
            }
            else
            {
                leader.Visible = true;
                leader.SetLastVertex(lineIndex, end);
            }

            if (started)
            {
                // An end at or right of start gives +X, one left of it gives -X. For example,
                // start.X 100 and end.X 40 give a dogleg pointing toward -X.
                var normal = new Vector3d(end.X >= start.X ? 1 : -1, 0, 0);
                leader.SetDogleg(index, normal);
            }

            return true;
        }
    }
}
