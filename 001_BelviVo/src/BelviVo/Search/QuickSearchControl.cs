/*
 * A panel holding a combo box that runs a place search as the user types. Qualifying key releases
 * call StartSearch, which cancels the previous search's token source and runs a MultiSearch across
 * several portals on a pool thread. When the search completes with results, the first five mark
 * names replace the combo box's items on the UI thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Eto.Drawing;
using Eto.Forms;

using LanraVia;
using LanraVia.Portal;
using BelviVo;
using BelviVo.UI;

namespace BelviVo.Search
{
    public class QuickSearchControl : Panel
    {
        private ComboBox _searchterm;
        private LanraVia.Search.SearchParameter _parameter;
        CancellationTokenSource _searchCancelTokenSource;

        public QuickSearchControl()
        {
            _parameter = LanraVia.Search.SearchParameter.PlacesSmartSearch;

            _searchterm = new ComboBox() { Width = 150 };           
            _searchterm.KeyUp += _searchterm_KeyUp;

            _searchterm.Focus();
            Content = _searchterm;
        }

        void _searchterm_KeyUp(object sender, KeyEventArgs e)
        {
            // Letter keys, and keys whose names appear in this text, trigger a search.
            // Other keys, such as arrows, do nothing.
            const string onlykeys = "ConLetUpper,Backspace,Delete";
            // A key counts as a letter when its name is a single letter character. Other keys pass
            // only if their name occurs as a substring of the comma-separated text.
            var keyname = e.Key.ToString();
            if (!(keyname.Length == 1 && char.IsLetter(keyname[0])) && !(onlykeys.Contains (keyname)))
            {
                return;
            }
            // At least four characters are needed. For example, typing "Par" does nothing, while
            // "Pari" starts a search.
            if (_searchterm.Text.Length < 4)
            {
                return;
            }
            StartSearch (_searchterm.Text);
        }

        public void StartSearch(string searchtermy)
        {
            // Each new search cancels and disposes the previous token source before creating its
            // own.
            if (_searchCancelTokenSource != null)
            {
                _searchCancelTokenSource.Cancel ();
                _searchCancelTokenSource.Dispose ();
            }
            _searchCancelTokenSource = new CancellationTokenSource ();
            var token = _searchCancelTokenSource.Token;

            Task.Run (() => SearchAsync (), token).ContinueWith(task => {
                // Results are used only when the task ran to completion; faulted or canceled tasks
                // are ignored.
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    var results = task.Result;
                    if(results.HasResult)
                    {
                        // The continuation runs off the UI thread, so the item list is rebuilt
                        // through Invoke.
                        Application.Instance.Invoke(() =>
                        {
                            _searchterm.Items.Clear();
                            foreach (var m in results.Marks.Take(5))
                            {
                                _searchterm.Items.Add(m.Mark.Name);
                            }
                            var parent = _searchterm.ControlObject;
                            var e1 = _searchterm.ControlObject;
                        });
                    }                                      
                    if(results.HasResult)
                    {
                        var firstfound = results.Marks.FirstOrDefault ()?.Mark.Name;
                    }
                }
            });

            // Searches Google Places and Wikidata together for the term and waits for all jobs to
            // finish.
            async Task<SearchResults> SearchAsync()
            {
                var multisearch = new MultiSearch ();
                multisearch.AddPortalSearch (eSearchWhere.GooglePlaces | eSearchWhere.Wikidata, searchtermy);
                return await multisearch.AsyncSearchAllJobs (null, null);
            }
        }
    }
}
