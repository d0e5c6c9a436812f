// Stand-in for the com.drew metadata library: hands on to MetadataExtractor, which does the reading.
using System;
using System.IO;

using com.drew.metadata;

namespace com.drew.imaging.jpg
{
	public class JpegProcessingException : MetadataException
	{
		public JpegProcessingException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class JpegMetadataReader
	{
		/// <summary>
		/// Throws JpegProcessingException for a file that can't be read as a JPEG; I/O errors stay
		/// IOException.
		/// </summary>
		public static Metadata ReadMetadata(FileInfo file)
		{
			try
			{
				return new Metadata(MetadataExtractor.Formats.Jpeg.JpegMetadataReader.ReadMetadata(file.FullName));
			}
			catch(MetadataExtractor.ImageProcessingException e)
			{
				throw new JpegProcessingException(e.Message, e);
			}
		}
	}
}
