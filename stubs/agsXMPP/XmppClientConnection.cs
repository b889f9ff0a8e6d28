// Part of the agsXMPP stand-in (see Jid.cs): the client connection, over plain TCP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace agsXMPP
{
    public class ClientSocket
    {
        internal TcpClient Tcp;

        public bool Connected
        {
            get { return Tcp != null && Tcp.Connected; }
        }
    }

    public class XmppClientConnection
    {
        public string Server;
        public string Username;
        public string Password;
        public string ConnectServer;
        public string Resource = "ADA";
        public int Port = 5222;
        public Jid MyJID;
        public ClientSocket ClientSocket = new ClientSocket();

        public event ObjectHandler OnLogin;
        public event XmppElementHandler OnAuthError;
        public event ObjectHandler OnClose;

        Stream stream;
        Dictionary<string, KeyValuePair<IqCB, object>> callbacks = new Dictionary<string, KeyValuePair<IqCB, object>>();

        /// <summary>
        /// Open returns at once; connecting, login and the stanza loop all run on one background
        /// thread, so OnLogin, OnAuthError, OnClose and the IQ callbacks fire on that thread.
        /// </summary>
        public void Open()
        {
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Close()
        {
            try
            {
                Write("</stream:stream>");
            }
            catch (Exception)
            {
            }
            if (ClientSocket.Tcp != null)
                ClientSocket.Tcp.Close();
            ClientSocket.Tcp = null;
        }

        public void Send(Element e)
        {
            Write(e.ToString());
        }

        public void Send(IQ iq, IqCB cb, object data)
        {
            // The IQ must already carry an id from GenerateId, because a null key throws; the
            // callback is stored before the IQ is sent, so a reply that comes back at once still
            // finds it.
            lock (callbacks)
                callbacks[iq.Id] = new KeyValuePair<IqCB, object>(cb, data);
            Send(iq);
        }

        void Write(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            lock (this)
                stream.Write(bytes, 0, bytes.Length);
        }

        XmlReader StartStream()
        {
            Write("<?xml version='1.0'?><stream:stream to='" + Server + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>");
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CloseInput = false;
            XmlReader reader = XmlReader.Create(stream, settings);
            reader.MoveToContent();
            Element.Read(reader);
            return reader;
        }

        IQ Request(XmlReader reader, Element payload)
        {
            IQ iq = new IQ(IqType.set, null, null);
            iq.GenerateId();
            iq.AddChild(payload);
            Send(iq);
            return Element.Read(reader) as IQ;
        }

        void Run()
        {
            TcpClient tcp = new TcpClient();
            ClientSocket.Tcp = tcp;
            try
            {
                tcp.Connect(ConnectServer ?? Server, Port);
                stream = tcp.GetStream();
                XmlReader reader = StartStream();
                Write("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>"
                    + Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + Username + "\0" + Password)) + "</auth>");
                Element answer = Element.Read(reader);
                if (answer == null || answer.TagName != "success")
                {
                    if (OnAuthError != null)
                        OnAuthError(this, answer);
                    return;
                }
                // After SASL success the stream is opened anew, and StartStream reads and drops
                // the new features before the resource is bound.
                reader = StartStream();
                Element bind = new Element("bind", "urn:ietf:params:xml:ns:xmpp-bind");
                Element resource = new Element("resource", null);
                resource.Value = Resource;
                bind.AddChild(resource);
                MyJID = new Jid(Request(reader, bind).SelectSingleElement("bind").SelectSingleElement("jid").Value);
                Request(reader, new Element("session", "urn:ietf:params:xml:ns:xmpp-session"));
                if (OnLogin != null)
                    OnLogin(this);

                Element stanza;
                while ((stanza = Element.Read(reader)) != null)
                {
                    IQ iq = stanza as IQ;
                    KeyValuePair<IqCB, object> callback;
                    if (iq == null || iq.Id == null)
                        continue;
                    lock (callbacks)
                    {
                        if (!callbacks.TryGetValue(iq.Id, out callback))
                            continue;
                        callbacks.Remove(iq.Id);
                    }
                    callback.Key(this, iq, callback.Value);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("XmppClientConnection: " + ex.Message);
            }
            finally
            {
                tcp.Close();
                ClientSocket.Tcp = null;
                // OnClose is raised on every way out of Run, including after an authentication
                // error or an exception.
                if (OnClose != null)
                    OnClose(this);
            }
        }
    }
}
