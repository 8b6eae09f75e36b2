// Lists the projects of a .knxproj, or reads one (protected) project, into the result file.
using System.Collections.Generic;

namespace Selsatia.HomeServer.Ets4Xml2Hsxml2
{
    public class ProjectInfoCollector : ExtractorBase
    {
        public ProjectInfoCollector(string projectFile, string resultFile, bool extendedLogging)
            : base(projectFile, resultFile, extendedLogging)
        {
        }

        /// <summary> Every project: id, name, protected flag and, where readable, the group address structure. </summary>
        public ErrorCode CollectProjectListAndWriteResultFile()
        {
            List<KnxProject> projects = new List<KnxProject>();
            return WriteResult(ReadProjects(null, null, projects), projects);
        }

        /// <summary> The project projectId, opened with password where it is protected. </summary>
        public ErrorCode GetProjectInfoFromProtectedProject(string projectId, string password)
        {
            List<KnxProject> projects = new List<KnxProject>();
            return WriteResult(ReadProjects(projectId, password, projects), projects);
        }
    }
}
