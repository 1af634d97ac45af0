/*
 * Renders short text codes into GIF images, and resizes, watermarks and saves System.Drawing
 * images. Resizing scales both sides by one ratio so the aspect ratio is kept, and DownSize only
 * calls ChangeSize when the image exceeds a limit. Watermarking runs from a file path to a decoded
 * image, then to a size and anchor point derived from the target, then to the drawing overload
 * that blends the watermark at reduced opacity. Several methods return the same image instance
 * they were given rather than a copy, so callers must track which object they own and dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace LordaTor.DrawingUtility
{
    public class Image
    {
        /// <summary>
        /// Produces GIF bytes of the text drawn bold with a blue-to-dark-red gradient; the width
        /// grows 12.5 pixels per character and the height is fixed at 22.
        /// </summary>
        public static Byte[] GenerateVerificationCode(String verificationCode)
        {
            Bitmap bitmap = null;
            Graphics graphics = null;
            System.IO.MemoryStream memoryStream = null;
            try
            {
                // Ceiling keeps odd lengths from truncating: 5 characters give 62.5, rounded up to
                // 63 pixels wide.
                bitmap = new Bitmap((Int32)Math.Ceiling(verificationCode.Length * 12.5), 22);
                graphics = Graphics.FromImage(bitmap);
                memoryStream = new System.IO.MemoryStream();
                graphics.Clear(Color.White);
                Font font = new Font("宋体", 14, FontStyle.Bold);
                System.Drawing.Drawing2D.LinearGradientBrush linearGradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(
                    new Rectangle(0, 0, bitmap.Width, bitmap.Height), Color.Blue, Color.DarkRed, 1.2f, true);
                // The 2-pixel offset from the top-left keeps glyphs off the edge.
                graphics.DrawString(verificationCode, font, linearGradientBrush, 2, 2);
                bitmap.Save(memoryStream, ImageFormat.Gif);
                // ToArray copies the encoded bytes out before the finally block disposes the
                // stream.
                return memoryStream.ToArray();
            }
            finally
            {
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }
                if (graphics != null)
                {
                    graphics.Dispose();
                }
                if (memoryStream != null)
                {
                    memoryStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Lists the pixel formats that AddWatermarkImage sends through a redraw onto a new 64bpp
        /// ARGB bitmap instead of drawing on them directly.
        /// </summary>
        private static bool IsPixelFormatIndexed(PixelFormat pixelFormat)
        {
            if (PixelFormat.Undefined.Equals(pixelFormat))
            {
                return true;
            }
            if (PixelFormat.Undefined.Equals(pixelFormat))
            {
                return true;
            }
            if (PixelFormat.Format16bppArgb1555.Equals(pixelFormat))
            {
                return true;
            }
            if (PixelFormat.Format1bppIndexed.Equals(pixelFormat))
            {
                return true;
            }
            if (PixelFormat.Format4bppIndexed.Equals(pixelFormat))
            {
                return true;
            }
            if (PixelFormat.Format8bppIndexed.Equals(pixelFormat))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scales the image to fit inside width by height while keeping its aspect ratio. A
        /// non-positive bound is ignored, and the result is a new Bitmap, which is larger than the
        /// source when the image is smaller than the bounds.
        /// </summary>
        public static System.Drawing.Image ChangeSize(System.Drawing.Image image, Int32 width, Int32 height)
        {
            if (width <= 0 && height <= 0)
            {
                // With no usable bound, the original instance comes back unchanged, not a copy.
                return image;
            }
            Double ratio = 1;
            // Picks the side needing the larger reduction. For 800x600 into 400x400, 600/400=1.5
            // is below 800/400=2, so the width ratio 2 is used and the result is 400x300.
            if (width <= 0 || (height > 0 && ((Double)image.Height / (Double)height) >= ((Double)image.Width / (Double)width)))
            {
                ratio = Convert.ToDouble(image.Height) / Convert.ToDouble(height);
            }
            else
            {
                ratio = Convert.ToDouble(image.Width) / Convert.ToDouble(width);
            }
            return new Bitmap(image, Convert.ToInt32(image.Width / ratio), Convert.ToInt32(image.Height / ratio));
        }

        /// <summary>
        /// Works like ChangeSize but never enlarges: a bound that is non-positive or at least the
        /// image's size counts as satisfied.
        /// </summary>
        public static System.Drawing.Image DownSize(System.Drawing.Image image, Int32 width, Int32 height)
        {
            if ((width <= 0 || width >= image.Width) && (height <= 0 || height >= image.Height))
            {
                // For example, 800x600 with limits 1000 and 0 comes back as the same instance.
                return image;
            }
            return ChangeSize(image, width, height);
        }

        /// <summary>
        /// 从流读取图片并按比例缩小到指定范围内（不放大）。
        /// </summary>
        public static System.Drawing.Image DownSize(System.IO.Stream stream, Int32 width, Int32 height)
        {
            // The decoded image, or the resized copy made from it, is returned, so the caller owns
            // it.
            return DownSize(System.Drawing.Image.FromStream(stream), width, height);
        }

        /// <summary>
        /// Draws the watermark stretched into the given rectangle at 30% opacity, with pure opaque
        /// green made fully transparent so it can serve as a mask colour.
        /// </summary>
        public static System.Drawing.Image AddWatermarkImage(System.Drawing.Image image, System.Drawing.Image watermark, Int32 watermarkPointX, Int32 watermarkPointY, Int32 watermarkWidth, Int32 watermarkHeight)
        {
            ColorMap colorMap = new ColorMap();
            // Only exactly (255,0,255,0) is remapped; near-green pixels keep their colour.
            colorMap.OldColor = Color.FromArgb(255, 0, 255, 0);
            colorMap.NewColor = Color.FromArgb(0, 0, 0, 0);
            ColorMap[] colorMaps = new ColorMap[] { colorMap };
            Single[][] colorMatrixElements = { 
				new Single[] {1.0f,  0.0f,  0.0f,  0.0f, 0.0f},
				new Single[] {0.0f,  1.0f,  0.0f,  0.0f, 0.0f},
				new Single[] {0.0f,  0.0f,  1.0f,  0.0f, 0.0f},
				new Single[] {0.0f,  0.0f,  0.0f,  0.3f, 0.0f},
				new Single[] {0.0f,  0.0f,  0.0f,  0.0f, 1.0f}
			};
            // The 0.3 in the fourth row multiplies each pixel's alpha, which gives 30% opacity;
            // the other channels pass through unchanged.
            ColorMatrix colorMatrix = new ColorMatrix(colorMatrixElements);
            ImageAttributes imageAttributes = new ImageAttributes();
            imageAttributes.SetRemapTable(colorMaps, ColorAdjustType.Bitmap);
            imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            Bitmap bitmap = null;
            Graphics graphics = null;
            try
            {
                // GDI+ cannot create a Graphics on an indexed pixel format, so the image is first
                // copied onto a new 64bpp ARGB bitmap.
                if (IsPixelFormatIndexed(image.PixelFormat))
                {
                    bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format64bppArgb);
                    graphics = Graphics.FromImage(bitmap);
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    graphics.DrawImage(image, 0, 0);
                    graphics.DrawImage(watermark, new System.Drawing.Rectangle(watermarkPointX, watermarkPointY, watermarkWidth, watermarkHeight), 0, 0, watermark.Width, watermark.Height, GraphicsUnit.Pixel, imageAttributes);
                    // Returns the new bitmap and leaves the caller's image unchanged.
                    return bitmap;
                }
                else
                {
                    // For other formats, the caller's image itself is drawn on and returned, so
                    // its pixels change.
                    graphics = Graphics.FromImage(image);
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    graphics.DrawImage(watermark, new System.Drawing.Rectangle(watermarkPointX, watermarkPointY, watermarkWidth, watermarkHeight), 0, 0, watermark.Width, watermark.Height, GraphicsUnit.Pixel, imageAttributes);
                    return image;
                }
            }
            catch (System.Exception exception)
            {
                // Only the bitmap created here is disposed on failure; the caller's images are
                // left alone.
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }
                throw exception;
            }
            finally
            {
                // Runs on every path, including after a successful return.
                imageAttributes.Dispose();
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
        }

        /// <summary>
        /// Sizes the watermark to about a quarter of the image along the limiting side, places it
        /// at the chosen anchor with a 10-pixel margin, and then delegates to the rectangle
        /// overload.
        /// </summary>
        public static System.Drawing.Image AddWatermarkImage(System.Drawing.Image image, System.Drawing.Image watermark, WatermarkPosition watermarkPositionMode)
        {
            Double ratio = 1;
            if (image.Width > watermark.Width * 4 && image.Height > watermark.Height * 4)
            {
                ratio = 1;
            }
            else if (image.Width > watermark.Width * 4 && image.Height < watermark.Height * 4)
            {
                // image.Height / 4 is integer division done before conversion, so a height of 301
                // gives 75.
                ratio = Convert.ToDouble(image.Height / 4) / Convert.ToDouble(watermark.Height);
            }
            else if (image.Width < watermark.Width * 4 && image.Height > watermark.Height * 4)
            {
                // For a 400x300 image and a 200x50 watermark, 300 exceeds 200 but 400 does not
                // exceed 800, so the ratio is (400/4)/200 = 0.5 and the watermark becomes 100x25.
                ratio = Convert.ToDouble(image.Width / 4) / Convert.ToDouble(watermark.Width);
            }
            else if ((image.Width * watermark.Height) > image.Height * watermark.Width)
            {
                // Reached when no earlier branch matches, including exact equality; comparing
                // cross products tells whether the image is wider in aspect than the watermark
                // without dividing.
                ratio = Convert.ToDouble(image.Height / 4) / Convert.ToDouble(watermark.Height);
            }
            else
            {
                ratio = Convert.ToDouble(image.Width / 4) / Convert.ToDouble(watermark.Width);
            }
            Int32 width = (Int32)(watermark.Width * ratio);
            Int32 height = (Int32)(watermark.Height * ratio);
            // TopLeft, and any value not matched below, keeps this 10-pixel offset from the
            // top-left corner.
            Int32 pointX = 10;
            Int32 pointY = 10;
            if (watermarkPositionMode == WatermarkPosition.TopRight)
            {
                // With the 100-pixel-wide watermark on a 400-pixel image, x = 400-100-10 = 290.
                pointX = image.Width - width - 10;
            }
            else if (watermarkPositionMode == WatermarkPosition.Center)
            {
                // Integer division puts any odd leftover pixel on the right or bottom.
                pointX = (image.Width - width) / 2;
                pointY = (image.Height - height) / 2;
            }
            else if (watermarkPositionMode == WatermarkPosition.BottomRight)
            {
                pointX = image.Width - width - 10;
                pointY = image.Height - height - 10;
            }
            else if (watermarkPositionMode == WatermarkPosition.BottomLeft)
            {
                pointY = image.Height - height - 10;
            }
            return AddWatermarkImage(image, watermark, pointX, pointY, width, height);
        }

        public static System.Drawing.Image AddWatermarkImage(System.Drawing.Image image, String physicalWatermarkImagePath, WatermarkPosition watermarkPositionMode)
        {
            System.Drawing.Image watermark = null;
            try
            {
                // Reading all bytes first means the decoded image is not tied to an open file
                // handle.
                watermark = System.Drawing.Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(physicalWatermarkImagePath)));
                return AddWatermarkImage(image, watermark, watermarkPositionMode);
            }
            finally
            {
                if (watermark != null)
                {
                    // Disposed only after drawing has finished, since the drawing overload reads
                    // from it.
                    watermark.Dispose();
                }
            }
        }

        /// <summary>
        /// Encodes at quality 100 with the codec whose format ID matches imageFormat.
        /// </summary>
        public static void Save(System.Drawing.Image image, System.IO.Stream stream, ImageFormat imageFormat)
        {
            //针对图片质量的设置参数：
            EncoderParameter encoderParameterQuality = new EncoderParameter(Encoder.Quality, 100L);
            //加入到图片处理参数集合：
            EncoderParameters encoderParameters = new EncoderParameters(1);
            encoderParameters.Param[0] = encoderParameterQuality;
            //初始化图像格式编码器：
            ImageCodecInfo imageCodecInfo = GetCodecInfo(imageFormat);
            //使用参数集合保存图片：			
            image.Save(stream, imageCodecInfo, encoderParameters);
        }

        /// <summary>
        /// 把图片保存到文件，格式由扩展名决定（.jpg/.jpeg、.png、.bmp，其他为 GIF）。
        /// </summary>
        public static void Save(String physicalPath, System.Drawing.Image image)
        {
            // Lower-casing lets "photo.JPG" map to JPEG; an unlisted extension such as ".tif"
            // falls back to GIF.
            String extension = System.IO.Path.GetExtension(physicalPath).ToLower();
            ImageFormat imageFormat = extension == ".jpg" || extension == ".jpeg" ? ImageFormat.Jpeg : extension == ".png" ? ImageFormat.Png : extension == ".bmp" ? ImageFormat.Bmp : ImageFormat.Gif;
            // FileMode.Create overwrites any existing file at the path.
            using (System.IO.FileStream fileStream = new System.IO.FileStream(physicalPath, System.IO.FileMode.Create))
            {
                Save(image, fileStream, imageFormat);
            }
        }

        /// <summary>
        /// Scans the installed codecs for a FormatID equal to the format's Guid and returns null
        /// when none matches.
        /// </summary>
        private static ImageCodecInfo GetCodecInfo(ImageFormat imageFormat)
        {
            ImageCodecInfo[] imageCodecInfoCollection = ImageCodecInfo.GetImageDecoders();

            for (Int32 index = 0; index < imageCodecInfoCollection.Length; index++)
            {
                if (imageCodecInfoCollection[index].FormatID == imageFormat.Guid)
                {
                    return imageCodecInfoCollection[index];
                }
            }
            return null;
        }
    }
}
