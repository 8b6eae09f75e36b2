/*
 * Reads names, versions and descriptive attributes from an assembly through reflection, querying
 * the assembly again on every access with nothing cached. The shared Current instance comes from
 * the parameterless constructor, which uses GetExecutingAssembly, so it describes the assembly
 * holding this class. The other constructor wraps any given assembly. The version strings go
 * through Release, which clamps the field count. The attribute properties fall back to the file
 * name, Version or an empty string when their attribute is missing.
 */
using System;
using System.Reflection;
using System.IO;

namespace de.welvavia.config_lib
{
	/// <summary>
	/// Zusammenfassung für ProjectInfo.
	/// </summary>
    public sealed class ProjectInfo
    {
        /// <summary>
        /// Created once at type initialization and shared by every caller of Current.
        /// </summary>
        private static ProjectInfo currentProject = new ProjectInfo();

        private Assembly assembly = null;

        public ProjectInfo()
        {
            // default the current assembly
            this.assembly = Assembly.GetExecutingAssembly();
        }

        /// <summary>
        /// A null assembly is stored as is; every property then throws a NullReferenceException on
        /// first use.
        /// </summary>
        public ProjectInfo(Assembly assembly)
        {
            this.assembly = assembly;
        }

        public static ProjectInfo Current
        {
            get
            {
                return currentProject;
            }
        }

        public string Name
        {
            get
            {
                return this.Title;
            }
        }

        /// <summary>
        /// Two fields, e.g. 1.2 for assembly version 1.2.345.6.
        /// </summary>
        public string Version
        {
            get
            {
                return this.Release(2);
            }
        }

        /// <summary>
        /// Three fields, e.g. 1.2.345 for version 1.2.345.6.
        /// </summary>
        public string CompleteVersion
        {
            get
            {
                return this.Release(3);
            }
        }

        /// <summary>
        /// All four fields, e.g. 1.2.345.6.
        /// </summary>
        public string FullVersion
        {
            get
            {
                return this.Release(4);
            }
        }


        public string Title
        {
            get
            {
                // Get the AssemblyTitleAttribute and return a
                // useful title for the application.
                object[] attributes = this.assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (!String.IsNullOrEmpty(titleAttribute.Title))
                    {
                        return titleAttribute.Title;
                    }
                }
                // No attribute? Then default to the base name of the file.
                return System.IO.Path.GetFileNameWithoutExtension(this.assembly.CodeBase);
            }
        }

        /// <summary>
        /// Clamps fields to 0 through 4 before Version.ToString, which throws outside that range;
        /// e.g. Release(7) behaves as Release(4), and Release(-1) returns an empty string.
        /// </summary>
        public string Release(int fields)
        {
            int f = (fields < 0) ? 0 : (fields > 4) ? 4 : fields;
            return this.assembly.GetName().Version.ToString(f);
        }

        public string CustomVersion
        {
            get
            {
                System.Reflection.AssemblyName an;
                an = this.assembly.GetName();
                return String.Format("{0}.{1}.{2:D4}{3:D2}",
                    an.Version.Major, an.Version.Minor,
                    an.Version.Build, an.Version.Revision);
            }
        }

        /// <summary>
        /// Uses the informational version attribute if present, otherwise the two-field Version,
        /// e.g. 1.2.
        /// </summary>
        public string InfoVersion
        {
            get
            {
                // Get the AssemblyInformationalVersionAttribute of the assembly
                object[] attributes =
            this.assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);

                if (attributes.Length <= 0)
                    return this.Version;
                else
                    return ((AssemblyInformationalVersionAttribute)attributes[0]).InformationalVersion;
            }
        }

        public string AssemblyName
        {
            get
            {
                return this.assembly.GetName().Name;
            }
        }

        public string Description
        {
            get
            {
                object[] attributes = this.assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                if (attributes.Length <= 0)
                {
                    return string.Empty;
                }
                else
                {
                    return ((AssemblyDescriptionAttribute)attributes[0]).Description;
                }
            }
        }

        public string Product
        {
            get
            {
                object[] attributes = this.assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length <= 0)
                {
                    return string.Empty;
                }
                else
                {
                    return ((AssemblyProductAttribute)attributes[0]).Product;
                }
            }
        }

        public string Company
        {
            get
            {
                object[] attributes = this.assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length <= 0)
                {
                    return string.Empty;
                }
                else
                {
                    return ((AssemblyCompanyAttribute)attributes[0]).Company;
                }
            }
        }

        public string Copyright
        {
            get
            {
                object[] attributes = this.assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length <= 0)
                {
                    return string.Empty;
                }
                else
                {
                    return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
                }
            }
        }
    }
}
