// Converts one project of a .knxproj into an hsxml2 file and writes the state to the result file.
using System.Collections.Generic;

namespace Selsatia.HomeServer.Ets4Xml2Hsxml2
{
    /// <summary>
    /// Reads the project projectId from the project file through the ExtractorBase methods and
    /// writes it as an hsxml document with version attribute 2 to hsxml2File; the outcome always
    /// ends up in the result file as well.
    /// </summary>
    public class KnxprojToHsxml2Converter : ExtractorBase
    {
        private readonly string hsxml2File;
        private readonly string projectId;
        private readonly string password;

        /// <summary>
        /// Without a password, the second constructor is used with null as the password.
        /// </summary>
        public KnxprojToHsxml2Converter(string projectFile, string hsxml2File, string resultFile, string projectId, bool extendedLogging)
            : this(projectFile, hsxml2File, resultFile, projectId, null, extendedLogging)
        {
        }

        public KnxprojToHsxml2Converter(string projectFile, string hsxml2File, string resultFile, string projectId, string password, bool extendedLogging)
            : base(projectFile, resultFile, extendedLogging)
        {
            this.hsxml2File = hsxml2File;
            this.projectId = projectId;
            this.password = password;
        }

        public ErrorCode ExecuteConversionKnxprojToHsxml2()
        {
            List<KnxProject> projects = new List<KnxProject>();
            // ReadProjects fills projects with the selected project and reports a state. The
            // hsxml2 file is written only when that state is Success; otherwise the read error is
            // passed on unchanged.
            ErrorCode state = ReadProjects(projectId, password, projects);
            if (state == ErrorCode.Success)
            {
                state = WriteXml(hsxml2File, writer =>
                {
                    writer.WriteStartElement("hsxml");
                    writer.WriteAttributeString("version", "2");
                    // Only the first entry of the list is written.
                    WriteProject(writer, projects[0], false);
                    writer.WriteEndElement();
                });
            }
            // The result file gets the read or write state and no project list. The same state is
            // returned to the caller.
            return WriteResult(state, null);
        }
    }
}
