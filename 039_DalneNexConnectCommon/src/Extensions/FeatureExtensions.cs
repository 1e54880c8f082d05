/*
 * Maps a success flag to a feature status: true gives Success, false gives Error.
 */
using DalneNex.Connect.Common.Enums;

namespace DalneNex.Connect.Common.Extensions
{
    public static class FeatureExtensions
    {
        public static FeatureStatus ToFeatureStatus(this bool success) => success ? FeatureStatus.Success : FeatureStatus.Error;
    }
}
