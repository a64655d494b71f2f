/*
 * Gets a Windows shell thumbnail for a file as a System.Drawing Image, falling back in stages.
 * GetThumbnail first asks the shell for a thumbnail-only bitmap of the original file. If that
 * gives nothing, it asks again for a copy in a temp folder. If that also fails, it takes the
 * original file's icon and recolours it through FromIconToBitmap. fromHbitmapCopy round-trips a
 * bitmap through a GDI handle and frees the handle, and the optional pulldown step reads the
 * file's first 20 bytes and waits before the shell is queried.
 */
using System.IO;

using System.Drawing;
using Microsoft.WindowsAPICodePack.Shell;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;



namespace BaseThumbnailRetriever
{
	public static class BaseThumbnailGetter
	{
		[DllImport("gdi32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool DeleteObject(System.IntPtr hObject);

		/// <summary>
		/// Builds a new Image from a GDI handle made from the source bitmap. The finally block
		/// deletes that handle even if FromHbitmap throws.
		/// </summary>
		private static Image fromHbitmapCopy(Bitmap source)
		{
			System.IntPtr hBitmap = source.GetHbitmap();
			try
			{
				return Image.FromHbitmap(hBitmap);
			}
			finally
			{
				DeleteObject(hBitmap);
			}
		}
		private static string copyToTempFolder(string inFilePath)
		{
			// The copy keeps only the original file name. A same-named file already in this folder
			// is reused rather than overwritten, so two sources with one name in different folders
			// share one copy.
			string tempFolder = Path.Combine(Path.GetTempPath(), "shell-thumbnails", "tmp");
			if (!Directory.Exists(tempFolder))
			{
				Directory.CreateDirectory(tempFolder);
			}
			string tempCopyPath = Path.Combine(tempFolder, Path.GetFileName(inFilePath));
			if (!File.Exists(tempCopyPath))
			{
				File.Copy(inFilePath, tempCopyPath);
			}
			return tempCopyPath;
		}

		public static Image FromIconToBitmap(Icon icon)
		{
			Image image = null;
			using (Bitmap bitmap = icon.ToBitmap())
			{
				Graphics graphics = Graphics.FromImage(bitmap);
				ColorMap[] map = new ColorMap[]
				{
					new ColorMap
					{
						// FromArgb(0, 0, 0) has alpha 255, so only fully opaque pure black is
						// remapped to white. The bitmap is then drawn onto itself with this table.
						OldColor = Color.FromArgb(0, 0, 0),
						NewColor = Color.White
					}
				};
				ImageAttributes imageAttributes = new ImageAttributes();
				imageAttributes.SetRemapTable(map);
				Rectangle destRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
				graphics.DrawImage(bitmap, destRect, 0, 0, destRect.Width, destRect.Height, GraphicsUnit.Pixel, imageAttributes);
				image = fromHbitmapCopy(bitmap);
			}
			return image;
		}

		/// <summary>
		/// Opens with FileShare.ReadWrite so a file held open elsewhere can still be read. Five
		/// Int32 reads consume 20 bytes, and a shorter file throws EndOfStreamException. The call
		/// then blocks for two seconds.
		/// </summary>
		private static void filePullDown(string filePath)
		{
			FileStream input = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			BinaryReader reader = new BinaryReader(input);
			for (int i = 0; i < 5; i++)
			{
				reader.ReadInt32();
			}
			reader.Close();
			input.Close();
			System.Threading.Thread.Sleep(2000);
		}

		public static Image GetThumbnail(string filePath, bool pulldown = false)
		{
			if (pulldown)
			{
				BaseThumbnailGetter.filePullDown(filePath);
			}
			ShellFile file = ShellFile.FromFilePath(filePath);
			file.Thumbnail.FormatOption = ShellThumbnailFormatOption.ThumbnailOnly;
            Bitmap bmp = null;

            // Try, according to description; might not exist, so just ignore exception
            try
            {
                // A null result or an exception here both lead to the temp-copy attempt below.
                bmp = file.Thumbnail.Bitmap;
            }
            catch
			{
            }

			if (bmp == null)
			{
				string tempCopyPath = copyToTempFolder(filePath);
                var tempFile = ShellFile.FromFilePath(tempCopyPath);
                tempFile.Thumbnail.FormatOption = ShellThumbnailFormatOption.ThumbnailOnly;

                Bitmap tempBmp = null;
				// try, no Bitmap for 3ds max
				try
				{
					tempBmp = tempFile.Thumbnail.Bitmap;

				}
				catch
				{

				}

				if (tempBmp == null)
				{
					// The icon comes from the original file, not the copy. The copy is deleted
					// only after the icon has been converted.
					tempFile.Thumbnail.FormatOption = ShellThumbnailFormatOption.IconOnly;
					file.Thumbnail.FormatOption = ShellThumbnailFormatOption.IconOnly;
					Image image = BaseThumbnailGetter.FromIconToBitmap(file.Thumbnail.Icon);
					File.Delete(tempCopyPath);
					return image;

				}
				else
				{
					File.Delete(tempCopyPath);
					// The returned Image is a separate copy, so disposing tempBmp here does not
					// affect it.
					using (tempBmp)
					{
						return fromHbitmapCopy(tempBmp);
					}
				}
			}
			// On the first-attempt path the shell bitmap is returned as is, without
			// fromHbitmapCopy.
			return bmp;
		}
	}
}
