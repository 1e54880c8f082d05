// Stand-in for the Qdraw geometry library's C3dGeometry: a parametric Q-model read from a .qmd database, with ports, points, variables, bounding box, DXF and PNG output.
//
// A Q-model is a database in the Qbase text format holding one record of class
// qmdKeyWordEnum.E_QKW_QMODEL with these attributes:
//   1  int       the model version (qmdHeaderEnum.E_QMD_HDR_QMODELVERSION)
//   10 struct[]  parameters  { id:str value:str desc:str }
//   11 struct[]  public variables { id:str expr:str }
//   12 struct[]  connection ports { id:short x y z dx dy dz nx ny nz:str shape:short width height:str }
//   13 struct[]  connection points { id:short x y z dx dy dz nx ny nz width height depth:str }
//   14 struct[]  boxes (the model's parts) { x0 y0 z0 x1 y1 z1:str }
//   15 double[]  the insertion origin (x y z) in model coordinates
// Every coordinate and size is an arithmetic expression (+ - * / and parentheses) of numbers,
// parameters and the variables above it, e.g. "W/2" or "H+50". The stand-in draws no solids: the
// parts are boxes, the DXF holds their faces and the PNG their edges.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Qbase;

namespace Qdraw
{
    public class C3dGeometry
    {
        internal const short ParametersId = 10, VariablesId = 11, PortsId = 12, PointsId = 13, BoxesId = 14, OriginId = 15;

#pragma warning disable 0649 // filled by CQbaseFile.getStructArray through reflection
        internal class QmParameter { public string id; public string value; public string desc; }

        internal class QmVariable { public string id; public string expr; }

        internal class QmPort { public short id; public string x, y, z, dx, dy, dz, nx, ny, nz; public short shape; public string width, height; }

        internal class QmPoint { public short id; public string x, y, z, dx, dy, dz, nx, ny, nz, width, height, depth; }

        internal class QmBox { public string x0, y0, z0, x1, y1, z1; }
#pragma warning restore 0649

        QmParameter[] parameters = new QmParameter[0];
        QmVariable[] variables = new QmVariable[0];
        QmPort[] ports = new QmPort[0];
        QmPoint[] points = new QmPoint[0];
        QmBox[] boxes = new QmBox[0];
        double[] origin = { 0, 0, 0 };
        bool originalOrigin;
        bool loaded;
        C3dGmodel picture;
        float angleHorizontal = 30, angleVertical = 30, zoomFactor = 1;

        /// <summary>Reads the Q-model from the stream; false for a missing or unreadable model.</summary>
        public bool setQModel(ref MemoryStream modelStream)
        {
            var file = new CQbaseFile();
            if (modelStream == null || !file.readStreamBuffer(modelStream) || !file.fetchFirstMember((uint)qmdKeyWordEnum.E_QKW_QMODEL))
                return false;

            parameters = Read<QmParameter>(file, ParametersId);
            variables = Read<QmVariable>(file, VariablesId);
            ports = Read<QmPort>(file, PortsId);
            points = Read<QmPoint>(file, PointsId);
            boxes = Read<QmBox>(file, BoxesId);
            double[] o = null;
            origin = file.getDoubleArray(OriginId, ref o) && o.Length == 3 ? o : new double[] { 0, 0, 0 };
            picture = null;
            loaded = true;
            return true;
        }

        /// <summary>Reports positions in the model's own coordinates instead of relative to its insertion origin.</summary>
        public void useOriginalPictureOrigin()
        {
            originalOrigin = true;
        }

        /// <summary>Sets parameters from "id=value;id=value;"; false when one of them is not in the model.</summary>
        public bool setQmodelParameterSetValues(string parameterSet)
        {
            bool all = true;
            foreach (var pair in (parameterSet ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                all &= eq > 0 && setQmodelParameterValue(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim());
            }

            return all;
        }

        public bool setQmodelParameterValue(string id, string value)
        {
            var parameter = parameters.FirstOrDefault(p => p.id == id);
            if (parameter == null)
                return false;
            parameter.value = value;
            picture = null;
            return true;
        }

        public bool getQmodelParameters(ref CQmdParameter[] result)
        {
            result = parameters.Select(p => new CQmdParameter { id = p.id, value = p.value, desc = p.desc ?? string.Empty }).ToArray();
            return loaded;
        }

        /// <summary>Calculates the public variables for the current parameter values.</summary>
        public bool updateQmodelCalculations()
        {
            return loaded && Values() != null;
        }

        public bool getQmodelPublicVariables(ref CQmdVariable[] result)
        {
            var values = Values();
            result = variables.Select(v => new CQmdVariable { id = v.id, value = values[v.id] }).ToArray();
            return loaded;
        }

        /// <summary>The model's ports for the current parameter values.</summary>
        public bool getConnectionPorts(ref CQmdConnectionPort[] result)
        {
            var values = Values();
            result = ports.Select(p => new CQmdConnectionPort(p.id,
                Position(values, p.x, p.y, p.z), Vector(values, p.dx, p.dy, p.dz), Vector(values, p.nx, p.ny, p.nz),
                new CConnectionSize { shape = p.shape, width = Eval(p.width, values), height = p.shape == 0 ? 0 : Eval(p.height, values) })).ToArray();
            return loaded;
        }

        /// <summary>The model's points with ids from firstId to lastId; false when there is none.</summary>
        public bool getConnectionPoints(int firstId, int lastId, ref CQmdConnectionPoint[] result)
        {
            var values = Values();
            result = points.Where(p => p.id >= firstId && p.id <= lastId).Select(p => new CQmdConnectionPoint(p.id,
                Position(values, p.x, p.y, p.z), Vector(values, p.dx, p.dy, p.dz), Vector(values, p.nx, p.ny, p.nz),
                new[] { Eval(p.width, values), Eval(p.height, values), Eval(p.depth, values) })).ToArray();
            return result.Length > 0;
        }

        /// <summary>Recalculates the parts for the current parameter values.</summary>
        public bool calculatePictureModel()
        {
            var values = Values();
            picture = new C3dGmodel
            {
                Boxes = boxes.Select(b => Position(values, b.x0, b.y0, b.z0).Concat(Position(values, b.x1, b.y1, b.z1)).ToArray()).ToArray()
            };
            return loaded;
        }

        public bool getPictureModel(ref C3dGmodel model)
        {
            if (picture == null)
                calculatePictureModel();
            model = picture;
            return loaded;
        }

        /// <summary>The stand-in's parts are boxes, which have no curved faces to refine, so every resolution draws the same.</summary>
        public void setCalculationResolution(calculationResolution value)
        {
        }

        /// <summary>Writes the parts as DXF 3DFACE entities, six faces a box.</summary>
        public bool writeDxf(string fileName)
        {
            if (!loaded || string.IsNullOrEmpty(fileName))
                return false;
            var sb = new StringBuilder("0\nSECTION\n2\nENTITIES\n");
            foreach (var face in Faces())
            {
                sb.Append("0\n3DFACE\n8\n0\n");
                for (int i = 0; i < 4; i++)
                    sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}\n{1}\n{2}\n{3}\n{4}\n{5}\n", 10 + i, face[i][0], 20 + i, face[i][1], 30 + i, face[i][2]));
            }

            sb.Append("0\nENDSEC\n0\nEOF\n");
            try
            {
                File.WriteAllText(QbText.NormalizePath(fileName), sb.ToString());
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public void setViewAngle(float horizontal, float vertical)
        {
            angleHorizontal = horizontal;
            angleVertical = vertical;
        }

        public void zoom(float factor)
        {
            zoomFactor = factor;
        }

        /// <summary>Draws the parts' edges, seen from the view angles and fitted to the picture, into a PNG.</summary>
        public bool drawPng(ref MemoryStream pngStream, short pixWidth, short pixHeight)
        {
            if (!loaded || pixWidth <= 0 || pixHeight <= 0)
                return false;
            double h = angleHorizontal * Math.PI / 180, v = angleVertical * Math.PI / 180;
            Func<double[], PointF> project = p =>
            {
                double x = p[0] * Math.Cos(h) - p[1] * Math.Sin(h);
                double depth = p[0] * Math.Sin(h) + p[1] * Math.Cos(h);
                return new PointF((float)x, (float)(p[2] * Math.Cos(v) - depth * Math.Sin(v)));
            };
            var lines = Faces().SelectMany(f => Enumerable.Range(0, 4).Select(i => new[] { project(f[i]), project(f[(i + 1) % 4]) })).ToList();

            using (var bitmap = new Bitmap(pixWidth, pixHeight))
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                if (lines.Count > 0)
                {
                    float minX = lines.Min(l => Math.Min(l[0].X, l[1].X)), maxX = lines.Max(l => Math.Max(l[0].X, l[1].X));
                    float minY = lines.Min(l => Math.Min(l[0].Y, l[1].Y)), maxY = lines.Max(l => Math.Max(l[0].Y, l[1].Y));
                    float scale = 0.9f * zoomFactor * Math.Min(pixWidth / Math.Max(maxX - minX, 1e-6f), pixHeight / Math.Max(maxY - minY, 1e-6f));
                    Func<PointF, PointF> toPixel = p => new PointF(
                        pixWidth / 2f + (p.X - (minX + maxX) / 2) * scale,
                        pixHeight / 2f - (p.Y - (minY + maxY) / 2) * scale);
                    foreach (var l in lines)
                        g.DrawLine(Pens.Black, toPixel(l[0]), toPixel(l[1]));
                }

                pngStream = pngStream ?? new MemoryStream();
                bitmap.Save(pngStream, ImageFormat.Png);
            }

            return true;
        }

        IEnumerable<double[][]> Faces()
        {
            var model = new C3dGmodel();
            getPictureModel(ref model);
            foreach (var b in model.Boxes)
            {
                double[] c(int i) => new[] { (i & 1) == 0 ? b[0] : b[3], (i & 2) == 0 ? b[1] : b[4], (i & 4) == 0 ? b[2] : b[5] };
                foreach (var f in new[] { new[] { 0, 1, 3, 2 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 3, 7, 6 }, new[] { 0, 2, 6, 4 }, new[] { 1, 3, 7, 5 } })
                    yield return f.Select(c).ToArray();
            }
        }

        static T[] Read<T>(CQbaseFile file, short attributeId)
        {
            return (T[])file.getStructArray(attributeId, typeof(T)) ?? new T[0];
        }

        /// <summary>Parameter values, then the public variables calculated in their order.</summary>
        Dictionary<string, double> Values()
        {
            var values = new Dictionary<string, double>();
            foreach (var p in parameters)
                values[p.id] = double.TryParse(p.value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
            foreach (var v in variables)
                values[v.id] = Eval(v.expr, values);
            return values;
        }

        double[] Position(Dictionary<string, double> values, string x, string y, string z)
        {
            var p = new[] { Eval(x, values), Eval(y, values), Eval(z, values) };
            if (!originalOrigin)
                for (int i = 0; i < 3; i++)
                    p[i] -= origin[i];
            return p;
        }

        static double[] Vector(Dictionary<string, double> values, string x, string y, string z) =>
            new[] { Eval(x, values), Eval(y, values), Eval(z, values) };

        /// <summary>Evaluates an expression; an empty one is 0, an unknown name counts as 0.</summary>
        internal static double Eval(string expression, Dictionary<string, double> values)
        {
            if (string.IsNullOrWhiteSpace(expression))
                return 0;
            int pos = 0;
            double result = Sum(expression, ref pos, values);
            if (pos < expression.Length)
                throw new FormatException("Unexpected '" + expression.Substring(pos) + "' in " + expression);
            return result;
        }

        static double Sum(string s, ref int pos, Dictionary<string, double> values)
        {
            double value = Product(s, ref pos, values);
            while (Peek(s, ref pos) == '+' || Peek(s, ref pos) == '-')
            {
                char op = s[pos++];
                double right = Product(s, ref pos, values);
                value = op == '+' ? value + right : value - right;
            }

            return value;
        }

        static double Product(string s, ref int pos, Dictionary<string, double> values)
        {
            double value = Factor(s, ref pos, values);
            while (Peek(s, ref pos) == '*' || Peek(s, ref pos) == '/')
            {
                char op = s[pos++];
                double right = Factor(s, ref pos, values);
                value = op == '*' ? value * right : value / right;
            }

            return value;
        }

        static double Factor(string s, ref int pos, Dictionary<string, double> values)
        {
            char c = Peek(s, ref pos);
            if (c == '-')
            {
                pos++;
                return -Factor(s, ref pos, values);
            }

            if (c == '(')
            {
                pos++;
                double inner = Sum(s, ref pos, values);
                if (Peek(s, ref pos) != ')')
                    throw new FormatException("Missing ) in " + s);
                pos++;
                return inner;
            }

            int start = pos;
            if (char.IsDigit(c) || c == '.')
            {
                while (pos < s.Length && (char.IsDigit(s[pos]) || s[pos] == '.'))
                    pos++;
                return double.Parse(s.Substring(start, pos - start), CultureInfo.InvariantCulture);
            }

            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_'))
                pos++;
            if (pos == start)
                throw new FormatException("Unexpected '" + c + "' in " + s);
            return values.TryGetValue(s.Substring(start, pos - start), out double v) ? v : 0;
        }

        static char Peek(string s, ref int pos)
        {
            while (pos < s.Length && s[pos] == ' ')
                pos++;
            return pos < s.Length ? s[pos] : '\0';
        }
    }
}
