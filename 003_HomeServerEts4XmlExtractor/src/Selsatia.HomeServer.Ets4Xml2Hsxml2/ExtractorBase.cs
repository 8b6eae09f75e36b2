// Reads the projects of an ETS4 export (.knxproj) and writes their group address structure as XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;

namespace Selsatia.HomeServer.Ets4Xml2Hsxml2
{
    /// <summary>
    /// Derived classes call ReadProjects to fill KnxProject objects from the export zip, then
    /// WriteResult or WriteXml to produce a file; failures come back as ErrorCode values, and only
    /// exceptions outside the listed catch filters propagate.
    /// </summary>
    public abstract class ExtractorBase
    {
        /// <summary> One project of the export: id, name and the GroupRanges element of its 0.xml. </summary>
        protected class KnxProject
        {
            /// <summary>
            /// Taken from the entry name (the P-... part before "/0.xml" or ".zip"), in the case
            /// found in the archive.
            /// </summary>
            public string Id;
            /// <summary>
            /// Set when the project is a nested P-....zip entry instead of a P-.../0.xml folder.
            /// </summary>
            public bool Protected;
            /// <summary>
            /// Name and GroupAddressStyle start empty, so a project that was only listed still
            /// writes valid attributes.
            /// </summary>
            public string Name = string.Empty;
            public string GroupAddressStyle = string.Empty;
            /// <summary>
            /// Null when the project was not read or its 0.xml has no GroupRanges element;
            /// WriteProject then writes the project without ranges.
            /// </summary>
            public XmlElement GroupRanges;
        }

        /// <summary>
        /// Matches only a 0.xml directly inside a top-level P- folder; group 1 is the id, e.g.
        /// "P-0123/0.xml" gives "P-0123".
        /// </summary>
        private static readonly Regex ProjectFolder = new Regex(@"^(P-[^/]+)/0\.xml$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches a top-level P-....zip entry, the password-protected form of a project; group 1
        /// is again the id.
        /// </summary>
        private static readonly Regex ProtectedProject = new Regex(@"^(P-[^/]+)\.zip$", RegexOptions.IgnoreCase);

        protected readonly string projectFile;
        protected readonly string resultFile;
        private readonly bool extendedLogging;

        protected ExtractorBase(string projectFile, string resultFile, bool extendedLogging)
        {
            this.projectFile = projectFile;
            this.resultFile = resultFile;
            this.extendedLogging = extendedLogging;
        }

        public static int GetNumberForErrorCode(ErrorCode errorCode)
        {
            return (int)errorCode;
        }

        /// <summary>
        /// Every diagnostic goes through here and is silent unless extendedLogging was set.
        /// </summary>
        protected void Log(string message)
        {
            if (extendedLogging)
                Console.WriteLine(message);
        }

        /// <summary> Reads every project (projectId null: protected ones without name) or the one named. </summary>
        protected ErrorCode ReadProjects(string projectId, string password, List<KnxProject> projects)
        {
            if (!File.Exists(projectFile))
            {
                Log("Project file not found: " + projectFile);
                return ErrorCode.ProjectFileNotFound;
            }
            ZipFile zip;
            try
            {
                zip = new ZipFile(projectFile);
            }
            catch (Exception exc) when (exc is ZipException || exc is IOException)
            {
                Log("Not a zip file: " + exc.Message);
                return ErrorCode.InvalidProjectFile;
            }
            using (zip)
            {
                // knx_master.xml at the archive root is the check that the zip is an ETS export.
                if (zip.GetEntry("knx_master.xml") == null)
                {
                    Log("No knx_master.xml in " + projectFile);
                    return ErrorCode.InvalidProjectFile;
                }
                bool found = false;
                foreach (ZipEntry entry in zip)
                {
                    // Both patterns are tried on each entry; if neither matches, the failed group
                    // yields an empty id and the filter below skips the entry.
                    Match folder = ProjectFolder.Match(entry.Name), zipped = ProtectedProject.Match(entry.Name);
                    KnxProject project = new KnxProject { Id = folder.Success ? folder.Groups[1].Value : zipped.Groups[1].Value, Protected = zipped.Success };
                    // && binds tighter than ||: skip entries that are no project, and in
                    // single-project mode every project whose id differs, ignoring case.
                    if (!folder.Success && !zipped.Success || projectId != null && !project.Id.Equals(projectId, StringComparison.OrdinalIgnoreCase))
                        continue;
                    found = true;
                    Log("Project " + project.Id + (project.Protected ? " (protected)" : ""));
                    // In list mode (projectId null) protected projects are not opened and are
                    // listed with only Id and Protected; in single-project mode the project is
                    // read whether protected or not.
                    if (projectId != null || !project.Protected)
                    {
                        ErrorCode code = ReadProject(zip, project, password);
                        // The first failing project ends the loop with its code; projects added
                        // before it stay in the list and are still written by WriteResult.
                        if (code != ErrorCode.Success)
                            return code;
                    }
                    projects.Add(project);
                }
                // found matters only in single-project mode; an empty list in list mode is still
                // Success.
                if (projectId != null && !found)
                {
                    Log("Project not found: " + projectId);
                    return ErrorCode.ProjectNotFound;
                }
            }
            return ErrorCode.Success;
        }

        private ErrorCode ReadProject(ZipFile zip, KnxProject project, string password)
        {
            try
            {
                if (!project.Protected)
                    return ReadProjectFiles(zip, project.Id + "/", project);
                // Without a password a protected project is reported as WrongPassword without
                // being opened.
                if (string.IsNullOrEmpty(password))
                    return ErrorCode.WrongPassword;
                // The nested zip is copied into memory because ZipFile needs a seekable stream,
                // which an entry's input stream is not; CopyTo leaves Position at the end, so it
                // is reset.
                MemoryStream inner = new MemoryStream();
                using (Stream stream = zip.GetInputStream(zip.GetEntry(project.Id + ".zip")))
                    stream.CopyTo(inner);
                inner.Position = 0;
                // The password applies to the entries read from protectedZip; a wrong one fails
                // when an entry is read and lands in the catch below.
                using (ZipFile protectedZip = new ZipFile(inner) { Password = password })
                    return ReadProjectFiles(protectedZip, string.Empty, project);
            }
            catch (Exception exc) when (project.Protected)
            {
                Log("Cannot open " + project.Id + ": " + exc.Message);
                return ErrorCode.WrongPassword;
            }
            catch (Exception exc) when (exc is XmlException || exc is SharpZipBaseException)   // ZipException and the inflater's errors
            {
                Log("Cannot read " + project.Id + ": " + exc.Message);
                return ErrorCode.InvalidProjectFile;
            }
        }

        private ErrorCode ReadProjectFiles(ZipFile zip, string folder, KnxProject project)
        {
            // folder is "P-id/" in the outer zip and empty in the nested one; a missing
            // Project.xml or 0.xml makes the project invalid.
            XmlDocument info = LoadEntry(zip, folder + "Project.xml"), data = LoadEntry(zip, folder + "0.xml");
            if (info == null || data == null)
                return ErrorCode.InvalidProjectFile;
            // Elements are looked up in the root element's namespace; indexing past the end of the
            // XmlNodeList gives null, so a missing ProjectInformation leaves Name and
            // GroupAddressStyle empty.
            XmlElement information = (XmlElement)info.GetElementsByTagName("ProjectInformation", info.DocumentElement.NamespaceURI)[0];
            if (information != null)
            {
                project.Name = information.GetAttribute("Name");
                project.GroupAddressStyle = information.GetAttribute("GroupAddressStyle");
            }
            project.GroupRanges = (XmlElement)data.GetElementsByTagName("GroupRanges", data.DocumentElement.NamespaceURI)[0];
            Log("Name: " + project.Name + ", group ranges: " + (project.GroupRanges == null ? 0 : project.GroupRanges.ChildNodes.Count));
            return ErrorCode.Success;
        }

        private static XmlDocument LoadEntry(ZipFile zip, string name)
        {
            // Entry names match ignoring case; a missing entry gives null rather than an
            // exception.
            int index = zip.FindEntry(name, true);
            if (index < 0)
                return null;
            // With XmlResolver null, external DTDs and entities are not fetched while loading.
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            using (Stream stream = zip.GetInputStream(index))
                doc.Load(stream);
            return doc;
        }

        /// <summary> Writes an XML file; an error while writing gives WriteFailed. </summary>
        protected ErrorCode WriteXml(string file, Action<XmlWriter> write)
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
                using (XmlWriter writer = XmlWriter.Create(file, settings))
                    write(writer);
                Log("Written: " + file);
                return ErrorCode.Success;
            }
            catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException || exc is ArgumentException)
            {
                Log("Cannot write " + file + ": " + exc.Message);
                return ErrorCode.WriteFailed;
            }
        }

        /// <summary> Writes the result file: the state and, where given, the projects; returns the state. </summary>
        protected ErrorCode WriteResult(ErrorCode state, List<KnxProject> projects)
        {
            // state is written even when it is an error, together with whatever projects were read
            // until then; a null list omits the projects element.
            ErrorCode written = WriteXml(resultFile, writer =>
            {
                writer.WriteStartElement("result");
                writer.WriteElementString("state", GetNumberForErrorCode(state).ToString());
                if (projects != null)
                {
                    writer.WriteStartElement("projects");
                    foreach (KnxProject project in projects)
                        WriteProject(writer, project, true);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            });
            // A failed write wins over the state: state ProjectNotFound (5) returns 5 if the file
            // was written and WriteFailed (7) if not.
            return written == ErrorCode.Success ? state : written;
        }

        protected static void WriteProject(XmlWriter writer, KnxProject project, bool withProtectedFlag)
        {
            writer.WriteStartElement("project");
            writer.WriteAttributeString("id", project.Id);
            writer.WriteAttributeString("name", project.Name);
            if (withProtectedFlag)
                writer.WriteAttributeString("protected", project.Protected ? "1" : "0");
            writer.WriteAttributeString("groupaddressstyle", project.GroupAddressStyle);
            if (project.GroupRanges != null)
                WriteRanges(writer, project.GroupRanges);
            writer.WriteEndElement();
        }

        private static void WriteRanges(XmlWriter writer, XmlElement parent)
        {
            // Recurses through nested GroupRange elements, keeping their nesting; non-element
            // nodes and elements of other names are skipped together with everything below them.
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element == null)
                    continue;
                if (element.LocalName == "GroupRange")
                {
                    writer.WriteStartElement("grouprange");
                    writer.WriteAttributeString("name", element.GetAttribute("Name"));
                    writer.WriteAttributeString("start", element.GetAttribute("RangeStart"));
                    writer.WriteAttributeString("end", element.GetAttribute("RangeEnd"));
                    WriteRanges(writer, element);
                    writer.WriteEndElement();
                }
                else if (element.LocalName == "GroupAddress")
                {
                    // Address holds the address as a decimal number; a missing or non-numeric
                    // value makes int.Parse throw.
                    int raw = int.Parse(element.GetAttribute("Address"));
                    writer.WriteStartElement("groupaddress");
                    // Three-level form main/middle/sub from bits 11-15, 8-10 and 0-7, used
                    // whatever GroupAddressStyle says: raw 2305 gives 1/1/1 (2305 >> 11 = 1, (2305
                    // >> 8) & 7 = 1, 2305 & 255 = 1).
                    writer.WriteAttributeString("address", string.Format("{0}/{1}/{2}", (raw >> 11) & 0x1F, (raw >> 8) & 0x07, raw & 0xFF));
                    writer.WriteAttributeString("raw", raw.ToString());
                    writer.WriteAttributeString("name", element.GetAttribute("Name"));
                    writer.WriteAttributeString("dpt", element.GetAttribute("DatapointType"));
                    writer.WriteAttributeString("description", element.GetAttribute("Description"));
                    writer.WriteEndElement();
                }
            }
        }
    }
}
