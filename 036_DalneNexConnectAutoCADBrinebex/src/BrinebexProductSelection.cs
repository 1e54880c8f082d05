/*
 * A ProductSelection for the Brinebex feature that carries a ProvisionRequest and, when
 * initialized, stores that request as JSON in the inherited JsonData.
 */
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using Newtonsoft.Json;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public class BrinebexProductSelection : ProductSelection
    {
        #region Properties

        public ProvisionRequest ProvisionRequest { get; set; } = new ProvisionRequest();

        #endregion

        #region Constructors

        public BrinebexProductSelection(ApplicationSettings settings, ConnectFeatureInfo feature)
            : base(settings, feature) {}

        #endregion

        #region Methods

        public override bool Initialize(params object[] parameters)
        {
            var result = base.Initialize(parameters);
            // The JSON is captured at this moment; later edits to ProvisionRequest do not reach
            // JsonData unless Initialize runs again.
            JsonData = JsonConvert.SerializeObject(ProvisionRequest);
            return result;
        }

        #endregion
    }
}
