namespace LanraVia.Db
{
    /// <summary>
    /// Before a selection is saved: marks whose name is already taken by another mark of their
    /// table are added beside it, update it, or are renamed, as the user answers.
    /// </summary>
    public class DuplicateConflicts
    {
        public enum eAction
        {
            eActionAsk,
            eActionAdd,
            eActionUpdate,
            eActionRename,
        }

        /// <summary>
        /// The answer for one mark; with CreateNew the mark is saved as a new record.
        /// </summary>
        public class Solution
        {
            public eAction Action { get; set; }
            public string NewName { get; set; }
            public bool CreateNew { get; set; }
        }

        /// <summary>
        /// Asks for each mark of the selection whose name is taken; false (with the name in
        /// errmsg) when the user cancels, and then nothing is changed further.
        /// </summary>
        public static bool Solve(Selection selection, HandleDuplicateDelegate duplicateshandler, out string errmsg)
        {
            errmsg = string.Empty;
            foreach (var markex in selection)
            {
                if (markex.Viewmodel == null || string.IsNullOrEmpty(markex.Mark.Name))
                    continue;
                var existing = markex.Viewmodel.FindFirstMark(markex.Mark.Name, markex.Datatype, markex.Mark.IdCat);
                if (existing == null || existing.Id == markex.Mark.Id)
                    continue;
                var solution = duplicateshandler(markex.Mark.Name, new Selection(markex));
                if (solution == null)
                {
                    errmsg = markex.Mark.Name;
                    return false;
                }
                if (solution.CreateNew)
                    markex.Mark.Id = 0;
                if (solution.Action == eAction.eActionUpdate)
                    markex.Mark.Id = existing.Id;
                else if (solution.Action == eAction.eActionRename && !string.IsNullOrEmpty(solution.NewName))
                    markex.Mark.Name = solution.NewName;
            }
            return true;
        }
    }
}
