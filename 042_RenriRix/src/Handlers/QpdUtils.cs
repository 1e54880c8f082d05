using System;
using System.Linq;
using RenriRix.Data;
using RenriRix.Enums;
using RenriRix.Interfaces;
using RenriRix.Utils.QPD;

namespace RenriRix.Handlers
{
    /// <summary>
    /// Works on a product's downloaded database (ProductData.QpdStream) through QbaseController:
    /// applies the selection tool's modifications and reads the product's class from it.
    /// </summary>
    public static class QpdUtils
    {
        /// <summary>
        /// Fills what the product data lacks from its database: the class of the product (or
        /// of its variant). MRV content is no product database, so it is left as it is.
        /// </summary>
        public static void SetAdditionalProductData(ProductData data, bool isMrv)
        {
            if (isMrv || !data.HasQpdStream || data.ClassID != 0)
                return;

            var controller = Open(data);
            try
            {
                var ids = controller.ReadAllIDsWithFirstClass();
                string id = !string.IsNullOrEmpty(data.ProductID) && ids.ContainsKey(data.ProductID) ? data.ProductID : data.VariantID;
                if (id != null && ids.TryGetValue(id, out uint classId))
                    data.ClassID = classId;
            }
            finally
            {
                controller.CloseQbaseFile();
            }
        }

        /// <summary>
        /// Writes the modifications into the database: each entry's new id and attribute values.
        /// The database is written back into QpdStream.
        /// </summary>
        public static void ApplyModifications(ProductData data, bool useMrvInsteadOfQpd)
        {
            if (data.Modifications == null || data.Modifications.Count == 0)
                return;
            if (useMrvInsteadOfQpd)
            {
                ErrorHandler.LogError("Modifications are not applied to MRV content.", ErrorLevel.WARNING);
                return;
            }

            var controller = Open(data);
            try
            {
                foreach (var modification in data.Modifications)
                {
                    string id = modification.OriginalID;
                    if (!string.IsNullOrEmpty(modification.NewID) && modification.NewID != id)
                    {
                        if (!controller.ChangeId(modification.ClassID, id, modification.NewID))
                            throw new ApplicationException($"Changing id '{id}' to '{modification.NewID}' failed.");
                        id = modification.NewID;
                    }
                    var attributes = modification.ProductAttributes?.Where(a => a.IsValueSet).ToList();
                    if (attributes != null && attributes.Count > 0 && !controller.SetProperties(modification.ClassID, id, attributes))
                        throw new ApplicationException($"Setting the attributes of '{id}' failed.");
                }
                data.QpdStream = controller.GetStream();
            }
            finally
            {
                controller.CloseQbaseFile();
            }
        }

        /// <summary>The size database holds the one variant (VariantID) the user selected.</summary>
        public static void CreateSizeDatabase(IDalneNexSearchProductsArgs info, ProductData data)
        {
            SetAdditionalProductData(data, false);
        }

        /// <summary>The family database is the downloaded database with all the product's variants.</summary>
        public static void CreateFamilyDatabase(IDalneNexSearchProductsArgs info, ProductData data)
        {
            SetAdditionalProductData(data, false);
        }

        private static QbaseController Open(ProductData data)
        {
            var controller = new QbaseController();
            data.QpdStream.Position = 0;
            controller.OpenQbaseFile(data.QpdStream);
            return controller;
        }
    }
}
