using System;
using System.Linq;
using AppKit;
using Eto.Forms;
using Foundation;
using LanraVia.Db;
using LanraVia.DragDrop;

namespace BelviVo.UI.DragDrop
{
    public class DragDropMac
    {

        public static NSDragOperation PasteDrag(NSDraggingInfo sender)
        {
            return NSDragOperation.Copy;
        }

        public static void Paste(NSDraggingInfo sender)
        {
            var index = "";


            NSData data = sender.DraggingPasteboard.GetDataForType(NSPasteboard.NSStringType);

            if (data != null)
            {
                string str = (string)NSString.FromData(data, NSStringEncoding.UTF8);

                Console.WriteLine("NSPasteboard.NSStringType: {0}", str);

                index = str;
            }


            // This is read after the string type, so when both types are present the filename text
            // replaces the string text in index.
            NSData data2 = sender.DraggingPasteboard.GetDataForType(NSPasteboard.NSFilenamesType);

            if (data2 != null)
            {
                string str = (string)NSString.FromData(data2, NSStringEncoding.UTF8);

                Console.WriteLine("NSPasteboard.NSFilenamesType: {0}", str);

                index = str;
            }


            sender.DraggingPasteboard.GetDataForType(NSPasteboard.NSUrlType);


            // index is still empty when neither data type was on the pasteboard, and then nothing
            // is passed on.
            if (index != "")
            {
                Helper.Todo("Derive from EasyPaint Control and implement Drop Functions: " + index);
            }

        }





        public DragDropMac()
        {
        }
    }
}
