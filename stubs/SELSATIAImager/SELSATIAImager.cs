// Stand-in for the maker's image converter SELSATIAImager.exe (not in the project), started by config_lib's ImageConverter.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;

namespace SELSATIAImager
{
    /// <summary>
    /// SELSATIAImager.exe &lt;config&gt; &lt;source&gt; &lt;target&gt;: writes for every &lt;size name width height/&gt;
    /// of the config file a scaled PNG copy of each image of the source folder into &lt;target&gt;/&lt;name&gt;/.
    /// </summary>
    public static class CImager
    {
        private static readonly string[] imageTypes = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };

        public static int Main(string[] args)
        {
            if (args.Length < 3 || !File.Exists(args[0]) || !Directory.Exists(args[1]))
            {
                Console.Error.WriteLine("usage: SELSATIAImager.exe <converter.config.xml> <source folder> <target folder>");
                return 1;
            }
            XmlDocument config = new XmlDocument();
            config.XmlResolver = null;
            config.Load(args[0]);
            foreach (XmlElement size in config.SelectNodes("converter/size"))
            {
                string target = Path.Combine(args[2], size.GetAttribute("name"));
                int width = int.Parse(size.GetAttribute("width"));
                int height = int.Parse(size.GetAttribute("height"));
                Directory.CreateDirectory(target);
                foreach (string file in Directory.GetFiles(args[1]))
                {
                    if (Array.IndexOf(imageTypes, Path.GetExtension(file).ToLowerInvariant()) < 0)
                        continue;
                    using (Image source = Image.FromFile(file))
                    using (Bitmap scaled = new Bitmap(width, height))
                    {
                        using (Graphics g = Graphics.FromImage(scaled))
                        {
                            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            g.DrawImage(source, 0, 0, width, height);
                        }
                        scaled.Save(Path.Combine(target, Path.GetFileName(file)), ImageFormat.Png);
                    }
                }
            }
            return 0;
        }
    }
}
