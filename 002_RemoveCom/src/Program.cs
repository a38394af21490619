/*
 * Unregisters a fixed assembly from COM with the .NET 2.0 regasm tool, returns that tool's exit
 * code as its own, and deletes the matching type library only if unregistering succeeded.
 */
using System.Diagnostics;
using System.IO;

namespace RemoveCom
{
    class Program
    {
        static void Main(string[] args)
        {
            Process manager;
            manager = new Process();
            manager.StartInfo.FileName = "C:\\Windows\\Microsoft.Net\\Framework\\v2.0.50727\\regasm.exe";
            manager.StartInfo.Arguments = "/unregister \"C:\\STPT 3.0\\TELLANOR_Redist.dll\"";

            manager.Start();
            // ExitCode can only be read once the process has exited, so this wait must come first.
            manager.WaitForExit();
            System.Environment.ExitCode = manager.ExitCode;
            if (manager.ExitCode == 0 && File.Exists("C:\\STPT 3.0\\TELLANOR_Redist.tlb"))
            {
                File.Delete("C:\\STPT 3.0\\TELLANOR_Redist.tlb");
            }
        }
    }
}
