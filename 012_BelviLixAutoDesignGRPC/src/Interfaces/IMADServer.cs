using BelviLix.AutoDesign.GRPC.Interfaces.Services;

namespace BelviLix.AutoDesign.GRPC.Interfaces
{
    /// <summary>
    /// Contract for the remote-call server hosted inside the add-in.
    /// </summary>
    public interface IMADServer
    {
        #region Properties

        /// <summary>
        /// Service that allows to make GRPC calls through this MAD plugin
        /// </summary>
        IMADService MADService { get; }

        /// <summary>
        /// Gets the full address of the server (combines plugin address & port)
        /// <para>Format: hostAddress:port</para>
        /// </summary>
        string ServerFullAddress { get; }

        /// <summary>
        /// Gets the server IP address where GRPC server is hosted
        /// <para>Format: xxx.xxx.xxx.xxx</para>
        /// </summary>
        string ServerHostAddress { get; }

        /// <summary>
        /// Gets the server port used to make GRPC calls to this plugin
        /// </summary>
        int? ServerPort { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Starts the GRPC server
        /// </summary>
        bool StartGRPC();

        #endregion
    }
}
