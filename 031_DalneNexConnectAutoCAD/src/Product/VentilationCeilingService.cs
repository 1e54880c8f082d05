/*
 * Places ventilation ceiling products into the AutoCAD drawing through MagiComUtils and records
 * data on each placed part. ImportProducts puts every product at its own stored position and
 * direction. InsertProductGroup first checks that BelviLix is loaded, then either lays the group
 * end to end and drags it as one, or places and drags each product separately. Both group paths
 * finish by moving parts to the group's top height level. Created parts get the product serialized
 * as JSON plus the manufacturer name as xrecords, and optional info texts are placed from each
 * part's read-back position.
 */
using System.Collections.Generic;
using BelviLix.Plugins;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using DalneNex.Connect.Common.Models;
using RenriRix.Data;
using RenriRix.Data.Cloud;
using Newtonsoft.Json;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;
using XDataUtils = DalneNex.Connect.AutoCAD.Utils.XDataUtils;

namespace DalneNex.Connect.AutoCAD.Product
{
    public class VentilationCeilingService : ProductCreator
    {
        /// <summary>
        /// Set once in the constructor and used for the project, part creation, attribute read and
        /// move calls below.
        /// </summary>
        private MagiComUtils magiCOM;

        public VentilationCeilingService()
        {
            this.magiCOM = MagiComUtils.GetMagiComUtilsInstance();
        }

        /// <summary>
        /// Returns false when any non-system product fails to be added to the BelviLix project, but
        /// the loop still goes on with the remaining products. settings is assigned first because
        /// StoreXrecordMetadata reads AppName and the xrecord keys from it.
        /// </summary>
        public bool ImportProducts(ApplicationSettings settings, List<VentilationCeilingProduct> products)
        {
            var importSuccess = true;
            this.settings = settings;

            foreach (var ceilingProduct in products)
            {
                var objectHandleId = string.Empty;

                // SystemPre and SystemPost products skip the project-add step and are built by
                // CreateOtherPartTypeObject at the product's own position, direction and system
                // ID, and their metadata is stored whatever handle comes back.
                if (ceilingProduct.ProductType == CeilingProductType.SystemPre || ceilingProduct.ProductType == CeilingProductType.SystemPost)
                {
                    var productData = ceilingProduct.SelectionToolProductDatas[0];

                    objectHandleId = CreateOtherPartTypeObject(ceilingProduct, productData, ceilingProduct.Position, ceilingProduct.Direction, ceilingProduct.System.ID);
                    ceilingProduct.ObjectHandle = objectHandleId;

                    StoreXrecordMetadata(ceilingProduct, objectHandleId);
                }
                else
                {
                    // Only the first selection-tool product data entry is used, so an empty list
                    // makes this index throw.
                    var productData = ceilingProduct.SelectionToolProductDatas[0];
                    var mainProductId = productData.ProductID;
                    var variantId = productData.VariantID;

                    var className = productData.ClassName;
                    var userCode = ceilingProduct.UserCode;
                    var memoryStream = productData.QpdStream;

                    // A result of 0 counts as success, and only then is the air terminal created
                    // and its handle recorded. On any other result the product's ObjectHandle is
                    // left as it was.
                    var addDeviceResult = magiCOM.AddDeviceToBelviLixProject(memoryStream, className, ceilingProduct.UserCode, mainProductId, variantId);

                    if (addDeviceResult == 0)
                    {
                        objectHandleId = magiCOM.CreateAirTerminalDevice(className, ceilingProduct.UserCode,
                                mainProductId, variantId, MagiDefines.GetTypeDefineByQPDClassName(className),
                                ceilingProduct.System.ID, ceilingProduct.Position, ceilingProduct.Direction,
                                ceilingProduct.Normal, ceilingProduct.Airflow, 90, 1);


                        ceilingProduct.ObjectHandle = objectHandleId;
                        StoreXrecordMetadata(ceilingProduct, objectHandleId);
                    }
                    else
                    {
                        importSuccess = false;
                    }
                }
            }

            // The first product's CreateInfoText flag decides for the whole list, so an empty list
            // throws here after the loop has done nothing.
            if (products[0].CreateInfoText)
            {
                AddInfoTexts(products);
            }

            return importSuccess;
        }

        /// <summary>
        /// Returns false without placing anything when the required BelviLix version is not loaded.
        /// </summary>
        public bool InsertProductGroup(ApplicationSettings settings, VentCeilingProductGroup productGroup)
        {
            this.settings = settings;
            // A fresh instance is fetched for this check with a fixed version argument, and a
            // false result returns before any part is placed.
            var isBelviLixLoaded = MagiComUtils.GetMagiComUtilsInstance().IsBelviLixLoaded(20172300);

            if (!isBelviLixLoaded)
            {
                return false;
            }

            // AttachProducts chooses between one drag for the whole group and a separate drag for
            // each product.
            if (productGroup.AttachProducts)
            {
                return InsertCeilingProductsAsGroup(productGroup);
            }
            else
            {
                return InsertCeilingProductsOneByOne(productGroup);
            }
        }

        /// <summary>
        /// Places the products end to end from one start point, drags them together, then drops
        /// every part back to TopHeightLevel. Returns false if any device fails to be added to the
        /// project, though the remaining products are still placed.
        /// </summary>
        private bool InsertCeilingProductsAsGroup(VentCeilingProductGroup productGroup)
        {
            var first = true;
            var success = true;
            var groupParent = string.Empty;
            var productGroupHandles = new AcadHandlesList();

            // The start point is the UCS origin raised to TopHeightLevel and the shared direction
            // is the UCS Y axis, both converted by TransformByUCS; devices in the group also get a
            // +Z normal.
            var insertPoint = ACADUtils.TransformByUCS(new Point3D(0, 0, productGroup.TopHeightLevel));
            var viewDirectionVector = ACADUtils.TransformByUCS(new Vector3D(0, 1, 0));

            foreach (var ceilingProduct in productGroup.CeilingProducts)
            {
                var productData = ceilingProduct.SelectionToolProductDatas[0];
                var mainProductId = productData.ProductID;
                var variantId = productData.VariantID;

                var className = productData.ClassName;
                var userCode = ceilingProduct.UserCode;

                var memoryStream = productData.QpdStream;

                var objectHandleId = string.Empty;

                if (ceilingProduct.ProductType == CeilingProductType.SystemPre || ceilingProduct.ProductType == CeilingProductType.SystemPost)
                {
                    objectHandleId = CreateOtherPartTypeObject(ceilingProduct, productData, insertPoint, viewDirectionVector, productGroup.SelectedSystem.ID);
                }
                else
                {
                    var addDeviceResult = magiCOM.AddDeviceToBelviLixProject(memoryStream, className, ceilingProduct.UserCode, mainProductId, variantId);

                    if (addDeviceResult == 0)
                    {
                        objectHandleId = magiCOM.CreateAirTerminalDevice(className, ceilingProduct.UserCode,
                                mainProductId, variantId, MagiDefines.GetTypeDefineByQPDClassName(className),
                                productGroup.SelectedSystem.ID, insertPoint, viewDirectionVector,
                                new Vector3D(0, 0, 1), ceilingProduct.Airflow, 90, 1);
                    }
                    else
                    {
                        success = false;
                    }
                }

                // Only a created part's handle is passed to the drag and move loops below.
                if (!string.IsNullOrEmpty(objectHandleId))
                {
                    productGroupHandles.Add(objectHandleId);
                }
                // This is set even when the handle is empty, so a failed device leaves an empty
                // handle on its product.
                ceilingProduct.ObjectHandle = objectHandleId;

                // The first created product's handle anchors the drag.
                if (first && !string.IsNullOrEmpty(objectHandleId))
                {
                    groupParent = objectHandleId;
                    first = false;
                }

                if (!string.IsNullOrEmpty(objectHandleId))
                {
                    StoreXrecordMetadata(ceilingProduct, objectHandleId);
                }

                // Advances the insertion point by this product's Length along the view direction
                // so products sit end to end; with a unit direction and lengths 600 and 1200,
                // products start at 0, 600 and 1800.
                var angledVector = new Vector3d(viewDirectionVector.X, viewDirectionVector.Y, viewDirectionVector.Z);
                angledVector = angledVector.MultiplyBy(ceilingProduct.Length);
                insertPoint = ACADUtils.MovePointByVector(insertPoint, ACADUtils.AcadVectorToDotNetVector(angledVector));
            }

            if (productGroupHandles.Count > 0)
            {
                // The drag is anchored at the first created part's actual WCS position, read back
                // from the part rather than taken from insertPoint.
                var groupParentInsertPoint = magiCOM.GetPartAttribute<Point3D>(groupParent, "/part/position/wcs");
                JigglerUtils.Jigg(productGroupHandles, groupParentInsertPoint);
            }

            // After the drag, each part keeps its dragged X and Y, direction and normal, but its Z
            // is reset to TopHeightLevel, so the drag cannot change the height.
            for (var i = 0; i < productGroupHandles.Count; i++)
            {
                var ceilingProductObjectHandle = productGroupHandles[i];
                var oldPosition = magiCOM.GetPartAttribute<Point3D>(ceilingProductObjectHandle, "/part/position/wcs");
                var newPosition = new Point3D(oldPosition.X, oldPosition.Y, productGroup.TopHeightLevel);
                var direction = magiCOM.GetPartAttribute<Vector3D>(ceilingProductObjectHandle, "/part/direction/wcs");
                var normal = magiCOM.GetPartAttribute<Vector3D>(ceilingProductObjectHandle, "/part/normal/wcs");

                var productHandle = new AcadHandlesList(ceilingProductObjectHandle);
                magiCOM.MovePart(productHandle, oldPosition, direction, normal,
                    newPosition, direction, normal);
            }

            if (productGroup.CreateInfoText)
            {
                AddInfoTexts(productGroup.CeilingProducts);
            }

            return success;
        }

        /// <summary>
        /// Reads position, direction and normal back from each part and overwrites the product's
        /// fields with them before placing its text, so the text follows where the part ended up
        /// after any drag or move.
        /// </summary>
        private void AddInfoTexts(List<VentilationCeilingProduct> products)
        {
            foreach (var ceilingProduct in products)
            {
                ceilingProduct.Position = magiCOM.GetPartAttribute<Point3D>(ceilingProduct.ObjectHandle, "/part/position/wcs");
                ceilingProduct.Direction = magiCOM.GetPartAttribute<Vector3D>(ceilingProduct.ObjectHandle, "/part/direction/wcs");
                ceilingProduct.Normal = magiCOM.GetPartAttribute<Vector3D>(ceilingProduct.ObjectHandle, "/part/normal/wcs");

                AddInfoText(ceilingProduct);
            }
        }

        /// <summary>
        /// Places each product at the same start point, lets the user drag it on its own, then
        /// resets its Z to TopHeightLevel; insertPoint is never advanced. Returns false if any
        /// device fails to be added, while the other products are still processed.
        /// </summary>
        private bool InsertCeilingProductsOneByOne(VentCeilingProductGroup productGroup)
        {
            var insertPoint = ACADUtils.TransformByUCS(new Point3D(0, 0, productGroup.TopHeightLevel));
            var direction = ACADUtils.TransformByUCS(new Vector3D(0, 1, 0));

            var success = true;

            foreach (var ceilingProduct in productGroup.CeilingProducts)
            {
                var productData = ceilingProduct.SelectionToolProductDatas[0];
                var mainProductId = productData.ProductID;
                var variantId = productData.VariantID;

                var className = productData.ClassName;
                var userCode = ceilingProduct.UserCode;

                var memoryStream = productData.QpdStream;

                var objectHandleId = string.Empty;

                if (ceilingProduct.ProductType == CeilingProductType.SystemPre)
                {
                    // direction is reassigned to the UCS X axis and never reset, so every later
                    // product in this loop also uses the X direction.
                    direction = ACADUtils.TransformByUCS(new Vector3D(1, 0, 0));
                    objectHandleId = CreateOtherPartTypeObject(ceilingProduct, productData, insertPoint, direction, productGroup.SelectedSystem.ID);
                }
                else if (ceilingProduct.ProductType == CeilingProductType.SystemPost)
                {
                    objectHandleId = CreateOtherPartTypeObject(ceilingProduct, productData, insertPoint, direction, productGroup.SelectedSystem.ID);
                }
                else
                {
                    var addDeviceResult = magiCOM.AddDeviceToBelviLixProject(memoryStream, className, ceilingProduct.UserCode, mainProductId, variantId);
                    if (addDeviceResult == 0)
                    {
                        objectHandleId = magiCOM.CreateAirTerminalDevice(className, ceilingProduct.UserCode,
                                                mainProductId, variantId, MagiDefines.GetTypeDefineByQPDClassName(className),
                                                productGroup.SelectedSystem.ID, insertPoint, direction,
                                                new Vector3D(0, 0, 1), ceilingProduct.Airflow, 90, 1);
                    }
                    else
                    {
                        success = false;
                    }
                }

                // Only a product whose part was created is stored, dragged and moved.
                if (!string.IsNullOrEmpty(objectHandleId))
                {
                    var productGroupHandles = new AcadHandlesList();
                    productGroupHandles.Add(objectHandleId);

                    ceilingProduct.ObjectHandle = objectHandleId;
                    StoreXrecordMetadata(ceilingProduct, objectHandleId);

                    // The single-part drag is anchored at the UCS origin, not at the part's
                    // insertion point.
                    JigglerUtils.Jigg(productGroupHandles, ACADUtils.TransformByUCS(new Point3D(0, 0, 0)));

                    // The dragged position is read back and only its Z is replaced: with
                    // TopHeightLevel 2700, a part dropped at (2000, 500, 0) is moved to (2000,
                    // 500, 2700), with direction and normal unchanged.
                    var productInsertPoint = magiCOM.GetPartAttribute<Point3D>(objectHandleId, "/part/position/wcs");
                    var newPosition = new Point3D(productInsertPoint.X, productInsertPoint.Y, productGroup.TopHeightLevel);

                    var productDirection = magiCOM.GetPartAttribute<Vector3D>(objectHandleId, "/part/direction/wcs");
                    var productNormal = magiCOM.GetPartAttribute<Vector3D>(objectHandleId, "/part/normal/wcs");

                    magiCOM.MovePart(productGroupHandles, productInsertPoint, productDirection, productNormal,
                        newPosition, productDirection, productNormal);
                }
            }

            if (productGroup.CreateInfoText)
            {
                AddInfoTexts(productGroup.CeilingProducts);
            }

            return success;
        }

        /// <summary>
        /// Serializes the whole product with Json.NET, including the ObjectHandle each caller sets
        /// just before, and stores it under the settings' xrecord key. It then stores the
        /// manufacturer name under its own key on the same handle, so settings must already be
        /// assigned.
        /// </summary>
        private void StoreXrecordMetadata(VentilationCeilingProduct ceilingProduct, string handle)
        {
            var metadata = JsonConvert.SerializeObject(ceilingProduct);
            XDataUtils.SetXrecord(handle, this.settings.AppName, this.settings.XRecordKey, metadata);
            XDataUtils.SetXrecord(handle, this.settings.AppName, this.settings.XRecordKeyManufacturerName, this.settings.ManufacturerName);
        }

        /// <summary>
        /// Builds the text "UserCode InfoText" and places it at the product's position, shifted
        /// sideways by part of Width and forward by half of Length. The text is oriented by
        /// Direction and gets half the Length as its size argument.
        /// </summary>
        private void AddInfoText(VentilationCeilingProduct ceilingProduct)
        {
            var insertPoint = ceilingProduct.Position;
            var quaternion = ceilingProduct.Direction;

            var textString = string.Format("{0} {1}", ceilingProduct.UserCode, ceilingProduct.InfoText);

            if (ceilingProduct.ProductType == CeilingProductType.SystemPost
                || ceilingProduct.ProductType == CeilingProductType.SystemPre)
            {
                // SystemPre shifts sideways along Direction rotated by +90 degrees and SystemPost
                // by -90 degrees, each by half the width; Width 600 and Length 1200 give a 300
                // sideways shift, then a 600 forward shift.
                var angle = ceilingProduct.ProductType == CeilingProductType.SystemPost ? -90 : 90;

                var newInsertPointVector = ACADUtils.RotateVector(ceilingProduct.Direction, ACADUtils.ToRadians(angle));
                var angledVector = new Vector3d(newInsertPointVector.X, newInsertPointVector.Y, newInsertPointVector.Z);
                angledVector = angledVector.MultiplyBy(ceilingProduct.Width / 2);

                insertPoint = ACADUtils.MovePointByVector(insertPoint, ACADUtils.AcadVectorToDotNetVector(angledVector));

                angledVector = new Vector3d(ceilingProduct.Direction.X, ceilingProduct.Direction.Y, ceilingProduct.Direction.Z);
                angledVector = angledVector.MultiplyBy(ceilingProduct.Length / 2);

                insertPoint = ACADUtils.MovePointByVector(insertPoint, ACADUtils.AcadVectorToDotNetVector(angledVector));

                ACADUtils.CreateMultilineText(textString, insertPoint, quaternion, ceilingProduct.Length / 2,
                    "Ceiling luminaire", "luminaireTxt",
                    35, 65535, MtextAlign.MIDDLE);
            }
            else
            {
                // These are the defaults for ordinary ceiling products; an Ozonator overrides the
                // style, layer, text height and width divisor.
                var style = "Ventilation Ceiling Text";
                var layer = "Ceiling_Txt";
                double height = 50;
                var division = 4;

                if (ceilingProduct.ProductType == CeilingProductType.Ozonator)
                {
                    style = "Ozonator Text";
                    layer = "Ozonator_Txt";
                    height = 30;
                    division = 2;
                }
                
                // Other products always shift to the -90 degree side by Width / division, so for
                // Width 600 that is 150 for an ordinary product and 300 for an Ozonator.
                var newInsertPointVector = ACADUtils.RotateVector(ceilingProduct.Direction, ACADUtils.ToRadians(-90));
                var angledVector = new Vector3d(newInsertPointVector.X, newInsertPointVector.Y, newInsertPointVector.Z);
                angledVector = angledVector.MultiplyBy(ceilingProduct.Width / division);

                insertPoint = ACADUtils.MovePointByVector(insertPoint, ACADUtils.AcadVectorToDotNetVector(angledVector));

                angledVector = new Vector3d(ceilingProduct.Direction.X, ceilingProduct.Direction.Y, ceilingProduct.Direction.Z);
                angledVector = angledVector.MultiplyBy(ceilingProduct.Length / 2);

                insertPoint = ACADUtils.MovePointByVector(insertPoint, ACADUtils.AcadVectorToDotNetVector(angledVector));

                ACADUtils.CreateMultilineText(textString, insertPoint, quaternion, ceilingProduct.Length / 2,
                    style, layer,
                    height, 65535, MtextAlign.MIDDLE);
            }
        }
    }
}
