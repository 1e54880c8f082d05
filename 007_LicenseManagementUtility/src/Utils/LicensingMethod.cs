using System.ComponentModel;

namespace LicenseManagementUtility.Utils
{
    /// <summary>
    /// 授权方法枚举
    /// </summary>
    public enum LicensingMethod
    {
        /// <summary>
        /// 单机
        /// </summary>
        [Description("Stand Alone")]
        SLM,
        /// <summary>
        /// 网络
        /// </summary>
        [Description("Network")]
        NLM,
    }
}
