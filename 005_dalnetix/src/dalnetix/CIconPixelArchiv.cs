/*
 * Resolves image names to byte streams by looking first in an in-memory cache, then in a file
 * under the image directory, then in the zip archives in the order addArchiv added them. Whatever
 * is found is kept in the cache under the given name. Every hit returns a new MemoryStream copy
 * positioned at 0, so callers can dispose it without touching the cached bytes.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.SharpZipLib.Zip;

namespace dalnetix
{
  internal class CIconPixelArchiv
  {
    private List<ZipFile> zipList = null;
    private Dictionary<string, MemoryStream> cache = null;
    private string imageDir = null;

    internal CIconPixelArchiv(string _imageDir)
    {
      imageDir = _imageDir;

      zipList = new List<ZipFile>();
      cache = new Dictionary<string, MemoryStream>();
    }

    internal void addArchiv(Stream _archData)
    {
      try
      {
        // The zip is opened over the given stream and kept in the list; a stream that cannot be
        // opened as a zip is logged and skipped.
        ZipFile zipFile = new ZipFile(_archData);
        zipList.Add(zipFile);
      }
      catch (Exception e)
      {
        CLog.logError(GetType().FullName, e);
      }
    }

    internal Stream getIcon(string _iconName)
    {
      try
      {
        MemoryStream fileBuffer = null;

        try
        {
          if (cache.ContainsKey(_iconName))
          {
            cache[_iconName].Seek(0, SeekOrigin.Begin);
            fileBuffer = new MemoryStream();
            cache[_iconName].WriteTo(fileBuffer);
          }
          else
          {
            // aus dem Verzeichnis lesen
            if (imageDir != null)
            {
              // A directory read error is logged, and the lookup continues with the zip archives.
              try
              {
                string iconFile = imageDir + @"\" + _iconName;

                if (File.Exists(iconFile))
                {
                  byte[] icon = File.ReadAllBytes(iconFile);
                  MemoryStream iconBuffer = new MemoryStream(icon);
                  icon = null;
                  cache[_iconName] = iconBuffer;
                  cache[_iconName].Seek(0, SeekOrigin.Begin);
                  fileBuffer = new MemoryStream();
                  cache[_iconName].WriteTo(fileBuffer);
                }
              }
              catch (Exception e)
              {
                CLog.logError(GetType().FullName, e);
              }
            }
            if (fileBuffer == null)
            {
              ZipFile currentZipFile = null;
              int entryIndex = 0;
              foreach (ZipFile zipFile in zipList)
              {
                // FindEntry with true ignores case, and the first archive holding the entry wins;
                // the cache key keeps the caller's exact spelling.
                entryIndex = zipFile.FindEntry(_iconName, true);
                if (entryIndex >= 0)
                {
                  currentZipFile = zipFile;
                  break;
                }
              }
              if (currentZipFile != null)
              {
                Stream stream = currentZipFile.GetInputStream(entryIndex);
                MemoryStream iconBuffer = new MemoryStream();
                // Copies the entry in 10000-byte chunks until Read returns 0.
                byte[] buffer = new byte[10000];
                int size = stream.Read(buffer, 0, 10000);
                while (size > 0)
                {
                  iconBuffer.Write(buffer, 0, size);
                  size = stream.Read(buffer, 0, 10000);
                }

                cache[_iconName] = iconBuffer;
                cache[_iconName].Seek(0, SeekOrigin.Begin);
                fileBuffer = new MemoryStream();
                cache[_iconName].WriteTo(fileBuffer);
              }
            }
          }
        }
        catch (Exception e)
        {
          CLog.logError(GetType().FullName, e);
        }

        if (fileBuffer != null)
        {
          fileBuffer.Seek(0, SeekOrigin.Begin);
          return fileBuffer;
        }
      }
      catch (Exception e)
      {
        CLog.logError(GetType().FullName, e);
      }

      // Null means the name was found nowhere or reading failed.
      return null;
    }
  }
}
