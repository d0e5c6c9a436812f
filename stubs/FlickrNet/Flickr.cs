// Stand-in for the FlickrNet library and the Flickr upload service: each upload is stored in a
// local folder that stands in for the account (README.md names it).
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace FlickrNet
{
	public class Flickr
	{
		private string _Email;
		private string _Password;

		public Flickr(string apiKey, string email, string password)
		{
			_Email = email;
			_Password = password;
		}

		/// <summary>
		/// Copies the photo into the folder with an XML record of the upload beside it, both under
		/// a new id, and returns "0"; a login without email or password is refused with the
		/// service's code "98" and nothing is stored.
		/// </summary>
		public string UploadPicture(string filename, string title, string description, string tags, bool isPublic, bool isFriend, bool isFamily)
		{
			if(_Email == null || _Email.Length == 0 || _Password == null || _Password.Length == 0)
			{
				return "98";
			}

			string folder = Environment.GetEnvironmentVariable("FLICKR_STAND_IN_DIR");
			if(folder == null || folder.Length == 0)
			{
				folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "flickr-stand-in");
			}
			Directory.CreateDirectory(folder);

			int id = 1;
			while(File.Exists(Path.Combine(folder, id + ".xml")))
			{
				id++;
			}
			File.Copy(filename, Path.Combine(folder, id + Path.GetExtension(filename)), true);

			XmlTextWriter xmlWriter = new XmlTextWriter(Path.Combine(folder, id + ".xml"), Encoding.UTF8);
			xmlWriter.Formatting = Formatting.Indented;
			xmlWriter.WriteStartElement("upload");
			xmlWriter.WriteAttributeString("id", id.ToString());
			xmlWriter.WriteElementString("email", _Email);
			xmlWriter.WriteElementString("title", title);
			xmlWriter.WriteElementString("description", description);
			xmlWriter.WriteElementString("tags", tags);
			xmlWriter.WriteElementString("is_public", (isPublic ? "1" : "0"));
			xmlWriter.WriteElementString("is_friend", (isFriend ? "1" : "0"));
			xmlWriter.WriteElementString("is_family", (isFamily ? "1" : "0"));
			xmlWriter.WriteElementString("photo", Path.GetFileName(filename));
			xmlWriter.WriteEndElement();
			xmlWriter.Close();

			return "0";
		}
	}
}
