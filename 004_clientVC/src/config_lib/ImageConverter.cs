/*
 * Runs an external image converter as a child process on a configuration file, a source directory
 * and a target directory, then signals a ManualResetEvent. The public ConvertImages takes an
 * object, the signature a ThreadPool WaitCallback expects. Its finally block sets the event even
 * if the conversion throws, so a thread waiting on the event is always released.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace de.welvavia.config_lib
{
	/// <summary>
	/// Bildkonvertierung
	/// </summary>
    public sealed class ImageConverter
    {
        const string converterName = "SELSATIAImager.exe";

        private ManualResetEvent doneEvent;
        private string configuration;
        private string sourceDirectory;
        private string targetDirectory;

        /// <summary>
        /// Converts in place: the one directory is passed as both source and target.
        /// </summary>
        public ImageConverter(string configuration, string directory, ManualResetEvent doneEvent)
            : this(configuration, directory, directory, doneEvent)
        {
        }

        public ImageConverter(string configuration, string sourceDirectory, string targetDirectory, ManualResetEvent doneEvent)
        {
            this.configuration = configuration;
            this.sourceDirectory = sourceDirectory;
            this.targetDirectory = targetDirectory;
            this.doneEvent = doneEvent;
        }

        public string TargetDirectory
        {
            get
            {
                return targetDirectory;
            }
        }

        public void ConvertImages(object context)
        {
            try
            {
                ConvertImages();
            }
            finally
            {
                doneEvent.Set();
            }
        }

        private void ConvertImages()
        {
            try
            {
                Process converter = new Process();
                converter.StartInfo.FileName = converterName;
                // Each argument is wrapped in double quotes so paths with spaces stay one
                // argument; e.g. cfg.xml, C:\in and C:\out become "cfg.xml" "C:\in" "C:\out".
                converter.StartInfo.Arguments = "\"" + configuration + "\" \"" + sourceDirectory + "\" \"" + targetDirectory + "\"";
                converter.Start();
                // Priority can only be set once Start has created the process; if the process has
                // already exited this throws, lands in the catch and skips WaitForExit.
                converter.PriorityClass = ProcessPriorityClass.AboveNormal;
                converter.WaitForExit();
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the caller still reaches its finally and
                // sets the event.
                CLog.Error.Log(this.GetType().FullName, ex);
            }
        }
    }
}
