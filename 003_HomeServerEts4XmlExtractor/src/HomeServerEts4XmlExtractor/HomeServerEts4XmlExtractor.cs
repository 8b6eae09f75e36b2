/*
 * Command-line entry point that picks one of three operations from the first argument and checks
 * the argument count that operation needs. It then passes the file paths and the optional id and
 * password to ProjectInfoCollector or KnxprojToHsxml2Converter. Each operation returns an
 * ErrorCode, which Main turns into the process exit code through
 * ExtractorBase.GetNumberForErrorCode. A wrong argument count sets InvalidArgumentCount and prints
 * the help text. A trailing "/log", in any letter case, turns on extended logging. Any exception
 * is caught and printed, and the exit code then reflects whatever error code was set before the
 * throw.
 */
using Selsatia.HomeServer.Ets4Xml2Hsxml2;
using System;

namespace HomeServerEts4XmlExtractorApp
{
    public class HomeServerEts4XmlExtractor
    {
        /// <summary>
        /// Non interactive application that extracts information from a knxproj project file and
        /// writes the results to a result file, or converts a project of it to a hsxml2 file.
        /// </summary>
        /// <param name="args">The arguments for this function.
        /// see DisplayHelpText() for further information on how to call this method.</param>
        public static int Main(string[] args)
        {
            // Stays false unless a branch finds "/LOG" in the position that branch checks.
            bool extendedloggingOn = false;

            // Help, an unknown command and an exception raised before any operation returns all
            // leave this value, so NoErrorSet is what reaches the exit-code mapping.
            ErrorCode errorCode = ErrorCode.NoErrorSet;

            try
            {
                ExtractorFunction functionality = EvaluateRequestedFunctionality(args);

                switch (functionality)
                {
                    case ExtractorFunction.CollectProjectList:
                        // Logging is recognized only as the fourth argument; any other fourth
                        // argument still passes the count check below but is ignored, e.g. "L
                        // a.knxproj out.txt /log" gives four arguments and logging on.
                        if (args.Length == 4 && args[3].ToUpper() == "/LOG") extendedloggingOn = true;
                        if (args.Length < 3 || args.Length > 4)
                        {
                            errorCode = ErrorCode.InvalidArgumentCount;

                            Console.WriteLine("Invalid count of arguments.");
                            Console.WriteLine("For correct use see below: ");
                            DisplayHelpText();
                        }
                        else
                        {
                            ProjectInfoCollector projectInfoCollector =
                                    new ProjectInfoCollector(args[1], args[2], extendedloggingOn);

                            errorCode = projectInfoCollector.CollectProjectListAndWriteResultFile();
                        }
                        break;
                    // The last argument is checked first, so the accepted counts shift by one:
                    // with "/log", 6 arguments mean no password and 7 mean a password in args[5];
                    // without it, 5 and 6. For example "C p.knxproj out.hsxml2 res.txt 42 /LOG"
                    // has six arguments and uses the four-string constructor with logging true.
                    case ExtractorFunction.ConvertKnxprojToHsxml2:
                        if (args [args.Length - 1].ToUpper () == "/LOG") 
						{
							if (args.Length == 6) 
							{
								KnxprojToHsxml2Converter converter = 
									new KnxprojToHsxml2Converter (args [1], args [2], args [3], args [4], true);
								errorCode = converter.ExecuteConversionKnxprojToHsxml2 ();
							}
							else if (args.Length == 7) 
							{
								KnxprojToHsxml2Converter converter = 
									new KnxprojToHsxml2Converter (args [1], args [2], args [3], args [4], args [5], true);
								errorCode = converter.ExecuteConversionKnxprojToHsxml2 ();
							}
							else 
							{
								errorCode = ErrorCode.InvalidArgumentCount;

								Console.WriteLine ("Invalid count of arguments.");
								Console.WriteLine ("For correct use see below: ");
								DisplayHelpText ();
							}
						}
						else if (args.Length == 5) 
						{
							KnxprojToHsxml2Converter converter = 
								new KnxprojToHsxml2Converter (args [1], args [2], args [3], args [4], false);
							errorCode = converter.ExecuteConversionKnxprojToHsxml2 ();
						}
						else if (args.Length == 6) 
						{
							KnxprojToHsxml2Converter converter = 
								new KnxprojToHsxml2Converter (args [1], args [2], args [3], args [4], args [5], false);
							errorCode = converter.ExecuteConversionKnxprojToHsxml2 ();
						}
						else 
						{
							errorCode = ErrorCode.InvalidArgumentCount;

							Console.WriteLine ("Invalid count of arguments.");
							Console.WriteLine ("For correct use see below: ");
							DisplayHelpText ();
						}
						break;
					case ExtractorFunction.GetGroupAddressStructureFromProtectedProject:
                        // Unlike the project-list branch, "/log" counts here wherever it is last,
                        // not at one fixed index.
                        if (args[args.Length - 1].ToUpper() == "/LOG") extendedloggingOn = true;
                        // Accepts five or six arguments: command, project, result, id, password,
                        // and optionally the logging switch.
                        if (args.Length < 5 || args.Length > 6)
                        {
                            errorCode = ErrorCode.InvalidArgumentCount;

                            Console.WriteLine("Invalid count of arguments.");
                            Console.WriteLine("For correct use see below: ");
                            DisplayHelpText();
                        }
                        else
                        {
                            ProjectInfoCollector projectInfoCollector =
                                    new ProjectInfoCollector(args[1], args[2], extendedloggingOn);

                            // args[3] and args[4] always go on as id and password; a sixth
                            // argument only affects the logging flag.
                            errorCode = projectInfoCollector.GetProjectInfoFromProtectedProject(args[3], args[4]);
                        }
                        break;
                    case ExtractorFunction.DisplayHelp:
                        DisplayHelpText();
                        break;
                    // Reached when the first argument matches no known command; errorCode is left
                    // unchanged, so the exit code is the one for NoErrorSet.
                    case ExtractorFunction.Failure:
                        Console.WriteLine("An error occurred.");
                        break;
                }
            }
            catch (Exception exc)
            {
                // Only the exception message is printed, and the method still falls through to
                // return the mapped error code instead of rethrowing.
                Console.WriteLine(string.Format("Error: {0}", exc.Message));
            }

            return ExtractorBase.GetNumberForErrorCode(errorCode);
        }

        /// <summary>
        /// Display help message
        /// </summary>
        private static void DisplayHelpText()
        {
            Console.WriteLine("This tool provides 3 funcionalties: ");
            Console.WriteLine("HomeServerEts4XmlExtractor CollectProjectList [project] [result] or");
            Console.WriteLine("HomeServerEts4XmlExtractor L [project] [result]");
            Console.WriteLine("HomeServerEts4XmlExtractor GetGroupAddressStructure [project] [result] [id] [password] or");
            Console.WriteLine("HomeServerEts4XmlExtractor G [project] [result] [id] [password]");
            Console.WriteLine("HomeServerEts4XmlExtractor ConvertKnxprojToHsxml2 [project] [hsxml2] [result] [id] [password] or");
            Console.WriteLine("HomeServerEts4XmlExtractor C [project] [hsxml2] [result] [id] [password]");
            Console.WriteLine("");
            Console.WriteLine("[project]  = source knxproj file.");
            Console.WriteLine("[result]   = the target resource file containing the result lists.");
            Console.WriteLine("[hsxml2]   = the target file that shall be created.");
            Console.WriteLine("[id]       = the identifier of the project to be converted.");
            Console.WriteLine("[password] = (optional) the password for protected target projects");
            Console.WriteLine("");
            Console.WriteLine("Optionally, extended logging can be turned on by adding '/log' as last parameter.");
            Console.WriteLine("The log output is written to the console.");
        }

        /// <summary>
        /// Determine the functionality that is requested by the calling user.
        /// </summary>
        /// <param name="args">The list of arguments the user passed to the exeutable</param>
        private static ExtractorFunction EvaluateRequestedFunctionality(string[] args)
        {
            // A lone "/?" shows help, but "/?" followed by more arguments reaches the switch below
            // and yields Failure.
            if (args.Length == 0 || (args.Length == 1 && args[0] == "/?"))
                return ExtractorFunction.DisplayHelp;

            // Each command is accepted as its single letter or its full name in any letter case,
            // e.g. "c" and "ConvertKnxprojToHsxml2" both select conversion.
            switch (args[0].ToUpper()) // Convert to upper since comparing is not case sensitive
            {
                case "L":
                case "COLLECTPROJECTLIST":
                    return ExtractorFunction.CollectProjectList;
                case "G":
                case "GETGROUPADDRESSSTRUCTURE":
                    return ExtractorFunction.GetGroupAddressStructureFromProtectedProject;
                case "C":
                case "CONVERTKNXPROJTOHSXML2":
                    return ExtractorFunction.ConvertKnxprojToHsxml2;
                default:
                    return ExtractorFunction.Failure;
            }
        }

    }

    /// <summary>
    /// Main's switch handles every member; Failure stands for an unrecognized command and
    /// DisplayHelp for no arguments or a lone "/?".
    /// </summary>
    enum ExtractorFunction
    {
        CollectProjectList,
        GetGroupAddressStructureFromProtectedProject,
        ConvertKnxprojToHsxml2,
        Failure,
        DisplayHelp
    }

}
