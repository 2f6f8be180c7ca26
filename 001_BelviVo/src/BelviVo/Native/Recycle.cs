/*
 * Moves a file or folder to the Trash through NSFileManager, and deletes it outright when
 * TrashItem reports failure. An exception from either step is shown to the user in a message box
 * and is not rethrown.
 */
using System;
using Foundation;
using LanraVia;

namespace BelviVo.Native
{
    public static class Recycle
    {
        public static void MoveToTrash(string path)
        {
            try
            {
                NSUrl url = NSUrl.FromFilename(path);
                NSUrl bucket;
                NSError error;
                if (!NSFileManager.DefaultManager.TrashItem(url, out bucket, out error))
                {
                    NSError errorDelete;
                    NSFileManager.DefaultManager.Remove(url, out errorDelete); //deletes if no Trash is possible

                }
            }
            catch (Exception e)
            {
                Helper.ShowMessageBox(HelperX.CreateExeptionMessage(e));
            }
        }
    }
}
