/*
 * Runs Alchemy.Logging through reflection inside a collectible AssemblyLoadContext, so that each
 * test gets a logger that has not yet been initialized. OwnLogger loads the logging assemblies
 * into its context, builds the logger's enum arguments from that same copy and calls the logger's
 * static Initialize and Log methods. Close shuts log4net down so the log file is complete before
 * it is read, and every test unloads the context in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

namespace BriraTix.Tests.Libs
{
    /// <summary>
    /// Alchemy.Logging.Logger is set up once per process and takes over log4net's root. Each test
    /// loads it, with log4net, into a load context of its own, so that it starts uninitialized
    /// whatever else in this test run has set up logging.
    /// </summary>
    public class LoggingTests
    {
        private sealed class OwnLogger : AssemblyLoadContext
        {
            /// <summary>
            /// Only these assemblies are loaded privately. For any other name Load returns null,
            /// and the default context supplies it.
            /// </summary>
            private static readonly string[] Own = { "Alchemy.Logging", "log4net", "Mindscape.Raygun4Net" };
            private readonly Type _logger;

            public OwnLogger() : base(isCollectible: true)
            {
                // Loading through this context runs the Load override, so Alchemy.Logging and
                // whatever it references from the Own list come from the base directory into this
                // context.
                _logger = LoadFromAssemblyName(new AssemblyName("Alchemy.Logging")).GetType("Alchemy.Logging.Logger");
            }

            protected override Assembly Load(AssemblyName name) =>
                Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;

            /// <summary>
            /// Enum values must come from the privately loaded assembly. The same enum type from
            /// the default context would not match the parameter types of the reflected method.
            /// </summary>
            private object Enum(string type, string value) => System.Enum.Parse(_logger.Assembly.GetType("Alchemy.Logging." + type), value);

            private object Call(string method, Type[] types, params object[] args)
            {
                // Reflection wraps whatever the logger throws. Rethrowing the inner exception lets
                // Assert.Throws<Exception> see the exact type the logger threw.
                try { return _logger.GetMethod(method, types).Invoke(null, args); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }

            /// <summary>
            /// The overload used takes a file, a filter level and two strings, passed here as null
            /// and "8.4.0".
            /// </summary>
            public void Initialize(string file, string filterLevel) =>
                Call("Initialize", new[] { typeof(string), Enum("LoggingFilterLevel", filterLevel).GetType(), typeof(string), typeof(string) },
                    file, Enum("LoggingFilterLevel", filterLevel), null, "8.4.0");

            public void Log(string message, string level) =>
                Call("Log", new[] { typeof(string), typeof(Type), Enum("LoggingLevel", level).GetType() }, message, typeof(LoggingTests), Enum("LoggingLevel", level));

            public void Log(Exception exception) =>
                Call("Log", new[] { typeof(Exception), typeof(Type), Enum("LoggingLevel", "Error").GetType() }, exception, typeof(LoggingTests), Enum("LoggingLevel", "Error"));

            /// <summary>
            /// log4net's LogManager.Shutdown flushes and closes the appenders. Without it the file
            /// may be incomplete or still open when the test reads it.
            /// </summary>
            public void Close() => LoadFromAssemblyName(new AssemblyName("log4net")).GetType("log4net.LogManager").GetMethod("Shutdown", Type.EmptyTypes).Invoke(null, null);
        }

        [Fact]
        public void Messages_at_or_above_the_filter_level_are_written_to_the_dated_log_file()
        {
            using var temp = new TempFolder();
            var logger = new OwnLogger();
            try
            {
                // With the filter at Warn, the Info and Debug messages below must not appear in
                // the file.
                logger.Initialize(temp.Combine("LogEvents.log"), "Warn");
                logger.Log("checking for updates", "Info");
                logger.Log("debug detail", "Debug");
                logger.Log("disk nearly full", "Warn");
                logger.Log("download failed", "ERROR");
                logger.Log(new InvalidOperationException("install aborted"));
                logger.Close();

                // The logger adds a suffix to the configured name, so the test searches for
                // LogEvents_*.log and expects exactly one file.
                var file = Directory.GetFiles(temp.Path, "LogEvents_*.log").Single();
                var lines = File.ReadAllText(file);
                // The two spaces after WARN come from the layout padding the level to five
                // characters, so the text matches ERROR in width.
                Assert.Contains("WARN  BriraTix.Tests.Libs.LoggingTests disk nearly full", lines);
                Assert.Contains("ERROR BriraTix.Tests.Libs.LoggingTests download failed", lines);
                Assert.Contains("System.InvalidOperationException: install aborted", lines);
                Assert.DoesNotContain("checking for updates", lines);
                Assert.DoesNotContain("debug detail", lines);
            }
            finally
            {
                logger.Unload();
            }
        }

        [Fact]
        public void Logging_needs_one_initialization_and_only_one()
        {
            using var temp = new TempFolder();
            var logger = new OwnLogger();
            try
            {
                // Assert.Throws requires exactly System.Exception, both before any Initialize and
                // on a second Initialize.
                Assert.Throws<Exception>(() => logger.Log("too early", "Info"));
                logger.Initialize(temp.Combine("LogEvents.log"), "All");
                Assert.Throws<Exception>(() => logger.Initialize(temp.Combine("Other.log"), "All"));
                logger.Close();
            }
            finally
            {
                logger.Unload();
            }
        }
    }
}
