using System;
using System.Linq;
using System.Reflection;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Product;

namespace DalneNex.Connect.Common
{
    /// <summary>
    /// Base of a feature (command). Run on its own it goes through its steps itself; once the
    /// feature hub is running, the hub runs the steps when the feature reports its start.
    /// </summary>
    public abstract class ConnectFeatureBase
    {
        public static event EventHandler FeatureCreated;

        public static event EventHandler<FeatureInvokeEventArgs> FeatureInvoked;

        public abstract ConnectFeatureInfo Info { get; set; }

        public bool IsEnabled => Info != null && Info.IsEnabled;

        public bool IsStandAlone => !FeatureHub.ConnectFeatureHub.IsInitialized;

        /// <summary>The global name of the command method of the feature class.</summary>
        public static string GetCommandName(Type type)
        {
            foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                var attr = method.GetCustomAttributes(true).FirstOrDefault(a => a.GetType().Name == "CommandMethodAttribute");
                if (attr != null)
                    return attr.GetType().GetProperty("GlobalName")?.GetValue(attr) as string;
            }
            return null;
        }

        protected void InvokeOnFeatureCreated()
        {
            FeatureCreated?.Invoke(this, EventArgs.Empty);
        }

        protected void InvokeOnFeatureInvoked(FeatureInvokeEventArgs args)
        {
            FeatureInvoked?.Invoke(this, args);
        }

        public abstract ProductSelectionBase GetProductSelectionBase();

        public virtual bool StartPreOperation(params object[] parameters) => true;

        public virtual bool StartOperation(params object[] parameters) => true;

        public virtual bool StartPostOperation(params object[] parameters) => true;

        public virtual bool TryStartPreOperation(params object[] parameters) => StartPreOperation(parameters);

        public virtual bool TryStartOperation(params object[] parameters) => StartOperation(parameters);

        public virtual bool TryStartPostOperation(params object[] parameters) => StartPostOperation(parameters);
    }
}
