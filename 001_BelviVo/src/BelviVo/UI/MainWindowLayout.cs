using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Localization;
using BelviVo.Settings.Controls;
using BelviVo.UI.Icons;

namespace BelviVo.UI
{
  /// <summary>
  /// Positions in dock container (top, left, right, bootm)
  /// </summary>
  public class MainWindowLayout
  {
    /// <summary>
    /// The main window position (top, left, ...)
    /// </summary>
    public WindowLayout MainWindow { get; set; } = new WindowLayout();

    /// <summary>
    /// Size of Top, Left, Right ,bottom containers
    /// </summary>
    public int[] ContainerSizes { get; set; }

    /// <summary>
    /// Ratio from 0 to 1 of splitter relative to the center (between 2 containers) 
    /// </summary>
    public double[] SplitterRelativePositions { get; set; }

    /// <summary>
    /// Content of containers with "type" and "position"
    /// </summary>
    public List<ContainerContent> ContainerContent { get; set; }

    /// <summary>
    /// Size of buttons (Setting)
    /// </summary>
    public int ToolbarButtonImageSize { get; set; }
    
    /// <summary>
    /// Is datatable select or statistics select the active view (visible) in the center of the windows
    /// </summary>
    public MultiControlPanelMode MultiControlPanelMode { get; set; }

    /// <summary>
    /// Contains what is currently shown in the center area of the main window.
    /// </summary>
    public MainWindowLayoutCenterMapOrDb CenterMapOrDb { get; set; }

    /// <summary>
    /// Creates a picker for the toolbar button size together with a preview button
    /// </summary>
    public StackLayout GetButtonSizeControl(int widthview, int heightview)
    {
      // The preview starts at the current button image size; it only changes size when the picker
      // changes.
      Button previewbutton = new Button() {Size = EtoHelper.ButtomImageSize, Image = IconFactory.GetToolbarIcon("x.png", 0, 2)};
      // Captured by the lambda, so the restart notice appears at most once for each control built
      // here.
      bool restartmessage = false;

      Action<object, object> act = (s, v) =>
       {
         // The picker value is in logical pixels; it is scaled to the screen DPI and 4 is added
         // for the button border. Example: 32 at a factor of 1.5 gives 52.
         previewbutton.Size = new Eto.Drawing.Size((int) ((int) v * EtoHelper.ScreenDpiFactor + 4f), (int)((int)v * EtoHelper.ScreenDpiFactor + 4f));
         if (!restartmessage)
         Helper.ShowMessageBox(string.Format(AppResources.PleaseRestartAppSetting, nameof(ToolbarButtonImageSize)));
         restartmessage = true;
       };
      var pickerbuttonsize = new PickerSettingControl<int>(AppResources.SizeToolbarButtons, this, nameof(ToolbarButtonImageSize),
        new List<int>() { 16, 20, 26, 32 },
        new List<String>() { AppResources.SizeSmall, AppResources.SizeNormal, AppResources.SizeLarge, AppResources.SizeExtraLarge }
        ,  0, // Value to use if nothing else was set by user.
        widthview, heightview, act);

      var panel = StandardLayouts.StdLayoutV(pickerbuttonsize, previewbutton, new Padding(0), Colors.GreenYellow);
      // A fixed height keeps the row from growing when the preview button grows to the largest
      // size.
      panel.Height = 36;
      
      return panel;
    }
  }

  /// <summary>
  /// One entry for each docked item: Type names the content, Position names the dock area.
  /// </summary>
  public class ContainerContent
  {
    public string Type { get; set; }
    public MainWindowLayoutPosition Position { get; set; }
  }

  /// <summary>
  /// Keeps geometry information of visible state of a main window.
  /// </summary>
  public class WindowLayout
  {
    public bool Visible { get; set; }
    public int Left { get; set; }
    public int Top { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
  }

}
