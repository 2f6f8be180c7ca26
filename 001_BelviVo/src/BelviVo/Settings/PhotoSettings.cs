/*
 * Holds the options for photo import, preview, list thumbnails and export, and builds Eto settings
 * panels whose controls each bind to a property of this object by name. CreatePhotosControl nests
 * the import panel. A change of the list thumbnail size awaits a redraw of the active explorer
 * list.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;
using LanraVia.Localization;
using BelviVo.Settings.Controls;
using BelviVo.UI;


namespace BelviVo.Settings
{
	public class PhotoSettings
    {
		public string ImportFolder { get; set; }
		public int PreviewSize { get; set; }
		public int ThumbnailSize2 { get; set; }
		public int ThumbnailSize3 { get; set; }
		public bool TablenamesFromFolders { get; set; }
		public bool LoadFullImage { get; set; }
		public string ExportFolder { get; set; }
		public bool ExportAddNumbering { get; set; }
		public string ExportPrefix { get; set; }
		public int ExportSize { get; set; }
		public float DefaultTimeZoneHours { get; set; }
		public int ListThumbnailSize { get; set; }
		public bool UseLibRaw { get; set; }


		public Control CreateImportControl(int leftWidth = 120)
		{
			// nameof keeps the binding string equal to the property name, so renaming the property
			// also updates the binding.
			var cb1 = new BoolSettingControl(AppResources.PhotoSettingImportSubfolders, this, nameof(TablenamesFromFolders));
			// The value and label lists pair by position: 0 shows the NoPreview text, and 512,
			// 1024 and 1600 show with a px suffix.
			var pp1 = new PickerSettingControl<int>(AppResources.PhotoSettings1, this, nameof(PreviewSize), 
				new List<int>() { 0, 512, 1024, 1600 },
				new List<string>() { AppResources.NoPreview, "512px", "1024px", "1600px" }
				, 0, leftWidth, 90, null, true, null);
			// The time zone of photos whose time has none, in hours from -12 to 12.
			var sp3 = new NumericStepperSettingControl(AppResources.FullscreenImage, this, nameof(DefaultTimeZoneHours), -12, 12, 1, 1, 0, leftWidth, 0);
			return StandardLayouts.Table(cb1, pp1, sp3);
		}

		public Control CreatePhotosControl(int leftWidth = 0)
		{
			// No label list is passed here, unlike the preview picker, so these seven sizes have
			// no matching display strings.
			var pl = new PickerSettingControl<int>(AppResources.PhotoSettings2, this, nameof(ListThumbnailSize), 
				new List<int>() { 32,48, 64, 96, 128, 192, 256 }, null, 0, 0, 0, null, true, null);
			// The handler is an async lambda, so the view update is awaited inside the event
			// handler after each new value.
			pl.OnNewValue += async v =>
			{
				await QvxApp.XplorerManager.Active.ListControl.UpdateView(null);
			};
			// This panel embeds the import controls above the thumbnail picker, passing the same left
			// width through.
			return StandardLayouts.Table(CreateImportControl(leftWidth), pl);
		}
		public Control CreateExportControl(int leftWidth = 0)
		{
			var cb = new BoolSettingControl(AppResources.PhotoSettings2, this, nameof(LoadFullImage));
			var pp = new NumericSettingControl<string>(AppResources.FullscreenFolderDocuments, this, nameof(ExportFolder));
			// The values pair with the labels by position. Two entries stand for no single width:
			// 0 shows the OriginalPhoto text and -1 shows the 1920✕1080 label, so code that reads
			// ExportSize must treat 0 and -1 as special values, not as pixel sizes.
			var pp2 = new PickerSettingControl<int>(AppResources.PhotoSettings3, this, nameof(ExportSize), 
				new List<int>() { 0, 512, 1024, 1280, 1600, 1920, -1 },
				new List<string>() { AppResources.OriginalPhoto, "512", "1024", "1280", "1600", "1920", @"1920✕1080" },
				0, 0, 0, null, true, null); 
			return StandardLayouts.Table(cb, pp, pp2);
		}

	}
}
