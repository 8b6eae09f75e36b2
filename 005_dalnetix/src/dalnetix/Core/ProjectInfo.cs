using System;
using System.IO;
using System.Reflection;

namespace dalnetix.Core
{
    /// <summary>
    /// Reads version and metadata attributes from one assembly.
    /// </summary>
    public sealed class ProjectInfo
    {
        #region Static

        /// <summary>
        /// Shared instance built with the parameterless constructor.
        /// </summary>
        private static ProjectInfo currentProject = new ProjectInfo();

        public static ProjectInfo Current
        {
            get { return currentProject; }
        }
        #endregion

        private Assembly assembly;

        public ProjectInfo()
        {
            // GetExecutingAssembly returns the assembly containing this code. To describe a
            // different assembly, pass it to the other constructor.
            this.assembly = Assembly.GetExecutingAssembly();
        }

        public ProjectInfo(Assembly assembly)
        {
            this.assembly = assembly;
        }

        /// <summary>
        /// Returns the project/assembly title.
        /// </summary>
        public string Name
        {
            get { return Title; }
        }

        /// <summary>
        /// Returns the project/assembly build version.
        /// </summary>
        public string Version
        {
            get { return Release(2); }
        }

        /// <summary>
        /// Returns the project/assembly build version with build number.
        /// </summary>
        public string CompleteVersion
        {
            get { return Release(3); }
        }

        /// <summary>
        /// Returns the project/assembly full build version.
        /// </summary>
        public string FullVersion
        {
            get { return Release(4); }
        }

        /// <summary>
        /// Returns the project/assembly title not formatted.
        /// </summary>
        public string Title
        {
            get
            {
                // Only the first title attribute is used. An empty title falls through to the file
                // name.
                object[] titles = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);

                if (titles.Length > 0)
                {
                    AssemblyTitleAttribute lastTitleAttribute = (AssemblyTitleAttribute)titles[0];
                    if (!String.IsNullOrEmpty(lastTitleAttribute.Title))
                    {
                        return lastTitleAttribute.Title;
                    }
                }

                // CodeBase is a URI, and only the last path segment without its extension is kept.
                // For example, ".../App.exe" gives "App".
                return Path.GetFileNameWithoutExtension(assembly.CodeBase);
            }
        }

        /// <summary>
        /// Returns the build version.
        /// </summary>
        /// <param name="fields">
        /// 
        /// The following table shows what each field represents on a build
        /// version. Values below 0 are treated as 0 and values above 4
        /// are treated as 4.
        /// 
        /// +-----------+-----------+
        /// | Fields(s) | Adds      |
        /// +-----------+-----------+
        /// | 1         | Major     |
        /// | 2         | Minor     |
        /// | 3         | Build     |
        /// | 4         | Revision  |
        /// +-----------+-----------+
        /// </param>
        public string Release(int fields)
        {
            int effectiveFields = fields < 0 ? 0 : fields > 4 ? 4 : fields;
            return assembly.GetName().Version.ToString(effectiveFields);
        }

        /// <summary>
        /// Returns Major.Minor followed by Build and Revision joined together.
        /// </summary>
        public string CustomVersion
        {
            get
            {
                AssemblyName name = assembly.GetName();
                return String.Format("{0}.{1}.{2:D4}{3:D2}",
                    name.Version.Major,
                    name.Version.Minor,
                    name.Version.Build,
                    name.Version.Revision);
            }
        }

        /// <summary>
        /// Returns the AssemblyInformationalVersion that represents the
        /// project/assembly version.
        /// </summary>
        public string InfoVersion
        {
            get
            {
                var informations = assembly.GetCustomAttributes(
                    typeof(AssemblyInformationalVersionAttribute),
                    false);

                if (informations.Length <= 0)
                {
                    // Without an informational version attribute, this returns Major.Minor, the
                    // same as Version.
                    return Version;
                }

                var lastInformationAttribute =
                    (AssemblyInformationalVersionAttribute)informations[0];

                return lastInformationAttribute.InformationalVersion;
            }
        }

        /// <summary>
        /// Returns the project/assembly name.
        /// </summary>
        public string AssemblyName
        {
            get { return assembly.GetName().Name; }
        }

        /// <summary>
        /// Returns the project/assembly description.
        /// </summary>
        public string Description
        {
            get
            {
                object[] descriptions = assembly.GetCustomAttributes(
                    typeof(AssemblyDescriptionAttribute),
                    false);

                if (descriptions.Length <= 0) { return string.Empty; }

                AssemblyDescriptionAttribute lastDescriptionAttribute =
                    (AssemblyDescriptionAttribute)descriptions[0];

                return lastDescriptionAttribute.Description;
            }
        }

        /// <summary>
        /// Returns the project/assembly product.
        /// </summary>
        public string Product
        {
            get
            {
                object[] products = assembly.GetCustomAttributes(
                    typeof(AssemblyProductAttribute),
                    false);

                if (products.Length <= 0) { return string.Empty; }

                AssemblyProductAttribute lastProductAttribute =
                    (AssemblyProductAttribute)products[0];

                return lastProductAttribute.Product;
            }
        }

        /// <summary>
        /// Returns the project/assembly company.
        /// </summary>
        public string Company
        {
            get
            {
                object[] companies = assembly.GetCustomAttributes(
                    typeof(AssemblyCompanyAttribute),
                    false);

                if (companies.Length <= 0) { return string.Empty; }

                AssemblyCompanyAttribute lastCompanyAttribute =
                    (AssemblyCompanyAttribute)companies[0];

                return lastCompanyAttribute.Company;
            }
        }

        /// <summary>
        /// Returns the project/assembly copyright.
        /// </summary>
        public string Copyright
        {
            get
            {
                object[] copyrights = assembly.GetCustomAttributes(
                    typeof(AssemblyCopyrightAttribute),
                    false);

                if (copyrights.Length <= 0) { return string.Empty; }

                AssemblyCopyrightAttribute lastCopyrightAttribute =
                    (AssemblyCopyrightAttribute)copyrights[0];

                return lastCopyrightAttribute.Copyright;
            }
        }
    }
}
