/*
 * Handles the program's file access. Text line lists are written under CConfig.OutputPath and read
 * from CConfig.ProjectPath, and each write and read is logged through CLog. checkDirs creates a
 * missing parent directory before every write or copy, so these calls also work on a fresh output
 * tree. mergeZip combines several zip archives into one output archive, after checkDuplicates has
 * logged which entry names occur in more than one source. For a repeated name, the first source in
 * the list wins.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Quadconverter.Datatypes;
using Quadconverter.OutputFiles;
using ICSharpCode.SharpZipLib.Zip;

namespace Quadconverter
{
    class CFileIO
    {
        /// <summary>
        /// Encoding used by readFromFile and by the writeToFile overload without an encoding
        /// argument; characters outside ASCII are not kept.
        /// </summary>
        public static System.Text.Encoding encoding = System.Text.Encoding.ASCII;
        public static string zipExtractingPath = @"\temp\zip\";

        /// <summary>
        /// Writes the lines to a file under CConfig.OutputPath and replaces any existing file of
        /// that name.
        /// </summary>
        public static void writeToFile(List<string> _content, string _filename)
        {
            string path = CConfig.OutputPath + _filename;
            CLog.logInfo("WRITING file: " + path);
            CFileIO.checkDirs(path);
            // Lines are joined with Environment.NewLine and one more newline is appended, so
            // ["a","b"] becomes "a\r\nb\r\n" on Windows, and an empty list writes a single
            // newline.
            System.IO.File.WriteAllText(path, (String.Join(Environment.NewLine, _content.ToArray()) + Environment.NewLine), encoding);
        }

        /// <summary>
        /// Same as the overload above, but with an encoding chosen by the caller.
        /// </summary>
        public static void writeToFile(List<string> _content, string _filename, System.Text.Encoding _enc)
        {
            string path = CConfig.OutputPath + _filename;
            CLog.logInfo("WRITING file: " + path);
            CFileIO.checkDirs(path);
            System.IO.File.WriteAllText(path, (String.Join(Environment.NewLine, _content.ToArray()) + Environment.NewLine), _enc);
        }

        public static void copyFile(string _fileSrc, string _fileDst)
        {
            // Both names are relative to CConfig.OutputPath, and an existing destination file is
            // overwritten.
            string pathSrc = CConfig.OutputPath + _fileSrc;
            string pathDst = CConfig.OutputPath + _fileDst;

            checkDirs(pathDst);
            System.IO.File.Copy(pathSrc, pathDst, true);
        }

        public static List<string> readFromFile(string _filename)
        {
            // Reads relative to ProjectPath, not OutputPath, so a file written by writeToFile is
            // found here only if both paths point to the same folder.
            if (System.IO.File.Exists(CConfig.ProjectPath + _filename))
            {
                string path = CConfig.ProjectPath + _filename;
                CLog.logInfo("READING file: " + path);
                return new List<string>(System.IO.File.ReadAllLines(path, encoding));
            }
            
            // if no file is there, just return empty list
            return new List<string>();
        }

        /// <summary>
        /// Takes the directory part of a full file path and creates it, with any missing parent
        /// folders, when it does not exist yet.
        /// </summary>
        public static void checkDirs(string _path)
        {
            string directory = System.IO.Path.GetDirectoryName(_path);
            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// Only logs and changes nothing. Each source path is opened as given, and the first
        /// archive holding an entry name is remembered; later occurrences are reported with that
        /// archive. For example, if a.zip and b.zip both hold "x.png", b.zip is logged as the
        /// duplicate, kept from a.zip.
        /// </summary>
        public static void checkDuplicates(List<string> _sources)
        {
            Dictionary<string, string> items = new Dictionary<string, string>();
            ICSharpCode.SharpZipLib.Zip.ZipFile zf;
            foreach ( string f1 in _sources )
            {
                CLog.logInfo("CHECK DUPLICATES '" + f1 + "'");

                zf = new ICSharpCode.SharpZipLib.Zip.ZipFile(f1);
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry zeOrg in zf)
                {
                    if (!items.ContainsKey(zeOrg.Name))
                    {
                        items[zeOrg.Name] = f1;
                    }
                    else
                    {
                        CLog.logInfo("DUPLICATE '" + zeOrg.Name + "' in '" + f1 + "', kept from '" + items[zeOrg.Name] + "'");
                    }
                }
                zf.Close();
            }
        }

        // merges all the zip files defined in _source to _target
        public static List<string> mergeZip(List<string> _sources, string _target)
        {
            List<string> ret = new List<string>();

            // The duplicate report runs first, so the log names the source whose copy mergeZip
            // keeps.
            checkDuplicates(_sources);

            checkDirs(CConfig.OutputPath + _target);
            // The target goes under CConfig.OutputPath while the sources are opened as given;
            // File.Create replaces an existing target.
            ICSharpCode.SharpZipLib.Zip.ZipOutputStream zipOutput = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(System.IO.File.Create(CConfig.OutputPath + _target));
            // 9 is the library's highest compression level.
            zipOutput.SetLevel(9);

            // now walk through files
            foreach (string f1 in _sources)
            {
                CLog.logInfo("MERGING '" + f1 + "' to '" + _target + "'");

                using (ICSharpCode.SharpZipLib.Zip.ZipInputStream z = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(System.IO.File.OpenRead(f1)))
                {
                    ICSharpCode.SharpZipLib.Zip.ZipEntry ze;
                    while ((ze = z.GetNextEntry()) != null)
                    {
                        // ret doubles as the set of names already written, so a name seen again in
                        // a later source is skipped, matching what checkDuplicates logged as kept.
                        if (ret.Contains(ze.Name))
                            continue;
                        ret.Add(ze.Name);

                        // Only the entry name is taken over from the source entry.
                        zipOutput.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(ze.Name));

                        int size = 2048;
                        byte[] data = new byte[2048];
                        // Copies the current entry's data in 2048-byte chunks until Read returns 0
                        // at the end of that entry.
                        while (true)
                        {
                            size = z.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                zipOutput.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    z.Close();
                }

            }

            // Closing completes the archive and closes the target file; the output is not a
            // complete zip before this.
            zipOutput.Close();

            // Entry names in the order they were written to the target.
            return ret;
        }

    }
}
