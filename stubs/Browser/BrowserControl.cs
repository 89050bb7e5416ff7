// Stand-in for the embedded Chromium browser, which no package registry serves for this machine.
// It has no script engine and shows no page: objects are registered with it under a name, the
// page's calls come as lines on standard input, "name.method(arg, ...)" with JSON arguments, and
// each answer is printed as JSON. A line "open URL" asks it to open an address. A script sent to
// the page is printed. At the end of its input it closes its window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EmbeddedBrowser
{
    /// <summary>
    /// Asked before the browser opens an address; true keeps the address out of the browser.
    /// </summary>
    public interface IRequestHandler
    {
        bool OnBeforeBrowse(string url);
    }

    public class BrowserControl : Control
    {
        private static readonly Regex Call = new Regex(@"^(\w+)\.(\w+)\((.*)\);?$");
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public BrowserControl()
        {
            Input = Console.In;
        }

        public IRequestHandler RequestHandler { get; set; }

        /// <summary>Where the page's calls come from; null reads none.</summary>
        public TextReader Input { get; set; }

        public string Address { get; private set; }

        public void RegisterObject(string name, object target)
        {
            _objects[name] = target;
        }

        public void ExecuteScript(string script)
        {
            Print("page <= " + script);
        }

        public void Load(string url)
        {
            if (RequestHandler != null && RequestHandler.OnBeforeBrowse(url))
            {
                Print("open " + url + " => kept out of the browser");
                return;
            }
            Address = url;
            Print("open " + url + " => opened");
        }

        /// <summary>
        /// Runs one line of the page on the calling thread and prints its answer or its error.
        /// </summary>
        public void Run(string line)
        {
            if (line.StartsWith("open "))
            {
                Load(line.Substring(5).Trim());
                return;
            }
            try
            {
                var match = Call.Match(line);
                object target;
                if (!match.Success || !_objects.TryGetValue(match.Groups[1].Value, out target))
                    throw new MissingMemberException("No registered object answers " + line);
                var args = JArray.Parse("[" + match.Groups[3].Value + "]");
                var method = target.GetType().GetMethods().FirstOrDefault(m =>
                    string.Equals(m.Name, match.Groups[2].Value, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Count);
                if (method == null)
                    throw new MissingMethodException(match.Groups[1].Value, match.Groups[2].Value);
                var parameters = method.GetParameters().Select((p, i) => args[i].ToObject(p.ParameterType)).ToArray();
                var result = method.Invoke(target, parameters);
                Print(line + " => " + (method.ReturnType == typeof(void) ? "done" : JsonConvert.SerializeObject(result)));
            }
            catch (Exception x)
            {
                var error = x is TargetInvocationException ? x.InnerException : x;
                Print(line + " !! " + error.GetType().Name + ": " + error.Message);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The page's calls begin once the window has loaded, as a page's would.
            if (Input != null)
                BeginInvoke((Action)(() => new Thread(Listen) { IsBackground = true }.Start(Input)));
        }

        private void Listen(object input)
        {
            string line;
            while ((line = ((TextReader)input).ReadLine()) != null)
            {
                var text = line.Trim();
                if (text.Length > 0 && !text.StartsWith("#"))
                    Invoke((Action)(() => Run(text)));
            }
            BeginInvoke((Action)(() => FindForm().Close()));
        }

        private static void Print(string text)
        {
            lock (Call)
            {
                Console.Out.WriteLine(text);
                Console.Out.Flush();
            }
        }
    }
}
