/*
 * Decodes images from byte arrays with System.Drawing, draws one image over another, and returns
 * the result encoded as PNG. CreateBitmap makes a blank 32-bit ARGB image encoded as BMP, which
 * can be passed back in as a canvas.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
namespace Fenledex.ImageTools
{
	public class ImageBlender
	{
		public static byte[] CreateBitmap(int w, int h)
		{
			using Bitmap img = new Bitmap(w, h, PixelFormat.Format32bppArgb);
			using MemoryStream ms = new MemoryStream();
			img.Save(ms, ImageFormat.Bmp);
			return ms.ToArray();
		}

		/// <summary>
		/// The output takes the first image's width and height. Both images are drawn at the
		/// top-left corner, the second over the first, so any part of the second that lies past the
		/// first's bounds is cut off.
		/// </summary>
		public static byte[] Blend(byte[] img1Raw,byte[] img2Raw)
		{
            
            using MemoryStream img1Stream = new MemoryStream(img1Raw);
            using Bitmap img1 = new Bitmap(img1Stream);
            using MemoryStream img2Stream = new MemoryStream(img2Raw);
            using Bitmap img2 = new Bitmap(img2Stream);

         
            using Bitmap result = new Bitmap(img1.Width, img1.Height, PixelFormat.Format32bppArgb);

           
            using Graphics g = Graphics.FromImage(result);
            g.DrawImage(img1, Point.Empty);
            g.DrawImage(img2, Point.Empty);
            using MemoryStream ms = new MemoryStream();
            result.Save(ms, ImageFormat.Png);
            return ms.ToArray();
		}

		/// <summary>
		/// Draws the source scaled into the given rectangle directly on the decoded canvas, which
		/// keeps its own size. Graphics.FromImage throws if the canvas decodes to an indexed pixel
		/// format.
		/// </summary>
		public static byte[] Blend(byte[] canvasRaw, byte[] sourceRaw, int destinationX,int destinationY,int destinationW,int destinationH)
		{

            using MemoryStream canvasStream = new MemoryStream(canvasRaw);
            using Bitmap canvas = new Bitmap(canvasStream);
            using MemoryStream sourceStream = new MemoryStream(sourceRaw);
            using Bitmap source = new Bitmap(sourceStream);
            
            using Graphics g = Graphics.FromImage(canvas);
            g.DrawImage(source, destinationX,destinationY,destinationW,destinationH);
            using MemoryStream ms = new MemoryStream();
            canvas.Save(ms, ImageFormat.Png);
            return ms.ToArray();
		}
	}
}
