/*
 * A lazily built tab page showing folder, file name, tags and EXIF text for the photos in the
 * owning details control's selection. CreateControl is registered as the content factory. LazyLoad
 * builds the content and then calls Refresh to fill it. Refresh and SaveChanges both return early
 * until the content exists, because the text boxes are still null before then. Edits notify the
 * details control through afterChange, and SaveChanges writes the edited tags and folder into
 * every selected photo.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviVo.UI.Xplorer
{
    public class PhotoMetaControl : LazyTabPage, IDetails
    {
        LabelTextbox _txtDrive;
        LabelTextbox txtPath;
        LabelTextbox txtFile;
        LabelTextbox txtTags;
        LinkButton btnShowOnDisc;
        LabelTextbox txtExif;
        Label lblComment;

        DetailsControl _details;

        public PhotoMetaControl(DetailsControl details)
        {
            _details = details;
            _isScrollable = false;
            Text =  LanraVia.hxK.JD5;
            CreateContentFunc = CreateControl;
        }
        private void OnShowOnDiscClick(object sender, EventArgs e)
        {
            // Show-on-disk uses only the first selected item, even when several photos are
            // selected.
            string PathFile =  (_details._selection.MarkFirstItem as Photo).PathFile;
            QvxApp.CommandManager.ShowOnDisk(PathFile);
        }
        void onByTheLInk(Control c)
        {
            _details.afterChange(true, true);
        }
        void onNewText(TextControl c)
        {
            _details.afterChange(true, true);
        }
        void onValueChanged(TextControl c)
        {
            _details.afterChange(true, false);
        }

        List<Command> IDetails.ToolbarCommands
        {
            get
            {
                return new List<Command>();
            }
        }

        internal override void LazyLoad()
        {
            base.LazyLoad();
            Refresh();
        }
        public void Refresh()
        {
            if (NeedLazyLoad)
                return;
            // Each field gets the distinct values across the selection; for example, three photos
            // in two folders give two path values.
            List<string> paths = _details._selection.
                Select(s => (s.Mark as Photo).Path).
                Distinct().ToList();

            txtPath.SetListValues(paths);

            List<string> files = _details._selection.
                Select(s => (s.Mark as Photo).Filename).
                Distinct().ToList();

            txtFile.SetListValues(files);

            List<string> tags = _details._selection.
               Select(s => (s.Mark as Photo).Tags).
               Distinct().ToList();

            txtTags.SetListValues(tags);

            // EXIF data is loaded for the selection before the Exif strings are read.
            _details._selection.MakeSureExif();

            List<string> exif = _details._selection
                .Select(s => (s.Mark as Photo).Exif)
                .Distinct().ToList();

            txtExif.SetListValues(exif);
        }

        public void SaveChanges(ref WhatsChanging ct)
        {
            if (NeedLazyLoad)
                return;
            // When a box has a value, the same tags or folder is assigned to every selected photo.
            // Each item is cast to Photo as in Refresh.
            for (int i = 0; i < _details._selection.Count; i++)
            {
                Photo photo = _details._selection[i].Mark as Photo;
                if (txtTags.HasValue) photo.Tags = txtTags.Text;
                if (txtPath.HasValue) photo.Path = txtPath.Text;
            }
        }

        private Control CreateControl()
        {
            // All labelled rows share a 50-unit label width so their boxes line up.
            int LeftWidth = 50;
            txtPath = new LabelTextbox( LanraVia.Localization.AppResources.TextDbFolder, "", LeftWidth,0,false,true);
            txtPath.OnNewValue += onValueChanged;
            txtFile = new LabelTextbox(LanraVia.Localization.AppResources.MenuFile, "", LeftWidth);
            txtFile.OnNewValue += onValueChanged;
            btnShowOnDisc = new LinkButton() { Text = LanraVia.Localization.AppResources.TextShowOnDisc };
            btnShowOnDisc.Click += OnShowOnDiscClick;
            // The file box and the show-on-disk link are stacked into one row of the outer layout.
            var ly = StandardLayouts.StdLayoutV(new StackLayoutItem(txtFile, HorizontalAlignment.Stretch, false), btnShowOnDisc);

            txtTags = new LabelTextbox( LanraVia.hxK.JDk, "", LeftWidth ,0,false,true);
            txtTags.OnNewValue += onValueChanged;

            txtExif = new LabelTextbox("", "",0,0,true);

            lblComment = new Label { Text =  LanraVia.hxK.JDz };
            
            // Only the EXIF row is given the expand flag, so it takes the remaining height.
            return StandardLayouts.StdLayoutVLRStd(
                      new StackLayoutItem(txtPath, HorizontalAlignment.Stretch, false),
                      new StackLayoutItem(ly, HorizontalAlignment.Stretch, false),
                      new StackLayoutItem(txtTags, HorizontalAlignment.Stretch, false),
                      lblComment,
                      new StackLayoutItem(txtExif, HorizontalAlignment.Stretch, true)
             );
        }
    }
}
