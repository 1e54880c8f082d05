namespace BelviLix.AutoDesign.GRPC.Interfaces
{
    /// <summary>
    /// The client's side of the service's authentication: encrypts the payload and signs the request.
    /// </summary>
    internal interface IAuthService
    {
        void CryptPayload(MADGRPCHandshakeRequest request);
        void CryptPayload(MADGRPCRequest request);
        void SignRequest(MADGRPCHandshakeRequest request);
        void SignRequest(MADGRPCRequest request);
    }
}
