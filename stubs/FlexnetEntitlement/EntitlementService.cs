// Stand-in for the FlexNet Operations entitlement web service (a licence server): it answers every query with a refusal.
using System.Net;

namespace Flexnet.Entitlement
{
    public class LineItemQueryResponse
    {
        public bool Succeeded;
        public string Reason;
        public string CustomerNumber;
        public entitlementLineItemPropertiesType[] LineItems = new entitlementLineItemPropertiesType[0];
    }

    public class EntitlementService
    {
        public string Url { get; set; }
        public ICredentials Credentials { get; set; }

        /// <summary>The line items of an activation id: always refused.</summary>
        public LineItemQueryResponse QueryLineItems(string activationId) => Refuse(activationId);

        /// <summary>The line item that replaced an activation id, with its customer: always refused.</summary>
        public LineItemQueryResponse QueryChildLineItem(string activationId) => Refuse(activationId);

        private LineItemQueryResponse Refuse(string activationId) =>
            new LineItemQueryResponse { Succeeded = false, Reason = $"The licence server refused activation id '{activationId}'." };
    }
}
