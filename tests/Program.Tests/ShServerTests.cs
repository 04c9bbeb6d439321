/*
 * Starts the built server executable under mono and polls its data service until it answers,
 * checking that the support address comes back while the process is still running. The endpoint
 * address is read from the executable's own configuration, so the test calls the same address the
 * server reads at start. Each attempt uses a fresh client that is aborted afterwards, and the
 * process is killed and waited for whether the checks pass or fail.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The server program (ShSERVER) started as the README starts it: its window comes up
    /// under Xvfb and hosts the SelreDor data service at the address of its App.config.
    /// </summary>
    public class ShServerTests
    {
        [Fact]
        public void Start_HostsTheDataServiceThatAnswersWithoutADatabase()
        {
            // Five folders up from the test output, then into the server project's debug build; if
            // that layout changes, both reading the configuration and starting the process fail.
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../ShSERVER/bin/Debug/net48/ShSERVER.exe"));
            ServiceModelSectionGroup model = ServiceModelSectionGroup.GetSectionGroup(ConfigurationManager.OpenExeConfiguration(exe));
            // Takes the first client endpoint of the server's configuration as the address the
            // server hosts at.
            EndpointAddress address = new EndpointAddress(model.Client.Endpoints[0].Address);

            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exe) };
            using (Process server = Process.Start(start))
            {
                try
                {
                    string email = null;
                    // The server needs time to open its host, so connection failures are retried
                    // once a second until 90 seconds after this point.
                    DateTime deadline = DateTime.Now.AddSeconds(90);
                    while (email == null)
                    {
                        Assert.False(server.HasExited, "the server ended during its start");
                        JalvaVel.LordaliaWCF.SelreDorClient client = new JalvaVel.LordaliaWCF.SelreDorClient(new BasicHttpBinding(), address);
                        try
                        {
                            email = client.GetSupportEmail();
                        }
                        catch (CommunicationException)
                        {
                            // Past the deadline the last connection error is rethrown and fails
                            // the test.
                            if (DateTime.Now > deadline) throw;
                            System.Threading.Thread.Sleep(1000);
                        }
                        finally
                        {
                            // Abort rather than Close, because Close throws on a faulted channel
                            // and Abort releases it in either state.
                            client.Abort();
                        }
                    }
                    Assert.Equal("support@helpdesk.example", email);
                    Assert.False(server.HasExited);
                }
                finally
                {
                    // Killed before waiting, so the test does not hang on a server that is still
                    // running.
                    if (!server.HasExited) server.Kill();
                    server.WaitForExit();
                }
            }
        }
    }
}
