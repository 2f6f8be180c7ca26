using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace LanraVia.Db
{
    public class HelperSql
    {
        /// <summary>
        /// Adds the soft-delete filter unless the query already tests deleted= anywhere.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string InjectDeletedCondition(string query, bool deleted, string from_table)
        {

            if (query.ContainsCaseInvariant("deleted="))
            {
                return query;
            }

            string deleted_condition;
            if (deleted)
            {
                deleted_condition = "deleted=1";
            }
            else
            {
                deleted_condition = "(deleted=0 OR deleted IS NULL)";
            }

            string modf;
            int wherElem = query.IndexOfCaseInvariant(" WHERE ");
            if (wherElem < 0)
            {
                modf = query + " WHERE " + deleted_condition;
            }
            else
            {
                // The 7 is the length of " WHERE ", so the filter goes right after the keyword and
                // ahead of the existing conditions. For example, "SELECT * FROM t WHERE a=1"
                // becomes "SELECT * FROM t WHERE (deleted=0 OR deleted IS NULL) AND (a=1)".
                modf = query.Insert(wherElem + 7, deleted_condition + " AND (") + ")";
            }


            return modf;
        }


        /// <summary>
        /// Adds Modified=? as the first assignment after SET. The timestamp is therefore put at
        /// index 0 of args so it binds to that first placeholder. Commands on trackpoint and
        /// renderthemes are left unchanged, along with their args.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string InjectModified(string command, ref object[] args)
        {
            if (command.ContainsCaseInvariant(" trackpoint ") || command.ContainsCaseInvariant(" renderthemes "))
            {
                return command;
            }
            string modf = command.Replace(" SET ", " SET Modified=?, ");
            var lsArg = args.ToList();
            lsArg.Insert(0, DateTime.Now);
            args = lsArg.ToArray();
            return modf;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CombineWhere(params string[] conditions)
        {
            // Null and empty conditions are dropped, so ("a=1", "", "b=2") gives "a=1 AND b=2". If
            // all are empty, the result is an empty string.
            IEnumerable<string> valid = conditions.Where(c => !string.IsNullOrEmpty(c));
            return string.Join(" AND ", valid);
        }

        /// <summary>
        /// Turns each inline ' %text% ' literal into a ? placeholder and binds "%text%" as a
        /// parameter. For example, "name LIKE '%ab%' OR" becomes "name LIKE ? OR", with "%ab%"
        /// appended to args. Values are appended after the existing args, so these placeholders
        /// must come after any earlier ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string PrepareLike(string query, ref object[] args)
        {
            if (query.ContainsCaseInvariant(" like ") && query.ContainsCaseInvariant("%"))
            {
                // The lazy .*? stops at the first closing %', so two literals on one line become
                // two placeholders rather than one.
                string pattern = string.Format(" '%.*?%' ");
                string replacement = string.Format(" ? ");
                string modd = Regex.Replace(query, pattern, replacement, RegexOptions.IgnoreCase);

                string pat = " '%";
                string rep = "%' ";

                string[] stringSeparators = new string[] { pat, rep };
                string[] likeCommands = query.Split(stringSeparators, StringSplitOptions.None);

                var lsArg = args.ToList();
                foreach (var likeCom in likeCommands)
                {
                    string veri = pat + likeCom + rep;
                    // Only pieces that were actually enclosed by ' % and % ' become parameters.
                    // Surrounding SQL fragments from the split are skipped. The order of the
                    // values follows the order of the placeholders. A quote doubled in the
                    // literal is one quote in the bound value.
                    if (query.Contains(veri))
                    {
                        lsArg.Add("%" + likeCom.Replace("''", "'") + "%");
                    }
                }
                args = lsArg.ToArray();
                return modd;
            }
            else
            {
                return query;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TestPrepareLike(params object[] args)
        {
            string command = string.Format("  AND ( name LIKE '%{0}%' OR info LIKE '%{0}%' ) ", "äpf"); 
            HelperSql.PrepareLike(command, ref args);
        }
    }
}
