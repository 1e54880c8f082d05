using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Castle.MicroKernel.ModelBuilder.Inspectors;
using Castle.Windsor;
using BelviLix.AutoDesign.API.Internal.Services.RPC;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Auth;
using BelviLix.AutoDesign.Common.Services.Cryptography;
using BelviLix.AutoDesign.GRPC.Interfaces;
using BelviLix.AutoDesign.ServiceApp.Enums;
using BelviLix.AutoDesign.ServiceApp.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Module;
using Xunit;

namespace Service.Tests
{
    /// <summary>
    /// Starts the service app's services as App.OnStartup does in background mode (-b): the
    /// AppInstaller with the run mode, then the GRPC server, the shared connection info and the
    /// service provider's handlers (App.StartGRPC). The secrets and claims a deployment provides
    /// (the service's payload key pair, the design app's secret and claims, the platform's token
    /// secrets) are made here, for this run only.
    /// </summary>
    public class ServiceHost
    {
        public const string AppId = nameof(AppType.TestApp);
        public const string AppKey = "6f1d2c84-3b1e-4e8a-9c55-0d7a1e2f4b90";
        public const string OtherAppKey = "0b6e2d1f-8c4a-4f3e-a1d2-7e9c5b3a2f10";

        public ServiceHost()
        {
            // Under Mono the WPF members of the underfloor heating preview's shape builder cannot be
            // loaded, so the property-injection inspector, which reads every property, is taken off.
            var container = new WindsorContainer();
            var builder = container.Kernel.ComponentModelBuilder;
            builder.Contributors.OfType<PropertiesDependenciesModelInspector>().ToList().ForEach(builder.RemoveContributor);
            AppInstaller.InitializeServices(new StartupOptions(AppRunMode.Background, false, false), container);

            var keys = new AsymmetricCryptographyService().Initialize();
            var appSecret = Convert.ToBase64String(SigningService.CreateKey());
            var serverSecrets = DIContainer.Instance.Resolve<ISecretService>();
            serverSecrets.AddSecret(PayloadKey(keys.Item2));
            serverSecrets.AddSecret(new ClientSecret { AppId = AppId, AppKey = AppKey, Secret = appSecret });
            DIContainer.Instance.Resolve<IClaimsService>().AddAppClaims(AppType.TestApp, new HashSet<ClaimType>
            {
                ClaimType.HandshakeWithService, ClaimType.ServiceStatus, ClaimType.CloseServiceApp,
                ClaimType.RadiatorConnectionsRoute, ClaimType.UnderfloorHeatingRoute,
            });
            foreach (var (id, key) in new[] { ("SAAUTHID", "<authentication-signing-secret-key>"), ("SAAUTHCLAIMS", "<authorization-signing-secret-key>") })
                serverSecrets.AddSecret(new ClientSecret { AppId = id, AppKey = key, Secret = Convert.ToBase64String(SigningService.CreateKey()) });
            foreach (var (id, key) in new[] { ("SAAUTHIDTOKEN", "<authentication-token-secret-key>"), ("SAAUTHCLAIMSTOKEN", "<authorization-token-secret-key>") })
                serverSecrets.AddSecret(new ClientSecret { AppId = id, AppKey = key, Secret = new AsymmetricCryptographyService().Initialize().Item2 });

            var clientSecrets = new SecretService();
            clientSecrets.AddSecret(PayloadKey(keys.Item1));
            clientSecrets.AddSecret(new ClientSecret { AppId = AppId, AppKey = AppKey, Secret = appSecret });
            clientSecrets.AddSecret(new ClientSecret { AppId = AppId, AppKey = OtherAppKey, Secret = Convert.ToBase64String(SigningService.CreateKey()) });
            Clients = new RPCClientProvider(new RPCAuthService(new SigningService(new HashCalculationService()), clientSecrets, new AsymmetricCryptographyService()));

            // App.StartGRPC
            Server = DIContainer.Instance.Resolve<IMADServer>();
            Assert.True(Server.StartGRPC());
            var id2 = DataShareId.CreateFromProcessId(Process.GetCurrentProcess().Id, DataShareContext.ConnectionInfo);
            var share = DIContainer.Instance.Resolve<IDataSharingService>();
            share.ShareProperty(id2, RoutingServiceConnectionInfo.SharedProperties.HostAddress, Server.ServerHostAddress);
            share.ShareProperty(id2, RoutingServiceConnectionInfo.SharedProperties.Port, Server.ServerPort.Value.ToString());
            var provider = DIContainer.Instance.Resolve<IMADServiceProvider>();
            Server.MADService.OnHandshake += (s, a) => provider.HandshakeHandler(a);
            Server.MADService.OnMethodInvoke += (s, a) => provider.MethodInvokeHandler(a);
            // App.Initialize: an exit request ends the app with its code.
            // (MADServiceProvider is internal to the app, and the app's assembly carries WPF attributes that
            // Mono cannot load when it checks friend assemblies, so the event is reached by reflection.)
            typeof(IMADServiceProvider).Assembly.GetType("BelviLix.AutoDesign.ServiceApp.Services.MADServiceProvider")
                .GetEvent("OnExitRequested").AddEventHandler(null, new ExitRequestedHandler((s, e) => ExitCodes.Add(e.ExitCode)));
        }

        public IMADServer Server { get; }
        internal RPCClientProvider Clients { get; }
        public List<int> ExitCodes { get; } = new List<int>();

        private static ClientSecret PayloadKey(string keyBase64) => new ClientSecret
        {
            AppId = "GRPCPAYLOADV0",
            AppKey = "B9A42E75-5132-4C78-9FB3-A5F0AB5A7716",
            Secret = keyBase64,
        };
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceHost> { }
}
