/*
 * Looks up an activation ID in the FlexNet entitlement service and condenses the result into a
 * FlexnetItemData record of line-item, term, maintenance, copy-count and update-product facts.
 * FlexnetManager wraps a FlexnetConnection built from the supplied credentials and URL.
 * ValidateActivationId trims the ID and lets the connection fill the record. When the record is in
 * the UPDATE state, it also walks child line items to find the active product the update applies
 * to. Static helpers check an ID against the OPS_ACTIVATABLE_ITEM table over a caller-supplied SQL
 * connection, and map product names to a CAD platform, noting a missing platform in ErrorMessage.
 */
using System;
using System.Web.Services;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Reflection;
using Flexnet.Entitlement;
using System.Linq;
using log4net;
using LicenseCheckUtils;


namespace FnoConnection
{
    /// <summary>
    /// Mutable result record; the nullable flags IsTrial and HasBetaProduct stay null until set, so
    /// callers can tell "not known" from false.
    /// </summary>
    public class FlexnetItemData
    {
        public bool LineItemExists { get; set; }
        public bool? IsTrial { get; set; }
        public bool? HasBetaProduct { get; set; }
        public bool IsMcOne { get; set; }
        public string VersionNumberStr { get; set; }
        public int VersionNumber { get; set; }
        public string CustomerNumber { get; set; }
        public string CustomerName { get; set; }
        public bool Activatable { get; set; }
        public bool Downloadable { get; set; }
        public string ActivationID { get; set; }
        public bool Deployed { get; set; }
        public LicenseCheckUtils.ProductState State { get; set; }
        public List<string> PartNumbers { get; set; }
        public string PartNumberDescription { get; set; }
        public List<string> ProductNames { get; set; }

        public bool Permanent { get; set; }

        public bool IsExpirationDateSet { get; set; }

        public bool HasTerm { get; set; }

        public int DurationInDays { get; set; }

        public System.String DurationUnit { get; set; }

        public int DurationNumber { get; set; }

        public DateTime ExpirationDate { get; set; }

        public DateTime StartDate { get; set; }

        public bool HasMaintenance { get; set; }

        public DateTime MaintenanceExpirationDate { get; set; }

        public string EntitlementState { get; set; }
        
        public string ErrorMessage { get; set; }

        public string InfoMessage { get; set; }


        public int NumberOfRemainingCopies { get; set; }

        public int NumberOfCopies { get; set; }

        public string UpdateProductActivationId { get; set; }

        public string UpdateProductName { get; set; }

        public string UpdateProductPartNumber { get; set; }

        public bool UpdateProductIsActivatable { get; set; }

        public LicenseCheckUtils.UpdateRelations UpdateRelation { get; set; }


        /// <summary>
        /// Both lists start empty so AddPartNumber and AddProductName never hit a null list;
        /// ActivationID stays null.
        /// </summary>
        public FlexnetItemData()
        {
            PartNumbers = new List<string>();
            ProductNames = new List<string>();

            IsTrial = null;
            HasBetaProduct = null;
            IsMcOne = false;

        }

        /// <summary>
        /// ValidateActivationId uses this constructor with the trimmed ID; an unset expiration
        /// reads as DateTime.MinValue and durations as zero.
        /// </summary>
        public FlexnetItemData(string actID)
        {
            PartNumbers = new List<string>();
            ActivationID = actID;
            ProductNames = new List<string>();
            ExpirationDate = DateTime.MinValue;
            DurationNumber = 0;
            DurationInDays = 0;
            DurationUnit = string.Empty;
            IsTrial = null;
            HasBetaProduct = null;
            IsMcOne = false;
        }

        public void AddPartNumber(string partNumber)
        {
            PartNumbers.Add(partNumber);
        }

        public void AddProductName(string productName)
        {
            ProductNames.Add(productName);
        }
    }
  
    public class FlexnetManager
    {
        private FlexnetConnection _flexnet;

        /// <summary>
        /// Static, so every instance and the static helpers share it; each constructor call
        /// replaces it with a logger for the supplied type.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);



        public FlexnetManager(Type logger, string userName, string password, string serviceUrl)
        {
            _logger = LogManager.GetLogger(logger);
            _flexnet = new FlexnetConnection(logger, userName, password, serviceUrl);
        }

        /// <summary>
        /// activationID must not be null because Trim is called on it. For UPDATE items the Update*
        /// fields and UpdateRelation are taken from the first ACTIVE descendant line item.
        /// </summary>
        public FlexnetItemData ValidateActivationId(string activationID,  bool getAccountData)
        {
            string activationId = activationID.Trim();
            var fnoItemData = new FlexnetItemData(activationId);

            // Passed by ref so the connection can fill the record or replace it, which is why the
            // next check tests for null.
            _flexnet.GetLineItemsQuery(ref fnoItemData);

            string customerNumber = string.Empty;

            if (fnoItemData != null && fnoItemData.State == ProductState.UPDATE)
            {

                entitlementLineItemPropertiesType item = null;
                // Each pass asks for the child of the current ID and moves to it, stopping at the
                // first ACTIVE child or when none comes back. Example: parent A has inactive child
                // B, which has ACTIVE child C; the loop visits B, then C, and leaves item as C.
                do
                {
                    item = _flexnet.GetEntitlementChildLineItem(activationId, ref customerNumber);
                    if (item != null)
                    {
                        activationId = item.activationId.primaryKeys.activationId;
                    }
                } while (item != null && item.state != StateType.ACTIVE);

                    // item is null when the chain ended without an ACTIVE child, and then no
                    // Update* field is set.
                    if (item != null)
                    {
                    if (item.state == StateType.ACTIVE && fnoItemData.State == ProductState.UPDATE)
                        {
                            // child contains product data
                            fnoItemData.UpdateProductActivationId = item.activationId.primaryKeys.activationId;
                            fnoItemData.UpdateProductName = item.product.primaryKeys.name;
                            fnoItemData.UpdateProductPartNumber = item.partNumber.primaryKeys.partId;
                            // Activatable when the child is permanent, has an expiration date set
                            // earlier than now, or has a term.
                            fnoItemData.UpdateProductIsActivatable = item.isPermanent ||
                                                                     (item.expirationDateSpecified &&
                                                                      item.expirationDate < DateTime.Now) ||
                                                                     (item.term != null);

                            SetUpdateRelation(fnoItemData, item);
                        } else
                    {
                        _logger.Error($"Parent line item {fnoItemData.ActivationID} is {fnoItemData.State.ToString()} but child line item {item.activationId} is {item.state.ToString()}");
                    }

                }
            }

            return fnoItemData;
        }

        /// <summary>
        /// Returns true when the ID exists in OPS_ACTIVATABLE_ITEM; ExecuteScalar yields null when
        /// no row matches. The connection must already be open. The finally block closes it whether
        /// the query succeeds or throws, so the caller must reopen it before any further use. SQL
        /// errors are rethrown wrapped in a general Exception.
        /// </summary>
        public static bool CheckLicense(string activationID, SqlConnection dbConn)
        {
           
            string sqlCmd
                  = "SELECT OPS_ACTIVATABLE_ITEM.ACTIVATION_ID FROM [OPS_ACTIVATABLE_ITEM] "
                    + " WHERE (OPS_ACTIVATABLE_ITEM.ACTIVATION_ID = @activationID)";

            try
            {
                var dbCommand = new SqlCommand(sqlCmd, dbConn);
                // A null ID is sent as an empty string rather than DBNull.
                dbCommand.Parameters.Add("@activationID", SqlDbType.NVarChar).Value = activationID ?? string.Empty;

                if (dbCommand.ExecuteScalar() == null)
                    return false;
                
                return true;

            }
            catch (SqlException ex)
            {
                throw new Exception("CheckLicense: failed: ", ex);
               
            }
           finally
           {
               if (dbConn != null)
               {
                   dbConn.Close();
               }
           }
        }


        /// <summary>
        /// When no platform is found, a message is also appended to ErrorMessage, so repeated calls
        /// add more text to it.
        /// </summary>
        public static Platform SetCustomerPlatformByProductName(FlexnetItemData fnoItemData)
        {

            Platform platform = GetPlatformFromProductName(fnoItemData.ProductNames);

            if (platform == Platform.NONE)
            {
                _logger.Warn("Product has not platform (activationID: " + fnoItemData.ActivationID);

                fnoItemData.ErrorMessage += "Product platform is not specified.";
                return platform;
            }
            else
            {
                _logger.Info("Product is " + platform.GetDescription() + " (activationID: " + fnoItemData.ActivationID);

                return platform;
            }


        }

        /// <summary>
        /// Sets flags from case-sensitive substrings and picks one platform in order of precedence:
        /// Suite, or AutoCAD together with Revit, gives ACADREVIT; then REVIT, ACAD, BRICS;
        /// otherwise NONE. Example: "X Suite for Revit" sets isSuite and isRevit, giving ACADREVIT;
        /// "X for BricsCAD" gives BRICS.
        /// </summary>
        public static Platform GetPlatformFromProductName(List<string> productNames)
        {
            bool isRevit = false;

            bool isAutoCAD = false;

            bool isBricsCAD = false;

            bool isSuite = false;

            Platform productPlatform = Platform.NONE;

            foreach (string productName in productNames)
            {

                if (!string.IsNullOrEmpty(productName))
                {
                    isRevit = productName.Contains("for Revit");

                    isBricsCAD = productName.Contains("for BricsCAD");

                    // Names containing Riuska count as AutoCAD products.
                    isAutoCAD = productName.Contains("for AutoCAD") || productName.Contains("Riuska");

                    isSuite = productName.Contains("Suite");

                }
            }


            //If suite product

            if (isSuite || (isAutoCAD && isRevit))
            {
                productPlatform = Platform.ACADREVIT;

            }
            else if (isRevit)
            {
                productPlatform = Platform.REVIT;
            }
            else if (isAutoCAD)
            {
                productPlatform = Platform.ACAD;
            }
            else if (isBricsCAD)
            {
                productPlatform = Platform.BRICS;
            }
            else
            {
                // unsupported platform
                return Platform.NONE;
            }

            return productPlatform;
        }


        /// <summary>
        /// An unspecified lineItemSupportAction, or one other than ADD, REPLACE or UPGRADE, yields
        /// PARENT_IS_NULL.
        /// </summary>
        private void SetUpdateRelation(FlexnetItemData fnoItemData, entitlementLineItemPropertiesType item)
        {
            if (!item.lineItemSupportActionSpecified)
            {
                fnoItemData.UpdateRelation = UpdateRelations.PARENT_IS_NULL;
                return;
            }
            switch (item.lineItemSupportAction)
            {
                case Flexnet.Entitlement.LineItemType.ADD:
                    fnoItemData.UpdateRelation = UpdateRelations.PARENT_IS_ADD;
                    break;
                case Flexnet.Entitlement.LineItemType.REPLACE:
                    fnoItemData.UpdateRelation = UpdateRelations.PARENT_IS_REPLACE;
                    break;
                case Flexnet.Entitlement.LineItemType.UPGRADE:
                    fnoItemData.UpdateRelation = UpdateRelations.PARENT_IS_UPGRADE;
                    break;
                default:
                    fnoItemData.UpdateRelation = UpdateRelations.PARENT_IS_NULL;
                    break;
            }
        }
    }
}
