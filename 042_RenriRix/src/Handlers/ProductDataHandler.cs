/*
 * Prepares product data from the cloud for insertion. HandleProductDataStreams drives the main
 * path: GetProductAttachmentStream downloads a ZIP from the URL built by GetAttachmentUrl, and
 * UnzipStreams unpacks its MRV, QPD and RFA entries into the ProductData. HandleModifications and
 * FinalizeData then run, and DefineUseRfa chooses between RFA and the native format. A second
 * path, TryFillDataFields to FillDataFields to FillDataFieldsFromCloud, collects reference GUIDs
 * that lack cloud data, posts them to the products endpoint and fills each ProductData from the
 * JSON reply. Several steps rethrow GALSARENException unchanged and wrap other exceptions with a
 * step-specific ResourceCode, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RenriRix.Data;
using RenriRix.Data.PartnerApi;
using RenriRix.Enums;
using RenriRix.Exceptions;
using RenriRix.Extensions;
using RenriRix.Factories;
using RenriRix.Interfaces;
using Newtonsoft.Json;
using RestSharp.Extensions;

namespace RenriRix.Handlers
{
    /// <summary>
    /// Some callouts to QpdUtils in a try so error can be catched.
    /// </summary>
    public static class ProductDataHandler
    {
        /// <summary>
        /// Runs the last processing step on downloaded streams and picks one of four QpdUtils calls
        /// from which streams exist and which flags info carries.
        /// </summary>
        public static void FinalizeData(IDalneNexSearchProductsArgs info, ProductData data)
        {
            try
            {
                // A null data or info, or data with neither a QPD nor an MRV stream, leaves
                // everything untouched and returns without error.
                if (data == null || (!data.HasQpdStream && !data.HasMrvStream) || info == null) return; // Nothing to do, let's just return.

                // MRV takes precedence, so a product carrying both streams never reaches the size
                // or family database branches.
                if (data.HasMrvStream)
                    QpdUtils.SetAdditionalProductData(data, true);
                else if (data.HasQpdStream)
                {
                    // Prepare creation of the size database.
                    if (info.CreateSizeDatabase)
                    {
                        // The custom ID of the size database is the VariantID, but for logging purposes it must not be empty
                        // when a size database is created. The ProductID is for single product identification, so the ProductID can
                        // be used to set the VariantID. The VariantID might be set by the application anyway.
                        if (string.IsNullOrEmpty(data.VariantID))
                            data.VariantID = data.ProductID;
                    }

                    // The size database wins when both flags are set. With neither flag set, the
                    // QPD data only gets additional product data, with false marking it as not
                    // MRV.
                    if (info.CreateSizeDatabase)
                        HandleCreateSizeDatabase(info, data);
                    else if (info.CreateFamilyDatabase)
                        HandleCreateFamilyDatabase(info, data);
                    else
                        QpdUtils.SetAdditionalProductData(data, false);
                }
            }
            catch (GALSARENException)
            {
                // Rethrowing keeps the ResourceCode already chosen further down instead of
                // replacing it with ErrorFinalizeDataFailed.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as one inside QpdUtils, is wrapped so callers only need
                // to handle GALSARENException.
                throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorFinalizeDataFailed, ex);
            }
        }

        /// <summary>
        /// Apply changes to the product data coming from the selection tool.
        /// </summary>
        /// <param name="data">Cloud data</param>
        /// <param name="useMrvInsteadOfQpd">IF true, uses the MRV instead of QPD.
        /// This is needed for clients for which data is gathered straight from other sources.</param>
        public static void HandleModifications(ProductData data, bool useMrvInsteadOfQpd = false)
        {
            try
            {
                ErrorHandler.LogError($"Handling modifications for: {data.ToShortProductInfoString()}");
                // The flag passes straight through. HandleProductDataStreams sets it to true
                // whenever an MRV stream was unpacked.
                QpdUtils.ApplyModifications(data, useMrvInsteadOfQpd);
            }
            catch (GALSARENException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The null-conditional call lets the error message be built even when data is
                // null.
                string dataString = data?.ToShortProductInfoString();
                throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorApplySelectionToolModifications, ex, $"ApplyModifications throw an exception. data: {dataString}");
            }
        }

        /// <summary>
        /// Wraps QpdUtils.CreateSizeDatabase and is reached from FinalizeData only after VariantID
        /// has been filled in.
        /// </summary>
        private static void HandleCreateSizeDatabase(IDalneNexSearchProductsArgs info, ProductData data)
        {
            try
            {
                ErrorHandler.LogError($"Handling create size database for: {data.ToShortProductInfoString()}");
                QpdUtils.CreateSizeDatabase(info, data);
            }
            catch (GALSARENException)
            {
                throw;
            }
            catch (Exception ex)
            {
                string dataString = data?.ToShortProductInfoString();
                throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorCreateSizeDatabaseFailed, ex, $"CreateSizeDatabase throw an exception. See log for additional details. data: {dataString}");
            }
        }
        
        /// <summary>
        /// Wraps QpdUtils.CreateFamilyDatabase and is only reached when CreateSizeDatabase is
        /// false.
        /// </summary>
        private static void HandleCreateFamilyDatabase(IDalneNexSearchProductsArgs info, ProductData data)
        {
            try
            {
                ErrorHandler.LogError($"Handling create family database for: {data.ToShortProductInfoString()}");
                QpdUtils.CreateFamilyDatabase(info, data);
            }
            catch (GALSARENException)
            {
                throw;
            }
            catch (Exception ex)
            {
                string dataString = data?.ToShortProductInfoString();
                throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorCreateFamilyDatabaseFailed, ex, $"CreateFamilyDatabase throw an exception. See log for additional details. data: {dataString}");
            }
        }

        /// <summary>
        /// Writes the QPD stream to a .qpd file under the temp folder and returns its path, or null
        /// if the write failed.
        /// </summary>
        public static string SaveDataToTempFolder(IProductData data)
        {
            // The name is ProductID plus "_VariantID" when a variant exists. For example,
            // ProductID "A/1" with VariantID "V2" gives "A/1_V2", and the filter below turns this
            // into "A1_V2".
            string name = data.ProductID + (string.IsNullOrEmpty(data.VariantID) ? "" : $"_{data.VariantID}");
            char[] invalidChars = Path.GetInvalidFileNameChars();
            name = new string(name.Where(c => !invalidChars.Contains(c)).ToArray());
            // The whole stream length is used as the buffer size. Reading starts at the stream's
            // current position, so the stream is expected to sit at its start.
            int length = (int) data.QpdStream.Length;
            byte[] bytesInStream = new byte[length];
            data.QpdStream.Read(bytesInStream, 0, length);

            return SaveDataToTempFile(bytesInStream, name);
        }

        /// <summary>
        /// Swallows every exception and returns null, so callers must check the result before using
        /// the path.
        /// </summary>
        private static string SaveDataToTempFile(byte[] data, string name)
        {
            try
            {
                // GetTempPath returns a path ending in a separator, so the subfolder name is
                // appended directly.
                string tempPath = $"{Path.GetTempPath()}RenriRix";
                if (!Directory.Exists(tempPath))
                    Directory.CreateDirectory(tempPath);
                // The timestamp is UTC to the second. Two saves of the same product within one
                // second give the same path, and the later file replaces the earlier one.
                var path = $"{tempPath}\\{name}_{DateTime.UtcNow.ToString("yyyyMMddHHmmss")}.qpd";
                File.WriteAllBytes(path, data);
                return path;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the download URL for one attachment type, always starting from the QpdApi
        /// endpoint. It throws when the references needed for that type are empty.
        /// </summary>
        public static string GetAttachmentUrl(ProductData data, ContentType type = ContentType.QPD, ITokenProvider tokenProvider = null)
        {
            // The path segments are appended without a separator, so the configured base URL is
            // expected to end with '/'. GetProductDataJson trims instead.
            string getUrl = ConfigManager.Endpoint.GetUrl(DalneNexUrl.QpdApi);
            switch (type)
            {
                case ContentType.MRV:
                case ContentType.QPD:
                    // The manufacturer and attachment reference pair is preferred.
                    // ProductReference is the fallback, and MRV and QPD share the same URL.
                    if (!string.IsNullOrEmpty(data.ManufacturerReference) && !string.IsNullOrEmpty(data.AttachmentReference))
                        getUrl += "api/attachment/" + data.ManufacturerReference + "/" + data.AttachmentReference;
                    else if (!string.IsNullOrEmpty(data.ProductReference))
                        getUrl += "api/qpd/" + data.ProductReference;
                    else
                        throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorQpdReferencesMissing, "All returned QPD references where null. Download link to the QPD file cannot be created.");
                    break;
                case ContentType.RFA:
                    // Only the first RFA attachment reference is used. There is no fallback, so a
                    // missing manufacturer reference fails here.
                    if (!string.IsNullOrEmpty(data.ManufacturerReference) && !string.IsNullOrEmpty(data.FirstRfaAttachmentRef))
                        getUrl += "api/attachment/" + data.ManufacturerReference + "/" + data.FirstRfaAttachmentRef;
                    else
                        throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorRfaReferencesMissing, "All returned RFA references where null. Download link to the RFA file cannot be created.");
                    break;
                // TargetPlatform becomes the last path segment. HandleProductDataStreams sets it
                // before requesting the ZIP, so the URL carries the current platform.
                case ContentType.ZIP:
                    if (!string.IsNullOrEmpty(data.ProductReference))
                        getUrl += "api/connect/attachment/" + data.ProductReference + "/" + data.TargetPlatform;
                    else
                        throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorQpdReferencesMissing, "Product references where null. Download link to the ZIP file cannot be created.");
                    break;
                default:
                    // Unknown types reuse the QPD-references ResourceCode. The message carries the
                    // actual type for the log.
                    throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorQpdReferencesMissing, $"Unknown content type, '{type}' to be downloaded.");
            }

            // The token is only added to the query string when a provider is given. The dalnenex
            // path instead authenticates with a request header.
            if (tokenProvider != null)
                getUrl += string.Format("?applicationId={0}&token={1}", "belvilix19", tokenProvider.GetToken());

            return getUrl;
        }

        #region Prepare product data

        /// <summary>
        /// Main entry for getting product data ready to insert. It downloads and unpacks the ZIP,
        /// processes QPD or MRV, decides on RFA and checks that usable streams exist, throwing
        /// GALSARENException at each failed precondition.
        /// </summary>
        public static void HandleProductDataStreams(ProductData data, ZenbeRixionInfo info, ITokenProvider tokenProvider)
        {
            // Only the ZIP route is supported here, so a product without a ZIP on the cloud is
            // rejected before any download.
            if (!data.HasZipAvailableOnCloud)
                throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorQpdReferencesMissing);

            // This assignment must come before the download because GetAttachmentUrl puts
            // TargetPlatform into the ZIP URL.
            data.TargetPlatform = info.Platform;
            var type = ContentType.ZIP;
            // The application ID comes from configuration for this info object and decides whether
            // the token goes into the query string or into a header.
            var stream = ProductDataHandler.GetProductAttachmentStream(data, ConfigManager.CloudApi.GetApplicationIdForDownload(info), tokenProvider, type);
            SetStreamBasedOnType(data, stream, type);

            // Modifications must run before FinalizeData, and both only run when unzipping
            // produced a QPD or MRV stream. An RFA-only ZIP skips them.
            if (data.HasQpdStream || data.HasMrvStream)
            {
                HandleModifications(data, data.HasMrvStream);
                FinalizeData(info, data);
            }

            // This runs after unzipping, so HasRfaStream and a QpdRfaFileName taken from the ZIP
            // both influence the decision.
            DefineUseRfa(data, info.IsBelviLixUser(), info.IsSelectionTool());
            ErrorHandler.LogError($"Using {(data.UseRfa.Value ? $"RFA (QpdRfaFileName = \"{data.QpdRfaFileName}\")" : "QPD (or MRV)")} for {data.ProductCode ?? data.ProductID} insert.");

            // Choosing RFA without an RFA stream is an error. Choosing the native format without a
            // QPD or MRV stream is caught by the HasDataStream check below.
            if (data.UseRfa != null)
            {
                if (data.UseRfa.Value && !data.HasRfaStream)
                    throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorRfaReferencesMissing, "RFA stream is missing.");
            }

            if (!data.HasDataStream)
                throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorMissingProductData, "No data stream exists.");
        }

        /// <summary>
        /// Routes a downloaded stream to the matching ProductData property. For ZIP, the unpacking
        /// itself sets the properties.
        /// </summary>
        private static void SetStreamBasedOnType(ProductData data, MemoryStream stream, ContentType type)
        {
            switch (type)
            {
                case ContentType.QPD:
                    data.QpdStream = stream;
                    break;
                case ContentType.MRV:
                    data.MrvStream = stream;
                    break;
                case ContentType.RFA:
                    data.RfaStream = stream;
                    break;
                case ContentType.ZIP:
                    // The stream is handed to UnzipStreams, which opens it with leaveOpen false,
                    // so it is disposed once unpacking finishes.
                    UnzipStreams(data, stream);
                    break;
                default:
                    throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorQpdReferencesMissing, $"Unknown content type, '{type}' to be downloaded.");
            }
        }

        /// <summary>
        /// Sets UseRfa in this priority order: a BelviLix user or the selection tool gives false,
        /// the registry preference gives true, a pre-set value is kept, and otherwise the value is
        /// deduced. For example, with no preference and nothing pre-set, an RFA stream gives true.
        /// A QpdRfaFileName without a stream gives true as well, unless QmodelId_2013 is set, in
        /// which case it gives false.
        /// </summary>
        private static void DefineUseRfa(ProductData data, bool isBelviLixUse, bool isSelectionTool)
        {
            // A BelviLix user or the selection tool always gets the native format, whatever any
            // pre-set value, registry preference or RFA stream says.
            if (isBelviLixUse || isSelectionTool)
                data.UseRfa = false;
            else
            {
                // UseRfa may have been set prior to calling this method
                bool? useRfa = data.UseRfa;

                // Override with preference configured in the registry.
                if (ConfigManager.Registry.PreferRfa)
                    useRfa = true;

                // Deduct whether to insert RFA.
                bool rfaStreamOrQpdRfaFileName = data.HasRfaStream || !string.IsNullOrEmpty(data.QpdRfaFileName);

                // Unknown why stream is null in the special scenario below.
                // To prevent exceptions later on, set to false if there is no RFA stream, even though RFA file name is given as it did not work.
                if (rfaStreamOrQpdRfaFileName && !data.HasRfaStream && !string.IsNullOrEmpty(data.QmodelId_2013))
                    rfaStreamOrQpdRfaFileName = false;

                // Handle preference if set, otherwise do not overwrite a pre-set value.
                if (useRfa.HasValue)
                    data.UseRfa = useRfa.Value;
                else
                    data.UseRfa = rfaStreamOrQpdRfaFileName;
            }
        }

        /// <summary>
        /// Unzips the contents of the zip stream into product data, the rfa stream and the qpd stream.
        /// </summary>
        public static void UnzipStreams(ProductData data, MemoryStream zipStream)
        {
            try
            {
                // Null, unreadable or empty input all raise ArgumentNullException. The generic
                // catch below wraps it as ErrorZipUnzipFailed.
                if (zipStream == null || !zipStream.CanRead || zipStream.Length == 0)
                    throw new ArgumentNullException(nameof(zipStream));
                // Disposing the archive also disposes zipStream, because leaveOpen is false.
                using (ZipArchive zipArchive = new ZipArchive(zipStream, ZipArchiveMode.Read, false))
                {
                    // These counts are kept per normalized extension and are only used for the two
                    // log lines after the loop.
                    Dictionary<string, int> countsBySupportedEntryTypes = new Dictionary<string, int>();
                    Dictionary<string, int> countsByUnsupportedEntryTypes = new Dictionary<string, int>();

                    foreach (ZipArchiveEntry entry in zipArchive.Entries)
                    {
                        // Entries with an empty Name, such as folder entries ending in '/', carry
                        // no file data and are skipped.
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            ErrorHandler.LogError("Zipped entry name is null or empty!");
                            continue;
                        }

                        // Matching ignores case. For example, "Part.rfa" gives ".rfa", then "rfa",
                        // then "RFA". A file without an extension gives an empty key that is
                        // counted as unsupported.
                        string extension = Path.GetExtension(entry.Name).Trim('.').ToUpper();

                        switch (extension)
                        {
                            case "MRV":
                                // Each entry is copied into its own MemoryStream, so the stream
                                // stays usable after the archive is disposed. A second MRV entry
                                // replaces the first, and the count shows "MRV x 2".
                                data.MrvStream = new MemoryStream(entry.Open().ReadAsBytes());
                                countsBySupportedEntryTypes.IncreaseValue(extension);
                                break;
                            case "QPD":
                                data.QpdStream = new MemoryStream(entry.Open().ReadAsBytes());
                                countsBySupportedEntryTypes.IncreaseValue(extension);
                                break;
                            case "RFA":
                                data.RfaStream = new MemoryStream(entry.Open().ReadAsBytes());
                                // Additionally give the name of the RFA file the app shall use if no other name was given before.
                                if (string.IsNullOrEmpty(data.QpdRfaFileName))
                                    data.QpdRfaFileName = entry.Name;
                                countsBySupportedEntryTypes.IncreaseValue(extension);
                                break;
                            default:
                                 // Unsupported entries are only counted and logged. Their content
                                 // is not read.
                                 countsByUnsupportedEntryTypes.IncreaseValue(extension);
                                break;
                        }
                    }

                    if (countsBySupportedEntryTypes.Count > 0)
                    {
                        // Produces text such as "QPD x 1, RFA x 2", in dictionary order.
                        string valuesWithCount = string.Join(", ", countsBySupportedEntryTypes.ToList().ConvertAll(kvp => $"{kvp.Key} x {kvp.Value}"));
                        ErrorHandler.LogError($"Product data ZIP contained the following supported file types: {valuesWithCount}");
                    }
                    if (countsByUnsupportedEntryTypes.Count > 0)
                    {
                        string valuesWithCount = string.Join(", ", countsByUnsupportedEntryTypes.ToList().ConvertAll(kvp => $"{kvp.Key} x {kvp.Value}"));
                        ErrorHandler.LogError($"Product data ZIP contained the following unsupported file types: {valuesWithCount}");
                    }
                }
            }
            catch (GALSARENException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorZipUnzipFailed, ex);
            }
        }

        /// <summary>
        /// Downloads one attachment into memory and maps failures to download-specific
        /// ResourceCodes. The application ID selects both the URL variant and the authentication
        /// method.
        /// </summary>
        public static MemoryStream GetProductAttachmentStream(ProductData data, string applicationId, ITokenProvider tokenProvider, ContentType type = ContentType.QPD)
        {
            try
            {
                // These ArgumentExceptions are not GALSARENException, so the last catch wraps them
                // as ErrorQpdDownloadFailed.
                if (string.IsNullOrEmpty(applicationId))
                    throw new ArgumentException("The given application ID is null or empty.", nameof(applicationId));
                if (type == ContentType.Unknown)
                    throw new ArgumentException("The given content type is unknown.", nameof(type));

                WebClient webClient = new WebClient();
                webClient.Proxy = ConfigManager.Proxy.ActiveWebProxy;

                string url;
                // "belvilix" is refused outright. Only "belvilix19" and "dalnenex" build a URL,
                // and they differ in how they authenticate.
                switch (applicationId)
                {
                    case "belvilix":
                        throw new ArgumentException("An obsolete application ID was given as an argument.", nameof(applicationId));
                    case "belvilix19":
                        // Only this branch passes the token provider, so the token ends up in the
                        // query string.
                        url = ProductDataHandler.GetAttachmentUrl(data, type, tokenProvider);
                        break;
                    case "dalnenex":
                        // No provider is passed here, so the URL has no query. Authentication goes
                        // through the header built from the data's DalneNex token and schema
                        // instead.
                        url = ProductDataHandler.GetAttachmentUrl(data, type);
                        DalneNexAuthenticationHandler.AddAuthorizationHeader(webClient, schema: data.DalneNexTokenSchema, token: data.DalneNexToken);
                        break;
                    default:
                        throw new ArgumentException("An invalid application ID was given as an argument.", nameof(applicationId));
                }

                // Only the part before '?' is logged, so the token in the query string never
                // reaches the log.
                ErrorHandler.LogError($"Attempting to download product data stream from '{url.Split('?')[0]}'");
                byte[] qpdStreamAsBytes = webClient.DownloadData(url);
                if (qpdStreamAsBytes == null)
                    throw new Exception("No data downloaded");

                ErrorHandler.LogError($"Downloaded {qpdStreamAsBytes.Length} bytes from the url.");
                // The returned stream wraps the downloaded bytes and is positioned at its start.
                return new MemoryStream(qpdStreamAsBytes);
            }
            catch (WebException webEx)
            {
                // HTTP status codes are checked first. Any code not listed falls through to the
                // transport status switch.
                HttpWebResponse response = webEx.Response as HttpWebResponse;
                string responseStatus = response != null ? $"(HTTP {(int)response.StatusCode})" : null;

                if (response != null)
                {
                    // For example, 404 maps to missing data. A 500 is not listed, so it reaches
                    // the next switch with status ProtocolError and ends in the default
                    // ErrorQpdDownloadFailed.
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.RequestTimeout:
                        case HttpStatusCode.GatewayTimeout:
                            throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorQpdDownloadFailedTimeout, responseStatus, webEx);
                        // HTTP 429, too many requests, is cast from its number and reported as
                        // exhausted downloads.
                        case (HttpStatusCode) 429:
                            throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorDownloadsExhausted, responseStatus, webEx);
                        case HttpStatusCode.MovedPermanently:
                        case HttpStatusCode.NotFound:
                        case HttpStatusCode.Gone:
                            throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorQpdDownloadFailedMissingData, responseStatus, webEx);
                    }
                }

                // Reached when there was no response or an unlisted status. Network-level
                // failures, timeouts and proxy refusals each get their own ResourceCode.
                switch (webEx.Status)
                {
                    case WebExceptionStatus.ConnectFailure:
                    case WebExceptionStatus.ReceiveFailure:
                    case WebExceptionStatus.SendFailure:
                    case WebExceptionStatus.PipelineFailure:
                    case WebExceptionStatus.ConnectionClosed:
                        throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorQpdDownloadFailedNetworkError, responseStatus, webEx);
                    case WebExceptionStatus.Timeout:
                        throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorQpdDownloadFailedTimeout, responseStatus, webEx);
                    case WebExceptionStatus.RequestProhibitedByProxy:
                        throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorQpdDownloadFailedProxyError, responseStatus, webEx);
                    default:
                        throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorQpdDownloadFailed, responseStatus, webEx);
                }
            }
            catch (GALSARENException)
            {
                // This keeps codes already set, such as the missing-reference errors thrown by
                // GetAttachmentUrl.
                throw;
            }
            catch (Exception ex)
            {
                throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorQpdDownloadFailed, ex, "Product data download failed, see inner exception (in log) for more details.");
            }
        }

        #endregion

        #region Get product data fields

        /// <summary>
        /// Tries to fill missing fields from given product data.
        /// </summary>
        /// <param name="dataSet">Product data.</param>
        /// <returns>True if product data fields were filled.</returns>
        public static bool TryFillDataFields(ProductDataSet dataSet)
        {
            // Never throws. It returns false for a null or empty set and for any failure, which is
            // logged.
            try
            {
                if (dataSet == null || !dataSet.HasProductDatas())
                    return false;
                FillDataFields(dataSet);
                return true;
            }
            catch (GALSARENException galsarenEx)
            {
                // The exception is logged and the method falls through to return false.
                ErrorHandler.LogError(galsarenEx);
            }
            catch (Exception ex)
            {
                ErrorHandler.LogError("Failed to fill product data fields from Cloud. " + ex);
            }
            return false;
        }

        /// <summary>
        /// Fill missing fields from given product data, using DalneNex and/or Partner API.
        /// </summary>
        /// <param name="dataSet">Product data.</param>
        public static void FillDataFields(ProductDataSet dataSet)
        {
            // The general catch also catches GALSARENException, so every failure, including an
            // already wrapped one, comes out again under ErrorMetaDataHandling.
            try
            {
                FillDataFieldsFromCloud(dataSet);
            }
            catch (WebException webEx)
            {
                HttpWebResponse response = webEx.Response as HttpWebResponse;
                // The HTTP status is only known when the server answered. Otherwise the status
                // text is null.
                string responseStatus = response != null ? $"(HTTP {(int)response.StatusCode})" : null; // Information that is added to the back-end log.
                throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorMetaDataHandling, responseStatus, webEx, "Failed to fill product data fields from PartnerAPI.");
            }
            catch (Exception ex)
            {
                throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorMetaDataHandling, ex, "Failed to fill product data fields.");
            }
        }

        private static void FillDataFieldsFromCloud(ProductDataSet dataSet)
        {
            // When nothing is missing, or the set is empty, no request is sent.
            HashSet<string> refGuids = GetRefGuidsWithMissingData(dataSet);
            if (refGuids == null || refGuids.Count == 0)
                return;

            // The context is cleared while the async call is awaited synchronously, so its
            // continuation does not wait on a blocked UI context. The finally block restores the
            // context even when the call throws.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            string json;
            try
            {
                // Blocks the calling thread until the POST finishes.
                json = GetProductDataJson(refGuids).ConfigureAwait(false).GetAwaiter().GetResult();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }

            // An empty reply counts as a failure rather than as "no data to fill".
            if (string.IsNullOrEmpty(json))
                throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorGetProductMetaData);

            GetProductDatasResult getProductDatasResult = JsonConvert.DeserializeObject<GetProductDatasResult>(json);
            foreach (ProductData data in dataSet.ProductDataList)
            {
                // Every item is filled from its product reference first and then from its variant
                // reference, so variant data is applied last.
                GetProductDataProduct getProductDataProduct = getProductDatasResult.GetProduct(data.ProductReference);
                if (getProductDataProduct != null)
                    data.FillCloudData(getProductDataProduct);
                if (!string.IsNullOrEmpty(data.VariantReference))
                {
                    getProductDataProduct = getProductDatasResult.GetProduct(data.VariantReference);
                    if (getProductDataProduct != null)
                        data.FillCloudData(getProductDataProduct);
                }
            }
        }

        /// <summary>
        /// Posts the reference GUIDs as JSON to the products endpoint and returns the raw reply
        /// text.
        /// </summary>
        internal static async Task<string> GetProductDataJson(HashSet<string> refGuids)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    string url = ConfigManager.Endpoint.GetUrl(DalneNexUrl.QpdApi);
                    // Trimming first gives exactly one '/' before "api/products", whether or not
                    // the configured base ends with one.
                    url = url.TrimEnd('/') + $"/api/products";
                    client.Proxy = ConfigManager.Proxy.ActiveWebProxy;
                    client.Headers.Add("Content-Type", "application/json");
                    client.Headers.Add("Accept", "application/json");
                    // From starts at 0, and the request holds the whole GUID set in one call.
                    GetProductDatasArgs args = new GetProductDatasArgs { From = 0, ProductReferenceGuids = refGuids };
                    string data = JsonConvert.SerializeObject(args);
                    // UploadStringTaskAsync sends a POST by default.
                    return await client.UploadStringTaskAsync(url, data).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a WebException, is wrapped here as
                // ErrorGetProductMetaData.
                throw GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorGetProductMetaData, ex);
            }
        }

        /// <summary>
        /// Returns null for a null or empty set, and otherwise a possibly empty set of reference
        /// GUIDs whose cloud data is missing.
        /// </summary>
        private static HashSet<string> GetRefGuidsWithMissingData(ProductDataSet dataSet)
        {
            if (dataSet == null || !dataSet.HasProductDatas())
                return null;
            HashSet<string> refGuids = new HashSet<string>();
            foreach (ProductData data in dataSet.ProductDataList)
            {
                // A single item without a ProductReference aborts the whole set before any request
                // is made.
                if (string.IsNullOrEmpty(data.ProductReference))
                    throw new ArgumentException("ProductData is missing product reference GUID.");
                // The HashSet removes duplicates, so two items sharing a product reference add
                // only one GUID.
                if (data.IsMissingProductCloudData())
                    refGuids.Add(data.ProductReference);
                if (!string.IsNullOrEmpty(data.VariantReference) && data.IsMissingVariantCloudData())
                    refGuids.Add(data.VariantReference);
            }
            return refGuids;
        }
        #endregion
    }
}
