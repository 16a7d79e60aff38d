// Stand-in for the NGif (Unity port) asset's GifEncoder.AnimatedGifEncoder: writes a real looping animated GIF, encoded by ImageSharp.
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using SixGif = SixLabors.ImageSharp.Formats.Gif;
using UnityEngine;

namespace GifEncoder
{
	/// <summary>
	/// Collects frames, each with the delay set when it was added, and writes them as a GIF that loops forever on Finish.
	/// Like NGif, the file is opened at construction, the first frame sets the size (later frames are drawn into that
	/// size at the top left) and each frame gets its own colour table.
	/// </summary>
	public class AnimatedGifEncoder
	{
		readonly FileStream file;
		Image<Rgba32> gif;
		int delay;

		public AnimatedGifEncoder(string file)
		{
			this.file = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None);
		}

		/// <summary>Sets the delay of the frames added from now on, in milliseconds (kept in hundredths of a second, rounded).</summary>
		public void SetDelay(int ms)
		{
			delay = (int)System.Math.Round(ms / 10.0f);
		}

		public void AddFrame(Texture2D frame)
		{
			using (Image<Rgba32> image = SixLabors.ImageSharp.Image.Load<Rgba32>(frame.EncodeToPNG()))
			{
				if (gif == null)
				{
					gif = image.Clone();
					gif.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay = delay;
					return;
				}
				ImageFrame<Rgba32> added;
				if (image.Width == gif.Width && image.Height == gif.Height)
					added = gif.Frames.AddFrame(image.Frames.RootFrame);
				else
					using (Image<Rgba32> canvas = new Image<Rgba32>(gif.Width, gif.Height))
					{
						canvas.Mutate(c => c.DrawImage(image, new Point(0, 0), 1f));
						added = gif.Frames.AddFrame(canvas.Frames.RootFrame);
					}
				added.Metadata.GetGifMetadata().FrameDelay = delay;
			}
		}

		/// <summary>Writes the GIF and closes the file. With no frames, the file holds only the header and trailer, as NGif's does.</summary>
		public void Finish()
		{
			using (file)
			{
				if (gif == null)
				{
					file.Write(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 0x3B }, 0, 7);
					return;
				}
				gif.Metadata.GetGifMetadata().RepeatCount = 0;
				gif.SaveAsGif(file, new SixGif.GifEncoder { ColorTableMode = SixGif.GifColorTableMode.Local });
				gif.Dispose();
				gif = null;
			}
		}
	}
}
