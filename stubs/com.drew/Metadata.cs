// Stand-in for the com.drew metadata library: hands on to MetadataExtractor, which does the reading.
using System;
using System.Collections;

using MetadataExtractor;

namespace com.drew.metadata
{
	public class MetadataException : Exception
	{
		public MetadataException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class Metadata
	{
		private ArrayList _Directories = new ArrayList();

		internal Metadata(System.Collections.Generic.IEnumerable<MetadataExtractor.Directory> directories)
		{
			foreach(MetadataExtractor.Directory directory in directories)
			{
				_Directories.Add(Directory.Wrap(directory));
			}
		}

		public IEnumerator GetDirectoryIterator()
		{
			return _Directories.GetEnumerator();
		}

		/// <summary>
		/// Returns the directory of that kind, or an empty one when the file has none.
		/// </summary>
		public Directory GetDirectory(Type type)
		{
			foreach(Directory directory in _Directories)
			{
				if(directory.GetType() == type)
				{
					return directory;
				}
			}
			return (Directory) Activator.CreateInstance(type, true);
		}
	}

	public class Directory
	{
		private MetadataExtractor.Directory _Directory;

		internal Directory(MetadataExtractor.Directory directory)
		{
			_Directory = directory;
		}

		/// <summary>
		/// Each kind of directory gets a type of its own, so that callers can tell kinds apart by
		/// GetType().
		/// </summary>
		internal static Directory Wrap(MetadataExtractor.Directory directory)
		{
			if(directory is MetadataExtractor.Formats.Exif.ExifIfd0Directory)
			{
				return new com.drew.metadata.exif.ExifDirectory(directory);
			}
			Type kind = typeof(DirectoryOfKind<>).MakeGenericType(directory.GetType());
			return (Directory) Activator.CreateInstance(kind, new object[]{directory});
		}

		public IEnumerator GetTagIterator()
		{
			ArrayList tags = new ArrayList();
			foreach(MetadataExtractor.Tag tag in _Directory.Tags)
			{
				tags.Add(new Tag(tag));
			}
			return tags.GetEnumerator();
		}

		public bool ContainsTag(int tagType)
		{
			return _Directory.ContainsTag(tagType);
		}

		/// <summary>
		/// Null when the tag is absent; several strings come back joined by commas.
		/// </summary>
		public string GetString(int tagType)
		{
			if(_Directory.GetObject(tagType) is StringValue[])
			{
				return string.Join(",", _Directory.GetStringArray(tagType));
			}
			return _Directory.GetString(tagType);
		}

		public override string ToString()
		{
			return _Directory.Name;
		}
	}

	internal class DirectoryOfKind<TKind> : Directory where TKind : MetadataExtractor.Directory
	{
		public DirectoryOfKind(MetadataExtractor.Directory directory) : base(directory)
		{
		}
	}

	public class Tag
	{
		private MetadataExtractor.Tag _Tag;

		internal Tag(MetadataExtractor.Tag tag)
		{
			_Tag = tag;
		}

		public string GetTagName()
		{
			return _Tag.Name;
		}

		public string GetDescription()
		{
			return _Tag.Description;
		}
	}
}
