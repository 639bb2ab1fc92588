using System.Threading;
using Xunit;
using Xunit.Runner.InProc.SystemConsole;

// The tests share the clipboard, the registry and the folders beside the program: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALRANIA.Common.Tests
{
    static class Program
    {
        // xunit's console runner, then a short pause before the process ends: the Mono registry
        // starts a timer when it is written, and Mono 6.8 may crash at exit while its timer thread
        // is busy with the timer that xunit starts as the run ends.
        static int Main(string[] args)
        {
            // Waits for the runner so that its result becomes the exit code.
            int result = ConsoleRunner.Run(args).GetAwaiter().GetResult();
            Thread.Sleep(200);
            return result;
        }
    }
}
