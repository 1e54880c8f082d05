using LicenseManagementUtility.Properties;
using LicenseManagementUtility.Utils;

namespace LicenseManagementUtility.Models
{
    /// <summary>
    /// 授权状态枚举
    /// </summary>
    public enum LicenseState
    {
        /// <summary>
        /// 未知
        /// </summary>
        [LocalizedDescription("Unknown", typeof(Resources))]
        [LocalizedToolTip("UnknownTT", typeof(Resources))]
        Unknown,
        /// <summary>
        /// 禁用
        /// </summary>
        [LocalizedDescription("Disabled", typeof(Resources))]
        [LocalizedToolTip("DisabledTT", typeof(Resources))]
        Disabled,
        /// <summary>
        /// 启用状态
        /// </summary>
        [LocalizedDescription("Enabled", typeof(Resources))]
        [LocalizedToolTip("EnabledTT", typeof(Resources))]
        Enabled,
        /// <summary>
        /// 部署可激活
        /// </summary>
        [LocalizedDescription("DeployedActivatable", typeof(Resources))]
        [LocalizedToolTip("DeployedActivatableTT", typeof(Resources))]
        DeployedActivatable,
        /// <summary>
        /// 已激活
        /// </summary>
        [LocalizedDescription("Activated", typeof(Resources))]
        [LocalizedToolTip("ActivatedTT", typeof(Resources))]
        Activated,
        /// <summary>
        /// 本地激活，本地过期
        /// </summary>
        [LocalizedDescription("ActivatedLocallyExpired", typeof(Resources))]
        [LocalizedToolTip("ActivatedTTLocallyExpired", typeof(Resources))]
        ActivatedLocallyExpired,
        /// <summary>
        /// 其它地方已激活
        /// </summary>
        [LocalizedDescription("ActivatedElsewhere", typeof(Resources))]
        [LocalizedToolTip("ActivatedElsewhereTT", typeof(Resources))]
        ActivatedElsewhere,
        /// <summary>
        /// 其它地方已激活已过期
        /// </summary>
        [LocalizedDescription("ActivatedElsewhereExpired", typeof(Resources))]
        [LocalizedToolTip("ActivatedElsewhereExpiredTT", typeof(Resources))]
        ActivatedElsewhereExpired,
        /// <summary>
        /// 已过激活时间，不可升级
        /// </summary>
        [LocalizedDescription("ActivatedObsolete", typeof(Resources))]
        [LocalizedToolTip("ActivatedObsoleteTT", typeof(Resources))]
        ActivatedObsolete,
        /// <summary>
        /// 已过激活时间.可升级
        /// </summary>
        [LocalizedDescription("ActivatedObsoleteUpgradeable", typeof(Resources))]
        [LocalizedToolTip("ActivatedObsoleteUpgradeableTT", typeof(Resources))]
        ActivatedObsoleteUpgradeable,
        /// <summary>
        /// 已过激活时间，可升级软件版本
        /// </summary>
        [LocalizedDescription("ActivatedObsoleteUpliftable", typeof(Resources))]
        [LocalizedToolTip("ActivatedObsoleteUpliftableTT", typeof(Resources))]
        ActivatedObsoleteUpliftable,
        /// <summary>
        /// 过期
        /// </summary>
        [LocalizedDescription("Expired", typeof(Resources))]
        [LocalizedToolTip("ExpiredTT", typeof(Resources))]
        Expired,
        /// <summary>
        /// 已过时
        /// </summary>
        [LocalizedDescription("Obsolete", typeof(Resources))]
        [LocalizedToolTip("ObsoleteTT", typeof(Resources))]
        Obsolete,
        /// <summary>
        /// 已过时可升级
        /// </summary>
        [LocalizedDescription("ObsoleteUpgradeable", typeof(Resources))]
        [LocalizedToolTip("ObsoleteUpgradeableTT", typeof(Resources))]
        ObsoleteUpgradeable,
        /// <summary>
        /// 已过时可升级软件版本
        /// </summary>
        [LocalizedDescription("ObsoleteUpliftable", typeof(Resources))]
        [LocalizedToolTip("ObsoleteUpliftableTT", typeof(Resources))]
        ObsoleteUpliftable,
        /// <summary>
        /// 未识别
        /// </summary>
        [LocalizedDescription("Unidentified", typeof(Resources))]
        [LocalizedToolTip("UnidentifiedTT", typeof(Resources))]
        Unidentified,
        /// <summary>
        /// 本地激活，服务器已返回
        /// </summary>
        [LocalizedDescription("ActivatedLocallyReturnedInServer", typeof(Resources))]
        [LocalizedToolTip("ActivatedLocallyReturnedInServerTT", typeof(Resources))]
        ActivatedLocallyReturnedInServer,
        /// <summary>
        /// 不可借出
        /// </summary>
        [LocalizedDescription("NotBorrowable", typeof(Resources))]
        [LocalizedToolTip("NotBorrowableTT", typeof(Resources))]
        NotBorrowable,
        /// <summary>
        /// 可借出
        /// </summary>
        [LocalizedDescription("Borrowable", typeof(Resources))]
        [LocalizedToolTip("BorrowableTT", typeof(Resources))]
        Borrowable,
        /// <summary>
        /// 已借出
        /// </summary>
        [LocalizedDescription("Borrowed", typeof(Resources))]
        [LocalizedToolTip("BorrowedTT", typeof(Resources))]
        Borrowed,
        /// <summary>
        /// 故障
        /// </summary>
        [LocalizedDescription("Broken", typeof(Resources))]
        [LocalizedToolTip("BrokenTT", typeof(Resources))]
        Broken
    }
}
