using System.IO;

namespace RenriRix.Interfaces
{
    public interface IFluidProperties { }

    public interface IProperty { }

    public interface ITemperatureLimit { }

    public interface IFractionLimit { }

    /// <summary>Product data as the application hands it on (ids, code and the QPD stream).</summary>
    public interface IProductData
    {
        string ProductID { get; set; }
        string VariantID { get; set; }
        string Code { get; set; }
        MemoryStream QpdStream { get; set; }
    }

    public interface IPresentationUnits { }

    public interface IRadiatorPresentationUnits { }

    public interface IMagiCloudBelviLixDatasetInfo
    {
        bool HasDatasetInfoAvailable { get; }
    }

    public interface IMagiCloudCommonArgs
    {
        string Application { get; set; }
        string Platform { get; set; }
    }

    /// <summary>Search arguments that decide how downloaded product data is finalized.</summary>
    public interface IDalneNexSearchProductsArgs : IMagiCloudCommonArgs
    {
        bool CreateFamilyDatabase { get; set; }
        bool CreateSizeDatabase { get; set; }
    }

    /// <summary>The older name of the search arguments, which also carry the presentation units.</summary>
    public interface IMagiCloudSearchProductsArgs : IDalneNexSearchProductsArgs
    {
        IPresentationUnits VentilationUnits { get; }
        IPresentationUnits PipingUnits { get; }
        IRadiatorPresentationUnits RadiatorUnits { get; }
        IMagiCloudBelviLixDatasetInfo DatasetInfo { get; }
    }

    /// <summary>Hands out the MagiCloud token added to download URLs.</summary>
    public interface ITokenProvider
    {
        string GetToken();
    }
}
