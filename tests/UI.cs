/*
 * Runs the client program once for all tests and lets them drive it from outside its thread. The
 * first use of ui starts the program on its own STA thread. Every later step is sent there through
 * Invoke on the login form, so tests never touch controls from their own thread. WaitFor polls a
 * condition on that thread until it holds or time runs out, and the sign-on, sign-off and modal
 * helpers are built on it. Parallel tests are turned off for the assembly because all tests share
 * this one program and its static state.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ADA;
using ADA.Connections;
using ADAShared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ADA.Tests
{
    /// <summary>
    /// Starts the program once on its own UI thread, as Program.Main does, with alice's saved
    /// address and remembered password, and runs test steps on that thread.
    /// </summary>
    public static class UI
    {
        /// <summary>
        /// The login form, used only as the target for Invoke and BeginInvoke; it stays null until
        /// Start has run.
        /// </summary>
        static Control started;

        static Control ui
        {
            get
            {
                // Locking means two callers arriving at once cannot both find started null and
                // launch two programs.
                lock (typeof(UI))
                {
                    if (started == null)
                        Start();
                }
                return started;
            }
        }

        static void Start()
        {
            // Start blocks on this event until started is assigned, so ui never returns null.
            // Invoke calls made before Application.Run begins simply wait for the message loop.
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(delegate ()
            {
                // The settings are written and saved before Program.Start runs, so the program
                // starts with them already on disk.
                ADAShared.Statics.DataGlobal = new DataSet("Settings.xml");
                ADAShared.Statics.DataGlobal.SetSetting("ADA", "Address", "alice@localhost");
                ADAShared.Statics.DataGlobal.SetSetting("ADA", "Password", new Cryptography().Encrypt("secret"));
                ADAShared.Statics.DataGlobal.SetSetting("ADA", "PasswordRemember", "yes");
                ADAShared.Statics.DataGlobal.Save();
                Program.Start();
                Statics.UserInteracted = true;
                started = Statics.Login;
                ready.Set();
                Statics.Login.LoginPanel.InitSignOn();
                Application.Run();
            });
            // Windows Forms needs a single-threaded apartment. A background thread does not keep
            // the test process alive once the tests finish.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
        }

        public static LoginPanel Login
        {
            get { return Statics.Login.LoginPanel; }
        }

        public static T Get<T>(Func<T> f)
        {
            // Invoke blocks until the delegate has run on the UI thread and hands back its result,
            // which is cast to T.
            return (T)ui.Invoke(f);
        }

        public static void Do(Action a)
        {
            ui.Invoke(a);
        }

        /// <summary>
        /// Each check runs on the UI thread, with a 100 ms sleep between checks. With the default
        /// 10 seconds that is about a hundred checks, after which the method returns false.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 10)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                if (Get(condition))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>
        /// Starts a step that opens a modal window, and returns that window once it is open.
        /// </summary>
        public static Form Modal(Action a, Func<Form, bool> match)
        {
            // Forms already open are recorded first, so an older window that happens to match is
            // never returned.
            Form[] before = Get(() => Application.OpenForms.Cast<Form>().ToArray());
            // BeginInvoke is used because a step that shows a modal dialog would keep Invoke
            // blocked until the dialog closed.
            ui.BeginInvoke(a);
            Form form = null;
            // The lambda stores its pick in form, and the last visible new form that matches is
            // taken.
            Assert.True(WaitFor(() => (form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !before.Contains(f) && match(f))) != null));
            return form;
        }

        public static void CloseModal(Action a, Func<Form, bool> match)
        {
            Form form = Modal(a, match);
            Do(() => form.Close());
            // Waits until the closed form has left Application.OpenForms.
            Assert.True(WaitFor(() => !Application.OpenForms.Cast<Form>().Contains(form)));
        }

        /// <summary>
        /// String items set Value, so the last string wins. Every other item must be an Element, or
        /// the cast throws.
        /// </summary>
        public static agsXMPP.Xml.Dom.Element Element(string name, string ns, params object[] content)
        {
            agsXMPP.Xml.Dom.Element e = new agsXMPP.Xml.Dom.Element(name, ns);
            foreach (object c in content)
            {
                if (c is string)
                    e.Value = (string)c;
                else
                    e.AddChild((agsXMPP.Xml.Dom.Element)c);
            }
            return e;
        }

        public static void Call(object target, string method, params object[] args)
        {
            // Only instance methods are found, public or not. A missing name makes GetMethod
            // return null, and overloaded names make it throw.
            Do(() => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args));
        }

        public static void SignOn(string address, string password = "secret")
        {
            // Signing off first means every sign-on starts from Disconnected, whatever the
            // previous test left behind.
            SignOff();
            Do(() =>
            {
                Login.Address.Text = address;
                Login.Password.Text = password;
                Login.SignOn.PerformClick();
            });
            Assert.True(WaitFor(() => Statics.Remote.State == ConnectState.Authenticated));
        }

        public static void SignOff()
        {
            // The sign-off button is clicked only when a connection exists, but the wait for
            // Disconnected runs either way.
            if (Get(() => Statics.Remote.State) != ConnectState.Disconnected)
            {
                Do(() => Login.SignOff.PerformClick());
            }
            Assert.True(WaitFor(() => Statics.Remote.State == ConnectState.Disconnected));
        }

        public static string Service()
        {
            // Reads ada-service.json from the directory in ADA_HOST_DIR, or from a fixed fallback
            // directory when that variable is unset.
            return System.IO.File.ReadAllText(System.IO.Path.Combine(Environment.GetEnvironmentVariable("ADA_HOST_DIR") ?? "/tmp/ada-host", "ada-service.json"));
        }
    }
}
