// Stand-in for the FDT frame application: the program's start. It does what a frame does with
// this DTM and no more: registers it, creates its business object, hands it a container and a
// communication channel to the transmitter stand-in, and makes the frame's calls from typed
// commands, printing what comes back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM5700FF;
using SOLRELIO.Util;

namespace Frame
{
    /// <summary>
    /// Drives the DTM from the console. The options store identity values, and NewTransmitter
    /// writes them into each transmitter it builds, so a replaced transmitter keeps them. Commands
    /// come from the arguments, or line by line from standard input when there are none, and Run
    /// dispatches each one until "quit" or the end of input. Start has to come before every command
    /// that uses the DTM, because Start creates it and ties it to the shared transmitter. The exit
    /// code is 0 only when each command that ran reported success, and a started DTM is disposed at
    /// the end.
    /// </summary>
    static class Program
    {
        const string Usage =
@"Frame [--vendor N] [--type N] [--rev N] [command ...]
Commands (as arguments, or one per line on standard input):
  register | unregister        register the DTM's COM categories / remove them
  start                        create the DTM and hand it the container and channel
  connect                      go online and validate the device
  read NAME[,NAME...]          read parameters through the DTM
  write NAME=VALUE[,...]       write parameters through the DTM
  expire                       drop the DTM's cached values, so reads go to the device
  download                     write the DTM's data set (its cached values) to the device
  print                        ask the DTM for its documentation and print it
  replace                      connect a new transmitter with its default values
  open about | parameterize    open the DTM's user interface control in a window on that view,
                               then release and close it
  quit";

        static readonly FrameContainer Container = new FrameContainer();
        static readonly string Package = AppDomain.CurrentDomain.BaseDirectory;
        static Device5700FFDTM _Dtm;
        static Transmitter.FFTransmitter _Transmitter;
        static readonly Dictionary<string, string> _Identity = new Dictionary<string, string>();

        [STAThread]
        static int Main(string[] args)
        {
            var commands = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--vendor": _Identity["MANUFAC_ID"] = args[++i]; break;
                    case "--type": _Identity["TRANSMIITER_DEVICE_TYPE"] = args[++i]; break;
                    case "--rev": _Identity["TRANSMITTER_SW_REV"] = args[++i]; break;
                    case "--help": Console.WriteLine(Usage); return 0;
                    default: commands.Add(args[i]); break;
                }
            }
            _Transmitter = NewTransmitter();
            IEnumerable<string> lines = commands.Count > 0 ? commands : ReadLines();
            bool ok = true;
            foreach (string line in lines)
            {
                string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                if (parts[0] == "quit")
                {
                    break;
                }
                Console.WriteLine("> " + line.Trim());
                ok &= Run(parts[0], parts.Length > 1 ? parts[1] : string.Empty);
            }
            if (_Dtm != null)
            {
                _Dtm.Dispose();
            }
            return ok ? 0 : 1;
        }

        static IEnumerable<string> ReadLines()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                yield return line;
            }
        }

        static Transmitter.FFTransmitter NewTransmitter()
        {
            ILogger log = new Logger(Path.Combine(Path.GetTempPath(), "frame"), Path.Combine(Package, "logConfig.xml"), LogType.FileOnly, LogType.EventLogOnly);
            var transmitter = new Transmitter.FFTransmitter(Path.Combine(Package, "FFConfiguration.xml"), log);
            foreach (var entry in _Identity)
            {
                transmitter.SetValue(entry.Key, entry.Value);
            }
            return transmitter;
        }

        static bool Run(string command, string argument)
        {
            switch (command)
            {
                case "register": return Register();
                case "unregister": return Unregister();
                case "start": return Start();
                case "connect": return Connect();
                case "read": return Read(argument);
                case "write": return Write(argument);
                case "expire":
                    Console.WriteLine("cache expired: {0}", _Dtm.ExpireCache());
                    return true;
                case "download": return Download();
                case "print":
                    Console.Write(_Dtm.GetDocumentation(string.Empty));
                    return true;
                case "replace": return Replace();
                case "open": return Open(argument);
                default:
                    Console.WriteLine("unknown command; --help lists them");
                    return false;
            }
        }

        static string ClassKey
        {
            get { return @"CLSID\{" + typeof(Device5700FFDTM).GUID.ToString().ToUpper() + "}"; }
        }

        /// <summary>As regasm does: creates the class key, then calls the DTM's register function.</summary>
        static bool Register()
        {
            Registry.ClassesRoot.CreateSubKey(ClassKey + @"\Implemented Categories").Close();
            Device5700FFDTM.ComRegister(@"HKEY_CLASSES_ROOT\" + ClassKey);
            using (RegistryKey categories = Registry.ClassesRoot.OpenSubKey(ClassKey + @"\Implemented Categories"))
            {
                foreach (string name in categories.GetSubKeyNames())
                {
                    using (RegistryKey category = categories.OpenSubKey(name))
                    {
                        Console.WriteLine("category {0} = {1}", name, category.GetValue(""));
                    }
                }
            }
            return true;
        }

        static bool Unregister()
        {
            Device5700FFDTM.ComUnregister(@"HKEY_CLASSES_ROOT\" + ClassKey);
            bool gone = Registry.ClassesRoot.OpenSubKey(ClassKey) == null;
            Console.WriteLine(gone ? "unregistered" : "still registered");
            return gone;
        }

        static bool Start()
        {
            _Dtm = new Device5700FFDTM();
            bool started = _Dtm.SetEnvironment("FT-101", Container);
            if (started)
            {
                _Dtm.SetCommunication(_Transmitter);
            }
            Console.WriteLine(started ? "started" : "start failed");
            return started;
        }

        static bool Connect()
        {
            bool connected = _Dtm.Connect();
            var validation = _Dtm.ValidateDevice();
            Console.WriteLine("connected={0} validity={1} {2}", connected,
                validation == null ? "none" : validation.Validity.ToString(), validation == null ? "" : validation.ResourceId);
            return validation != null;
        }

        static bool Read(string names)
        {
            var items = new ItemCollection();
            items.AddItems(names.Split(','));
            string result, diagnostics;
            int status = _Dtm.Read(Serializer<OperationContext>.Serialize(new OperationContext()), Serializer<ItemCollection>.Serialize(items), out result, out diagnostics);
            var values = Serializer<ItemValueResultCollection>.Deserialize(result) as ItemValueResultCollection;
            Console.WriteLine("status {0}", (StatusCode)status);
            foreach (ItemValueResult value in values ?? new ItemValueResultCollection())
            {
                Console.WriteLine("{0} = {1} ({2})", value.Name, value.Value, value.StatusCode);
            }
            return StatusCode.IsGood((StatusCode)status);
        }

        static bool Write(string assignments)
        {
            var items = new ItemValueCollection();
            foreach (string assignment in assignments.Split(','))
            {
                string[] pair = assignment.Split(new[] { '=' }, 2);
                items.Add(new ItemValue(pair[0].Trim(), pair[1].Trim()));
            }
            string results, diagnostics;
            int status = _Dtm.Write(Serializer<OperationContext>.Serialize(new OperationContext()), Serializer<ItemValueCollection>.Serialize(items), out results, out diagnostics);
            Console.WriteLine("status {0}", (StatusCode)status);
            foreach (ItemResult result in Serializer<ItemResultCollection>.Deserialize(results) as ItemResultCollection ?? new ItemResultCollection())
            {
                Console.WriteLine("{0}: {1}", result.Name, result.StatusCode);
            }
            return StatusCode.IsGood((StatusCode)status);
        }

        static bool Download()
        {
            bool accepted = _Dtm.DownloadRequest(Guid.NewGuid().ToString());
            Console.WriteLine(accepted ? "download requested" : "download refused");
            return accepted;
        }

        static bool Replace()
        {
            _Transmitter = NewTransmitter();
            _Dtm.SetCommunication(_Transmitter);
            Console.WriteLine("new transmitter connected");
            return true;
        }

        /// <summary>
        /// As a frame opens a DTM's user interface: creates the control in a window, calls Init with
        /// the function call of the application, runs the window until the control has shown its
        /// view (Init defers that through the message loop), then releases and closes it. An
        /// exception of the deferred view creation is printed as the view's outcome.
        /// </summary>
        static bool Open(string view)
        {
            string application = view == "about" ? "fdtAbout" : view == "parameterize" ? "fdtOnlineParameterize" : null;
            if (application == null)
            {
                Console.WriteLine("open about | open parameterize");
                return false;
            }
            string invokeId = Guid.NewGuid().ToString();
            string functionCall = string.Format("<FDT><FunctionCall applicationId=\"{0}\" /></FDT>", application);
            bool initialized = false, released = false;
            using (var window = new Form { Text = "DTM5700FF", Width = 760, Height = 620 })
            {
                ThreadExceptionEventHandler viewFailed = (s, e) => Console.WriteLine("view: {0}: {1}", e.Exception.GetType().FullName, e.Exception.Message);
                Application.ThreadException += viewFailed;
                var control = new DTM5700FFActiveXControl { Dock = DockStyle.Fill };
                window.Controls.Add(control);
                window.Shown += (s, e) =>
                {
                    initialized = control.Init(invokeId, functionCall, _Dtm);
                    Console.WriteLine("init: {0}", initialized);
                    // The control shows its view from the message loop; the frame gives it a moment.
                    var wait = new System.Windows.Forms.Timer { Interval = 1000 };
                    wait.Tick += (t, a) =>
                    {
                        wait.Stop();
                        Console.WriteLine("view shown: {0}", control.Controls[0].Controls.Count > 0);
                        released = control.PrepareToRelease();
                        Console.WriteLine("release: {0}", released);
                        window.Close();
                    };
                    wait.Start();
                };
                Application.Run(window);
                Application.ThreadException -= viewFailed;
            }
            return initialized && released;
        }
    }
}
