/*
 * Holds pipe series tables as typed lists while the product is edited and as object arrays in
 * attributes when stored. These tables are tube sizes, equivalent lengths, flexible pipes and zeta
 * values. After a read, each table attribute that exists and has a value is copied element by
 * element into a new list, and kRoughness gets a default if it is unset; the base read runs last.
 * Before a save, rows that are blank or hold 0 or -999 are filtered out and the lists are written
 * back, each only for the class ids listed for it. Dimensions and model parameters are synced
 * around these steps.
 */
using System.Collections.Generic;
using System.Linq;
using RenroTo.Exceptions;
using RenroTo.Interfaces;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using Qdraw;
using MC4;
using RenroTo.Validations;


namespace RenroTo.Models.Products
{
    public class PipeSeriesAndFittingsProduct : CodeStructProduct
    {
        /// <summary>
        /// Replaced by a new list on every read, so earlier edits are dropped; it stays null until
        /// the first read.
        /// </summary>
        public List<TubeSeries> TubeSeries { get; set; }

        public List<EquivalentLength> EquivalentLengths { get; set; }

        public List<ZetaValue> ZetaValues { get; set; }

        public List<FlexiblePipe> FlexiblePipes { get; set; }

        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            // Dimensions are refreshed from the model parameters before the tables are loaded.
            UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);

            TubeSeries = new List<TubeSeries>();
            if (Attributes.ContainsKey("TubeSerieSize") && Attributes["TubeSerieSize"].IsValueSet)
            {
                // Each stored element is copied into a new object, so edits to the list leave the
                // attribute's array untouched until the next save.
                Attributes["TubeSerieSize"].GetValue<object[]>().ForEach(x =>
                {
                    TubeSeries cs = (TubeSeries)x;
                    TubeSeries.Add(new TubeSeries()
                    {
                        DN = cs.DN,
                        Din = cs.Din,
                        Dout = cs.Dout,
                        Size = cs.Size
                    });
                });
            }

            EquivalentLengths = new List<EquivalentLength>();
            if (Attributes.ContainsKey("EquivalentLength") && Attributes["EquivalentLength"].IsValueSet)
            {
                Attributes["EquivalentLength"].GetValue<object[]>().ForEach(x =>
                {
                    EquivalentLength cs = (EquivalentLength)x;
                    EquivalentLengths.Add(new EquivalentLength()
                    {
                        Leqv1 = cs.Leqv1,
                        Leqv2 = cs.Leqv2,
                        DN1 = cs.DN1,
                        DN2 = cs.DN2
                    });
                });
            }

            FlexiblePipes = new List<FlexiblePipe>();
            if (Attributes.ContainsKey("FlexiblePipe") && Attributes["FlexiblePipe"].IsValueSet)
            {
                Attributes["FlexiblePipe"].GetValue<object[]>().ForEach(x =>
                {
                    FlexiblePipe cs = (FlexiblePipe)x;
                    FlexiblePipes.Add(new FlexiblePipe(cs.Size, cs.Length, cs.EquivalentLength_mm));
                });
            }

            ZetaValues = new List<ZetaValue>();
            if (Attributes.ContainsKey("Zeta_Value") && Attributes["Zeta_Value"].IsValueSet)
            {
                // Zeta rows are copied as CZeta_Value objects and then converted as one list into
                // ZetaValue entries.
                List<CZeta_Value> cZetaValues = new List<CZeta_Value>();
                Attributes["Zeta_Value"].GetValue<object[]>().ForEach(x =>
                {
                    CZeta_Value cs = (CZeta_Value)x;
                    CZeta_Value tempZeta = new CZeta_Value() { Code = cs.Code, Size = cs.Size, Zeta_value = cs.Zeta_value };
                    cZetaValues.Add(tempZeta);
                });
                ZetaValues = ZetaValue.ConvertFromCZetaValues(cZetaValues);
            }

            // The default [0.15, 1] is applied only when the attribute exists but has no value; an
            // existing value is kept.
            if (Attributes.ContainsKey("kRoughness") && !Attributes["kRoughness"].IsValueSet) // default kRoughness is set
            {
                Attributes["kRoughness"].SetValue(new List<float>() { 0.15f, 1 });
            }

            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
        }

        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            // Model parameters are updated from the edited dimensions before the tables are
            // written.
            UpdateQmodelParamsFromDimensions();

            List<TubeSeries> tubeSeriesList = new List<TubeSeries>();
            if (ClassID == cid.CPIPESERIESANDFITTINGS_6243408 || ClassID == cid.CPIPESERIESANDFITTINGS_6243411)
            {
                // Drops rows whose Din or Dout is 0 or -999; for example, a row with Din 20 and
                // Dout 0 is removed. For other class ids tubeSeriesList stays empty.
                tubeSeriesList = TubeSeries.Where(x => x.Din != 0 && x.Dout != 0 && x.Din != -999 && x.Dout != -999).ToArray().ToList();
                // DN is overwritten with Size on the same row objects that TubeSeries holds, since
                // Where does not copy them.
                tubeSeriesList.ForEach(x => x.DN = x.Size);
                Attributes["TubeSerieSize"].SetValue<object[]>(tubeSeriesList.ToArray());
            }

            if (ClassID == cid.CPIPESERIESANDFITTINGS_6243408)
            {
                // A flexible pipe is kept only if its Length and EquivalentLength_mm are neither 0
                // nor -999 and its Size matches a kept tube series row. This class id is also in
                // the tube series branch above, so that list is already filled.
                List<FlexiblePipe> fp = FlexiblePipes.Where(x => x.Length != 0 && x.Length != -999 && 
                                                                 x.EquivalentLength_mm != 0 && x.EquivalentLength_mm != -999)
                                                     .Where(p => { return tubeSeriesList.Exists(x => x.Size == p.Size); })
                                                     .ToList();
                Attributes["FlexiblePipe"].SetValue<object[]>(fp.ToArray());
            }

            if (ClassID == cid.CPIPESERIESANDFITTINGS_6242896 || ClassID == cid.CPIPESERIESANDFITTINGS_6246992 ||
                ClassID == cid.CPIPESERIESANDFITTINGS_6247504 || ClassID == cid.CPIPESERIESANDFITTINGS_6244944)
            {
                // A row is dropped only when all four fields are zero; a row with just DN1 set is
                // kept.
                EquivalentLength[] eqLen = EquivalentLengths.Where(x => x.DN1 != 0 || x.DN2 != 0 || x.Leqv1 != 0 || x.Leqv2 != 0).ToArray();
                Attributes["EquivalentLength"].SetValue<object[]>(eqLen);
            }

            if (ClassID == cid.CPIPESERIESANDFITTINGS_6242896 || ClassID == cid.CPIPESERIESANDFITTINGS_6244944 ||
                ClassID == cid.CPIPESERIESANDFITTINGS_6246992 || ClassID == cid.CPIPESERIESANDFITTINGS_6247504)
            {
                // Converts the edited zeta list back into CZeta_Value rows for storage.
                CZeta_Value[] CZZetaValues = ZetaValue.ConvertToCZetaValues(ZetaValues).ToArray();
                Attributes["Zeta_Value"].SetValue<object[]>(CZZetaValues);
            }

            base.ProductUpdateBeforeSave(updateVersion);
        }

        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
            // On creation, defaults are set unconditionally wherever the attributes exist:
            // kRoughness [0.15, 1] and kHazenWilliams 120.
            if (Attributes.ContainsKey("kRoughness"))
            {
                Attributes["kRoughness"].SetValue(new List<float>() { 0.15f, 1 });
            }
            
            if (Attributes.ContainsKey("kHazenWilliams"))
            {
                Attributes["kHazenWilliams"].SetValue(120f);
            }
        }

        public override void HandleExcludeApplication(string exclude = "")
        {
            // A null or empty argument selects a default list by class id; a list that is already
            // set skips straight to the base call.
            if (CommonUtils.IsNullOrEmpty(exclude))
            {
                switch (ClassID)
                {
                    case cid.CPIPESERIESANDFITTINGS_6243408:
                    case cid.CPIPESERIESANDFITTINGS_6243411:
                        exclude = "MC,MRV190,CRV";
                        break;
                    case cid.CPIPESERIESANDFITTINGS_6245971:
                        exclude = "MC,MRV190";
                        break;
                    // These four ids build their list, add CLOUD for generic or standard
                    // manufacturers, and recurse. The list is no longer empty, so the call goes
                    // straight to the base and the MCRV and CRV additions below are skipped.
                    case cid.CPIPESERIESANDFITTINGS_6245968:
                    case cid.CPIPESERIESANDFITTINGS_6246227:
                    case cid.CPIPESERIESANDFITTINGS_6248784:
                    case cid.CPIPESERIESANDFITTINGS_6248787:
                        exclude = "MC,MRV";
                        if (CommonUtils.IsGenericOrStandard(QbaseController.Current.Manufacturer))
                        {
                            exclude += ",CLOUD";
                        }
                        HandleExcludeApplication(exclude);
                        return;
                    default:
                        exclude = "MC,MRV182";
                        break;
                }
                // Other ids get CLOUD for generic or standard manufacturers and MCRV otherwise.
                // For example, an unlisted class with another manufacturer ends as
                // "MC,MRV182,MCRV".
                if (CommonUtils.IsGenericOrStandard(QbaseController.Current.Manufacturer))
                {
                    exclude += ",CLOUD";
                }
                else
                {
                    exclude += ",MCRV";
                    if (ClassID == cid.CCIRCULAR_DUCT_TEES_TAPS_JOINTS)
                    {
                        exclude += ",CRV";
                    }
                }
            }
            base.HandleExcludeApplication(exclude, false);
        }

        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            // Always clones as PipeSeriesAndFittingsProduct, whatever T or cloneClassID is.
            return base.Clone<PipeSeriesAndFittingsProduct>(selectedAttributes, cloneClassID, selectedDatasets);
        }
    }
}
