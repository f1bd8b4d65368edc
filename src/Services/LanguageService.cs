/*
 * Tracks the application's UI language as a static service. It finds the selectable cultures from
 * the main assembly's neutral-language attribute and from satellite resource folders. The static
 * constructor restores the saved language on first use. Setting UICulture changes the current
 * thread's UI culture, saves its LCID to settings, and then notifies subscribers through a handler
 * set. The resource manager is built lazily from the main assembly's Properties.Resources
 * resources.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;
using SharpF2.Properties;

namespace SharpF2.Services
{
    public class LanguageService
    {
        /// <summary>
        /// Because handlers are kept in a set, subscribing the same delegate twice registers it
        /// once, and a single removal unsubscribes it.
        /// </summary>
        private static readonly HashSet<EventHandler> uiCultureChangedHandlers;
        public static event EventHandler UICultureChanged
        {
            add
            {
                uiCultureChangedHandlers.Add(value);
            }
            remove
            {
                uiCultureChangedHandlers.Remove(value);
            }
        }

        private static ReadOnlyCollection<CultureInfo> _availableCultures;
        public static ReadOnlyCollection<CultureInfo> AvailableCultures
        {
            get
            {
                // The folder scan runs only on the first read and is then cached. The static
                // constructor does its own scan and does not fill this cache.
                if (_availableCultures == null)
                {
                    _availableCultures = GetAvailableCultures();
                }

                return _availableCultures;
            }
        }

        private static ResourceManager _resourceManager;
        public static ResourceManager ResourceManager
        {
            get
            {
                // Lazy-load resource manager only when it is required, and 
                // not unconditionally at application startup.
                if (_resourceManager == null)
                {
                    // GetResourceManager returns null when no main assembly is found, so this
                    // getter can return null and then retry on each later read.
                    _resourceManager = GetResourceManager();
                }

                return _resourceManager;
            }

            set
            {
                // Assigning null makes the next read build the default manager again.
                _resourceManager = value;
            }
        }

        /// <summary>
        /// Gets or sets the culture to use for UI purposes.
        /// </summary>
        public static CultureInfo UICulture
        {
            get
            {
                return Thread.CurrentThread.CurrentUICulture;
            }

            set
            {
                // This affects only the calling thread. It happens before saving and notifying so
                // that handlers read the new culture.
                Thread.CurrentThread.CurrentUICulture = value;

                // Persistence.
                Settings.Default.LanguageLCID = value.LCID;
                Settings.Default.Save();

                OnUICultureChanged();
            }
        }

        static LanguageService()
        {
            // This must come before the UICulture assignment below, because the setter raises the
            // event by enumerating this set.
            uiCultureChangedHandlers = new HashSet<EventHandler>();

            // Initialize UICulture from persistence store, when one exists.
            var availableCultures = GetAvailableCultures();
            var userCulture = Settings.Default.LanguageLCID;
            // Cultures are matched by LCID. When the saved LCID is not among the available
            // cultures, the thread keeps its current UI culture.
            var initialCulture =
                (from c in availableCultures
                 where userCulture.Equals(c.LCID)
                 select c).FirstOrDefault();

            if (initialCulture != null)
            {
                UICulture = initialCulture;
            }
        }

        /// <summary>
        /// Returns the Assembly that contains the type of the root element used 
        /// when WPF parsed the view. This is the assembly containing the main 
        /// application type.
        /// </summary>
        private static Assembly GetAssembly()
        {
            // GetEntryAssembly can return null, for example when the process was started from
            // unmanaged code.
            var assembly = Assembly.GetEntryAssembly();

            if (assembly == null)
            {
                // The fallback picks the first loaded assembly that has an entry point and defines
                // a subclass of System.Windows.Application.
                assembly =
                    (from a in AppDomain.CurrentDomain.GetAssemblies()
                     where a.EntryPoint != null &&
                         (from t in a.GetTypes()
                          where t.IsSubclassOf(typeof(Application))
                          select t).Any()
                     select a).FirstOrDefault();
            }

            return assembly;
        }

        /// <summary>
        /// Returns all available localizations in the application installation folder.
        /// </summary>
        private static ReadOnlyCollection<CultureInfo> GetAvailableCultures()
        {
            var result = new List<CultureInfo>();
            var applicationPath = AppDomain.CurrentDomain.BaseDirectory;
            var mainAssembly = GetAssembly();
            // The neutral culture, or the invariant culture if no attribute is present, is always
            // the first entry.
            var defaultLanguage = CultureInfo.InvariantCulture;
            if (mainAssembly != null)
            {
                var attrib = Attribute.GetCustomAttribute(mainAssembly,
                typeof(NeutralResourcesLanguageAttribute)) as
                NeutralResourcesLanguageAttribute;
                if (attrib != null)
                {
                    defaultLanguage = CultureInfo.GetCultureInfo(attrib.CultureName);
                }
            }
            result.Add(defaultLanguage);

            if (mainAssembly != null)
            {
                var assemblyName = mainAssembly.GetName().Name;
                foreach (var directory in Directory.GetDirectories(applicationPath))
                {
                    var dirInfo = new DirectoryInfo(directory);
                    CultureInfo ci;

                    try
                    {
                        // A folder name such as "fr" parses as a culture. A name such as "logs"
                        // throws and is skipped.
                        ci = CultureInfo.GetCultureInfo(dirInfo.Name);
                    }
                    catch (ArgumentException)
                    {
                        // This was not a language specific directory.
                        continue;
                    }

                    // Is there a localized assembly in the directory?
                    if (dirInfo.GetFiles(assemblyName + ".resources.dll").Length > 0)
                    {
                        // For example, assembly SharpF2 with a folder fr containing
                        // SharpF2.resources.dll adds French.
                        result.Add(ci);
                    }
                }
            }

            return result.AsReadOnly();
        }

        private static ResourceManager GetResourceManager()
        {
            var mainAssembly = GetAssembly();
            if (mainAssembly != null)
            {
                var assemblyName = mainAssembly.GetName().Name;
                // For example, assembly SharpF2 gives the base name
                // "SharpF2.Properties.Resources".
                var resourceName = assemblyName + ".Properties.Resources";
                var manager =
                    new ResourceManager(resourceName, mainAssembly);
                return manager;
            }

            return null;
        }

        private static void OnUICultureChanged()
        {
            // Copy handlers to separate array instance to prevent exceptions 
            // when event handlers are removed.
            var handlers = new HashSet<EventHandler>(uiCultureChangedHandlers);
            foreach (var uiCultureChangedHandler in handlers)
            {
                // The event is static and has no instance, so the type itself is passed as the
                // sender. A HashSet does not guarantee enumeration order, so handlers run in no
                // defined order.
                uiCultureChangedHandler(typeof(LanguageService), EventArgs.Empty);
            }
        }
    }
}
