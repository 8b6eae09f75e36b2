/*
 * Serves XAML vector icons out of ZIP archives and pools the WPF Canvas objects built from them.
 * getIcon looks an entry name up in the archives in the order they were added, copies the first
 * match into a MemoryStream and caches it by name. buildIcon parses such a stream into a Canvas,
 * and getDepotIcon hands out a pooled Canvas or builds a new one. returnDepotIcon puts a Canvas
 * back into the pool for its name. Failures are logged through CLog and become a null result
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;

using ICSharpCode.SharpZipLib.Zip;

namespace dalnetix
{
    //-------------------------------------------------------
    internal class CIconVectorArchiv
    {
        /// <summary>
        /// Archives in the order addArchiv received them; getIcon stops at the first one holding
        /// the entry, so an earlier archive shadows a later one with the same entry name.
        /// </summary>
        List<ZipFile> zipList;
        /// <summary>
        /// Entry bytes keyed by the exact name passed to getIcon; entries are never removed.
        /// </summary>
        Dictionary<string, MemoryStream> cache;
        /// <summary>
        /// Idle canvases per icon name, filled at the end by returnDepotIcon and taken from the
        /// front by getDepotIcon.
        /// </summary>
        Dictionary<string, List<Canvas>> depot;
        string archName = "";
        //-------------------------------------------------------
        internal CIconVectorArchiv()
        {
            zipList = new List<ZipFile>();
            cache = new Dictionary<string, MemoryStream>();
            depot = new Dictionary<string, List<Canvas>>();
        }

        //-------------------------------------------------------
        internal void addArchiv(Stream _archData)
        {
            try
            {
                // A stream that ZipFile cannot read as an archive throws here; the error is logged
                // and the archive is simply not added.
                ZipFile z = new ZipFile(_archData);
                zipList.Add(z);
            }
            catch (Exception ex)
            {
                CLog.logError("Quad", ex);
            }
        }

        //-------------------------------------------------------
        internal void addArchiv(String _archFile)
        {
            try
            {
                ZipFile z = new ZipFile(_archFile);
                zipList.Add(z);
            }
            catch (Exception ex)
            {
                CLog.logError("Quad", _archFile, ex);
            }
        }
        // --- DEPOT -------------------------------------------
        int cntCreate;
        /// <summary>
        /// These counters only tally calls. cntCreate counts every getIcon call and cntCreateNull
        /// the calls that found nothing. cntDepotGet and cntDepotReturn count pool requests and
        /// returns, cntDepotSize the canvases currently idle, and cntDepotListen the names that got
        /// a pool list.
        /// </summary>
        int cntCreateNull;
        int cntDepotGet;
        int cntDepotReturn;
        int cntDepotSize;
       
        int cntDepotListen;
        int infoCounter;
        //-------------------------------------------------------
        internal Canvas getDepotIcon(string _iconName)
        {
            Canvas icoCanvas = null;

            try
            {
                cntDepotGet++;

                if (depot.ContainsKey(_iconName))
                {
                    List<Canvas> schleifenList = depot[_iconName];
                    // An existing but empty list means every canvas for this name is handed out,
                    // so a new one is built; a built canvas leaves cntDepotSize alone, because
                    // that counter only tracks idle ones.
                    if (schleifenList.Count > 0)
                    {
                        icoCanvas = schleifenList[0];
                        schleifenList.RemoveAt(0);
                        cntDepotSize--;
                    }
                    else
                    {
                        icoCanvas = buildIcon(_iconName);
                    }
                }
                else
                {
                    icoCanvas = buildIcon(_iconName);
                }
            }
            catch (Exception ex)
            {
                CLog.logError("Quad", "getDepotIcon: " + _iconName, ex);
            }

            // Null when building failed, so callers must handle a missing icon.
            return icoCanvas;
        }

        //-------------------------------------------------------
        internal void returnDepotIcon(string _iconName, Canvas _icoCanvas)
        {
            try
            {
                //  Remove animation: 
                _icoCanvas.RenderTransform = null;

                // The counters move only after the transform is cleared, so a null canvas throws
                // first, is logged, and leaves the counts and the pool unchanged.
                cntDepotReturn++;
                cntDepotSize++;

                if (depot.ContainsKey(_iconName) == true)
                {
                    List<Canvas> schleifenList = depot[_iconName];
                    // Nothing checks whether this canvas is already in the list, so returning it
                    // twice puts it in the pool twice.
                    schleifenList.Add(_icoCanvas);
                }
                else
                {
                    List<Canvas> schleifenList = new List<Canvas>();
                    schleifenList.Add(_icoCanvas);
                    depot[_iconName] = schleifenList;
                    cntDepotListen++;
                }
            }
            catch (Exception ex)
            {
                CLog.logError("Quad", "returnDepotIcon: " + _iconName, ex);
            }

        }

        //-------------------------------------------------------
        private Canvas buildIcon(string _iconName)
        {
            Canvas icoCanvas = null;

            try
            {
                Stream s = getIcon(_iconName);
                if (s == null)
                {
                    // A name found in no archive falls back to the entry "dummy.xaml"; if that is
                    // missing too, XmlReader.Create gets null and throws, and the method logs and
                    // returns null.
                    s = getIcon("dummy.xaml");
                }
                XmlReader xml = XmlReader.Create(s);
                // The cast throws InvalidCastException when the XAML root is not a Canvas; that is
                // logged and null is returned.
                icoCanvas = (Canvas)XamlReader.Load(xml);
            }
            catch (Exception ex)
            {
                CLog.logError("Quad", "buildIcon: " + _iconName, ex);
            }

            return icoCanvas;
        }
        //-------------------------------------------------------
        internal Stream getIcon(string _iconName)
        {
            //-----------------------------------------------
            try
            {
                cntCreate++;

                MemoryStream ms = null;

                if (cache.ContainsKey(_iconName) == true)
                {
                    ms = cache[_iconName];
                    // Every cache hit returns the same MemoryStream instance rewound to position
                    // 0, so a reader must be done with it before the next getIcon for this name
                    // moves it again.
                    ms.Seek(0, SeekOrigin.Begin);
                    return ms;
                }

                ZipFile zipFile = null;
                int idx = 0;
                foreach (ZipFile zf in zipList)
                {
                    // FindEntry runs with ignoreCase true, so "Icon.xaml" finds "icon.xaml"; the
                    // cache key keeps the caller's spelling, so each spelling gets its own cache
                    // entry.
                    idx = zf.FindEntry(_iconName, true);
                    if (idx >= 0)
                    {
                        zipFile = zf;
                        break;
                    }
                }
                if (zipFile != null)
                {
                    Stream s = zipFile.GetInputStream(idx);
                    ms = new MemoryStream();
                    byte[] data = new byte[10000];
                    // Copies in 10000-byte chunks until Read returns 0; for example, a 25000-byte
                    // entry could arrive as 10000, 10000 and 5000 bytes.
                    int r = s.Read(data, 0, 10000);
                    while (r > 0)
                    {
                        ms.Write(data, 0, r);
                        r = s.Read(data, 0, 10000);
                    }

                    cache[_iconName] = ms;
                    ms.Seek(0, SeekOrigin.Begin);
                    return ms;
                }
            }
            catch (Exception ex)
            {
                CLog.logError("Quad", "getIcon: " + _iconName, ex);
            }

            // Reached when no archive has the entry or when an exception was logged.
            cntCreateNull++;
            return null;
        }

    }

}
