using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Castle.MicroKernel.ModelBuilder.Inspectors;
using Castle.Windsor;
using BelviLix.AutoDesign.API.Internal.Services.RPC;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Auth;
using BelviLix.AutoDesign.Common.Services.Cryptography;
using BelviLix.AutoDesign.GRPC.Interfaces;
using BelviLix.AutoDesign.ServiceApp.Enums;
using BelviLix.AutoDesign.ServiceApp.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Module;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Service.Tests
{
    /// <summary>
    /// Starts the service app's services as App.OnStartup does in background mode (-b): the
    /// AppInstaller with the run mode, then the GRPC server, the shared connection info and the
    /// service provider's handlers (App.StartGRPC). The service's secrets and claims are those
    /// InitializeServices loads from the shipped DevelopmentSettings.json.
    /// </summary>
    public class ServiceHost
    {
        public const string AppId = nameof(AppType.TestApp);
        // The test app's key in DevelopmentSettings.json.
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

            // The client's half from the shipped settings: the payload's public key and this app's key and secret;
            // OtherAppKey's secret is one the service does not hold.
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppInstaller.DevelopmentSettingsFile)));
            var clientSecrets = new SecretService();
            clientSecrets.AddSecret(settings["ClientPayloadKey"].ToObject<ClientSecret>());
            clientSecrets.AddSecret(settings["Secrets"].ToObject<List<ClientSecret>>().Single(secret => secret.AppId == AppId));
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
        internal IClient Client => Clients.GetClient(new RoutingServiceConnectionInfo(Server.ServerHostAddress, Server.ServerPort.Value));
        public List<int> ExitCodes { get; } = new List<int>();
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceHost> { }
}
