/*
 * A Windows Forms tool that collects JPEG files in a grid, shows each one's metadata and
 * thumbnail, and uploads them all to Flickr through FlickrNet on a background thread. Adding a
 * photo reads its EXIF date with the com.drew metadata reader into a new grid row, and that row's
 * tooltip keeps the full path. Selection, preview, metadata display and upload all read the path
 * back from that tooltip. Selecting a row sets _ActiveFileName and redraws the metadata grid for
 * the directory chosen in the combo box. User name, encrypted password and visibility are loaded
 * from isolated storage when the form loads and written back when it is disposed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using SourceGrid2;
using SourceGrid2.Cells;
using SourceGrid2.Cells.Real;
using SourceGrid2.DataModels;
using SourceGrid2.VisualModels;

using com.drew.metadata;
using com.drew.imaging.jpg;

using FlickrNet;
namespace upload2flickr 
{
	public class upload2flickr : System.Windows.Forms.Form
	{

		private static readonly string FLICKR_POST_URL = "http://www.flickr.com/tools/uploader_go.gne";
		private static readonly string FLICKR_POST_FIELD_EMAIL = "email";
		private static readonly string FLICKR_POST_FIELD_PASSWORD = "password";
		private static readonly string FLICKR_POST_FIELD_PUBLIC = "is_public";
		private static readonly string FLICKR_POST_FIELD_FRIENDS = "is_friend";
		private static readonly string FLICKR_POST_FIELD_FAMILY = "is_family";
		private static readonly string FLICKR_POST_FIELD_PHOTO = "photo";
		private static readonly string FLICKR_POST_FIELD_DESCRIPTION = "description";
		private static readonly string FLICKR_POST_FIELD_TITLE = "title";
		private static readonly string FLICKR_POST_FIELD_TAGS = "tags";

		private static readonly string YES = "1";
		private static readonly string NO = "0";

		private static readonly string NO_UNKNOWN = "noUnknown";
		private static readonly string UNKNOWN = "Unknown";

		/// <summary>
		/// Tag ids passed to getTagValue for every uploaded photo: the keyword value is appended to
		/// the user's tags and the caption value is sent along with the picture.
		/// </summary>
		private static readonly int METADATA_IPTC_KEYWORDS = 537;
		private static readonly int METADATA_IPTC_CAPTION = 632;

		private static readonly string FLICKR_XML_TAG_STATUS = "status";
	
		/// <summary>
		/// When true, refreshMetadata hides tags whose name or description contains UNKNOWN; while
		/// false every tag is listed.
		/// </summary>
		private static bool _NoUnknown = false;

		/// <summary>
		/// Profile layout: a settings root holding a user element (name, password) and a visibility
		/// element (public, and family and friends only when private).
		/// </summary>
		private static readonly string SETTINGS_ELEMENT_ROOT = "settings";
		private static readonly string SETTINGS_ELEMENT_VISIBILITY = "visibility";
		private static readonly string SETTINGS_ELEMENT_USER = "user";
		private static readonly string SETTINGS_ATTRIBUTE_PUBLIC = "public";
		private static readonly string SETTINGS_ATTRIBUTE_FAMILY = "family";
		private static readonly string SETTINGS_ATTRIBUTE_NAME = "name";
		private static readonly string SETTINGS_ATTRIBUTE_PASSWORD = "password";
		private static readonly string SETTINGS_ATTRIBUTE_FRIENDS = "friends";
		private static readonly string SETTINGS_VALUE_YES = "yes";
		private static readonly string SETTINGS_VALUE_NO = "no";
		
		private System.Windows.Forms.ProgressBar uiUploadProgress;
		private System.Windows.Forms.Label uiTagsHelpLabel;
		private System.Windows.Forms.TabPage uiPhotosTab;
		private System.Windows.Forms.RadioButton uiPublicRadio;
		private System.Windows.Forms.Button uiLoginTestButton;
		private System.Windows.Forms.StatusBar uiStatusBar;
		private System.Windows.Forms.CheckBox uiFamilyBox;
		private System.Windows.Forms.PictureBox uiPreviewPicture;
		private System.Windows.Forms.GroupBox uiVisibilityGroup;
		private System.Windows.Forms.TabControl uiProgramTabs;
		private System.Windows.Forms.ComboBox uiMetadataCombo;
		private SourceGrid2.Grid uiMetadataGrid;
		
		private System.Windows.Forms.TextBox uiUserNameText;
		private System.Windows.Forms.GroupBox uiUserInfoGroup;
		private System.Windows.Forms.Button uiAddPhotosButton;
		private System.Windows.Forms.TextBox uiTagsText;
		private System.Windows.Forms.CheckBox uiFriendsBox;
		private SourceGrid2.Grid uiPhotoGrid;
		private System.Windows.Forms.Label uiGridLabel;
		private System.Windows.Forms.Label uiUploadMessageLabel;
		private System.Windows.Forms.TabPage uiSettingsTab;
		private System.Windows.Forms.Label uiPasswordLabel;
		private System.Windows.Forms.GroupBox uiTagsGroup;
		private System.Windows.Forms.RadioButton uiPrivateRadio;
		private System.Windows.Forms.Label uiUserNameLabel;
		private System.Windows.Forms.TabPage uiUploadTab;
		private System.Windows.Forms.TextBox uiPasswordText;
		private System.Windows.Forms.Button uiStartUploadButton;
		/// <summary>
		/// Full paths already added; addPhoto checks it so the same file is never listed twice. It
		/// is created in the Load handler.
		/// </summary>
		private System.Collections.Specialized.StringCollection _PhotoFileNames;
		/// <summary>
		/// Full path of the photo row last focused, read back from that row's tooltip; null or
		/// empty means there is nothing to preview or show.
		/// </summary>
		private	string _ActiveFileName;
		/// <summary>
		/// Prepared user tags with a trailing space, recomputed at the start of each upload and put
		/// before every photo's own keywords.
		/// </summary>
		private string _Tags;
		
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Metadata directory shown in the grid; kept across files so the same kind of directory
		/// can be reselected for the next photo.
		/// </summary>
		private com.drew.metadata.Directory _ActiveDirectory = null;
		/// <summary>
		/// Set while refreshMetadata rebuilds the combo box so the SelectedIndexChanged handler
		/// ignores the selection changes it makes.
		/// </summary>
		private bool _MetadataRefreshing = false;
		private SourceGrid2.DataModels.IDataModel _NullCellEditor = null;
		private SourceGrid2.VisualModels.Common _NullVisualModel = null;

		public upload2flickr()
		{
			InitializeComponent();
		}

		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			SaveSettings();
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.uiStartUploadButton = new System.Windows.Forms.Button();
			this.uiPasswordText = new System.Windows.Forms.TextBox();
			this.uiUploadTab = new System.Windows.Forms.TabPage();
			this.uiUploadMessageLabel = new System.Windows.Forms.Label();
			this.uiUploadProgress = new System.Windows.Forms.ProgressBar();
			this.uiUserNameLabel = new System.Windows.Forms.Label();
			this.uiPrivateRadio = new System.Windows.Forms.RadioButton();
			this.uiTagsGroup = new System.Windows.Forms.GroupBox();
			this.uiTagsHelpLabel = new System.Windows.Forms.Label();
			this.uiTagsText = new System.Windows.Forms.TextBox();
			this.uiPasswordLabel = new System.Windows.Forms.Label();
			this.uiSettingsTab = new System.Windows.Forms.TabPage();
			this.uiUserInfoGroup = new System.Windows.Forms.GroupBox();
			this.uiLoginTestButton = new System.Windows.Forms.Button();
			this.uiUserNameText = new System.Windows.Forms.TextBox();
			this.uiVisibilityGroup = new System.Windows.Forms.GroupBox();
			this.uiFamilyBox = new System.Windows.Forms.CheckBox();
			this.uiFriendsBox = new System.Windows.Forms.CheckBox();
			this.uiPublicRadio = new System.Windows.Forms.RadioButton();
			this.uiGridLabel = new System.Windows.Forms.Label();
			this.uiPhotoGrid = new SourceGrid2.Grid();
			this.uiAddPhotosButton = new System.Windows.Forms.Button();
			this.uiMetadataGrid = new SourceGrid2.Grid();
			this.uiMetadataCombo = new System.Windows.Forms.ComboBox();
			this.uiProgramTabs = new System.Windows.Forms.TabControl();
			this.uiPhotosTab = new System.Windows.Forms.TabPage();
			this.uiPreviewPicture = new System.Windows.Forms.PictureBox();
			this.uiStatusBar = new System.Windows.Forms.StatusBar();
			this.uiUploadTab.SuspendLayout();
			this.uiTagsGroup.SuspendLayout();
			this.uiSettingsTab.SuspendLayout();
			this.uiUserInfoGroup.SuspendLayout();
			this.uiVisibilityGroup.SuspendLayout();
			this.uiProgramTabs.SuspendLayout();
			this.uiPhotosTab.SuspendLayout();
			this.SuspendLayout();
			// 
			// uiStartUploadButton
			// 
			this.uiStartUploadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.uiStartUploadButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.uiStartUploadButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.uiStartUploadButton.Location = new System.Drawing.Point(208, 96);
			this.uiStartUploadButton.Name = "uiStartUploadButton";
			this.uiStartUploadButton.Size = new System.Drawing.Size(232, 32);
			this.uiStartUploadButton.TabIndex = 10;
			this.uiStartUploadButton.Text = "Start Upload";
			this.uiStartUploadButton.Click += new System.EventHandler(this.uiStartUploadButton_Click);
			// 
			// uiPasswordText
			// 
			this.uiPasswordText.Location = new System.Drawing.Point(80, 44);
			this.uiPasswordText.Name = "uiPasswordText";
			this.uiPasswordText.PasswordChar = '*';
			this.uiPasswordText.TabIndex = 1;
			this.uiPasswordText.Text = "";
			// 
			// uiUploadTab
			// 
			this.uiUploadTab.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.uiUploadMessageLabel,
																					  this.uiStartUploadButton,
																					  this.uiUploadProgress});
			this.uiUploadTab.Location = new System.Drawing.Point(4, 22);
			this.uiUploadTab.Name = "uiUploadTab";
			this.uiUploadTab.Size = new System.Drawing.Size(608, 366);
			this.uiUploadTab.TabIndex = 2;
			this.uiUploadTab.Text = "3. Upload";
			// 
			// uiUploadMessageLabel
			// 
			this.uiUploadMessageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.uiUploadMessageLabel.Location = new System.Drawing.Point(128, 136);
			this.uiUploadMessageLabel.Name = "uiUploadMessageLabel";
			this.uiUploadMessageLabel.Size = new System.Drawing.Size(352, 23);
			this.uiUploadMessageLabel.TabIndex = 13;
			this.uiUploadMessageLabel.Text = "Click \"Start Upload\" to send your photos to flickr.";
			this.uiUploadMessageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// uiUploadProgress
			// 
			this.uiUploadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.uiUploadProgress.Enabled = false;
			this.uiUploadProgress.Location = new System.Drawing.Point(128, 160);
			this.uiUploadProgress.Name = "uiUploadProgress";
			this.uiUploadProgress.Size = new System.Drawing.Size(350, 16);
			this.uiUploadProgress.Step = 1;
			this.uiUploadProgress.TabIndex = 12;
			// 
			// uiUserNameLabel
			// 
			this.uiUserNameLabel.Location = new System.Drawing.Point(16, 20);
			this.uiUserNameLabel.Name = "uiUserNameLabel";
			this.uiUserNameLabel.Size = new System.Drawing.Size(64, 23);
			this.uiUserNameLabel.TabIndex = 11;
			this.uiUserNameLabel.Text = "User Name";
			// 
			// uiPrivateRadio
			// 
			this.uiPrivateRadio.Location = new System.Drawing.Point(8, 40);
			this.uiPrivateRadio.Name = "uiPrivateRadio";
			this.uiPrivateRadio.TabIndex = 1;
			this.uiPrivateRadio.Text = "Private";
			this.uiPrivateRadio.CheckedChanged += new System.EventHandler(this.uiPrivateRadio_CheckedChanged);
			// 
			// uiTagsGroup
			// 
			this.uiTagsGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.uiTagsHelpLabel,
																					  this.uiTagsText});
			this.uiTagsGroup.Location = new System.Drawing.Point(248, 24);
			this.uiTagsGroup.Name = "uiTagsGroup";
			this.uiTagsGroup.Size = new System.Drawing.Size(128, 136);
			this.uiTagsGroup.TabIndex = 6;
			this.uiTagsGroup.TabStop = false;
			this.uiTagsGroup.Text = "Tags";
			// 
			// uiTagsHelpLabel
			// 
			this.uiTagsHelpLabel.Location = new System.Drawing.Point(8, 48);
			this.uiTagsHelpLabel.Name = "uiTagsHelpLabel";
			this.uiTagsHelpLabel.Size = new System.Drawing.Size(112, 64);
			this.uiTagsHelpLabel.TabIndex = 20;
			this.uiTagsHelpLabel.Text = "Tags entered above will be added to the tags in the photo\'s metadata.";
			// 
			// uiTagsText
			// 
			this.uiTagsText.Location = new System.Drawing.Point(8, 24);
			this.uiTagsText.Name = "uiTagsText";
			this.uiTagsText.Size = new System.Drawing.Size(112, 20);
			this.uiTagsText.TabIndex = 0;
			this.uiTagsText.Text = "";
			// 
			// uiPasswordLabel
			// 
			this.uiPasswordLabel.Location = new System.Drawing.Point(16, 44);
			this.uiPasswordLabel.Name = "uiPasswordLabel";
			this.uiPasswordLabel.Size = new System.Drawing.Size(64, 23);
			this.uiPasswordLabel.TabIndex = 11;
			this.uiPasswordLabel.Text = "Password";
			// 
			// uiSettingsTab
			// 
			this.uiSettingsTab.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.uiTagsGroup,
																						this.uiUserInfoGroup,
																						this.uiVisibilityGroup});
			this.uiSettingsTab.Location = new System.Drawing.Point(4, 22);
			this.uiSettingsTab.Name = "uiSettingsTab";
			this.uiSettingsTab.Size = new System.Drawing.Size(608, 366);
			this.uiSettingsTab.TabIndex = 1;
			this.uiSettingsTab.Text = "2. Settings";
			// 
			// uiUserInfoGroup
			// 
			this.uiUserInfoGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.uiLoginTestButton,
																						  this.uiPasswordLabel,
																						  this.uiUserNameText,
																						  this.uiPasswordText,
																						  this.uiUserNameLabel});
			this.uiUserInfoGroup.Location = new System.Drawing.Point(8, 24);
			this.uiUserInfoGroup.Name = "uiUserInfoGroup";
			this.uiUserInfoGroup.Size = new System.Drawing.Size(224, 136);
			this.uiUserInfoGroup.TabIndex = 5;
			this.uiUserInfoGroup.TabStop = false;
			this.uiUserInfoGroup.Text = "Flickr User";
			// 
			// uiLoginTestButton
			// 
			this.uiLoginTestButton.Location = new System.Drawing.Point(104, 88);
			this.uiLoginTestButton.Name = "uiLoginTestButton";
			this.uiLoginTestButton.TabIndex = 2;
			this.uiLoginTestButton.Text = "Test";
			this.uiLoginTestButton.Visible = false;
			this.uiLoginTestButton.Click += new System.EventHandler(this.uiLoginTestButton_Click);
			// 
			// uiUserNameText
			// 
			this.uiUserNameText.Location = new System.Drawing.Point(80, 20);
			this.uiUserNameText.Name = "uiUserNameText";
			this.uiUserNameText.TabIndex = 0;
			this.uiUserNameText.Text = "";
			// 
			// uiVisibilityGroup
			// 
			this.uiVisibilityGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
																							this.uiFamilyBox,
																							this.uiFriendsBox,
																							this.uiPrivateRadio,
																							this.uiPublicRadio});
			this.uiVisibilityGroup.Location = new System.Drawing.Point(392, 24);
			this.uiVisibilityGroup.Name = "uiVisibilityGroup";
			this.uiVisibilityGroup.Size = new System.Drawing.Size(120, 136);
			this.uiVisibilityGroup.TabIndex = 7;
			this.uiVisibilityGroup.TabStop = false;
			this.uiVisibilityGroup.Text = "Visibility";
			// 
			// uiFamilyBox
			// 
			this.uiFamilyBox.Enabled = false;
			this.uiFamilyBox.Location = new System.Drawing.Point(24, 88);
			this.uiFamilyBox.Name = "uiFamilyBox";
			this.uiFamilyBox.Size = new System.Drawing.Size(88, 24);
			this.uiFamilyBox.TabIndex = 3;
			this.uiFamilyBox.Text = "Family";
			// 
			// uiFriendsBox
			// 
			this.uiFriendsBox.Enabled = false;
			this.uiFriendsBox.Location = new System.Drawing.Point(24, 64);
			this.uiFriendsBox.Name = "uiFriendsBox";
			this.uiFriendsBox.Size = new System.Drawing.Size(88, 24);
			this.uiFriendsBox.TabIndex = 2;
			this.uiFriendsBox.Text = "Friends";
			// 
			// uiPublicRadio
			// 
			this.uiPublicRadio.Checked = true;
			this.uiPublicRadio.Location = new System.Drawing.Point(8, 16);
			this.uiPublicRadio.Name = "uiPublicRadio";
			this.uiPublicRadio.TabIndex = 0;
			this.uiPublicRadio.TabStop = true;
			this.uiPublicRadio.Text = "Public";
			this.uiPublicRadio.CheckedChanged += new System.EventHandler(this.uiPublicRadio_CheckedChanged);
			// 
			// uiGridLabel
			// 
			this.uiGridLabel.Location = new System.Drawing.Point(352, 72);
			this.uiGridLabel.Name = "uiGridLabel";
			this.uiGridLabel.Size = new System.Drawing.Size(88, 16);
			this.uiGridLabel.TabIndex = 4;
			this.uiGridLabel.Text = "Metadata";
			// 
			// uiPhotoGrid
			// 
			this.uiPhotoGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.uiPhotoGrid.AutoSizeMinHeight = 10;
			this.uiPhotoGrid.AutoSizeMinWidth = 10;
			this.uiPhotoGrid.AutoStretchColumnsToFitWidth = false;
			this.uiPhotoGrid.AutoStretchRowsToFitHeight = false;
			this.uiPhotoGrid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uiPhotoGrid.ContextMenuStyle = SourceGrid2.ContextMenuStyle.None;
			this.uiPhotoGrid.CustomSort = false;
			this.uiPhotoGrid.GridToolTipActive = true;
			this.uiPhotoGrid.Location = new System.Drawing.Point(8, 88);
			this.uiPhotoGrid.Name = "uiPhotoGrid";
			this.uiPhotoGrid.Size = new System.Drawing.Size(336, 272);
			this.uiPhotoGrid.SpecialKeys = ((SourceGrid2.GridSpecialKeys)(((((((SourceGrid2.GridSpecialKeys.Arrows | SourceGrid2.GridSpecialKeys.Tab) 
				| SourceGrid2.GridSpecialKeys.PageDownUp) 
				| SourceGrid2.GridSpecialKeys.Enter) 
				| SourceGrid2.GridSpecialKeys.Escape) 
				| SourceGrid2.GridSpecialKeys.Control) 
				| SourceGrid2.GridSpecialKeys.Shift)));
			this.uiPhotoGrid.TabIndex = 2;
			// 
			// uiAddPhotosButton
			// 
			this.uiAddPhotosButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.uiAddPhotosButton.Location = new System.Drawing.Point(8, 8);
			this.uiAddPhotosButton.Name = "uiAddPhotosButton";
			this.uiAddPhotosButton.TabIndex = 1;
			this.uiAddPhotosButton.Text = "Add Photos";
			this.uiAddPhotosButton.Click += new System.EventHandler(this.uiAddPhotosButton_Click);
			// 
			// uiMetadataGrid
			// 
			this.uiMetadataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.uiMetadataGrid.AutoSizeMinHeight = 10;
			this.uiMetadataGrid.AutoSizeMinWidth = 10;
			this.uiMetadataGrid.AutoStretchColumnsToFitWidth = false;
			this.uiMetadataGrid.AutoStretchRowsToFitHeight = false;
			this.uiMetadataGrid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uiMetadataGrid.ContextMenuStyle = SourceGrid2.ContextMenuStyle.None;
			this.uiMetadataGrid.CustomSort = false;
			this.uiMetadataGrid.GridToolTipActive = true;
			this.uiMetadataGrid.Location = new System.Drawing.Point(352, 88);
			this.uiMetadataGrid.Name = "uiMetadataGrid";
			this.uiMetadataGrid.Size = new System.Drawing.Size(248, 272);
			this.uiMetadataGrid.SpecialKeys = ((SourceGrid2.GridSpecialKeys)(((((((SourceGrid2.GridSpecialKeys.Arrows | SourceGrid2.GridSpecialKeys.Tab) 
				| SourceGrid2.GridSpecialKeys.PageDownUp) 
				| SourceGrid2.GridSpecialKeys.Enter) 
				| SourceGrid2.GridSpecialKeys.Escape) 
				| SourceGrid2.GridSpecialKeys.Control) 
				| SourceGrid2.GridSpecialKeys.Shift)));
			this.uiMetadataGrid.TabIndex = 4;
			// 
			// uiMetadataCombo
			// 
			this.uiMetadataCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.uiMetadataCombo.Location = new System.Drawing.Point(432, 64);
			this.uiMetadataCombo.Name = "uiMetadataCombo";
			this.uiMetadataCombo.Size = new System.Drawing.Size(121, 21);
			this.uiMetadataCombo.TabIndex = 3;
			this.uiMetadataCombo.SelectedIndexChanged += new System.EventHandler(this.uiMetadataCombo_SelectedIndexChanged);
			// 
			// uiProgramTabs
			// 
			this.uiProgramTabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.uiProgramTabs.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.uiPhotosTab,
																						this.uiSettingsTab,
																						this.uiUploadTab});
			this.uiProgramTabs.Location = new System.Drawing.Point(8, 8);
			this.uiProgramTabs.Name = "uiProgramTabs";
			this.uiProgramTabs.SelectedIndex = 0;
			this.uiProgramTabs.Size = new System.Drawing.Size(616, 392);
			this.uiProgramTabs.TabIndex = 0;
			// 
			// uiPhotosTab
			// 
			this.uiPhotosTab.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.uiMetadataCombo,
																					  this.uiPhotoGrid,
																					  this.uiAddPhotosButton,
																					  this.uiPreviewPicture,
																					  this.uiMetadataGrid,
																					  this.uiGridLabel});
			this.uiPhotosTab.Location = new System.Drawing.Point(4, 22);
			this.uiPhotosTab.Name = "uiPhotosTab";
			this.uiPhotosTab.Size = new System.Drawing.Size(608, 366);
			this.uiPhotosTab.TabIndex = 0;
			this.uiPhotosTab.Text = "1. Photos";
			// 
			// uiPreviewPicture
			// 
			this.uiPreviewPicture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uiPreviewPicture.Location = new System.Drawing.Point(248, 8);
			this.uiPreviewPicture.Name = "uiPreviewPicture";
			this.uiPreviewPicture.Size = new System.Drawing.Size(96, 72);
			this.uiPreviewPicture.TabIndex = 7;
			this.uiPreviewPicture.TabStop = false;
			// 
			// uiStatusBar
			// 
			this.uiStatusBar.Location = new System.Drawing.Point(0, 401);
			this.uiStatusBar.Name = "uiStatusBar";
			this.uiStatusBar.Size = new System.Drawing.Size(632, 22);
			this.uiStatusBar.TabIndex = 13;
			// 
			// upload2flickr
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(632, 423);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.uiProgramTabs,
																		  this.uiStatusBar});
			this.MinimumSize = new System.Drawing.Size(640, 450);
			this.Name = "upload2flickr";
			this.Text = "upload2flickr";
			this.Load += new System.EventHandler(this.upload2flickr_Load);
			this.uiUploadTab.ResumeLayout(false);
			this.uiTagsGroup.ResumeLayout(false);
			this.uiSettingsTab.ResumeLayout(false);
			this.uiUserInfoGroup.ResumeLayout(false);
			this.uiVisibilityGroup.ResumeLayout(false);
			this.uiProgramTabs.ResumeLayout(false);
			this.uiPhotosTab.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new upload2flickr());
		}

		private void upload2flickr_Load(object sender, System.EventArgs e)
		{
		
			RestoreSettings();
			// Must exist before any photo is added, since addPhoto uses it without a null check.
			_PhotoFileNames = new StringCollection();

			//setup the photo grid
			uiPhotoGrid.RowsCount = 1;
			uiPhotoGrid.ColumnsCount = 2;
			uiPhotoGrid.FixedRows = 1;
			uiPhotoGrid.FixedColumns = 0;
			uiPhotoGrid.Selection.SelectionMode = GridSelectionMode.Cell;
			uiPhotoGrid.AutoStretchColumnsToFitWidth = true;
			uiPhotoGrid.Selection.SelectionChange += new SelectionChangeEventHandler(uiPhotoGrid_SelectionChange);

			uiPhotoGrid.Selection.EnableMultiSelection = false;
			// This second assignment overrides the Cell mode set above, so focusing a cell selects
			// its whole row.
			uiPhotoGrid.Selection.SelectionMode = GridSelectionMode.Row;
			// Row 0 is a fixed header; data rows start at index 1, which is why later code skips
			// row 0 and subtracts one from RowsCount.
			this.uiPhotoGrid[0,0] = new SourceGrid2.Cells.Real.ColumnHeader("File");
			this.uiPhotoGrid[0,0].VisualModel = SourceGrid2.VisualModels.FlatHeader.ColumnHeader;
			this.uiPhotoGrid[0,1] = new SourceGrid2.Cells.Real.ColumnHeader("Date Taken");
			this.uiPhotoGrid[0,1].VisualModel = SourceGrid2.VisualModels.FlatHeader.ColumnHeader;
			uiPhotoGrid.AutoSize();

			//setup the metadata grid
			uiMetadataGrid.RowsCount = 1;
			uiMetadataGrid.ColumnsCount = 2;
			uiMetadataGrid.FixedRows = 1;
			uiMetadataGrid.FixedColumns = 0;
			uiMetadataGrid.Selection.SelectionMode = GridSelectionMode.Cell;
			uiMetadataGrid.AutoStretchColumnsToFitWidth = true;
			this.uiMetadataGrid[0,0] = new SourceGrid2.Cells.Real.ColumnHeader("Tag");
			this.uiMetadataGrid[0,0].VisualModel = SourceGrid2.VisualModels.FlatHeader.ColumnHeader;
			this.uiMetadataGrid[0,1] = new SourceGrid2.Cells.Real.ColumnHeader("Value");
			this.uiMetadataGrid[0,1].VisualModel = SourceGrid2.VisualModels.FlatHeader.ColumnHeader;

			uiMetadataGrid.AutoSize();

			uiPreviewPicture.SizeMode = PictureBoxSizeMode.StretchImage;

		}

		private void uiAddPhotosButton_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();

			openFileDialog.InitialDirectory = "D:\\projects\\upload2flickr" ;
			openFileDialog.Filter = "jpg files (*.jpg)|*.jpg|All files (*.*)|*.*";
			openFileDialog.FilterIndex = 1;
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Multiselect = true;

			// Each selected file goes through addPhoto, which ignores paths already listed.
			if(openFileDialog.ShowDialog() == DialogResult.OK)
			{
				foreach(string fileName in openFileDialog.FileNames)
				{
					addPhoto(fileName);
				}
			}
		}

		private void addPhoto(string photoPath)
		{
			if (!_PhotoFileNames.Contains (photoPath))
			{
				// The path is recorded before the metadata read, so a file whose read fails stays
				// in the collection without a row, and adding it again does nothing.
				_PhotoFileNames.Add (photoPath);
				//read metadata from file
				try
				{
					FileInfo jpegFile = new FileInfo(photoPath); 
					com.drew.metadata.Metadata metadata = JpegMetadataReader.ReadMetadata (jpegFile);
					com.drew.metadata.Directory directory = metadata.GetDirectory(typeof(com.drew.metadata.exif.ExifDirectory));
					// The date is the EXIF DateTime string as the reader returns it; it is shown
					// as text and never parsed.
					string dateTaken = directory.GetString (com.drew.metadata.exif.ExifDirectory.TAG_DATETIME);
		
					//Add info to the list view
					uiPhotoGrid.Rows.Insert(uiPhotoGrid.RowsCount);
					this.uiPhotoGrid[(uiPhotoGrid.RowsCount - 1), 0] = new Cell(jpegFile.Name, _NullCellEditor, _NullVisualModel);
					this.uiPhotoGrid[(uiPhotoGrid.RowsCount - 1), 1] = new Cell(dateTaken, _NullCellEditor, _NullVisualModel);
					this.uiPhotoGrid[(uiPhotoGrid.RowsCount - 1), 0].ToolTipText = jpegFile.FullName;
				}
				catch(com.drew.metadata.MetadataException me)
				{
					// Read failures are only logged to the error stream; no row is added and no
					// message is shown.
					Console.Error.WriteLine(me.Message);
				}
				catch(System.IO.IOException ioe)
				{
					Console.Error.WriteLine(ioe.Message);
				}
				catch(UnauthorizedAccessException uae)
				{
					Console.Error.WriteLine(uae.Message);
				}
				
			}
		}

		private void uiPrivateRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			// The boxes are enabled only while Private is chosen; SaveSettings and uploadThread
			// ignore them when Public is checked.
			uiFamilyBox.Enabled = true;
			uiFriendsBox.Enabled = true;
		}


		private void uiPublicRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			uiFamilyBox.Enabled = false;
			uiFriendsBox.Enabled = false;
		}

		private void uiPhotoGrid_SelectionChange(object sender, SelectionChangeEventArgs e)
		{
			// Only focus changes are handled, and row 0 is the header, so focusing it changes
			// nothing.
			if(e.EventType == SelectionChangeEventType.Focus)
			{
				if(e.Range.Start.Row > 0)
				{
					_ActiveFileName = uiPhotoGrid[e.Range.Start.Row, 0].ToolTipText;
					refreshMetadata();
					refreshJpgPreview();
				}

			}
		}

		private void uiStartUploadButton_Click(object sender, System.EventArgs e)
		{
			uploadPhotosToFlickr();
		}

		/// <summary>
		/// Called from Dispose, so settings are written on every close; the password is stored
		/// encrypted for the current user.
		/// </summary>
		private void SaveSettings()
		{
			// Opens profile.xml with FileMode.Create, so the previous profile is truncated and
			// rewritten whole.
			IsolatedStorageFileStream isolatedStorageFileStream = GetIsolatedStorage(true);

			if(isolatedStorageFileStream != null)
			{
				XmlWriter xmlWriter = new XmlTextWriter(isolatedStorageFileStream, System.Text.Encoding.UTF8);
				xmlWriter.WriteStartElement(SETTINGS_ELEMENT_ROOT);

				xmlWriter.WriteStartElement(SETTINGS_ELEMENT_USER);
				xmlWriter.WriteAttributeString(SETTINGS_ATTRIBUTE_NAME, uiUserNameText.Text);
				// The protected bytes are Base64-encoded so they fit in an XML attribute;
				// RestoreSettings decodes and unprotects them in the reverse order.
				xmlWriter.WriteAttributeString(SETTINGS_ATTRIBUTE_PASSWORD, Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(uiPasswordText.Text), null, DataProtectionScope.CurrentUser)));
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement(SETTINGS_ELEMENT_VISIBILITY);
			
				// Family and friends attributes are written only when Private is chosen and the
				// box is checked; an absent attribute reads back as no.
				if(uiPublicRadio.Checked)
				{
					xmlWriter.WriteAttributeString(SETTINGS_ATTRIBUTE_PUBLIC, SETTINGS_VALUE_YES);
				}
				else
				{
					xmlWriter.WriteAttributeString(SETTINGS_ATTRIBUTE_PUBLIC, SETTINGS_VALUE_NO);
					if(uiFamilyBox.Checked)
					{
						xmlWriter.WriteAttributeString(SETTINGS_ATTRIBUTE_FAMILY, SETTINGS_VALUE_YES);
					}
					if(uiFriendsBox.Checked)
					{
						xmlWriter.WriteAttributeString(SETTINGS_ATTRIBUTE_FRIENDS, SETTINGS_VALUE_YES);
					}
				}

				xmlWriter.WriteEndElement();

				xmlWriter.WriteEndElement();

				// Closing the writer also closes the isolated storage stream it wraps.
				xmlWriter.Close();
			}
		}

		private void RestoreSettings()
		{
			// Null when no profile has been saved yet, in which case the form keeps its designer
			// defaults.
			IsolatedStorageFileStream isolatedStorageFileStream = GetIsolatedStorage(false);
			
			if(isolatedStorageFileStream != null)
			{
				XmlDocument document = new XmlDocument();
				// With no resolver, loading never fetches external entities or DTDs.
				document.XmlResolver = null;
				try
				{
					document.Load(isolatedStorageFileStream);
				}
				catch(XmlException xe)
				{
					//a corrupt profile restores nothing and is rewritten on close
					Console.Error.WriteLine(xe.Message);
				}
				// The stream is closed before the controls are set, leaving the file free for
				// SaveSettings when the form closes.
				isolatedStorageFileStream.Close();


				XmlNodeList visibilityNodes = document.GetElementsByTagName(SETTINGS_ELEMENT_VISIBILITY);
				if(visibilityNodes != null && visibilityNodes.Count > 0)
				{
					string publicYesNo = visibilityNodes[0].Attributes.GetNamedItem(SETTINGS_ATTRIBUTE_PUBLIC).Value;
					// Compared case-insensitively; only the value no selects Private, and any
					// other value gives Public.
					if(string.Compare(publicYesNo, SETTINGS_VALUE_NO, true) == 0)
					{
						uiPrivateRadio.Checked = true;
						uiPublicRadio.Checked = false;

						// Enabled directly as well as through the radio button, so the boxes are
						// usable whether or not CheckedChanged runs first.
						uiFamilyBox.Enabled = true;
						uiFriendsBox.Enabled = true;

						XmlNode publicFamilyNode = visibilityNodes[0].Attributes.GetNamedItem(SETTINGS_ATTRIBUTE_FAMILY);
						string familyYesNo = (publicFamilyNode != null ? publicFamilyNode.Value : SETTINGS_VALUE_NO);
						uiFamilyBox.Checked = (string.Compare(familyYesNo, SETTINGS_VALUE_YES, true) == 0);

				
						XmlNode publicFriendsNode = visibilityNodes[0].Attributes.GetNamedItem(SETTINGS_ATTRIBUTE_FRIENDS);
						string friendsYesNo = (publicFriendsNode != null ? publicFriendsNode.Value : SETTINGS_VALUE_NO);
						uiFriendsBox.Checked = (string.Compare(friendsYesNo, SETTINGS_VALUE_YES, true) == 0);
					}
					else
					{
						uiPublicRadio.Checked = true;
					}
				}

				XmlNodeList userNodes = document.GetElementsByTagName(SETTINGS_ELEMENT_USER);
				if(userNodes != null && userNodes.Count > 0)
				{
					//restore user info
					uiUserNameText.Text = userNodes[0].Attributes.GetNamedItem(SETTINGS_ATTRIBUTE_NAME).Value;
					string password = userNodes[0].Attributes.GetNamedItem(SETTINGS_ATTRIBUTE_PASSWORD).Value;
					try
					{
						// Base64 decode, then DPAPI unprotect for the current user; if either
						// throws, the raw attribute text is kept as the password.
						password = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(password), null, DataProtectionScope.CurrentUser));
					}
					catch(FormatException)
					{
						//a profile saved before the password was encrypted holds it as plain text
					}
					catch(CryptographicException)
					{
						//a profile saved before the password was encrypted holds it as plain text
					}
					uiPasswordText.Text = password;


				}

			}
		}

		/// <summary>
		/// Opens profile.xml in the per-user, per-assembly isolated store: write mode creates or
		/// truncates it, read mode requires it to exist. Only a missing file is caught and gives
		/// null; other failures reach the caller, which owns the stream and must close it.
		/// </summary>
		private IsolatedStorageFileStream GetIsolatedStorage(bool write)
		{
			IsolatedStorageFileStream returnStream = null;
			
			try
			{
				IsolatedStorageFile storageFile = IsolatedStorageFile.GetUserStoreForAssembly();
				
				FileMode fileMode;
				FileAccess fileAccess;
				if(write)
				{
					fileMode = FileMode.Create;
					fileAccess = FileAccess.Write;
				}
				else
				{
					fileMode = FileMode.Open;
					fileAccess = FileAccess.Read;
				}
				
				returnStream = new IsolatedStorageFileStream("profile.xml", fileMode, fileAccess, storageFile);
			}
			catch(System.IO.FileNotFoundException)
			{
				//do nothing to preserve null value, trapping this exception will negate throwing an exception when calling this method and the file cannot be found
			}
			
			return returnStream;
		}

		/// <summary>
		/// GetThumbnailImage requires an abort callback; returning false means the thumbnail is
		/// never aborted.
		/// </summary>
		public bool ThumbnailCallback()
		{
			return false;				
		}
		
		private void refreshJpgPreview()
		{
			if(_ActiveFileName != null && _ActiveFileName.Length > 0)
			{
				// The full image is loaded only to scale it to the preview box size; disposing it
				// at the end also releases the file.
				Bitmap jpgImage = new Bitmap (_ActiveFileName);
				Image.GetThumbnailImageAbort callback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
				// The old thumbnail is disposed only after the new one is assigned, so the
				// PictureBox never shows a disposed image.
				Image previousImage = uiPreviewPicture.Image;
				uiPreviewPicture.Image = jpgImage.GetThumbnailImage(uiPreviewPicture.Width, uiPreviewPicture.Height, callback, IntPtr.Zero);
				if(previousImage != null)
					previousImage.Dispose();
				jpgImage.Dispose();
			}
		}

		private void refreshMetadata()
		{
			_MetadataRefreshing = true;

			//clear the metadata grid
			if(uiMetadataGrid.RowsCount > 1)
			{
				// Row 0 is the header, so rows from 1 to the end are removed; with only the header
				// left nothing is removed.
				uiMetadataGrid.Rows.RemoveRange(1, uiMetadataGrid.RowsCount - 1);
			}
			// Clearing leaves SelectedIndex at -1, which the fallback below relies on.
			uiMetadataCombo.Items.Clear();

			if(_ActiveFileName != null && _ActiveFileName.Length > 0)
			{
				com.drew.metadata.Metadata metadata = null;
				try
				{
					FileInfo jpegFile = new FileInfo(_ActiveFileName); 
					metadata = JpegMetadataReader.ReadMetadata (jpegFile);
				}
				catch(com.drew.imaging.jpg.JpegProcessingException)
				{
					uiStatusBar.Text = "Jpg Processing Exception occurred";
				}
				catch (System.IO.IOException)
				{
					uiStatusBar.Text = "IOException occurred.";
				}

				// If the read failed, the grid and combo stay empty and only the status bar
				// reports the error.
				if(metadata != null)
				{
					//populate the metadata sections combo box
					for (System.Collections.IEnumerator i = metadata.GetDirectoryIterator (); i.MoveNext ();)
					{
						uiMetadataCombo.Items.Add (i.Current); //An instance of type com.drew.metadata.Directory
					}
			
					// Keeps the same kind of directory selected across files; if the new file has
					// no directory of that type, its first directory is selected.
					if(_ActiveDirectory != null)
					{
						//set selected metadata tag setting to whatever it was with the last file
						//idea here is that the active directory stays the same so you dont have to continuously select the IPTC settings for example
						foreach(Object dir in uiMetadataCombo.Items)
						{
							if(dir.GetType() == _ActiveDirectory.GetType())
							{
								uiMetadataCombo.SelectedItem = dir;
								// Points _ActiveDirectory at this file's directory, since the
								// previous one belongs to the previous file.
								this._ActiveDirectory = (com.drew.metadata.Directory) dir;
								break;
							}
						}
					}
					// No match, or no earlier directory: the first directory is chosen.
					if(uiMetadataCombo.SelectedIndex < 0)
					{
						uiMetadataCombo.SelectedIndex = 0;
						this._ActiveDirectory = (com.drew.metadata.Directory) uiMetadataCombo.SelectedItem;
					}

					//Populate the metadata grid with only the tags from the active directory
					for(System.Collections.IEnumerator i = _ActiveDirectory.GetTagIterator(); i.MoveNext();)
					{
						Tag tag = (Tag)i.Current;
						// Kept as the description when GetDescription throws, so the row still
						// appears unless _NoUnknown filters it out.
						string descText = UNKNOWN;
						try
						{	
							descText = tag.GetDescription();
						}
						catch(com.drew.metadata.MetadataException me)
						{
							Console.Error.WriteLine(me.Message);
						}
						string tagName = tag.GetTagName();
						if(!_NoUnknown || (tagName.IndexOf(UNKNOWN) < 0 && descText.IndexOf(UNKNOWN) < 0))
						{
							try
							{
								
								uiMetadataGrid.Rows.Insert(uiMetadataGrid.RowsCount, new Cell(tag.GetTagName(), _NullCellEditor, _NullVisualModel), new Cell(descText, _NullCellEditor, _NullVisualModel));
							}
							catch(com.drew.metadata.MetadataException me)
							{
								Console.Error.WriteLine(me.Message);
							}
						}
						tag = null;
						descText = null;
						tagName = null;
					}
					uiMetadataGrid.AutoSize();
				}
				
			}

			_MetadataRefreshing = false;
		}

		private void uploadPhotosToFlickr()
		{
			// Disables the Start button and the tabs; uploadThread calls it again when done, so
			// the two calls must stay paired.
			ToggleUIFreeze();

			uiUploadProgress.Visible = true;
			uiUploadProgress.Minimum = 0;
			// One step per photo row: three photos give RowsCount 4 and Maximum 3, and each
			// UpdateProgress(1) moves the bar by one.
			uiUploadProgress.Maximum = uiPhotoGrid.RowsCount - 1;
			uiUploadProgress.Value = 0;

			Thread uploadThread = new Thread(new ThreadStart(this.uploadThread));
            // A background thread does not keep the process alive if the form is closed during an
            // upload.
            uploadThread.IsBackground = true;
			uploadThread.Start();
		}

		private void uploadThread()
		{
			bool isPublic = uiPublicRadio.Checked;
			// Family and friends are forced false for public uploads, as SaveSettings also does.
			bool isFamily = (!uiPublicRadio.Checked ? uiFamilyBox.Checked : false);
			bool isFriends = (!uiPublicRadio.Checked ? uiFriendsBox.Checked : false);

			Flickr upload = new Flickr(null, uiUserNameText.Text, uiPasswordText.Text);
			// User tags are prepared once; each photo's keywords are appended later, so user tags
			// "a, b" and keywords "c" give "a b c ".
			_Tags = prepTags(uiTagsText.Text);


			int failCount = 0;
			UpdateUploadMessage("Starting...");
			int count = 0;
			int total = uiPhotoGrid.RowsCount - 1;
			Thread.Sleep(500);
			// Iterates grid rows, not _PhotoFileNames, so only files that got a row are uploaded;
			// row 0, the header, is skipped.
			foreach(RowInfo row in uiPhotoGrid.Rows)
			{
				if (row.Index > 0)
				{
					string fileName = uiPhotoGrid[row.Index, 0].ToolTipText;
					// ++count numbers photos from 1, e.g. "Uploading photo 1 of 3".
					UpdateUploadMessage("Uploading photo " + ++count + " of " + total);

					// getTagValue re-reads the file's metadata on each call, so each photo is
					// parsed twice here.
					string captionText = getTagValue(METADATA_IPTC_CAPTION, fileName);
					string tagText = _Tags + prepTags(getTagValue(METADATA_IPTC_KEYWORDS, fileName));

					string result = null;
					try
					{
						result = upload.UploadPicture(fileName, captionText, "", tagText, isPublic, isFriends, isFamily);
					}
					catch(System.IO.IOException ioe)
					{
						Console.Error.WriteLine(ioe.Message);
					}
					
					// Any result other than the string "0" counts as a failure, including the null
					// left by an IOException.
					if(!String.Equals(result, "0"))
						failCount++;
				
					UpdateProgress(1);
					Thread.Sleep(100);
				}
			}
			UpdateUploadMessage("Finished uploading! (" + failCount + " failed)");
			// Invoke, unlike BeginInvoke, waits until the UI thread has unfrozen the form; it is
			// queued after the earlier message and progress updates.
			this.Invoke(new MethodInvoker(ToggleUIFreeze));
		}

		/// <summary>
		/// Delegate types used to re-post UpdateProgress and UpdateUploadMessage onto the UI
		/// thread.
		/// </summary>
		private delegate void IntParameterDelegate(int value);
		private delegate void StringParameterDelegate(string value);
		private void UpdateUploadMessage(string text)
		{
			// From the worker thread the call posts itself to the UI thread with BeginInvoke and
			// returns without waiting; on the UI thread it sets the label directly.
			if (this.InvokeRequired)
			{
				StringParameterDelegate callback = new StringParameterDelegate(UpdateUploadMessage);
				this.BeginInvoke(callback, new object[]{text});
			}
			else
				uiUploadMessageLabel.Text = text;
		}
		private void UpdateProgress(int delta)
		{
			// Same marshalling as UpdateUploadMessage; on the UI thread the bar's value grows by
			// delta.
			if (this.InvokeRequired)
			{
				IntParameterDelegate callback = new IntParameterDelegate(UpdateProgress);
				this.BeginInvoke(callback, new object[]{delta});
			}
			else
				uiUploadProgress.Value += delta;
		}

		private void ToggleUIFreeze()
		{
			// Flips rather than sets, so two calls restore the original state.
			uiStartUploadButton.Enabled = !uiStartUploadButton.Enabled;
			uiProgramTabs.Enabled = !uiProgramTabs.Enabled;
		}
		
		/// <summary>
		/// Removes all whitespace first, so "a, b c,,d" becomes "a bc d " with a trailing space;
		/// empty pieces between commas are dropped and an empty input gives "".
		/// </summary>
		private string prepTags(string rawTags)
		{
			StringBuilder returnValue = new StringBuilder();
			//strip whitespace and split on the commas
			string strippedTags = StripWhitespace(rawTags);
			if (strippedTags.Length > 0)
			{
				char[] delimiters = new char[]{','};
				string[] tags = strippedTags.Split(delimiters);
				foreach(string s in tags)
				{
					// Whitespace is already gone, so this only drops empty pieces such as the one
					// between two adjacent commas.
					if(s.Trim().Length > 0)
					{
						returnValue.Append(s);
						returnValue.Append(" ");
					}
				}
			}

			return returnValue.ToString();

		}

		/// <summary>
		/// Returns the string of the first directory, in iteration order, that holds the given tag
		/// id; returns "" when no directory holds it or the file cannot be read.
		/// </summary>
		private string getTagValue(int tagType, string fileName)
		{
			string returnValue = "";
			
			com.drew.metadata.Metadata metadata = null;
			try
			{
				FileInfo jpegFile = new FileInfo(fileName); 
				metadata = JpegMetadataReader.ReadMetadata (jpegFile);

				System.Collections.IEnumerator dirEnum = metadata.GetDirectoryIterator();
				while(dirEnum.MoveNext())
				{
					com.drew.metadata.Directory directory = (com.drew.metadata.Directory)dirEnum.Current;
					if(directory.ContainsTag(tagType))
					{
						returnValue = directory.GetString (tagType);
						break;
					}
				}
			}
			catch(com.drew.imaging.jpg.JpegProcessingException jpe)
			{
				MessageBox.Show(jpe.Message, "Jpg Processing Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch(System.IO.IOException ioe)
			{
				Console.Error.WriteLine(ioe.Message);
			}
			return returnValue;
		}

		private void uiMetadataCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Ignored while refreshMetadata changes the selection itself; a user choice becomes
			// the active directory, redraws the grid and is kept for later files.
			if(!_MetadataRefreshing)
			{
				this._ActiveDirectory = (com.drew.metadata.Directory) uiMetadataCombo.SelectedItem;
				refreshMetadata();
			}
		}
		
		/// <summary>
		/// Removes every whitespace run, including runs inside a tag, so "my tag" becomes "mytag".
		/// </summary>
		public static string StripWhitespace(String s)
		{
			string pattern = @"\s+";
			Regex regexReplace = new Regex(pattern);
			return regexReplace.Replace(s, "");
		}

		private void uiLoginTestButton_Click(object sender, System.EventArgs e)
		{
		}
	}
}
