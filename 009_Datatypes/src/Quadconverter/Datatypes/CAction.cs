/*
 * Holds an action's text, empty by default, and its ordered list of commands, which starts empty.
 */
using System.Collections.Generic;
using Quadconverter.OutputFiles;
using ICSharpCode.SharpZipLib.Zip;

namespace Quadconverter.Datatypes
{
    public class CAction
    {

        public List<CActionCmd> actions;
        public string text = "";

        public CAction()
        {
            actions = new List<CActionCmd>();
        }
    }
}
