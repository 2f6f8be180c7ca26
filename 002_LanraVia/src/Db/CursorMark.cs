/*
 * Keeps a cursor over a sequence of marks that is bound to one view model and one category. Saving
 * and fetching by id go through the view model. SetPositionId finds the 1-based position of a mark
 * by restarting the enumeration and counting until the Id matches.
 */
using System.Collections;
using System.Collections.Generic;

namespace LanraVia.Db
{
    public class CursorMark : Cursor
    {
        public Categorie Categorie { get; set; }

        public CursorMark(IEnumerable enumerable, ViewModel _viemodel, Categorie _categorie)
        {
            Viewmodel = _viemodel;
            Categorie = _categorie;
            Source = enumerable;
            ReCreate();
        }

        public override int Save(object item)
        {
            return Viewmodel.SaveMark((IMark)item);
        }

        /// <summary>
        /// Returns 0 when there is no enumerator, when id is 0, or when nothing matches; on a miss
        /// the position is reset to 0. For example, a match on the third item returns 3.
        /// </summary>
        public int SetPositionId(int id)
        {
            if (Iter == null) return 0;
            if (id == 0) return 0;
            if (CurrentItem != null && ((IMark)CurrentItem).Id == id) return CurrentPosition;
            Iter = Source.GetEnumerator();
            current_position = 0;
            while (Iter.MoveNext())
            {
                current_position++;
                if (((IMark)Iter.Current).Id == id)
                    return current_position;
            }
            current_position = 0;
            return 0;
        }
        public IMark GetItem(int id)
        {
            // When the id matches the current item, that item is returned without asking the view
            // model; otherwise the mark is loaded using the category's datatype.
            if (CurrentItem != null && ((IMark)CurrentItem).Id == id) return (IMark)CurrentItem;
            return Viewmodel.GetMark(id, Categorie.Datatype);
        }
    }
}
