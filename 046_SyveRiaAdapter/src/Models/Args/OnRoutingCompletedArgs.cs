/*
 * Event data that carries a routing parameter, optional meta and a result, all typed as object.
 * The two-argument constructor leaves Meta null, and Result and ResultUpdated stay settable after
 * construction.
 */
using System;

namespace SyveRia.Adapter.Models.Args
{
    public class OnRoutingCompletedArgs : EventArgs
    {
        public OnRoutingCompletedArgs(object parameter, object result)
        {
            Parameter = parameter;
            Result = result;
        }

        public OnRoutingCompletedArgs(object parameter, object meta, object result)
        {
            Parameter = parameter;
            Meta = meta;
            Result = result;
        }

        public object Parameter { get; }

        public object Meta { get; }

        public object Result { get; set; }

        public bool ResultUpdated { get; set; }
    }
}
