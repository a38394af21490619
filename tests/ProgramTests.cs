/*
 * Integration tests that launch two built programs under mono and then check the files, the
 * registry store under HOME and the standard output they leave behind. Run finds each program's
 * exe from the repository root, the build configuration and the project name, and captures its
 * exit code and output. The script generator tests check the batch script it writes, with and
 * without a stored value. The RemoveCom tests check that the type library file goes only when the
 * DLL file exists.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Each test runs a built program with mono, as the README's start commands do, in a fresh folder
// that is also its HOME (so Mono's registry starts empty).
public class ProgramTests
{
    /// <summary>
    /// BaseDirectory ends in a separator, so four ".." steps climb from the test output folder
    /// (tests/bin/&lt;config&gt;/&lt;framework&gt;/) back to the repository root.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    /// <summary>
    /// The output folder's parent is the configuration name, e.g. Debug, so the programs run are
    /// the ones built with the same configuration.
    /// </summary>
    static readonly string Config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
    /// <summary>
    /// Path below HOME where Mono stores this CurrentUser key; its values.xml holds the key's
    /// values.
    /// </summary>
    const string Key = ".mono/registry/CurrentUser/software/belrenia inc/jalleno";
    const string Script = "End User Registration Script/userRegistration.bat";
    /// <summary>
    /// On Linux these paths aren't rooted, so Path.Combine(dir, Tlb) names one file inside dir
    /// whose name keeps the backslashes.
    /// </summary>
    const string Tlb = "C:\\STPT 3.0\\TELLANOR_Redist.tlb";
    const string Dll = "C:\\STPT 3.0\\TELLANOR_Redist.dll";
    const string Unregister = "/unregister " + Dll;

    static (int Code, string Output) Run(string project, string dir)
    {
        // Substring(4) drops the "NNN_" prefix, e.g. "002_RemoveCom" runs RemoveCom.exe; the
        // quotes keep a Root with spaces as one argument.
        var start = new ProcessStartInfo("mono", $"\"{Root}/{project}/bin/{Config}/net48/{project.Substring(4)}.exe\"")
            { WorkingDirectory = dir, RedirectStandardOutput = true };
        start.Environment["HOME"] = dir;
        start.Environment["MONO_IOMAP"] = "all";
        // Putting stubs first makes its commands win over any of the same name on the system PATH.
        start.Environment["PATH"] = $"{Root}/stubs:{Environment.GetEnvironmentVariable("PATH")}";
        using var process = Process.Start(start);
        // Output is read to the end before WaitForExit, so a full pipe can't stall the child while
        // the test waits.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output);
    }

    [Fact]
    public void ScriptGeneratorWritesTheDealerValueIntoTheScriptAndOpensItsFolder()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        string key = Directory.CreateDirectory(Path.Combine(dir, Key)).FullName;
        // Seeds STIRDRK in Mono's registry XML format before the program starts.
        File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"STIRDRK\" type=\"string\">D-1234</value></values>");

        var (code, output) = Run("001_TELLANOR0ScriptGenerator", dir);

        Assert.Equal(0, code);
        // The final empty string means the script ends with an extra blank line.
        Assert.Equal(new[] { "REGEDIT4", " ", "; @ECHO OFF", "; CLS", "; REGEDIT.EXE /S \"%~f0\"", "; EXIT", " ",
            "[HKEY_CURRENT_USER\\Software\\BelreNia Inc\\JALLENO]", "\"STIRDRK\"=\"D-1234\"", "" },
            File.ReadAllLines(Path.Combine(dir, Script)));
        Assert.Contains("userRegistration.bat", output);
    }

    [Fact]
    public void ScriptGeneratorCreatesTheKeyWithoutAValueAndKeepsAnExistingFolder()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        // A folder that already holds a file shows whether the generator reuses the folder rather
        // than replacing it.
        string other = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "End User Registration Script")).FullName, "other.txt");
        File.WriteAllText(other, "kept");

        var (code, _) = Run("001_TELLANOR0ScriptGenerator", dir);

        Assert.Equal(0, code);
        Assert.True(Directory.Exists(Path.Combine(dir, Key)));
        Assert.Contains("\"STIRDRK\"=\"\"", File.ReadAllLines(Path.Combine(dir, Script)));
        Assert.Equal("kept", File.ReadAllText(other));
    }

    [Fact]
    public void RemoveComDeletesTheTypeLibraryOnlyOnceTheDllIsUnregistered()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, Tlb), "");

        // Without the DLL the run must fail and leave the type library in place.
        var (failed, _) = Run("002_RemoveCom", dir);
        Assert.NotEqual(0, failed);
        Assert.True(File.Exists(Path.Combine(dir, Tlb)));

        // The second run uses the same folder, so the type library left by the failed run is still
        // there.
        File.WriteAllText(Path.Combine(dir, Dll), "");
        var (code, output) = Run("002_RemoveCom", dir);

        Assert.Equal(0, code);
        Assert.False(File.Exists(Path.Combine(dir, Tlb)));
        Assert.Contains(Unregister, output);
    }

    [Fact]
    public void RemoveComUnregistersWhenThereIsNoTypeLibrary()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, Dll), "");

        var (code, output) = Run("002_RemoveCom", dir);

        Assert.Equal(0, code);
        Assert.Contains(Unregister, output);
    }
}
