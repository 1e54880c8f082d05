/*
 * Carries the outcome of one feature step: the step, success or error, optional switch info and
 * extra parameters. It is the payload of ConnectFeatureBase.FeatureInvoked.
 */
using System;
using DalneNex.Connect.Common.Enums;
using RenriRix.Data.Cloud;

namespace DalneNex.Connect.Common.Data
{
    /// <summary>The outcome of one step of a feature run.</summary>
    public class FeatureInvokeEventArgs : EventArgs
    {
        /// <summary>
        /// A call whose first extra argument is an OperationSwitchInfo binds to the other
        /// constructor, so that argument lands in SwitchInfo rather than in Parameters.
        /// </summary>
        public FeatureInvokeEventArgs(FeatureStep step, FeatureStatus status, params object[] parameters)
            : this(step, status, null, parameters)
        {
        }

        public FeatureInvokeEventArgs(FeatureStep step, FeatureStatus status, OperationSwitchInfo switchInfo, params object[] parameters)
        {
            Step = step;
            Status = status;
            SwitchInfo = switchInfo;
            Parameters = parameters;
        }

        public FeatureStep Step { get; }

        public FeatureStatus Status { get; }

        public OperationSwitchInfo SwitchInfo { get; }

        /// <summary>
        /// Holds the params array as passed; it is empty when no extras were given.
        /// </summary>
        public object[] Parameters { get; }
    }
}
