using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
#if NONSEDM
using AcApp = Bricscad.ApplicationServices.Application;
#else
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
#endif

namespace BelviLix.Plugins.CAD.Utils
{
    /// <summary>
    /// The custom jig class.
    /// </summary>
    public class Jiggler : DrawJig
    {
        private double rotationAngle = 0.0;
        private List<Entity> entitiesList = new List<Entity>();
        private JigglerAction jigglerAction = JigglerAction.JigglerActionMove;
        private Point3d displacementPoint = new Point3d(0, 0, 0);
        private Point3d basePointBeforeSelection = new Point3d(0, 0, 0);
        private bool positionSelected = false;
        private bool rotationSelected = false;
        private bool rotationDone = false;
        private bool basePointSelected = false;

        public enum JigglerAction
        {
            JigglerActionMove = 1,
            JigglerActionRotate,
            JigglerActionBasePoint
        }

        public bool IsPositionSelected
        {
            get { return positionSelected; }
            set { positionSelected = value; }
        }
        public bool IsRotationSelected
        {
            get
            {
                return rotationSelected;
            }
        }
        public bool IsBasePointSelected
        {
            get { return basePointSelected; }
        }
        public JigglerAction JigAction
        {
            get
            {
                return jigglerAction;
            }
            set { jigglerAction = value; }
        }

        public Jiggler(Point3d basePoint)
        {
            basePointBeforeSelection = basePoint.TransformBy(UCS);
            displacementPoint = basePoint.TransformBy(UCS);
        }

        private Matrix3d UCS
        {
            get
            {
                return AcApp.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
            }
        }

        public int WorldDrawCalled { get; set; }
        public void AddEntity(Entity ent)
        {
            entitiesList.Add(ent);
        }

        public void ClearEntities()
        {
            entitiesList.Clear();
        }

        public void TransformEntities(bool topView = false, double? heightLevel = null)
        {
            Point3d transformationDisplacementPoint = displacementPoint;
            if (topView && heightLevel!=null)
            {
                transformationDisplacementPoint = new Point3d(transformationDisplacementPoint.X, transformationDisplacementPoint.Y,(double)heightLevel);
            }
            Matrix3d transformationMatrix = Matrix3d.Displacement(basePointBeforeSelection.GetVectorTo(transformationDisplacementPoint));

            // rotate:
            if (!rotationDone)
            {
                Matrix3d rotationMatrix = Matrix3d.Rotation(rotationAngle, Vector3d.ZAxis.TransformBy(UCS), transformationDisplacementPoint);
                transformationMatrix = rotationMatrix.PostMultiplyBy(transformationMatrix);
                rotationDone = true;
            }

            foreach (Entity ent in entitiesList)
                ent.TransformBy(new Matrix3d(transformationMatrix.ToArray()));
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            WorldDrawCalled++;
            if (jigglerAction != JigglerAction.JigglerActionBasePoint)
            {
                Matrix3d transformationMatrix = Matrix3d.Displacement(basePointBeforeSelection.GetVectorTo(displacementPoint));

                // rotate:
                if (jigglerAction != JigglerAction.JigglerActionBasePoint && !rotationDone)
                {
                    Matrix3d rotationMatrix = Matrix3d.Rotation(rotationAngle, Vector3d.ZAxis.TransformBy(UCS), displacementPoint);
                    transformationMatrix = rotationMatrix.PostMultiplyBy(transformationMatrix);
                }

                WorldGeometry geom = draw.Geometry;
                if (geom != null)
                {
                    geom.PushModelTransform(transformationMatrix);
                    foreach (Entity ent in entitiesList)
                        geom.Draw(ent);
                    geom.PopModelTransform();
                }
            }
            return true;
        }

        protected SamplerStatus SamplerActionMove(JigPrompts prompts)
        {
            // choose position
            JigPromptPointOptions prtPosition = new JigPromptPointOptions
            {
                Message = "\nDisplacement point:"
            };
            prtPosition.Keywords.Add("Rotation");
            prtPosition.Keywords.Add("BasePoint");
            prtPosition.Keywords.Add("\r", string.Empty, string.Empty, false, true);
            prtPosition.UserInputControls = (UserInputControls.UseBasePointElevation | UserInputControls.Accept3dCoordinates | UserInputControls.GovernedByOrthoMode | UserInputControls.NullResponseAccepted);
            prtPosition.UseBasePoint = false;

            PromptPointResult prPosResult = prompts.AcquirePoint(prtPosition);

            if (prPosResult.Status == PromptStatus.Keyword)
            {
                switch (prPosResult.StringResult)
                {
                    case "Rotation":
                        jigglerAction = JigglerAction.JigglerActionRotate;
                        rotationSelected = false;
                        break;
                    case "BasePoint":
                        jigglerAction = JigglerAction.JigglerActionBasePoint;
                        basePointSelected = false;
                        break;
                    default:
                        break;
                }
                positionSelected = false;
                return SamplerStatus.OK;
            }
            else if (prPosResult.Status == PromptStatus.OK)
            {
                if ((displacementPoint - prPosResult.Value).Length > Tolerance.Global.EqualPoint)
                {
                    displacementPoint = prPosResult.Value;
                    positionSelected = true;
                    return SamplerStatus.OK;
                }
            }
            else
                return SamplerStatus.Cancel;

            return SamplerStatus.NoChange;
        }

        protected SamplerStatus SamplerActionRotate(JigPrompts prompts)
        {
            // choose rotation
            JigPromptAngleOptions prtRotation = new JigPromptAngleOptions
            {
                Message = "\nRotation angle:"
            };
            prtRotation.Keywords.Add("Displacement");
            prtRotation.Keywords.Add("BasePoint");
            prtRotation.Keywords.Add("\r", string.Empty, string.Empty, false, true);
            prtRotation.UserInputControls = (UserInputControls.Accept3dCoordinates | UserInputControls.GovernedByOrthoMode | UserInputControls.NullResponseAccepted);
            prtRotation.BasePoint = displacementPoint;
            rotationDone = false;
            prtRotation.UseBasePoint = true;

            PromptDoubleResult prRotResult = prompts.AcquireAngle(prtRotation);

            if (prRotResult.Status == PromptStatus.Keyword)
            {
                switch (prRotResult.StringResult)
                {
                    case "Displacement":
                        jigglerAction = JigglerAction.JigglerActionMove;
                        positionSelected = false;
                        rotationSelected = false;
                        break;
                    case "BasePoint":
                        jigglerAction = JigglerAction.JigglerActionBasePoint;
                        basePointSelected = false;
                        positionSelected = false;
                        break;
                    default:
                        break;
                }
                return SamplerStatus.OK;
            }
            else if (prRotResult.Status == PromptStatus.OK)
            {
                if (Math.Abs(rotationAngle - prRotResult.Value) > Tolerance.Global.EqualPoint)
                {
                    rotationAngle = prRotResult.Value;
                    rotationSelected = true;
                    return SamplerStatus.OK;
                }
                else
                {
                    rotationSelected = true;
                }
            }
            else
                return SamplerStatus.Cancel;

            return SamplerStatus.NoChange;
        }

        protected SamplerStatus SamplerActionBasePoint(JigPrompts prompts)
        {
            // choose base point
            JigPromptPointOptions prtPosition = new JigPromptPointOptions
            {
                Message = "\nBase point:"
            };
            prtPosition.Keywords.Add("Displacement");
            prtPosition.Keywords.Add("Rotation");
            prtPosition.Keywords.Add("\r", string.Empty, string.Empty, false, true);
            prtPosition.UserInputControls = (UserInputControls.Accept3dCoordinates | UserInputControls.GovernedByOrthoMode | UserInputControls.NullResponseAccepted);

            PromptPointResult prPosResult = prompts.AcquirePoint(prtPosition);

            if (prPosResult.Status == PromptStatus.Keyword)
            {
                switch (prPosResult.StringResult)
                {
                    case "Displacement":
                        jigglerAction = JigglerAction.JigglerActionMove;
                        positionSelected = false;
                        basePointSelected = false;
                        break;
                    case "Rotation":
                        jigglerAction = JigglerAction.JigglerActionRotate;
                        rotationSelected = false;
                        basePointSelected = false;
                        break;
                    default:
                        break;
                }
                return SamplerStatus.OK;
            }
            else if (prPosResult.Status == PromptStatus.OK)
            {
                basePointBeforeSelection = prPosResult.Value;
                basePointSelected = true;
                return SamplerStatus.OK;
            }
            else
                return SamplerStatus.Cancel;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            if (jigglerAction == JigglerAction.JigglerActionMove)
            {
                return SamplerActionMove(prompts);
            }
            else if (jigglerAction == JigglerAction.JigglerActionRotate)
            {
                return SamplerActionRotate(prompts);
            }
            else if (jigglerAction == JigglerAction.JigglerActionBasePoint)
            {
                return SamplerActionBasePoint(prompts);
            }

            return SamplerStatus.NoChange;
        }


    }
}
