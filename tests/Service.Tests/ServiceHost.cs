using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BelviLix.AutoDesign.API.Internal.Services.RPC;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Models.Configuration.Args;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Auth;
using BelviLix.AutoDesign.Common.Services.Configuration;
using BelviLix.AutoDesign.Common.Services.Cryptography;
using BelviLix.AutoDesign.GRPC.Interfaces;
using Castle.Windsor;
using Xunit;

namespace Service.Tests
{
    /// <summary>
    /// Starts the routing service's modules as the service program does (configuration, then the
    /// Common and GRPC installers into one container) and starts the GRPC server. The secrets a
    /// deployment provides (the service's payload key pair and the design app's secret) are made
    /// here, for this run only, in the service's and the client's secret services.
    /// </summary>
    public class ServiceHost : IDisposable
    {
        public const string AppId = nameof(AppType.TestApp);
        public const string AppKey = "6f1d2c84-3b1e-4e8a-9c55-0d7a1e2f4b90";
        public const string OtherAppKey = "0b6e2d1f-8c4a-4f3e-a1d2-7e9c5b3a2f10";
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "ServiceTests_" + Guid.NewGuid().ToString("N"));

        public ServiceHost()
        {
            Directory.CreateDirectory(Dir);
            var app = new ApplicationInfo(AppType.UnitTest, "Service Tests", new Version(1, 0, 0));
            ConfigurationService.Initialize(new ConfigurationArgs
            {
                CurrentApp = app, DesignApp = app, PlatformApp = app, TempPath = Dir,
                LogType = LogType.TxtFile, LogFile = Path.Combine(Dir, "service.log"),
                DialogTechUsed = DialogTechType.None,
            });
            Container = new WindsorContainer();
            Container.Install(new BelviLix.AutoDesign.Common.Module.Installer());
            Container.Install(new BelviLix.AutoDesign.GRPC.Module.Installer());

            var keys = new AsymmetricCryptographyService().Initialize();
            var appSecret = Convert.ToBase64String(SigningService.CreateKey());
            var serverSecrets = DIContainer.Instance.Resolve<ISecretService>();
            serverSecrets.AddSecret(PayloadKey(keys.Item2));
            serverSecrets.AddSecret(new ClientSecret { AppId = AppId, AppKey = AppKey, Secret = appSecret });
            // What the test app may do.
            DIContainer.Instance.Resolve<IClaimsService>().AddAppClaims(AppType.TestApp, new HashSet<ClaimType>
            {
                ClaimType.HandshakeWithService, ClaimType.ServiceStatus, ClaimType.CloseServiceApp,
                ClaimType.RadiatorConnectionsRoute, ClaimType.UnderfloorHeatingRoute,
            });
            // The platform's own token signing and token encryption secrets.
            foreach (var (id, key) in new[] { ("SAAUTHID", "<authentication-signing-secret-key>"), ("SAAUTHCLAIMS", "<authorization-signing-secret-key>") })
                serverSecrets.AddSecret(new ClientSecret { AppId = id, AppKey = key, Secret = Convert.ToBase64String(SigningService.CreateKey()) });
            foreach (var (id, key) in new[] { ("SAAUTHIDTOKEN", "<authentication-token-secret-key>"), ("SAAUTHCLAIMSTOKEN", "<authorization-token-secret-key>") })
                serverSecrets.AddSecret(new ClientSecret { AppId = id, AppKey = key, Secret = new AsymmetricCryptographyService().Initialize().Item2 });
            var clientSecrets = new SecretService();
            clientSecrets.AddSecret(PayloadKey(keys.Item1));
            clientSecrets.AddSecret(new ClientSecret { AppId = AppId, AppKey = AppKey, Secret = appSecret });
            clientSecrets.AddSecret(new ClientSecret { AppId = AppId, AppKey = OtherAppKey, Secret = Convert.ToBase64String(SigningService.CreateKey()) });
            Clients = new RPCClientProvider(new RPCAuthService(new SigningService(new HashCalculationService()), clientSecrets, new AsymmetricCryptographyService()));

            Server = Container.Resolve<IMADServer>();
            Assert.True(Server.StartGRPC());
        }

        public IWindsorContainer Container { get; }
        public IMADServer Server { get; }
        internal RPCClientProvider Clients { get; }

        private static ClientSecret PayloadKey(string keyBase64) => new ClientSecret
        {
            AppId = "GRPCPAYLOADV0",
            AppKey = "B9A42E75-5132-4C78-9FB3-A5F0AB5A7716",
            Secret = keyBase64,
        };

        public void Dispose() { }
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceHost> { }
}
