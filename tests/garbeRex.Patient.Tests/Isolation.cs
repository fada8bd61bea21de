using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace garbeRex.Patient.Tests
{
    /// <summary>
    /// Runs a test again in a load context of its own, so that the program's statics (the SQLite
    /// connection, Application.Current, the registered services, the server's state) start fresh, on a
    /// device dir of the test's own. A test begins with <c>if (Isolation.Run(this)) return;</c>.
    /// </summary>
    public static class Isolation
    {
        public static bool Run(object test, [CallerMemberName] string method = null)
        {
            if (AssemblyLoadContext.GetLoadContext(typeof(Isolation).Assembly).Name == nameof(ProgramContext))
                return false;

            Environment.SetEnvironmentVariable("GARBEREX_DEVICE_DIR", Directory.CreateTempSubdirectory("garbeRex-device").FullName);
            var assembly = new ProgramContext().LoadFromAssemblyPath(typeof(Isolation).Assembly.Location);
            var type = assembly.GetType(test.GetType().FullName);
            try
            {
                Task.Run(() => type.GetMethod(method).Invoke(Activator.CreateInstance(type), null) is Task task ? task : Task.CompletedTask)
                    .GetAwaiter().GetResult();
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        sealed class ProgramContext : AssemblyLoadContext
        {
            public ProgramContext() : base(nameof(ProgramContext)) { }

            protected override Assembly Load(AssemblyName name)
            {
                if (name.Name.StartsWith("xunit"))
                    return null;
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
