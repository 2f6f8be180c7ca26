/*
 * Holds one process-wide clipboard of marks in static fields. InitCopy starts a new clipboard and
 * records the source viewmodel, category and cut flag. AddToClip appends wrapped marks, and Paste
 * either moves them or saves clones into a destination category. InitCopy must run before
 * AddToClip, Paste or Datatype, because those assume the source fields are set. Outside the same
 * table, both CanPaste and Paste require the destination's data type to match the source
 * category's, and a cut paste empties the clipboard afterwards.
 */
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using static LanraVia.Db.EnumsConsts;

namespace LanraVia.Db
{
    public class CopyPaste
    {
        #region Fields
        /// <summary>
        /// Marks collected since the last InitCopy. It stays null until InitCopy first runs, and
        /// Count treats that as empty.
        /// </summary>
        private static List<IMarkEx> _clipboardMarks;
        private static Boolean _cut;
        private static ViewModel _sourceViewmodel;
        /// <summary>
        /// Its Id and Datatype decide whether Paste sees the same table and whether the type check
        /// passes.
        /// </summary>
        private static Categorie _sourceCat;
        #endregion

        #region Properties
        public static List<IMarkEx> MarksInClip
        {
            get
            {
                return _clipboardMarks;
            }
        }

        public static int Count
        {
            get
            {
                if (_clipboardMarks == null)
                {
                    return 0;
                }
                else
                {
                    return _clipboardMarks.Count;
                }
            }
        }

        /// <summary>
        /// Reads the source category, so InitCopy must have run first.
        /// </summary>
        public static eDatatypes Datatype
        {
            get
            {
                Debug.Assert(!(_sourceCat == null));
                return _sourceCat.Datatype;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Replaces any earlier clipboard with a new empty list, so previous marks are dropped
        /// rather than merged.
        /// </summary>
        public static void InitCopy(ViewModel source_viewmodel, Categorie source_cat, Boolean cut)
        {
            _clipboardMarks = new List<IMarkEx>();
            _sourceViewmodel = source_viewmodel;
            _sourceCat = source_cat;
            _cut = cut;
        }

        /// <summary>
        /// Only a destination of the clipboard's data type accepts a paste; every other combination
        /// returns false here.
        /// </summary>
        public static Boolean CanPaste(eDatatypes dest)
        {
            // A nonzero count means InitCopy has run, so the Datatype read below finds the source
            // fields assigned.
            if (Count == 0)
            {
                return false;
            }
            else
            {
                if (dest == Datatype)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Save item to C&P buffer
        /// </summary>
        /// <param name="mark">item to save</param>
        public static void AddToClip(IMark mark)
        {
            Debug.Assert(_clipboardMarks != null);
            Debug.Assert(_sourceViewmodel != null);

            // Each mark is wrapped with the source viewmodel so Paste can later clone it or delete
            // it through that viewmodel.
            _clipboardMarks.Add(DbHelper.NewMarkEx(mark, _sourceViewmodel, null, null));
        }

        /// <summary>
        /// Paste all items from C&P buffer to destination table, including modal table
        /// </summary>
        /// <param name="dest_viewmodel">Db connection of destination table</param>
        /// <param name="dest_cat">destination table</param>
        /// <param name="message">message to display to the user after paste, nothing to display if emply</param>
        /// <returns>list of pasted idents</returns>
        public static List<Int32> Paste(ViewModel dest_viewmodel, Categorie dest_cat, out String message)
        {
            Boolean same_table = false;

            Debug.Assert(_clipboardMarks != null);
            Debug.Assert(!(dest_viewmodel == null));
            Debug.Assert(dest_cat != null);

            if (Count == 0)
            {
                message = AppResources.CopyPasteNothing;
                return null;
            }

            // The same table means an Equals viewmodel plus an equal category Id. In that case the
            // data type check is skipped and each copy gets a duplicate name.
            if (dest_viewmodel.Equals(_sourceViewmodel) && _sourceCat.Id == dest_cat.Id)
            {
                same_table = true;
            }
            else
            {
                // For example, cutting from a category of one data type and pasting into a
                // category of another type returns null with a message naming the source type, and
                // nothing is pasted.
                if (_sourceCat.Datatype != dest_cat.Datatype)
                {
                    message = String.Format(AppResources.CopyPasteOnlyTable, _sourceCat.Datatype.ToString());
                    return null;
                }
            }

            try
            {
                List<Int32> paste_marks = new List<Int32>();
                foreach (IMarkEx item in _clipboardMarks)
                {
                    // A cut into another category of the same viewmodel moves the mark itself:
                    // only IdCat changes and the saved Id must stay the same. A cut within the
                    // same table takes the clone path below.
                    if (dest_viewmodel.Equals(_sourceViewmodel) && _sourceCat.Id != dest_cat.Id && _cut)
                    {
                        // Cut within the same viewmodel, just change id_cat
                        item.Mark.IdCat = dest_cat.Id;
                        int newId = dest_viewmodel.SaveMark(item.Mark);
                        Debug.Assert(newId == item.Mark.Id && newId != 0);
                        paste_marks.Add(newId);
                    }
                    else
                    {
                        // Every other case saves a hidden clone into the destination. For a cut,
                        // the original is deleted only after its clone has been saved.
                        IMarkEx clone = item.Clone;
                        clone.Viewmodel = dest_viewmodel;
                        clone.Mark.IdCat = dest_cat.Id;
                        clone.Mark.Visible = false;

                        if (same_table)
                        {
                            // Applies only to the same table, so the copy does not share the
                            // original's name.
                            DbHelper.AssignDuplicateName(clone);
                        }

                        clone.Save(true);
                        paste_marks.Add(clone.Mark.Id);

                        if (_cut)
                        {
                            _sourceViewmodel.DeleteItem(item.Mark, DeleteMode.Delete);
                        }
                    }
                }

                // The count is the number of clipboard items, always worded as records whatever
                // the actual data type.
                message = String.Format(AppResources.CopyPastePasted, DbHelper.CountRecords(eDatatypes.Record, Count));

                // After a plain copy the clipboard is kept, so the same marks can be pasted again.
                if (_cut)
                {
                    // When cut, empty C&P after paste
                    Clear();
                }

                return paste_marks; 
            }
            catch (Exception e)
            {
                // Any exception stops the loop and returns null. Nothing here undoes items already
                // pasted or deleted before the failure.
                message = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Empties the list but keeps the source fields, so Count becomes 0 and CanPaste returns
        /// false while Datatype still reads.
        /// </summary>
        public static void Clear()
        {
            _clipboardMarks.Clear();
        }
        #endregion
    }
}
