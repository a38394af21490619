using System;
using System.Diagnostics;
using System.IO;
using Microsoft;
using Microsoft.Win32;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TELLANOR._0_Script_Generator
{
    static class ScriptGenerator
    {
        /// The main entry point for the application.
        [STAThread]
        public static void Main()
        {
            // Get Dealer Registration Data
            RegistryKey rk = Registry.CurrentUser;
            rk = rk.CreateSubKey("Software\\\\BelreNia Inc\\\\JALLENO");
            // The same value name and key path are written into the script, so both must stay in
            // step.
            string STIRDRK = Conversions.ToString(rk.GetValue("STIRDRK"));
            rk.Close();
            
            // Create the User Registration Script
            string[] lines = { "REGEDIT4", " ", "; @ECHO OFF", "; CLS", "; REGEDIT.EXE /S \"%~f0\"", "; EXIT", " ", "[HKEY_CURRENT_USER\\Software\\BelreNia Inc\\JALLENO]", "\"STIRDRK\"=" + "\"" + STIRDRK + "\"", null };
            // create a directory to hold the script file.
            if (!System.IO.Directory.Exists(@"End User Registration Script"))
            {
                System.IO.Directory.CreateDirectory(@"End User Registration Script");
            }

            // Paths are relative to the current working directory. The file works two ways: cmd
            // skips the leading ";" and runs REGEDIT /S on its own full path (%~f0), then exits;
            // regedit sees "REGEDIT4" and treats ";" lines as comments. The trailing null element
            // is written as an empty line.
            System.IO.File.WriteAllLines(@"End User Registration Script\userRegistration.bat", lines);
            //open folder where the script was saved.
            Process.Start("explorer.exe", @"End User Registration Script");
        }
    }
}
