/*
 * Predicts radiator connection routing parameters from a MAD parameter JSON using ONNX models.
 * LoadModel must run first. It builds the feature-extraction and regression estimators and, when
 * their files exist, opens the classifier and k-means sessions and reads per-cluster score
 * statistics. GetPrediction deserializes the input, draws the rooms, walls and radiator outlines
 * into an image array, turns that into image features, and puts a category slot and three option
 * features in front of them. The classifier and k-means models then check that vector; if the
 * check fails, the category slot becomes -1 before the regression model runs, and the mapped
 * result gets a confidence derived from the cluster score.
 */
using BelviLix.AutoDesign.Models;

using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.ML.Common.Models.RadiatorConnections;
using BelviLix.AutoDesign.ML.Core.Models;
using BelviLix.AutoDesign.ML.Core.Utils;

using Microsoft.ML;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using Microsoft.ML.Transforms.Onnx;

using Newtonsoft.Json;

using OpenCvSharp;

using System.Globalization;
using System.Linq;
using static MoreLinq.Extensions.TakeLastExtension;

using MathNet.Numerics.Distributions;
using Microsoft.ML.Data;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Data.Parameter;
using BelviLix.AutoDesign.Models.Data.Result;

namespace BelviLix.AutoDesign.ML.Core.Services
{
    public class RadiatorConnectionsMLPredictionService
    {

        #region PROPERTIES

        /// <summary>
        /// ML Context is the entry point for all ML.NET Operations
        /// </summary>
        private MLContext CurrentMLContext { get; }

        /// <summary>
        /// The general service for processing the current floorplan and transforming it into a tensor.
        /// </summary>
        internal CVInputService? DrawingService { get; }

        /// <summary>
        /// Mapping Service for mapping predicionts
        /// </summary>
        internal MLOutputToModelMappingService? OutputToModelMapping { get; }
        /// <summary>
        /// Mapping Service for mapping room geometries
        /// </summary>
        internal RoomGeometryMappingService? RoomGeometryMapping { get; }
        #endregion

        #region MODELS

        /// <summary>
        /// OnnxModel for Feature Engineering
        /// </summary>
        private OnnxScoringEstimator featureModelPipeline;

        /// <summary>
        /// OnnxModel for Predictions
        /// </summary>
        private OnnxScoringEstimator predictionModelPipeline;

        /// <summary>
        /// First OnnxModel for Data Classification - In Case of False Prediction 
        /// </summary>
        private InferenceSession mlClassifierSession;

        /// <summary>
        /// Second OnnxModel for Data Classification - In Case of False Prediction 
        /// </summary>
        private InferenceSession mlKmeansSession;

        /// <summary>
        /// KMeans Stats for scoring
        /// </summary>
        private float[][] kmeansStats;

        #endregion
        /// <summary>
        /// Initialize RadiatorConnectionsMLPredictionService with ML Context
        /// </summary>
        public RadiatorConnectionsMLPredictionService()
        {
            CurrentMLContext = new MLContext();

            DrawingService = new CVInputService();

            OutputToModelMapping = new MLOutputToModelMappingService();
            RoomGeometryMapping = new RoomGeometryMappingService();
        }


        #region HELPERS

        /// <summary>
        /// Collects the outline vertices of every obstacle whose type name contains "Wall", so any
        /// obstacle type with that substring is drawn as a wall.
        /// </summary>
        private List<List<Vector2>> GetWallPolygonsFromParam(MADParameter p)
        {
            var wall_vertices_lst = new List<List<Vector2>>();
            p.Space.Obstacles.ForEach(obstacle =>
            {
                if (obstacle.Type.ToString().Contains("Wall"))
                {
                    wall_vertices_lst.Add(obstacle.Geometry.ExtrusionData.Outline.Vertices.ToList());
                }
            });
            return wall_vertices_lst;
        }

        /// <summary>
        /// Returns the radiator outlines plus four lists keyed by connection attribute, where entry
        /// i of each list belongs to the i-th terminal. Each terminal must have at least two
        /// connection points.
        /// </summary>
        private (List<List<Vector2>>, Dictionary<string, List<Vector3>>) GetRadiatorsFromParam(MADParameter p)
        {
            var vertices_info = new List<List<Vector2>>();
            var other_info = new Dictionary<string, List<Vector3>>()
            {
                {"SupplyPos", new List<Vector3>() },
                {"SupplyDir", new List<Vector3>() },
                {"ReturnPos", new List<Vector3>() },
                {"ReturnDir", new List<Vector3>() }
            };
            p.Space.Terminals.ForEach(_radiator =>
            {
                vertices_info.Add(_radiator.Geometry.ExtrusionData.Outline.Vertices.ToList());

                var supplyPoint = _radiator.ConnectionPoints[0];
                var returnPoint = _radiator.ConnectionPoints[1];
                // If the first point's type string lacks "Supply", the two points are swapped, so
                // the second point is then taken as supply without checking its own type.
                if (!supplyPoint.TypeStr.Contains("Supply"))
                {
                    supplyPoint = _radiator.ConnectionPoints[1];
                    returnPoint = _radiator.ConnectionPoints[0];
                }
                other_info["SupplyPos"].Add(supplyPoint.Position);
                other_info["SupplyDir"].Add(supplyPoint.Direction);
                other_info["ReturnPos"].Add(returnPoint.Position);
                other_info["ReturnDir"].Add(returnPoint.Direction);
            });
            return (vertices_info, other_info);
        }

        /// <summary>
        /// Returns category 1 when far-from-wall is preferred and 0 otherwise. The value fills the
        /// first slot of the feature vector and is the class index checked against the classifier.
        /// </summary>
        private int GetDataCategoryID(bool preferFarFromWall)
        {
            if (preferFarFromWall)
                return 1;

            return 0;
        }
        /// <summary>
        /// Returns the n-digit binary form of a as single digits, left-padded with zeros. For
        /// example, a = 5 and n = 4 gives "101", padded to "0101", so [0, 1, 0, 1]. With n = 1 and
        /// a bool converted to 0 or 1, it yields [0] or [1].
        /// </summary>
        private int[] IntToBinaryList(int a, int n)
        {
            return Convert.ToString(a, 2).PadLeft(n, '0').Select(c => int.Parse(c.ToString())).ToArray();
        }
        /// <summary>
        /// Clamps the value into [realMin, realMax] and scales it linearly to 0..1. With the range
        /// 0..300, a spacing of 150 gives 0.5, and 450 is clamped to 300, giving 1.
        /// </summary>
        private float ForceValueToMLRange(double value, double realMin, double realMax)
        {
            value = (value < realMin) ? realMin :
                    (value > realMax) ? realMax : value;
            return (float)((value - realMin) / (realMax - realMin));
        }
        #endregion

        #region Pipeline

        /// <summary>
        /// Builds the layer dictionary passed to DrawFloorPlanImage, holding room polygons by type,
        /// walls and radiators, and returns the drawn image as a flat float array.
        /// </summary>
        private float[] ExtractImage(MADParameter radiatorConnectionParameters)
        {

            // Map Rooms from Parameters
            var roomsList = RoomGeometryMapping.GetMappedRoomsPolygonsFromParam(radiatorConnectionParameters);
            // Dictionary.Add throws if the room mapping already produced a key equal to the wall
            // type name. The radiator layer below uses the indexer instead and replaces any
            // existing entry.
            roomsList.Add(ObstacleType.Wall.ToString(), GetWallPolygonsFromParam(radiatorConnectionParameters));

            // Map Terminals From Parameters
            var (vertices, _) = GetRadiatorsFromParam(radiatorConnectionParameters);
            roomsList[TerminalType.Radiator.ToString()] = vertices;

            return DrawingService.DrawFloorPlanImage(roomsList, debug: false);
        }

        /// <summary>
        /// Must run before GetPrediction. The feature and predictor estimators are created
        /// unconditionally. The classifier, the k-means session and the score statistics are loaded
        /// only when their files exist, and GetPrediction uses all three.
        /// </summary>
        public void LoadModel()
        {

            //Assembly DLL Path
            var assemblyFolderPath = AssemblyUtils.GetAssemblyDirectory()!;

            // Load Onnx FE Model
            var fullFEModelPath = Path.GetFullPath(Path.Combine(assemblyFolderPath, @"Resources\rc_fe_model.onnx"));

            // Load Onnx Classifier Model
            var fullFClassModelPath = Path.GetFullPath(Path.Combine(assemblyFolderPath, @"Resources\rc_class_model.onnx"));

            // Load Onnx Predictor Model
            var fullPredictorModelPath = Path.GetFullPath(Path.Combine(assemblyFolderPath, @"Resources\rc_pp_model.onnx"));

            // Load Secondary clustering model
            var fullKMeansModelPath = Path.GetFullPath(Path.Combine(assemblyFolderPath, @"Resources\rc_kmeans.onnx"));

            // Load KMeans Score Stats
            var fullKMeansScoreStatsPath = Path.GetFullPath(Path.Combine(assemblyFolderPath, @"Resources\rc_kmeans_data_score_stats.st"));

            // Save in the MLContext
            this.featureModelPipeline = CurrentMLContext.Transforms.ApplyOnnxModel(fullFEModelPath);
            this.predictionModelPipeline = CurrentMLContext.Transforms.ApplyOnnxModel(fullPredictorModelPath);

            if (File.Exists(fullFClassModelPath))
            {
                this.mlClassifierSession = new InferenceSession(fullFClassModelPath);
            }
            if (File.Exists(fullKMeansModelPath))
            {
                this.mlKmeansSession = new InferenceSession(fullKMeansModelPath);
            }
            // Each non-empty line holds two space-separated invariant-culture floats. They are
            // used as the mean and standard deviation of the k-means score for the cluster at that
            // line's index.
            if (File.Exists(fullKMeansScoreStatsPath))
            {
                kmeansStats = File.ReadAllLines(fullKMeansScoreStatsPath).
                    Where(s => s != string.Empty).Select(s => s.Split(' ')).ToList().
                    Select(ls => new float[2] { float.Parse(ls[0], CultureInfo.InvariantCulture), float.Parse(ls[1], CultureInfo.InvariantCulture) }).ToArray();
            }
        }

        public RoutingParameters GetPrediction(string madParameterJson)
        {
            // The pipeline works on one example. The drawn image becomes a one-row data view, the
            // feature estimator is fitted and applied to it on each call, and only the flatten_70
            // column of the single output row is kept.
            var mappedInputParameters = JsonConvert.DeserializeObject<MADParameter>(madParameterJson);
            // Extract Image
            var img_array = ExtractImage(mappedInputParameters!);

            // Transform the image to ML Dataview
            IDataView array_vec = CurrentMLContext.Data.LoadFromEnumerable<InputImageData>(new[] { new InputImageData { data = img_array } });

            // Trnasform to Image Features
            var img_features_raw = CurrentMLContext.Data.CreateEnumerable<FeatureOutput>
                (featureModelPipeline.Fit(array_vec).Transform(array_vec), false).First().flatten_70;

            // Instantiate Extra Features Array
            int extra_feats_len = 3;
            // Three option features follow the category slot: the shortest-route flag, the
            // far-from-wall flag, and the segment spacing scaled from 0..300 to 0..1.
            var extra_features = new float[extra_feats_len];
            int ef_index = 0;

            // Parse: UseShortestRoute
            var short_rc = mappedInputParameters.Options.RouteOptions.RouteConfigurationType == RouteConfigurationType.ShortestRoute;
            extra_features[ef_index++] = IntToBinaryList(Convert.ToInt32(short_rc), 1)[0];

            // Parse: PreferFarFromWall
            var pref_far_wall = mappedInputParameters.Options.RoutePreferences?.PreferWalls == PreferenceImpact.MaximizeAvailability;
            // When RoutePreferences is null the comparison is false, so both this flag and the
            // data category are 0.
            extra_features[ef_index++] = IntToBinaryList(Convert.ToInt32(pref_far_wall), 1)[0];

            // Parse: SplitSegmentLength
            extra_features[ef_index++] = ForceValueToMLRange(mappedInputParameters.Options.RouteOptions.SegmentSpacing, 0, 300);

            // Get data category from the wall preference
            int data_cat = GetDataCategoryID(pref_far_wall);

            // Setup Input Feature Vec for MLDotNet 
            var input_feature_vec = new float[(1 + extra_features.Length + img_features_raw.Length)];

            // Apply: data_cat
            new float[] { data_cat }.CopyTo(input_feature_vec, 0);

            // Apply: Extra Features
            extra_features.CopyTo(input_feature_vec, 1);

            // Apply: Image Features
            img_features_raw.CopyTo(input_feature_vec, 1 + extra_features.Length);

            // The vector layout is [category, shortest-route, far-from-wall, spacing, image
            // features...]. TakeLast keeps at most the last 4099 entries, so when the vector is
            // longer, the leading entries, starting with the category slot, are left out of the
            // classifier and k-means input. The tensor shape is [1, length].
            var input_tensor = input_feature_vec.TakeLast(4099).ToArray();
            var onnx_tensor = new DenseTensor<float>(input_tensor, new[] { 1, input_tensor.Length });

            var c_input_name = mlClassifierSession.InputMetadata.Keys.ToArray();
            var inputs_classifier = new List<NamedOnnxValue>
                  {
                      // pass input as model input
                      NamedOnnxValue.CreateFromTensor(c_input_name[0], onnx_tensor)
                  };
            var raw_results_classifier = mlClassifierSession.Run(inputs_classifier);

            // Only the last output of the classifier run is read, as a flat float array of
            // per-class values indexed by category.
            var classifier_session_results = (new List<NamedOnnxValue> { raw_results_classifier.Last() }).First().AsEnumerable<float>().ToArray();


            // This is the data category placed in slot 0, that is, the 0 or 1 from the wall
            // preference, not a classifier output.
            int predicted_argmax_num = (int)input_feature_vec[0];

            // Takes the argmax of the classifier values; the check below requires it to match that
            // category.
            var distribution_check = OutputToModelMapping.DistributionService.GetArgMaxOf(classifier_session_results.Select(a => (double)a).ToArray());

            // Second Data Check

            var mlKmeans_in_name = mlKmeansSession.InputMetadata.Keys.ToArray();
            var mlKmeans_out_name = mlKmeansSession.OutputMetadata.Keys.ToArray();
            var inputs_kmeans = new List<NamedOnnxValue>
                {
                    NamedOnnxValue.CreateFromTensor(mlKmeans_in_name[0], onnx_tensor)
                };
            // Only the second declared output of the k-means model is requested, and its values
            // are read as per-cluster scores.
            var results_kmeans = new List<NamedOnnxValue>
                    {
                        mlKmeansSession.Run(inputs_kmeans, new List<string> { mlKmeans_out_name[1] }).Last(),
                    };

            var scores = results_kmeans.First().AsEnumerable<float>().ToList();
            // The cluster with the smallest score is chosen, and its line in kmeansStats supplies
            // the mean and standard deviation.
            var scoreIdx = scores.IndexOf(scores.Min());

            // Computes the normal density of that score under the cluster's stored distribution.
            // This raw density, not a ratio, is compared with 0.1 below.
            var scorenp = Normal.PDF(kmeansStats[scoreIdx][0], kmeansStats[scoreIdx][1], scores[scoreIdx]);

            // The input is rejected when the classifier gives the category less than 0.85, when
            // its argmax names another class, or when the cluster density is under 0.1. Any one of
            // these is enough.
            if ((classifier_session_results[predicted_argmax_num] < 0.85) || (distribution_check != predicted_argmax_num) || (scorenp < 0.1))
            {
                // The regression model then receives -1 in the category slot instead of 0 or 1.
                // The vector given to it is the full one, not the 4099-entry tail.
                input_feature_vec[0] = -1;
            }


            // Regression Model Prediction
            IDataView array_vec_2 = CurrentMLContext.Data.LoadFromEnumerable<RCInputFeatureData>(new[]
            {
                    new RCInputFeatureData { input = input_feature_vec }
                });

            IEnumerable<RCPrediction> predicted_params = CurrentMLContext.Data.CreateEnumerable<RCPrediction>
                (predictionModelPipeline.Fit(array_vec_2).Transform(array_vec_2), false);
            // Confidence divides the score's density by the peak density at the mean, capped at 1.
            // A score equal to the mean gives 1, and a score one standard deviation away gives
            // exp(-0.5), about 0.61.
            var result = OutputToModelMapping.MapRadiatorConnectionsRoutingParameterValues(predicted_params);
            // Confidence Level from the clustering score
            result.ConfidenceLevel = (float)Math.Min(1, scorenp / Normal.PDF(kmeansStats[scoreIdx][0], kmeansStats[scoreIdx][1], kmeansStats[scoreIdx][0]));

            return result;
        }

        #endregion
    }
}
