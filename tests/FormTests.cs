using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using SourceGrid2;
using Xunit;

using UploadForm = upload2flickr.upload2flickr;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Drives the form itself under a display (xvfb-run where there is no screen), through its
	/// own handlers and methods.
	/// </summary>
	public class FormTests : IDisposable
	{
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
		private ArrayList _Forms = new ArrayList();

		public void Dispose()
		{
			foreach(UploadForm form in _Forms)
			{
				form.Close();
			}
		}

		private UploadForm Open()
		{
			UploadForm form = new UploadForm();
			_Forms.Add(form);
			form.Show();
			Application.DoEvents();
			return form;
		}

		private static T Get<T>(UploadForm form, string field)
		{
			return (T) typeof(UploadForm).GetField(field, Private).GetValue(form);
		}

		private static void Call(UploadForm form, string method, params object[] args)
		{
			typeof(UploadForm).GetMethod(method, Private).Invoke(form, args);
		}

		private static string Fixture(string name)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fixtures", name);
		}

		/// <summary>
		/// A text file named .jpg: chosen, but given no row.
		/// </summary>
		private static string NotAPhoto()
		{
			string path = Path.Combine(Path.GetTempPath(), "not-a-photo.jpg");
			File.WriteAllText(path, "just text");
			return path;
		}

		private static void ClickPhoto(UploadForm form, int row)
		{
			Call(form, "uiPhotoGrid_SelectionChange", Get<Grid>(form, "uiPhotoGrid"), new SelectionChangeEventArgs(SelectionChangeEventType.Focus, new Range(new Position(row))));
		}

		private static object MetadataValue(Grid grid, string tagName)
		{
			for(int row = 1; row < grid.RowsCount; row++)
			{
				if(tagName.Equals(grid[row, 0].Value))
				{
					return grid[row, 1].Value;
				}
			}
			return null;
		}

		[Fact]
		public void SettingsComeBackOnTheNextForm()
		{
			UploadForm first = Open();
			Get<TextBox>(first, "uiUserNameText").Text = "alice";
			Get<TextBox>(first, "uiPasswordText").Text = "secret";
			Get<RadioButton>(first, "uiPrivateRadio").Checked = true;
			Get<CheckBox>(first, "uiFamilyBox").Checked = true;
			Get<CheckBox>(first, "uiFriendsBox").Checked = false;
			first.Close();
			Stream profile = (Stream) typeof(UploadForm).GetMethod("GetIsolatedStorage", Private).Invoke(first, new object[]{false});
			using(StreamReader reader = new StreamReader(profile))
			{
				Assert.DoesNotContain("secret", reader.ReadToEnd());
			}

			UploadForm second = Open();
			Assert.Equal("alice", Get<TextBox>(second, "uiUserNameText").Text);
			Assert.Equal("secret", Get<TextBox>(second, "uiPasswordText").Text);
			Assert.True(Get<RadioButton>(second, "uiPrivateRadio").Checked);
			Assert.False(Get<RadioButton>(second, "uiPublicRadio").Checked);
			Assert.True(Get<CheckBox>(second, "uiFamilyBox").Checked && Get<CheckBox>(second, "uiFamilyBox").Enabled);
			Assert.False(Get<CheckBox>(second, "uiFriendsBox").Checked);
		}

		[Fact]
		public void AddPhotosListsEachJpegOnceWithItsDate()
		{
			UploadForm form = Open();
			// The last file was moved away after it was chosen.
			foreach(string path in new string[]{Fixture("a.jpg"), Fixture("b.jpg"), Fixture("a.jpg"), NotAPhoto(), Fixture("c.jpg"), Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg")})
			{
				Call(form, "addPhoto", path);
			}

			Grid grid = Get<Grid>(form, "uiPhotoGrid");
			Assert.Equal(4, grid.RowsCount);
			Assert.Equal("a.jpg", grid[1, 0].Value);
			Assert.Equal("2020:07:14 19:30:00", grid[1, 1].Value);
			Assert.Equal(Fixture("a.jpg"), grid[1, 0].ToolTipText);
			Assert.Equal("2021:01:02 08:15:00", grid[2, 1].Value);
			// c.jpg has no EXIF: its row has an empty date.
			Assert.Equal("c.jpg", grid[3, 0].Value);
			Assert.Null(grid[3, 1].Value);
		}

		[Fact]
		public void MetadataViewKeepsTheChosenKindOrFallsBackToTheFirst()
		{
			UploadForm form = Open();
			Call(form, "addPhoto", Fixture("a.jpg"));
			Call(form, "addPhoto", Fixture("b.jpg"));
			ComboBox combo = Get<ComboBox>(form, "uiMetadataCombo");
			Grid metadata = Get<Grid>(form, "uiMetadataGrid");

			ClickPhoto(form, 1);
			Assert.NotNull(Get<PictureBox>(form, "uiPreviewPicture").Image);
			object iptc = null;
			foreach(object directory in combo.Items)
			{
				if(directory.ToString() == "IPTC")
				{
					iptc = directory;
				}
			}
			combo.SelectedItem = iptc;
			Assert.Equal("Sunset over the bay", MetadataValue(metadata, "Caption/Abstract"));
			Assert.Equal("new york;beach", MetadataValue(metadata, "Keywords"));

			// b.jpg has no IPTC directory.
			ClickPhoto(form, 2);
			Assert.Equal(0, combo.SelectedIndex);
			Assert.Equal("Baseline", MetadataValue(metadata, "Compression Type"));
			Assert.Null(MetadataValue(metadata, "Caption/Abstract"));
		}

		private UploadForm UploadTwoPhotos(string folder, string password)
		{
			Environment.SetEnvironmentVariable("FLICKR_STAND_IN_DIR", folder);
			UploadForm form = Open();
			Call(form, "addPhoto", Fixture("a.jpg"));
			Call(form, "addPhoto", Fixture("b.jpg"));
			Call(form, "addPhoto", NotAPhoto());
			Get<TextBox>(form, "uiUserNameText").Text = "alice@example.com";
			Get<TextBox>(form, "uiPasswordText").Text = password;
			Get<TextBox>(form, "uiTagsText").Text = "holiday, family trip";
			Get<RadioButton>(form, "uiPrivateRadio").Checked = true;
			Get<CheckBox>(form, "uiFriendsBox").Checked = true;
			Get<CheckBox>(form, "uiFamilyBox").Checked = false;

			Call(form, "uiStartUploadButton_Click", null, EventArgs.Empty);
			Button start = Get<Button>(form, "uiStartUploadButton");
			DateTime end = DateTime.Now.AddSeconds(30);
			while(!start.Enabled && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(start.Enabled && Get<TabControl>(form, "uiProgramTabs").Enabled);
			return form;
		}

		[Fact]
		public void UploadSendsEachPhotoWithCaptionTagsAndVisibility()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			UploadForm form = UploadTwoPhotos(folder, "secret");

			Assert.Equal("Finished uploading! (0 failed)", Get<Label>(form, "uiUploadMessageLabel").Text);
			ProgressBar progress = Get<ProgressBar>(form, "uiUploadProgress");
			Assert.Equal(2, progress.Maximum);
			Assert.Equal(2, progress.Value);
			XmlDocument record = new XmlDocument();
			record.Load(Path.Combine(folder, "1.xml"));
			Assert.Equal("a.jpg", record.SelectSingleNode("/upload/photo").InnerText);
			Assert.Equal("Sunset over the bay", record.SelectSingleNode("/upload/title").InnerText);
			Assert.Equal("holiday familytrip newyork beach ", record.SelectSingleNode("/upload/tags").InnerText);
			Assert.Equal("0", record.SelectSingleNode("/upload/is_public").InnerText);
			Assert.Equal("1", record.SelectSingleNode("/upload/is_friend").InnerText);
			Assert.Equal("0", record.SelectSingleNode("/upload/is_family").InnerText);
			Assert.True(File.Exists(Path.Combine(folder, "1.jpg")) && File.Exists(Path.Combine(folder, "2.jpg")));
		}

		[Fact]
		public void UploadWithoutPasswordFailsEachPhotoAndStoresNothing()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			UploadForm form = UploadTwoPhotos(folder, "");

			Assert.Equal("Finished uploading! (2 failed)", Get<Label>(form, "uiUploadMessageLabel").Text);
			Assert.False(System.IO.Directory.Exists(folder));
		}
	}
}
