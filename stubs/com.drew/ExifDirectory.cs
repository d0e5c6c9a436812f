// Stand-in for the com.drew metadata library: hands on to MetadataExtractor, which does the reading.
namespace com.drew.metadata.exif
{
	/// <summary>
	/// The kind for EXIF IFD0; made empty when a file has no such directory.
	/// </summary>
	public class ExifDirectory : Directory
	{
		public static readonly int TAG_DATETIME = 306;

		internal ExifDirectory() : base(new MetadataExtractor.Formats.Exif.ExifIfd0Directory())
		{
		}

		internal ExifDirectory(MetadataExtractor.Directory directory) : base(directory)
		{
		}
	}
}
