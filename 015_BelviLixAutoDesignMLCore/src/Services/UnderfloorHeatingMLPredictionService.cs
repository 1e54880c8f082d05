/*
 * Predicts underfloor heating routing parameters from a JSON parameter string using two ONNX
 * models. LoadModel must run first and find both files; it reads the models from the Resources
 * folder beside the assembly. GetPrediction extracts a feature vector and runs the classifier on
 * its last 155 values. It then writes the class index into slot 0 if the classifier is confident,
 * or -1 if not. The whole vector then goes through the ML.NET ONNX pipeline, and the mapping
 * service turns its outputs into routing parameters.
 */
using Microsoft.ML;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using BelviLix.AutoDesign.ML.Core.Models;
using BelviLix.AutoDesign.ML.Core.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static MoreLinq.Extensions.TakeLastExtension;

namespace BelviLix.AutoDesign.ML.Core.Services;

/// <summary>
/// Machine learning prediction service for UnderfloorHeating
/// </summary>
public class UnderfloorHeatingMLPredictionService
{
    /// <summary>
    /// Only builds the context and helpers; both model fields stay null until LoadModel runs.
    /// </summary>
    public UnderfloorHeatingMLPredictionService()
    {
        CurrentMLContext = new MLContext();
        FeatureExtraction = new UnderfloorHeatingFeatureExtractionService();
        OutputToModelMapping = new MLOutputToModelMappingService();
    }

    private MLContext CurrentMLContext { get; }

    /// <summary>
    /// Prediction model
    /// </summary>
    private Microsoft.ML.Transforms.Onnx.OnnxScoringEstimator? predictionModelPipeline;

    /// <summary>
    /// Service responsive for feature extraction
    /// </summary>
    private UnderfloorHeatingFeatureExtractionService FeatureExtraction { get; }

    /// <summary>
    /// Session of the distribution classifier
    /// </summary>
    private InferenceSession? mlClassifierSession;

    /// <summary>
    /// Service responsive for output mapping
    /// </summary>
    internal MLOutputToModelMappingService OutputToModelMapping { get; }

    /// <summary>
    /// Loads the model
    /// </summary>
    public void LoadModel()
    {
        var location = AssemblyUtils.GetAssemblyDirectory();
        // A missing file is skipped without error, leaving the matching field null.
        var modelPath = Path.GetFullPath(Path.Combine(location, "Resources\\ufh_pp_model.onnx"));
        if (File.Exists(modelPath))
        {
            predictionModelPipeline = CurrentMLContext.Transforms.ApplyOnnxModel(modelFile: modelPath);
        }

        var classifierModelPath = Path.GetFullPath(Path.Combine(location, "Resources\\ufh_class_model.onnx"));
        if (File.Exists(classifierModelPath))
        {
            mlClassifierSession = new InferenceSession(classifierModelPath);
        }
    }

    /// <summary>
    /// Gets the prediction from parameters
    /// </summary>
    /// <param name="madParameterJson">Parameters serialized as JSON</param>
    /// <returns>Output from ML model</returns>
    public BelviLix.AutoDesign.ML.Common.Models.UnderfloorHeating.RoutingParameters GetPrediction(string madParameterJson)
    {
        var features = FeatureExtraction.ExtractFeatures(madParameterJson);

        // The classifier sees only the last 155 features; slot 0 is overwritten below with its
        // result.
        var hpfFeatures = features.TakeLast(155).ToArray();

        var candidateValues = new DenseTensor<float>(hpfFeatures, new[] { 1, hpfFeatures.Length });
        // Only the first input name is used, and the tensor holds one row of the taken features.
        var mlClassifierInputMetaDataName = mlClassifierSession!.InputMetadata.Keys.ToArray();

        var inputs = new List<NamedOnnxValue>
        {
            NamedOnnxValue.CreateFromTensor(mlClassifierInputMetaDataName[0], candidateValues)
        };

        using var classifierOutputs = mlClassifierSession.Run(inputs);

        // The run's last output is flattened into the per-class scores.
        var predictions = new List<NamedOnnxValue>
        {
            classifierOutputs.Last()
        }.First().AsEnumerable<float>().ToArray();

        // Example: scores [0.05, 0.9, 0.05] give class 1, and since 0.9 exceeds 0.85 slot 0
        // becomes 1; a top score of 0.6 gives -1 instead.
        var predictedClass = OutputToModelMapping!.DistributionService.GetArgMaxOf(predictions.Select(v => (double)v).ToArray());

        if (predictions[predictedClass] > 0.85)
        {
            features[0] = predictedClass;
        }
        else
        {
            features[0] = -1f;
        }


        var dataView = CurrentMLContext.Data.LoadFromEnumerable(new UFHInputFeatureData[] { new UFHInputFeatureData() { input = features } });
        // The estimator is fitted on this one-row view on every call before transforming it; false
        // makes each output row a new object.
        var outputs = CurrentMLContext.Data.CreateEnumerable<UFHPrediction>(predictionModelPipeline!.Fit(dataView).Transform(dataView), false);

        return OutputToModelMapping.MapUnderfloorHeatingRoutingParameterValues(outputs);
    }
    /// <summary>
    /// Gets the probability distribution over available classes
    /// </summary>
    /// <param name="input">Input</param>
    /// <returns>Softmax like distribution</returns>
    private double[] GetSoftMaxDistribution(float[] input)
    {
        // Exponentiates each input, then divides by the sum: [0, ln 3] becomes [1, 3], sum 4,
        // giving [0.25, 0.75]; empty input returns an empty array.
        var distribution = new double[input.Length];

        var sum = 0.0;
        for (var i = 0; i < input.Length; ++i)
        {
            var v = Math.Exp(input[i]);
            distribution[i] = v;
            sum += v;
        }

        for (var i = 0; i < distribution.Length; ++i)
        {
            distribution[i] /= sum;
        }

        return distribution;
    }
}
