/*
 * Finds the "ada." service component on the XMPP server, asks it for settings, and marks the
 * remote service available when it replies; it also saves a received vCard avatar and announces
 * its hash. A disco-items reply lands in OnDiscoServerResult, which stores a matching JID in
 * Statics.ADAServer and calls ADAServiceDiscovered; that method's settings request is answered in
 * SettingsRetrieved. If no item matches, discovery moves to a fixed fallback host, and if that
 * also fails, ThreadProc waits and retries against the configured server. All state is shared
 * through Statics.
 */
using System;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.protocol.iq.disco;
using agsXMPP.protocol.iq.vcard;
using agsXMPP.Xml.Dom;
using ADAShared;
using ADAShared.Objects;
using System.Drawing;
using ADA.Library;
using System.Threading;
using System.IO;

namespace ADA.Connections
{
    public class ConnectionInitialize
    {
        public void OnDiscoServerResult(object sender, IQ iq, object data)
        {
            switch (iq.Type)
            {
                case IqType.result:
                    Element element = iq.Query;
                    // The exact-type comparison matches only a DiscoItems query, not a subclass of
                    // it.
                    if (element != null && element.GetType() == typeof(DiscoItems))
                    {
                        DiscoItems items = element as DiscoItems;
                        DiscoItem[] discoItems = items.GetDiscoItems();
                        DiscoManager disco = new DiscoManager(Statics.Remote.XMPP);
                        foreach (DiscoItem item in discoItems)
                        {
                            // Example: a reply from server "x.org" matches only the item
                            // "ada.x.org". The first match ends the method, so the retry logic
                            // below is skipped.
                            if (item.Jid != null && item.Jid.ToString() == "ada." + iq.From.Server)
                            {
                                Statics.ADAServer = item.Jid;
                                ADAServiceDiscovered();
                                return;
                            }
                        }
                        // Reached only when no item matched. Nothing more is done if the reply
                        // came from the server already held in ADAServer.
                        if (iq.From.Server != Statics.ADAServer.Server)
                        {
                            // When the fallback host has no match either, a delayed retry on the
                            // configured server is queued rather than querying the fallback host
                            // again.
                            if (iq.From.Server == "ada.pbxvendor.example")
                            {
                                ThreadPool.QueueUserWorkItem(ThreadProc, disco);
                            }
                            else
                            {
                                // The fallback host's reply comes back into this same method.
                                disco.DisoverItems(new Jid("ada.pbxvendor.example"), OnDiscoServerResult, null);
                            }
                        }
                    }
                    break;

                case IqType.error:
                    Statics.DebugOut("OnDiscoServerResult: ", iq);
                    break;
            }
        }
        public void ThreadProc(Object stateInfo)
        {
            DiscoManager disco = (DiscoManager)stateInfo;
            // Polls once a second for up to 45 seconds and stops early if the socket disconnects,
            // so no query goes out on a dropped connection.
            for (int i = 0; i < 45; ++i)
            {
                Thread.Sleep(1000);
                if (!Statics.Remote.XMPP.ClientSocket.Connected)
                    return;
            }
            // The reply restarts the cycle in OnDiscoServerResult.
            disco.DisoverItems(new Jid(Statics.Remote.XMPP.Server), OnDiscoServerResult, null);
        }

        public void OnDiscoInfoResult(object sender, IQ iq, object data)
        {
            switch (iq.Type)
            {
                case IqType.result:
                    break;
            }
        }
        public void ADAServiceDiscovered()
        {

            // The ClientName setting is pushed to the remote side before the settings request is
            // sent.
            Variable variable = Statics.RemoteSettings.VariablesGet("ClientName");
            Statics.Remote.Update(variable);

            IQ iq = new IQ(IqType.get, Statics.Remote.XMPP.MyJID, Statics.ADAServer);
            iq.GenerateId();

            SettingsManager manager = new SettingsManager();
            // Clearing the children sends an empty settings element as the request.
            manager.ChildNodes.Clear();
            iq.AddChild(manager);
            Statics.Remote.SendIq(iq,SettingsRetrieved, null);
        }
        public void SettingsRetrieved(object sender, IQ iq, object data)
        {
            switch (iq.Type)
            {
                case IqType.result:
                    // Only a result sets the flag; an error is logged and the flag is left as it
                    // was.
                    Statics.Remote.ADAServiceAvailable = true;
                    break;
                case IqType.error:
                    Statics.DebugOut("SettingsRetrieved", iq);
                    break;
            }
        }
        public static void VcardRetreived(object sender, IQ iq, object data)
        {
            switch (iq.Type)
            {
                case IqType.result:
                    Vcard v = iq.Vcard;
                    if(v != null)
                    {
                       Photo p = v.Photo;
                       Bitmap image=null;
                       // With no photo, the stored avatar for the bare address is loaded and the
                       // built-in icon is used as the image.
                       if(p == null)
                       {
                           ADAShared.Statics.Data.LoadAvatar(Statics.Remote.Address.Bare);

                           image = ADA.Library.Common.GetResourceImage("ADAIcon");
                       }
                       else 
                           image = (Bitmap)v.Photo.Image;

                       string f = DataSet.GetConfigurationFolder(System.Environment.SpecialFolder.ApplicationData);
                       string file = Path.Combine(f, "Avatars", Statics.Remote.Address.Bare + ".avatar");
                       image.Save(file);

                       // The hash is taken before Dispose, because the bitmap cannot be used
                       // afterwards.
                       string hash = ADAShared.Common.HashFromImage(image);
                       image.Dispose();

                       // The same hash is stored under "<bare address>/Avatar" and sent with
                       // presence.
                       VariablePro vp = new VariablePro();
                       vp.SaveName = Statics.Remote.Address.Bare + "/Avatar";
                       vp.Value = hash;
                       vp.SaveChanges();

                       Statics.Remote.SendMyPresence(hash);
                    }
                    break;


            }
        }
    }
}
