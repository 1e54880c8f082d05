/*
 * Reads a parameter file as data-contract JSON, brings a clone into a reference orientation, and
 * writes twelve mirrored or rotated copies next to the source file. CreateVariations(filePath)
 * runs read, generate and save in that order. Any exception stops the rest of the run.
 * TryCreateVariations catches it, logs it and returns false instead of throwing.
 */
namespace BelviLix.AutoDesign.ServiceApp.Services
{
	using BelviLix.AutoDesign.Common.Extensions;
	using BelviLix.AutoDesign.Common.Utils;
	using BelviLix.AutoDesign.Models;
	using BelviLix.AutoDesign.Models.Data.Numerics;
	using BelviLix.AutoDesign.Models.Enums;
	using BelviLix.AutoDesign.Models.Interfaces;
	using ErrorCode = BelviLix.AutoDesign.ServiceApp.Enums.Internal.ErrorCode;
	using IAppServices = BelviLix.AutoDesign.Common.Interfaces.Services.IAppServices;
	using IMADExceptionFactory = BelviLix.AutoDesign.Common.Interfaces.Services.Factories.IMADExceptionFactory;
	using MADExceptionFactory  = BelviLix.AutoDesign.ServiceApp.Extensions.Internal.MADExceptionFactoryInternalExtensions;
	using OrientationReference = BelviLix.AutoDesign.Models.Preparations.Enums.OrientationReference;
	using IParameterRotationService = ServiceApp.Interfaces.Services.IParameterRotationService;
	using ErrorLevel = Common.Enums.ErrorLevel;

	using MADException     = Common.Exceptions.MADException;
	using ISpaceOrientationService = Models.Preparations.Interfaces.Services.ISpaceOrientationService;

	internal class ParameterRotationService : IParameterRotationService
	{
		#region --- Properties (Internal) ---

		private IAppServices Services
		{
			get;
		}

		private ISpaceOrientationService Orientation
		{
			get;
		}

		#endregion --- Properties (Internal) ---

		#region --- Constructor(s) ---

		public ParameterRotationService(IAppServices services, ISpaceOrientationService orientation)
		{
			this.Services = services;
			this.Orientation = orientation;
		}

		#endregion --- Constructor(s) ---

		#region --- Interface Implementation ---

		/// <inheritdoc/>
		public bool TryCreateVariations(string filePath)
		{
			try
			{
				this.CreateVariations(filePath: filePath);
				return true;
			}
			catch (Exception e)
			{
				// Exceptions that are not MADException, such as the ArgumentException from GetJson
				// or I/O errors, are wrapped as a High-level UNSPECIFIED_ERROR so the logger
				// always receives a MADException.
				MADException exception =
					e as MADException ??
					this.Services.ExceptionFactory.Create(
						errorLevel: ErrorLevel.High,
						errorCode: ErrorCode.UNSPECIFIED_ERROR,
						innerException: e);
				this.Services.Logger.LogException(ex: exception);
				return false;
			}
		}

		/// <inheritdoc/>
		public void CreateVariations(string filePath)
		{
			MADParameter original = this.ReadParameterFile(filePath);
			Dictionary<string, MADParameter> variations = this.CreateVariations(original: original);
			this.SaveVariations(originalFilePaath: filePath, variations: variations);
		}

		#endregion --- Interface Implementation ---

		#region --- Methods ---

		private Dictionary<string, MADParameter> CreateVariations(MADParameter original)
		{
			var copy = original.Clone();
			// HVAC parameters are oriented against OrientationReference.OriginalBhv and all other
			// domains against Worldspace. The rotations below all start from this oriented state.
			this.Orientation.OrientateParameter(parameter: copy, reference: copy.Options.DesignDomain == DesignDomain.HVAC ? OrientationReference.OriginalBhv : OrientationReference.Worldspace);

			Dictionary<string, MADParameter> variations = new Dictionary<string, MADParameter>();
			// Steps of 90 give the angles 0, 90, 180 and 270. Each angle yields three entries, so
			// twelve in all.
			for (int angle = 0; angle < 360; angle += 90)
			{
				// Each angle clones the oriented copy afresh, and the rotation is passed with
				// absolute: true. The 90-degree entry is therefore not built on the 0-degree one.
				MADParameter parameterCopy = copy.Clone();
				this.Orientation.RotateParameter(parameter: parameterCopy, angle: new Angle(angle, AngleUnits.Degrees), absolute: true);
				variations.Add(key: $"{angle}_degrees", value: parameterCopy);

				// Both flips clone the rotated copy, so the plain "{angle}_degrees" entry stays
				// unflipped. Each flip is applied alone, never both together.
				MADParameter verticalCopy = parameterCopy.Clone();
				this.Orientation.FlipParameterVertically(parameter: verticalCopy);
				variations.Add(key: $"{angle}_degrees_flip_vertical", value: verticalCopy);

				MADParameter horizontalCopy = parameterCopy.Clone();
				this.Orientation.FlipParameterHorizontally(parameter: horizontalCopy);
				variations.Add(key: $"{angle}_degrees_flip_horizontal", value: horizontalCopy);
			}

			return variations;
		}

		private void SaveVariations(string originalFilePaath, Dictionary<string, MADParameter> variations)
		{
			string directory = originalFilePaath.GetDirectory(createIfNonExistent: true);
			string fileName = Path.GetFileNameWithoutExtension(originalFilePaath);
			string extension = Path.GetExtension(originalFilePaath);

			foreach (var variation in variations)
			{
				// The key becomes a file-name suffix. For "plan.json" at 90 degrees flipped
				// vertically, the name is "plan_90_degrees_flip_vertical.json", placed in the
				// source file's directory.
				string path = $"{directory}{fileName}_{variation.Key}{extension}";
				this.SaveParameter(filePath: path, parameter: variation.Value);
			}
		}

		private void SaveParameter(string filePath, MADParameter parameter)
		{
			string json = SerializationUtils.SerializeToJSONUsingDataContracts(parameter);
			// WriteAllText overwrites an existing file, so running again replaces earlier
			// variations with the same names.
			File.WriteAllText(filePath, json);
		}

		private MADParameter ReadParameterFile(string filePath)
		{
			return SerializationUtils.DeserializeFromJSONUsingDataContracts<MADParameter>(this.GetJson(filePath));
		}

		private string GetJson(string filePath)
		{
			// A null or empty path and a path to a missing file both throw ArgumentException
			// before any reading is done.
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentException("Argument cannot be null", nameof(filePath));
			}

			if (!File.Exists(filePath))
			{
				throw new ArgumentException("The file '" + filePath + "' doesn't exist!", nameof(filePath));
			}

			return File.ReadAllText(filePath);
		}

		#endregion --- Methods ---
	}
}
