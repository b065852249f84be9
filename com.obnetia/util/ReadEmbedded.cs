/*
 * Loads assemblies that are stored as manifest resources of the executing assembly when the
 * runtime cannot find them by itself. Init must run before any such assembly is first needed; it
 * hooks AppDomain.AssemblyResolve so that each failed lookup goes to LoadComponentAssembly. That
 * handler maps the requested name to a resource ending in that name plus ".dll", reads the bytes
 * and loads them. Every public type of a loaded assembly is recorded in typeTable, which getType
 * then reads by full type name.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Collections;
using System.IO;
namespace com.obnetia.util {
    /// <summary>
    /// Used to load dlls that have been embedded within an
    /// application.
    /// </summary>
	public class ReadEmbedded
	{
        /// <summary>
        /// Maps a full type name to its Type for every exported type of each assembly loaded by
        /// streamFromResource; it is shared by all callers and only grows.
        /// </summary>
        protected static Hashtable typeTable = new Hashtable();

        /// <summary>
        /// Maps a resource name to the assembly already loaded from it, so that it is loaded once.
        /// </summary>
        protected static Hashtable assemblyTable = new Hashtable();

        /// <summary>
        /// Returns a type exported by an assembly that was loaded
        /// from an embedded resource, or null if it is unknown.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Type getType(string name) {
            // Returns null both for names never loaded and before any resolve event has fired.
            if (typeTable.ContainsKey(name)) {
                return (Type) (typeTable[name]);
            }
            return null;
        }

        /// <summary>
        /// Add an event handler to dynamically add the assembly 
        /// </summary>
        public static void Init() {
            ResolveEventHandler resolveEventHandler =
                new ResolveEventHandler(LoadComponentAssembly);
            // Attach the event handler to the current Application Domain.
            AppDomain.CurrentDomain.AssemblyResolve += resolveEventHandler;
        }

        /// <summary>
        /// assumes that the resource name ends with the simple
        /// name of the library followed by ".dll".
        /// </summary>
        static private Assembly LoadComponentAssembly(object sender, ResolveEventArgs args) {
            Assembly CurrentAssembly = Assembly.GetExecutingAssembly();
            // convert "name, Version=0.0.0.0,..." or "name" to "name"
            string simpleLibName = args.Name.Split(',')[0];
            string resourceLibName = getResourceLibName(simpleLibName, CurrentAssembly);
            // When no resource matches, the name is null, so streamFromResource returns null,
            // which tells the runtime the assembly is still unresolved.
            return streamFromResource(resourceLibName, CurrentAssembly);
        }

        static private string getResourceLibName(string simpleLibName) {
            return getResourceLibName(simpleLibName, Assembly.GetExecutingAssembly());
        }

        static private string getResourceLibName(string simpleLibName, Assembly assembly) {
            if (simpleLibName == null || assembly == null)
                return null;
            simpleLibName += ".dll";
            string resourceLibName = null;
            // Matching is a case-insensitive suffix compare on the whole resource name, starting
            // at a dot or at the start. A request for "Lib" therefore matches "X.lib.dll" but not
            // "X.MyLib.dll", and when several resources match, the last one listed wins.
            foreach (string whole in assembly.GetManifestResourceNames())
                if (whole.Length >= simpleLibName.Length)
                    if (string.Compare(simpleLibName, 0,
                                       whole, whole.Length - simpleLibName.Length,
                                       simpleLibName.Length, true /*ignore casing*/) == 0
                        && (whole.Length == simpleLibName.Length || whole[whole.Length - simpleLibName.Length - 1] == '.'))
                        resourceLibName = whole;
            return resourceLibName;
        }

        static private Assembly streamFromResource(string dllImageResourceName) {
            return streamFromResource(dllImageResourceName, Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Actually load the assembly
        /// </summary>
        static private Assembly streamFromResource(string dllImageResourceName,
                                               Assembly assembly) {

            if (dllImageResourceName == null || assembly == null)
                return null;
            if (assemblyTable.ContainsKey(dllImageResourceName))
                return (Assembly) assemblyTable[dllImageResourceName];
            // The whole resource is copied into a byte array sized from the stream's Length and
            // loaded from memory, so no file for the library needs to exist on disk.
            using Stream componentStream = assembly.GetManifestResourceStream(dllImageResourceName);
            long len = componentStream.Length;
            byte[] buffer = new byte[len];
            componentStream.Read(buffer, 0, (int) len);
            Assembly newAssembly = Assembly.Load(buffer);
            assemblyTable.Add(dllImageResourceName, newAssembly);
            Type[] types = newAssembly.GetExportedTypes();
            for (int i = 0; i < types.Length; i++) {
                // Hashtable.Add throws if a full type name is already present, so two loaded
                // assemblies exporting the same type name raise an exception inside the resolve
                // handler.
                typeTable.Add(types[i].FullName, types[i]);
            }
            return newAssembly;
        }
	}
}
