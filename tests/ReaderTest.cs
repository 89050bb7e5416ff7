/*
 * Base for the reader tests: each instance builds the app through its bootstrapper and captures
 * console output and error in string writers for the test to check. The constructor redirects the
 * console before configuring the bootstrapper, publishes it on Program, then resolves the view,
 * bridge and view model from it. Dispose stops the bridge, disposes the view and restores the
 * console. WaitFor polls a condition until it holds or the time runs out.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Reader;
using Reader.Browser;
using Reader.ViewModels;
using Xunit;

namespace Weldelix.Tests
{
    /// <summary>
    /// The Reader as its bootstrapper joins it, with what it prints kept for the test.
    /// </summary>
    public abstract class ReaderTest : IDisposable
    {
        /// <summary>
        /// Computed once per type by FindRoot, climbing upward from the test's base directory to
        /// the first folder that holds "stubs".
        /// </summary>
        protected static readonly string Store = Path.Combine(FindRoot(AppDomain.CurrentDomain.BaseDirectory), "stubs", "store", "www");
        private readonly StringWriter _output = new StringWriter();
        private readonly StringWriter _log = new StringWriter();
        /// <summary>
        /// The real writers are kept so Dispose can put them back.
        /// </summary>
        private readonly TextWriter _out = Console.Out;
        private readonly TextWriter _error = Console.Error;

        protected readonly ReaderBootstrapper Bootstrapper = new ReaderBootstrapper();
        protected readonly Bridge Bridge;
        protected readonly ReaderView View;
        protected readonly ReaderViewModel ViewModel;

        protected ReaderTest()
        {
            // The console is redirected before Configure so anything printed during setup is
            // captured too, and the synchronized wrappers serialize writes from any thread.
            Console.SetOut(TextWriter.Synchronized(_output));
            Console.SetError(TextWriter.Synchronized(_log));
            Bootstrapper.Configure();
            // Code that reads Program.Bootstrapper gets this test's container.
            Program.Bootstrapper = Bootstrapper;
            View = Bootstrapper.Resolve<ReaderView>();
            View.Browser.Input = null;
            Bridge = Bootstrapper.Resolve<Bridge>();
            ViewModel = Bootstrapper.Resolve<ReaderViewModel>();
        }

        /// <summary>What the browser printed.</summary>
        protected string Output { get { return _output.ToString(); } }

        /// <summary>What the sound device heard.</summary>
        protected string Log { get { return _log.ToString(); } }

        public virtual void Dispose()
        {
            // The console is restored last so output printed while shutting down still reaches the
            // captured writers.
            Bridge.Stop();
            View.Dispose();
            Console.SetOut(_out);
            Console.SetError(_error);
        }

        /// <summary>
        /// Polls every 50 ms for up to 15000 ms by default. An IOException counts as not yet done,
        /// since the condition may read a file another process is still writing. After the timeout
        /// the condition runs once more inside Assert.True, so false fails the test and any
        /// exception propagates.
        /// </summary>
        protected static void WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < milliseconds)
            {
                try
                {
                    if (condition()) return;
                }
                catch (IOException)
                {
                }
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        private static string FindRoot(string folder)
        {
            // The trailing separator is trimmed so GetDirectoryName gives the parent: "/a/b/"
            // becomes "/a/b" and then "/a".
            return Directory.Exists(Path.Combine(folder, "stubs")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar)));
        }
    }
}
