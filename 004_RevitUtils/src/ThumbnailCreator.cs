using System;
using System.Drawing;
using System.IO;
using System.Linq;

namespace RevitUtils
{
	/// <summary>
	/// Makes a thumbnail of a family file from the picture saved beside it (same name, .png/.jpg/.jpeg/.bmp)
	/// </summary>
	public class ThumbnailCreator : IDisposable
	{
		static readonly string[] PictureExtensions = { ".png", ".jpg", ".jpeg", ".bmp" };
		readonly int _width;
		readonly int _height;
		Bitmap _thumbnail;

		public ThumbnailCreator(int width, int height)
		{
			_width = width;
			_height = height;
		}

		public Bitmap GetThumbNail(string path)
		{
			string basePath = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path));
			string picture = PictureExtensions.Select(ext => basePath + ext).FirstOrDefault(File.Exists);
			if (picture == null)
				throw new FileNotFoundException("No picture beside the family file", path);
			using (Image source = Image.FromFile(picture))
			{
				_thumbnail = new Bitmap(source, _width, _height);
			}
			return _thumbnail;
		}

		public void Dispose()
		{
			if (_thumbnail != null)
				_thumbnail.Dispose();
		}
	}
}
