// Outcomes of the extractor; the value is the program's exit code (ExtractorBase.GetNumberForErrorCode).
namespace Selsatia.HomeServer.Ets4Xml2Hsxml2
{
    public enum ErrorCode
    {
        Success = 0,
        NoErrorSet = 1,
        InvalidArgumentCount = 2,
        ProjectFileNotFound = 3,
        InvalidProjectFile = 4,
        ProjectNotFound = 5,
        WrongPassword = 6,
        WriteFailed = 7
    }
}
