/*
 * Shows one raster image, looked up by name in a shared archive, inside a clipped canvas whose
 * size and scale follow global settings. init must run first, because it sets the static scale
 * factors, fit mode and archive that all instances use; addArchiv then feeds archive data into
 * that archive. An instance gets its position, size and image name from CIconPixelData or from
 * direct arguments. run creates the inner Image and loads the picture through calcImage, the
 * _image property swaps pictures later, and clear detaches the Image and the control from its
 * parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;


namespace dalnetix
{
  public class CIconPixel : Canvas
  {
    /// <summary>
    /// Global scale factors; the -1 default keeps calcImage from applying them until init sets
    /// positive values.
    /// </summary>
    private static double scaleWidth = -1;
    private static double scaleHeight = -1;
    /// <summary>
    /// Fit mode read by calcImage: 1 scales so the picture covers the whole area, 2 scales so it
    /// fits inside it, and any other value adds no fit factor.
    /// </summary>
    private static int scaleImage = 0;

    private int myTop = 0;
    private int myLeft = 0;
    private int myWidth = 0;
    private int myHeight = 0;

    private string imageName = "";
    private Image myImageLoad = null;
    private static CIconPixelArchiv imageArchiv;
    private static string imageDir;
    /// <summary>
    /// Picture size calcImage last laid out for; a repeat call with the same size does nothing.
    /// </summary>
    private double baseWidth = 0;
    private double baseHeight = 0;
    private Canvas myParent = null;

    public static void init(double _scaleWidth, double _scaleHeight, int _scaleImage, string _imageDir)
    {
      try
      {
        imageArchiv = new CIconPixelArchiv(_imageDir);

        scaleWidth = _scaleWidth;
        scaleHeight = _scaleHeight;
        scaleImage = _scaleImage;
        imageDir = _imageDir;
      }
      catch (Exception e)
      {
        CLog.logError(typeof(CIconPixel).FullName, e);
      }
    }

    public CIconPixel(CIconPixelData _data)
    {
      loadData(_data);
    }

    public CIconPixel(string _imageName, int _left, int _top, int _width, int _height)
    {
      imageName = _imageName;
      myLeft = _left;
      myTop = _top;
      myWidth = _width;
      myHeight = _height;
    }

    public static void addArchiv(Stream _archData)
    {
      imageArchiv.addArchiv(_archData);
    }

    public void run(Canvas _parent)
    {
      myParent = _parent;
      // run() executes before the control is added to _parent, so it never reads the parent.
      run();
      _parent.Children.Add(this);
    }

    public void run()
    {
      try
      {
        SetValue(Canvas.LeftProperty, (double)myLeft);
        SetValue(Canvas.TopProperty, (double)myTop);
        ClipToBounds = true;

        myImageLoad = new Image();
        Children.Add(myImageLoad);
        if (imageName != null && imageName.Length > 0)
        {
          BitmapImage image = new BitmapImage();

          Stream stream = imageArchiv.getIcon(imageName);
          using (stream)
          {
            // getIcon returns null when no archive or directory holds the name; the Image then
            // stays empty but visible.
            if (stream != null)
            {
              image.BeginInit();
              image.CacheOption = BitmapCacheOption.OnLoad; // der Stream wird gleich geschlossen
              image.StreamSource = stream;
              image.EndInit();

              calcImage(image.Width, image.Height);

              myImageLoad.Source = image;
            }
          }
        }
        else
        {
          myImageLoad.Visibility = Visibility.Collapsed;
        }
      }
      catch (Exception ex)
      {
        CLog.logError(this.GetType().FullName, ex);
      }
    }

    private void calcImage(double _width, double _height)
    {
      // Example with scale 2 in both directions, area 100x50 and a 400x100 picture: the extensions
      // become 200x100 and htmlScale 0.5. Mode 1 takes max(0.5, 1) = 1, so the canvas is 200x100
      // at scale 0.5 and the picture sits at left -100, top 0, cropped at the sides. Mode 2 takes
      // 0.5, giving scale 0.25, a 400x200 canvas and the picture at left 0, top 50.
      if (baseWidth != _width || baseHeight != _height)
      {
        // faktor in Idee umrechnen
        double extensionHorizontal = myWidth;
        double extensionVertical = myHeight;
        double htmlScaleX = 0;
        double htmlScaleY = 0;
        if (scaleWidth > 0 && scaleHeight > 0)
        {
          htmlScaleX = 1 / scaleWidth;
          htmlScaleY = 1 / scaleHeight;
          extensionHorizontal = extensionHorizontal * scaleWidth;
          extensionVertical = extensionVertical * scaleHeight;
        }

        // Skalierungsfaktoren für das Bild
        if (scaleImage == 1)
        {
          double scaleX = (double)extensionHorizontal / _width;
          double scaleY = (double)extensionVertical / _height;
          htmlScaleX *= Math.Max(scaleX, scaleY);
          htmlScaleY *= Math.Max(scaleX, scaleY);
        }
        else if (scaleImage == 2)
        {
          double scaleX = (double)extensionHorizontal / _width;
          double scaleY = (double)extensionVertical / _height;
          htmlScaleX *= Math.Min(scaleX, scaleY);
          htmlScaleY *= Math.Min(scaleX, scaleY);
        }

        // Without positive global scales both factors stay 0 whatever the mode, so the canvas
        // keeps the data size and the picture is centered at its own size.
        if (htmlScaleX > 0 && htmlScaleY > 0)
        {
          this.Width = myWidth / htmlScaleX;
          this.Height = myHeight / htmlScaleY;
          this.RenderTransform = new ScaleTransform(htmlScaleX, htmlScaleY);
        }
        else
        {
          this.Width = myWidth;
          this.Height = myHeight;
        }

        // Centers the picture on the unscaled canvas; negative offsets mean the picture is larger
        // than the canvas and gets clipped.
        myImageLoad.SetValue(Canvas.TopProperty, (this.Height - _height) / 2.0);
        myImageLoad.SetValue(Canvas.LeftProperty, (this.Width - _width) / 2.0);

        baseWidth = _width;
        baseHeight = _height;
      }
    }

    public void clear()
    {
      try
      {
        if (myImageLoad != null)
        {
          Children.Remove(myImageLoad);
          myImageLoad = null;
        }

        if (myParent != null)
        {
          myParent.Children.Remove(this);
          myParent = null;
        }
      }
      catch (Exception e)
      {
        CLog.logError(this.GetType().FullName, e);
      }
    }

    public string _image
    {
      get
      {
        return imageName;
      }
      set
      {
        try
        {
          // Depends on the Image created by run: before run or after clear, touching myImageLoad
          // throws, and that is caught and logged after imageName has already changed.
          if (imageName != value)
          {
            imageName = value;

            if (imageName != null && imageName.Length > 0)
            {
              BitmapImage image = new BitmapImage();

              Stream iconData = imageArchiv.getIcon(imageName);
              using (iconData)
              {
                // When the name is not found, imageName changes but the previous picture and
                // visibility stay.
                if (iconData != null)
                {
                  image.BeginInit();
                  image.CacheOption = BitmapCacheOption.OnLoad; // der Stream wird gleich geschlossen
                  image.StreamSource = iconData;
                  image.EndInit();
                  calcImage(image.Width, image.Height);
                  myImageLoad.Source = image;
                  myImageLoad.Visibility = Visibility.Visible;
                }
              }
            }
            else
            {
              myImageLoad.Visibility = Visibility.Collapsed;
            }
          }
        }
        catch (Exception e)
        {
          CLog.logError(this.GetType().FullName, e);
        }
      }
    }

    private void loadData(CIconPixelData _data)
    {
      try
      {
        if (_data.myLeft != null)
        {
          // int.Parse throws on non-numeric text; the catch logs it, and every later field,
          // including the image name, keeps its default.
          myLeft = int.Parse(_data.myLeft);
        }

        if (_data.myTop != null)
        {
          myTop = int.Parse(_data.myTop);
        }

        if (_data.myWidth != null)
        {
          myWidth = int.Parse(_data.myWidth);
        }

        if (_data.myHeight != null)
        {
          myHeight = int.Parse(_data.myHeight);
        }

        if (_data.myId != null && _data.myId.Length > 0)
        {
          imageName = _data.myId;
        }
      }
      catch (Exception e)
      {
        CLog.logError(this.GetType().FullName, e);
      }
    }
  }
}
