// The parameters of a product's Q-model (geometry model), as the add-on gives them in /part/geometry/qmodel/parameters.
using System;
using System.Collections.Generic;

namespace BelviLix.Plugins.ProductProperties
{
    /// <summary>Reads "NAME=VALUE" pairs (split by ';', ',' or spaces), e.g. "H=600;B=1000".</summary>
    public class QModelParameters
    {
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public QModelParameters(string parameterString)
        {
            foreach (var pair in (parameterString ?? string.Empty).Split(new[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                if (i > 0)
                    parameters[pair.Substring(0, i).Trim()] = pair.Substring(i + 1).Trim();
            }
        }

        /// <summary>The value of the parameter, or null when the model has none of that name.</summary>
        public string GetQModelParam(string name)
        {
            return parameters.TryGetValue(name, out var value) ? value : null;
        }
    }
}
