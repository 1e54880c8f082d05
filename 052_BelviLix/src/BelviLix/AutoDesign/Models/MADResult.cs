using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models
{
    /*
      The MADResult class is used to return the result of a run.
    */
    [DataContract(IsReference = false, Name = "MADResult", Namespace = "")]
    public class MADResult : Interfaces.IMADResult, Interfaces.IMADModel
    {
        /// <summary>
        /// The parameterless constructor leaves Solutions, ValidationErrors and MetaData null; use
        /// MADResult(true) to get empty lists and default metadata.
        /// </summary>
        public MADResult() : this(false) { }

        [DataMember(EmitDefaultValue = true, IsRequired = false)]
        public string Id { get; set; } = Guid.NewGuid().ToString("D").ToUpper(); // GUID to be used to trace the request in the host apps

        public MADResult(bool isError)
        {
            // Without isError the lists stay null, and because EmitDefaultValue is false they are
            // then left out of the JSON.
            if (isError)
            {
                this.Solutions = new List<RoutingSolution>();
                this.ValidationErrors = new List<ValidationError>();
                // MetaData is required when serializing, so a result built without isError must set
                // it before being written.
                this.MetaData = new ResultMetaData
                {
                    DesignDomain = DesignDomain.None,
                    UsedCoordinateSystem2D = new Data.Numerics.CoordinateSystem2D
                    {
                        XAxis = new Data.Numerics.Vector2(1f, 0f), // Default is X to the right
                        YAxis = new Data.Numerics.Vector2(0f, 1f) // Default is positive Y towards bottom
                    }
                };
            }
        }

        /// <summary>
        /// Meta data for the result, for example for which DesignDomain the result is for.
        /// If Coordinate System or Scale for the output is different than for input it should be defined also.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true)]
        public ResultMetaData MetaData { get; set; } // Needed e.g. for DesignDomain references, ScaleX, Coordinate system and scale
        [IgnoreDataMember]
        Interfaces.Data.Result.IResultMetaData Interfaces.IMADResult.MetaData => this.MetaData;

        /// <summary>
        /// A collection of solutions
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true)]
        public List<RoutingSolution> Solutions { get; set; }
        /// <summary>
        /// The interface views return the same list objects, so changes through the class show
        /// through the interface.
        /// </summary>
        [IgnoreDataMember]
        IEnumerable<Interfaces.Data.Result.IRoutingSolution> Interfaces.IMADResult.Solutions => this.Solutions;

        /// <summary>
        /// The detected error.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public Error Error { get; set; }
        [IgnoreDataMember]
        Interfaces.Data.Result.IError Interfaces.IMADResult.Error => this.Error;

        /// <summary>
        /// Non-blocking validation errors, which displayed to the engineering user in the models
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public List<ValidationError> ValidationErrors { get; set; }
        [IgnoreDataMember]
        IEnumerable<Interfaces.Data.Result.IValidationError> Interfaces.IMADResult.ValidationErrors => this.ValidationErrors;
    }
}
