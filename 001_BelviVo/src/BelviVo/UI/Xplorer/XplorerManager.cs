/*
 * Keeps a set of explorer controls with toolbars, names each new one by its 1-based position and
 * caches it. It stores the active tree selection as a relative path in the app settings. It brings
 * marks into view, creating a control first when there are none, and then refreshes the main
 * window title.
 */
using System;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;

using LanraVia.Db;


namespace BelviVo.UI.Xplorer
{
public class XplorerManager : AllControls<XplorerControlWithToolbar>
{
   public InfoDialogManager InfoDialogs { get; }

   public XplorerManager()
   {
    
       InfoDialogs = new InfoDialogManager();
       ListColumns.Initialize(QvxApp.Settings.XPlorer.ListDatatypeColumns);
   }

   public override async Task<XplorerControlWithToolbar> CreateNew(UID content)
   {
       XplorerControlWithToolbar x = await base.CreateNew(content);
       // The number comes from the control's position plus one, so the first control ends in 1.
       x.Title = "X_DASHBOARD_" + (this.IndexOf(x)+1).ToString();
       ControlContainer.CacheAdd(x);

       return x;
   }

   public override void LoadSettings(int index, XplorerControlWithToolbar control) { }
   public override void SaveSettings()
   {
       if (IsEmpty)
           return;

       var selection = Active.TreeControl._selection;
       if (selection.IsCloudOrFtpOrFile) // never save ftp and files
           return;

       // For any other selection, the stored uid keeps its previous value.
       if (selection.IsFolders || selection.IsDbs || selection.HasProperViewmodel)
           QvxApp.Settings.XPlorer.TreeCurrentUid = selection.UidFirstItem.ToStringRelativePath(QvxApp.DatabaseFactory);
   }

   public async Task ShowSomething(IMarkEx markex)
   {
       // The body runs through the UI thread's Invoke, so controls are created and selected there.
       await Application.Instance.Invoke(
           async () =>
           {
               if (IsEmpty)
                   await CreateNew(null);

               await Active.SelectMark(markex);
               QvxApp.MainWindow.SetWindowTitle();
           }
       );
   }

   public async Task Find(IMarkEx markex)
   {
       // With no control yet, the new one opens on the mark itself instead of selecting it inside
       // its parent.
       if (IsEmpty)
           await CreateNew(UID.Create(markex));
       else
           await Active.SelectMarkInParent(markex);

       QvxApp.MainWindow.SetWindowTitle();
   }


   public void RefreshAll()
   {
       foreach (var x in this)
           x.UpdateToolbarSettings();
   }
}

}
