using System;
using System.Linq;
using System.Net;
using Flexnet.Entitlement;
using log4net;
using LicenseCheckUtils;

namespace FnoConnection
{
    /// <summary>
    /// Client of the FlexNet Operations entitlement web service: fills licence data for an
    /// activation id and follows it to the line item that replaced it.
    /// </summary>
    public class FlexnetConnection
    {
        private readonly ILog _logger;
        private readonly EntitlementService _service;

        public FlexnetConnection(Type logger, string userName, string password, string serviceUrl)
        {
            _logger = LogManager.GetLogger(logger);
            _service = new EntitlementService { Url = serviceUrl, Credentials = new NetworkCredential(userName, password) };
        }

        /// <summary>
        /// Fills the item's line-item data from the service; a refused or empty answer leaves
        /// LineItemExists false and puts the reason into ErrorMessage.
        /// </summary>
        public void GetLineItemsQuery(ref FlexnetItemData fnoItemData)
        {
            var response = _service.QueryLineItems(fnoItemData.ActivationID);
            if (!response.Succeeded || response.LineItems.Length == 0)
            {
                fnoItemData.LineItemExists = false;
                fnoItemData.ErrorMessage += response.Reason ?? $"No line item for activation id {fnoItemData.ActivationID}.";
                _logger.Error($"Line item query failed (activationID: {fnoItemData.ActivationID}): {response.Reason}");
                return;
            }
            fnoItemData.LineItemExists = true;
            fnoItemData.CustomerNumber = response.CustomerNumber;
            foreach (var item in response.LineItems)
            {
                fnoItemData.AddProductName(item.product?.primaryKeys?.name);
                fnoItemData.AddPartNumber(item.partNumber?.primaryKeys?.partId);
            }
            var first = response.LineItems.First();
            fnoItemData.State = first.state == StateType.ACTIVE ? ProductState.ACTIVE : first.state == StateType.OBSOLETE ? ProductState.UPDATE : ProductState.INACTIVE;
            fnoItemData.Permanent = first.isPermanent;
            fnoItemData.IsExpirationDateSet = first.expirationDateSpecified;
            if (first.expirationDateSpecified) fnoItemData.ExpirationDate = first.expirationDate;
            fnoItemData.HasTerm = first.term != null;
            if (first.term != null)
            {
                fnoItemData.DurationNumber = first.term.numDuration;
                fnoItemData.DurationUnit = first.term.durationUnit;
            }
            fnoItemData.Activatable = first.state == StateType.ACTIVE;
        }

        /// <summary>
        /// The line item that replaced this activation id, or null when the service has none or
        /// refuses; the child's customer number is handed back.
        /// </summary>
        public entitlementLineItemPropertiesType GetEntitlementChildLineItem(string activationId, ref string customerNumber)
        {
            var response = _service.QueryChildLineItem(activationId);
            if (!response.Succeeded || response.LineItems.Length == 0)
            {
                _logger.Warn($"No child line item (activationID: {activationId}): {response.Reason}");
                return null;
            }
            customerNumber = response.CustomerNumber;
            return response.LineItems[0];
        }
    }
}
