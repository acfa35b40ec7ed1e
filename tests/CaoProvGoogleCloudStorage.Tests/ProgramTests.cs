/*
 * Checks parts that need no cloud server, so the class does not build on CloudTest: the
 * installer's registration of the provider's ProgID and the values a message keeps.
 */
using System;
using System.Collections;
using GoogleCloudStorage;
using ORiN2.CAO.Provider;
using Xunit;

namespace CaoProvGoogleCloudStorage.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void InstallerRegistersAndUnregistersTheProgId()
        {
            var installer = new ProviderInstaller();

            // Commit maps the ProgID to the controller type in ProviderRegistry.LocalServers;
            // Uninstall removes the entry.
            installer.Commit(new Hashtable());
            Assert.Equal(typeof(CaoManagedProvController), ProviderRegistry.LocalServers["CaoProv.Google.CloudStorage"]);

            installer.Uninstall(new Hashtable());
            Assert.False(ProviderRegistry.LocalServers.ContainsKey("CaoProv.Google.CloudStorage"));
        }

        [Fact]
        public void MessageKeepsWhatItIsGiven()
        {
            var time = new DateTime(2026, 1, 2, 3, 4, 5);
            var message = new CaoManagedProvMessage(7, "value", time, "description", "source");

            // No destination is passed, and the message reports it as an empty string.
            Assert.Equal(new object[] { 7, "value", time, "description", "source", "" },
                new object[] { message.Number, message.Value, message.DateTime, message.Description, message.Source, message.Destination });
        }
    }
}
