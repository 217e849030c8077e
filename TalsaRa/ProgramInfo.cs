/*
 * Static lookups for the program's identity and file locations. Every path is built under the
 * executable's startup folder. Each property is computed on every read, so the array properties
 * return a new array each time.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace TalsaRa
{
    internal static class ProgramInfo
    {
        public static string ProgramName
        {
            get { return Application.ProductName; }
        }

        public static string Version
        {
            get { return Application.ProductVersion; }
        }

        public static string[] Developers
        {
            get { return new[] {"Developer One", "Developer Two"}; }
        }

        public static string[] Emails
        {
            get { return new[] {"developer1@mail.example", "developer2@mail.example"}; }
        }
        
        public static string Copyright
        {
            get { return "Copyright(©) 2009-2010"; }
        }
        
        public static string ConfigPath
        {
            // The config file is named after the executing assembly. For example, an assembly
            // named App started from C:\Prog gives C:\Prog\App.config.
            get { return Path.Combine(StartupPath, AssemblyName + ".config"); }
        }

        public static string HelpPath
        {
            get { return Path.Combine(StartupPath, "Help (English).chm"); }
        }

        public static string FullPath
        {
            get { return Application.ExecutablePath; }
        }

        public static string StartupPath
        {
            get { return Application.StartupPath; }
        }

        public static string PluginPath
        {
            get { return Path.Combine(StartupPath, "Plugins"); }
        }

        public static string LocalePath
        {
            get { return Path.Combine(StartupPath, "Languages"); }
        }

        /// <summary>
        /// Reads the name of the assembly that contains this class, not of the one calling it.
        /// </summary>
        public static string AssemblyName
        {
            get { return Assembly.GetExecutingAssembly().GetName().Name; }
        }
    }
}
