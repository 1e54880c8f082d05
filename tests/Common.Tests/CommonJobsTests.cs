/*
 * Checks the shared services that DIContainer.Instance resolves for a unit-test run: service
 * resolution, configuration loading, logging to a file, error handling, data sharing by process
 * id, asymmetric encryption, the transmission monitor on closing, and JSON serialization by a base
 * type. All tests share one container and its services. CommonHost supplies the log file path and
 * the feedback port the tests check against. The xUnit collection keeps these tests from running
 * in parallel with each other, which matters because they share the logger and the other resolved
 * services.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Models.Events;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Cryptography;
using Xunit;

namespace Common.Tests
{
    [Collection("Common")]
    public class CommonJobsTests
    {
        /// <summary>
        /// Resolves on every access. The first test asserts that repeated resolves give the same
        /// instance, so every test works on one set of services.
        /// </summary>
        private static IAppServices Services => DIContainer.Instance.Resolve<IAppServices>();

        [Fact]
        public void Container_resolves_app_services()
        {
            var services = DIContainer.Instance.Resolve<IAppServices>();

            Assert.NotNull(services.Logger);
            Assert.NotNull(services.ErrorHandler);
            Assert.Equal(AppType.UnitTest, services.Runtime.CurrentApp.Type);
            Assert.Same(services, DIContainer.Instance.Resolve<IAppServices>());
        }

        [Fact]
        public void Configuration_loads_from_settings_and_reports_status()
        {
            var online = DIContainer.Instance.Resolve<IOnlineConfigurationService>();
            var configuration = Services.Configuration;

            // The configuration is checked only after this update. Afterwards the load status is
            // Online and the feedback endpoint points at the local port from CommonHost.
            online.UpdateConfiguration();

            Assert.Equal(ConfigLoadStatus.Online, online.LoadedStatus);
            Assert.True(configuration.IsInitialized);
            Assert.Equal($"http://127.0.0.1:{CommonHost.FeedbackPort}", configuration.Endpoints.GetUrl(Endpoint.FeedbackAPI));
        }

        [Fact]
        public void Logging_writes_the_log_file()
        {
            Services.Logger.Log(ErrorLevel.Warning, "W-UT-TEST-LOG", "written to the log file");

            var lines = File.ReadAllLines(CommonHost.LogFile);
            // In the log line, the code and the message are separated by a tab.
            Assert.Contains(lines, l => l.Contains("W-UT-TEST-LOG\twritten to the log file"));
        }

        [Fact]
        public void MADException_reaches_error_handler_with_code_and_level()
        {
            var entries = new System.Collections.Generic.List<BelviLix.AutoDesign.Common.Interfaces.Models.ILogEntry>();
            NewLogEntryHandler handler = (s, a) => entries.Add(a.LogEntry);
            // The handler is subscribed only for this test and removed in the finally block, so
            // the shared logger does not keep adding to this list during later tests.
            Services.Logger.OnNewLogEntry += handler;
            try
            {
                var code = Services.ErrorCodeFactory.Create(ErrorLevel.Warning, "COMM", "TEST_FAILURE");
                var exception = Services.ExceptionFactory.Create(ErrorLevel.Warning, code, "friendly", "developer text");

                Services.ErrorHandler.HandleException(exception);

                // The code joins the level letter, this run's app type, the area and the name with
                // dashes: Warning, UnitTest, COMM and TEST_FAILURE give W-UT-COMM-TEST_FAILURE.
                Assert.Equal("W-UT-COMM-TEST_FAILURE", code);
                var entry = Assert.Single(entries);
                Assert.Equal(ErrorLevel.Warning, entry.Level);
                Assert.Equal(code, entry.Code);
                Assert.True(exception.IsHandled);
                Assert.Equal(HandleErrorStatus.Successful, exception.LogExceptionStatus);
            }
            finally
            {
                Services.Logger.OnNewLogEntry -= handler;
            }
        }

        [Fact]
        public void Data_sharing_writes_and_reads_by_process_id()
        {
            // The id combines this process's id with the connection info context, so a value
            // shared through one service can be read back through the two others under the same
            // id.
            var id = DataShareId.CreateFromProcessId(Process.GetCurrentProcess().Id, DataShareContext.ConnectionInfo);

            DIContainer.Instance.Resolve<IDataSharingService>().ShareProperty(id, "Port", "50051");

            Assert.Equal("50051", DIContainer.Instance.Resolve<ISharedDataAcquireService>().AcquireProperty(id, "Port"));
            Assert.Equal((true, true), DIContainer.Instance.Resolve<ISharedDataAccessService>().TryAccessProperty(id, "Port"));
        }

        [Fact]
        public void Bytes_encrypted_with_a_new_key_pair_decrypt_back()
        {
            var crypter = new AsymmetricCryptographyService();
            crypter.Initialize();
            var bytes = System.Text.Encoding.UTF8.GetBytes(new string('x', 250));

            Assert.Equal(bytes, crypter.Decrypt(crypter.Encrypt(bytes)));
        }

        [Fact]
        public void Closing_waits_out_the_time_left_for_an_open_transfer_and_returns()
        {
            var transmissions = DIContainer.Instance.Resolve<ITransmissionMonitorService>();
            transmissions.Start();

            // The closing deadline is 200 ms ahead. After the call returns, the monitor still
            // reports a transmission in progress.
            transmissions.OnApplicationClosing(this, new ApplicationClosingArgs(0, DateTime.UtcNow.AddMilliseconds(200)));

            Assert.True(transmissions.HasOnGoingTransmissions);
        }

        public class Inner { public int V { get; set; } }
        public class Base { public string A { get; set; } public Inner Nested { get; set; } }
        public class Derived : Base { public string Extra { get; set; } }

        [Fact]
        public void Serializing_as_a_base_type_omits_the_derived_members_and_keeps_nested_objects_whole()
        {
            var json = BelviLix.AutoDesign.Common.Utils.SerializationUtils.SerializeToJSON(new Derived { A = "a", Extra = "x", Nested = new Inner { V = 3 } }, typeof(Base));

            // Extra, which is declared only on Derived, is left out, while Nested is written with
            // its own members.
            Assert.Equal("{\"A\":\"a\",\"Nested\":{\"V\":3}}", json);
        }
    }
}
