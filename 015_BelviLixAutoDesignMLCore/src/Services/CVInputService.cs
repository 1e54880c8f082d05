using BelviLix.AutoDesign.Models.Data.Numerics;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BelviLix.AutoDesign.ML.Core.Services
{
    /// <summary>
    /// Class to provide input as an image data from environment floor plan dictionary.
    /// </summary>
    internal class CVInputService
    {
        #region Constructors

        /// <summary>
        /// Constructor of <see cref="CVInputService"/>
        /// </summary>
        public CVInputService()
        {
            ColorMapping = new ColorMappingService();
        }

        #endregion

        #region Properties

        internal ColorMappingService ColorMapping { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Draws the image based on the provided environment dictionary.
        /// </summary>
        /// <param name="floorPlanDict">Environment's floor plan geometry represented as a dictionary.</param>
        /// <param name="debug">Flag that indicates if debug option is on</param>
        /// <returns></returns>
        public float[] DrawFloorPlanImage(
            Dictionary<string, List<List<Vector2>>> floorPlanDict,
            bool debug = false)
        {
            // Fixed square size; the model input length is always 224 * 224 * 3 = 150528 floats.
            var imageSize = 224;

            // Find boundary based on the provided environment
            var minPoint = new Vector2(float.MaxValue, float.MaxValue);
            // Starts inverted so the first point sets both bounds; on an empty dictionary they
            // stay at the extremes and the scaling below is meaningless.
            var maxPoint = new Vector2(float.MinValue, float.MinValue);

            foreach (var kvp in floorPlanDict)
            {
                foreach (var curve in kvp.Value)
                {
                    curve.ForEach(
                        vector =>
                        {
                            if (vector.X < minPoint.X) minPoint.X = vector.X;
                            if (vector.Y < minPoint.Y) minPoint.Y = vector.Y;
                            if (vector.X > maxPoint.X) maxPoint.X = vector.X;
                            if (vector.Y > maxPoint.Y) maxPoint.Y = vector.Y;
                        });
                }
            }

            //  Create a RGB image
            Mat rgbImage = Mat.Zeros(imageSize, imageSize, MatType.CV_8UC3);
            // Swaps channel order on an all-zero image, so it changes nothing here; the Scalar
            // below is written in red, green, blue order into a Mat that OpenCV treats as BGR.
            Cv2.CvtColor(rgbImage, rgbImage, ColorConversionCodes.RGB2BGR);

            // Draw room, obstacle and terminal polygons
            foreach (var floorPlanComponent in floorPlanDict)
            {
                // Each key colors all its curves; dictionary enumeration order decides which
                // polygon is painted last where they overlap.
                var (red, green, blue) = ColorMapping.GetColor(floorPlanComponent.Key);
                foreach (var curve in floorPlanComponent.Value)
                {
                    // Scales each axis independently onto 0..224, so the aspect ratio is not kept.
                    // Epsilon avoids division by zero for a flat extent. A point at the max maps
                    // to 224, one pixel outside the image, and is clipped by drawing.
                    var contours = curve.Select(vector =>
                            new Point(
                                (int)(imageSize * (vector.X - minPoint.X) / (maxPoint.X - minPoint.X + float.Epsilon)),
                                (int)(imageSize * (vector.Y - minPoint.Y) / (maxPoint.Y - minPoint.Y + float.Epsilon))))
                        .ToArray();

                    // Thickness -1 fills the polygon instead of outlining it.
                    Cv2.DrawContours(rgbImage, new List<Point[]> { contours }.ToArray(), -1, new Scalar(red, green, blue), -1);
                }
            }

            float[] floorPlanTest = null;

            if (debug)
            {
                // For debug purposes you can input obtained image data as test data.
                // This way we can check the C# to python test results.
                floorPlanTest = File.ReadAllLines(@"D:\PROJECTS\IRD\MAD\test_input.txt")
                    .Where(s => s != string.Empty).Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            }

            var indexer = rgbImage.GetGenericIndexer<Vec3b>();

            // Store the image data in an array
            var imageData = new float[rgbImage.Size().Height * rgbImage.Size().Width * 3];

            // Only accumulated when debug is on, as the summed absolute difference against the
            // reference file.
            var errorSum = 0.0;
            var idx = 0;
            // Output is row-major, pixel-interleaved: index = (i * 224 + j) * 3 + channel, each
            // channel scaled from 0..255 to 0..1.
            for (var i = 0; i < rgbImage.Size().Height; i++)
            {
                for (var j = 0; j < rgbImage.Size().Width; j++)
                {
                    var pixel = indexer[i, j];

                    imageData[idx] = ((float)pixel.Item0) / 255;
                    if (debug) errorSum += Math.Abs(floorPlanTest[idx] - imageData[idx]);
                    idx++;

                    imageData[idx] = ((float)pixel.Item1) / 255;
                    if (debug) errorSum += Math.Abs(floorPlanTest[idx] - imageData[idx]);
                    idx++;

                    imageData[idx] = ((float)pixel.Item2) / 255;
                    if (debug) errorSum += Math.Abs(floorPlanTest[idx] - imageData[idx]);
                    idx++;
                }
            }

            if (debug)
            {
                // Show image
                Cv2.ImShow("floor-plan-info", rgbImage);
                // Short wait lets the window refresh without blocking the caller.
                Cv2.WaitKey(10);
            }

            return imageData;
        }


        #endregion
    }
}
