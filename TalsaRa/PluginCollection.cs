/*
 * Loads plugins from one assembly file, or from every *.dll at the top level of a directory. It
 * keeps only those in which Plugin.Load found at least one matching type, and unloads them as a
 * group. Failures are handled per file, so one bad file does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace TalsaRa
{
    public sealed class PluginCollection : List<Plugin>
    {

        public PluginCollection()
        { }

        /// <summary>
        /// Создаст коллекцию плагинов.
        /// </summary>
        /// <param name="path">Путь с указанием каталога плагинов.</param>
        /// <param name="sourceType">Тип загружаемых плагинов.</param>
        /// <param name="currentDomain">Загружать плагин в рамках текущего домена или в новом.</param>
        /// <returns>Коллекция плагинов.</returns>
        public static PluginCollection Load(string path, Type sourceType, bool currentDomain)
        {
            PluginCollection plugins = new PluginCollection();

            List<string> filePaths = new List<string>();
            // An existing file is the only candidate; a path that is neither a file nor a
            // directory yields an empty collection.
            if (File.Exists(path))
            {
                filePaths.Add(path);
            }
            else if(Directory.Exists(path))
            {
                filePaths.AddRange(Directory.GetFiles(path, "*.dll", SearchOption.TopDirectoryOnly));
            }

            // Makes the missing-components message appear at most once per Load call, however many
            // assemblies throw ReflectionTypeLoadException.
            bool error = true;
            foreach (string file in filePaths)
            {
                // Files that are not .NET assemblies raise BadImageFormatException and are skipped
                // without notice.
                try
                {
                    Plugin assemblyLoader = Plugin.Load(file, sourceType, currentDomain);
                    if (!assemblyLoader.IsEmpty)
                    {
                        plugins.Add(assemblyLoader);
                    }
                }
                catch (BadImageFormatException) { }
                //обработка библиотек для .Net Micosoft Office, которые необходимо отдельно устанавливать
                catch (ReflectionTypeLoadException) 
                { 
                    if(error)
                        MessageBox.Show(LocaleOptions.GetLocaleString("WORDS", "Some .NET components (for example, for Microsoft Office) didn't install! Please, reinstall .NET components (Microsoft Office)."), LocaleOptions.GetLocaleString("WORDS", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Error); 
                    error = false;
                }
                catch(Exception ex) 
                {
                    // Any other exception is passed to a new DalvetoException, which is not kept,
                    // and loading continues with the next file.
                    new DalvetoException(ex);
                }
            }
            return plugins;
        }

        public void Unload()
        {
            // An AppDomainUnloadedException from a plugin is ignored, so one plugin whose domain
            // is already gone does not stop the rest; the list is cleared afterwards.
            foreach (Plugin item in this)
                try 
                {
                    item.Unload();
                }
                catch (AppDomainUnloadedException) { }
            Clear();
        }

        /// <summary>
        /// Shows the domain's friendly name and the full name of each loaded assembly, one per
        /// line, in a message box.
        /// </summary>
        public static void PrintDomain(AppDomain domain)
        {
            string assemblies = domain.FriendlyName + ":\n";
            foreach (Assembly assembly in domain.GetAssemblies())
                assemblies += assembly.FullName + "\n";
            MessageBox.Show(assemblies);
        }

    }
}
