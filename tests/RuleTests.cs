/*
 * Checks client rules against the single program that UI starts. It confirms that unreadable
 * stored passwords decrypt to empty text and that made-up licence keys are refused. It also checks
 * that a disco reply naming another host leaves the ADA server as it was, and that a sign-on to a
 * closed port ends disconnected.
 */
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.protocol.iq.disco;
using ADA.Connections;
using ADA.Settings;
using ADAShared;
using Xunit;

namespace ADA.Tests
{
    public class RuleTests
    {
        [Fact]
        public void StoredPasswordThatCannotBeReadIsEmpty()
        {
            // Empty text, text that is not base64, and valid base64 of forty zero bytes must each
            // come back as empty text rather than throwing.
            Cryptography cryptography = new Cryptography();
            Assert.Equal("", cryptography.Decrypt(""));
            Assert.Equal("", cryptography.Decrypt("not base64!"));
            Assert.Equal("", cryptography.Decrypt(System.Convert.ToBase64String(new byte[40])));
        }

        [Fact]
        public void NoLicenceKeyPasses()
        {
            // An empty step makes sure the shared program has been started before
            // Statics.Licensing is used.
            UI.Do(delegate { });
            Assert.False(Statics.Licensing.ValidateLicense("C" + Infralution.Licensing.EncryptedLicense.Checksum("Alice|Acme"), "Alice", "Acme"));
            Assert.False(Statics.Licensing.ValidateLicense("", "", ""));
        }

        [Fact]
        public void ServiceIsTakenOnlyAsAdaDotTheReplyingServer()
        {
            UI.SignOn("alice@localhost");
            Assert.True(UI.WaitFor(() => Statics.Remote.ADAServiceAvailable));
            Jid before = Statics.ADAServer;
            // Builds a disco items result from a host other than the one already chosen, addressed
            // to the signed-on user's own JID.
            IQ reply = new IQ(IqType.result, new Jid("ada.pbxvendor.example"), Statics.Remote.XMPP.MyJID);
            reply.AddChild(UI.Element("query", DiscoItems.NS, new DiscoItem()));
            ((DiscoItem)reply.Query.ChildNodes[0]).SetAttribute("jid", "ada.pbxvendor.example");
            // The handler is called directly with this reply, and Assert.Same then requires
            // ADAServer to still hold the very same Jid object.
            new ConnectionInitialize().OnDiscoServerResult(null, reply, null);
            Assert.Same(before, Statics.ADAServer);
            UI.SignOff();
        }

        [Fact]
        public void UnreachableServerEndsDisconnectedWithoutRetry()
        {
            UI.SignOff();
            // Pointing the Port setting at 5999 is what makes the server unreachable here, and the
            // finally block clears it so later tests in the shared program connect normally.
            UI.Do(() => UserSettings.GetVariable("Port").EditControl.Text = "5999");
            try
            {
                UI.Do(() => { UI.Login.Address.Text = "alice@localhost"; UI.Login.Password.Text = "secret"; UI.Login.SignOn.PerformClick(); });
                // The test passes only if, within WaitFor's default ten seconds, the state is
                // Disconnected and the entry panel is showing again.
                Assert.True(UI.WaitFor(() => Statics.Remote.State == ConnectState.Disconnected && UI.Login.EntryPanel.Visible));
            }
            finally
            {
                UI.Do(() => UserSettings.GetVariable("Port").EditControl.Text = "");
            }
        }
    }
}
