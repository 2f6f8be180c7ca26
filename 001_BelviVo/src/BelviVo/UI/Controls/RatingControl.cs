/*
 * Provides two ways to pick a star rating from 0 to 5. RatingControlDropdown is an option picker
 * over the values 0 to 5, labelled by FilterRatings, with helpers that turn a count into a star
 * string and parse a filter string back into a count. RatingControl shows five star buttons. A
 * click sets the rating to that star's number, or one lower if that number is already the rating,
 * then raises OnNewValue and redraws. SetSelectedItems shows one shared rating for several items,
 * or -1 when they differ.
 */
using Eto.Forms;
using LanraVia.Db;
using BelviVo.UI.Icons;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;

namespace BelviVo.UI.Controls
{
    public class RatingControlDropdown : OptionPicker<int>
    {
        private static string blackstar = "★";
        public RatingControlDropdown(string tt, int height = 0, int width = 0, int minwidth = 0)
            : base(tt, height, width, minwidth)
        {
            // FilterRatings has one label per entry of Values in the same order, with index n
            // holding n stars.
            ValueLabels = FilterRatings;
            this.Values = new List<int> { 0, 1, 2, 3, 4, 5 };
            this.SelectedItem = 0;
            this.ToolTip = AppResources.Rating;
        }
        public static string GetRatingString(int n)
        {
            if (n == 0) return "";
            // Repeats the star character n times, so 3 gives three stars. A negative n makes the
            // string constructor throw ArgumentOutOfRangeException.
            return new string(blackstar[0], n);
        }

        /// <summary>
        /// Index 0 is the localized no-rating text and index n holds n filled stars.
        /// </summary>
        public static List<string> FilterRatings { get; } = new List<string> {
            AppResources.NoRating,
            blackstar,
            blackstar+ blackstar,
            blackstar + blackstar + blackstar,
            blackstar + blackstar + blackstar + blackstar,
            blackstar + blackstar + blackstar + blackstar + blackstar,
        };

        public static bool ParseRatingFilter(string ratingFilter, out int filterstarts)
        {
            // An exact match with the localized no-rating label gives 0 stars.
            if (ratingFilter == FilterRatings[0])
            {
                filterstarts = 0;
                return true;
            }
            if (ratingFilter.Contains(blackstar) || ratingFilter == "*")
            {
                // Counts stars by splitting: "★★★" splits into four parts, giving 3, while "*" has
                // no filled star and gives 0. Stars need not be adjacent, so every star in the
                // text is counted.
                filterstarts = ratingFilter.Split(blackstar[0]).Length - 1;
                return true;
            }
            // Any other text is rejected, with 0 as the out value.
            filterstarts = 0;
            return false;
        }
    }

    /// <summary>
    /// Control that allows the user to select 0 to 5 stars
    /// </summary>
    public class RatingControl : StackLayout
    {
        /// <summary>
        /// These are one button per star. Each button's Tag holds its star number, which
        /// OnStarClick reads back.
        /// </summary>
        StatusButtonEx r0;
        StatusButtonEx r1;
        StatusButtonEx r2;
        StatusButtonEx r3;
        StatusButtonEx r4;
        StatusButtonEx r5;

        public delegate void ValueChangedDelegate(int value);
        /// <summary>
        /// This backs the OnNewValue event and is null while nobody is subscribed, hence the ?. in
        /// OnStarClick.
        /// </summary>
        ValueChangedDelegate OnValueChanged;
        public event ValueChangedDelegate OnNewValue
        {
            add
            {
                OnValueChanged += value;
            }
            remove
            {
                OnValueChanged -= value;
            }
        }
        public RatingControl()
        {
            var tt = AppResources.Rating;
            r0 = new StatusButtonEx(new EventHandler<EventArgs>(OnStarClick)) { Text = "★", ToolTip = tt, Tag = 0, Enabled = true, ToolbarGroup = "" };
            r1 = new StatusButtonEx(new EventHandler<EventArgs>(OnStarClick)) { Text = Ratings.whitestar, ToolTip = tt, Tag = 1, Enabled = true, ToolbarGroup = "" };
            r2 = new StatusButtonEx(new EventHandler<EventArgs>(OnStarClick)) { Text = Ratings.whitestar, ToolTip = tt, Tag = 2, Enabled = true, ToolbarGroup = "" };
            r3 = new StatusButtonEx(new EventHandler<EventArgs>(OnStarClick)) { Text = Ratings.whitestar, ToolTip = tt, Tag = 3, Enabled = true, ToolbarGroup = "" };
            r4 = new StatusButtonEx(new EventHandler<EventArgs>(OnStarClick)) { Text = Ratings.whitestar, ToolTip = tt, Tag = 4, Enabled = true, ToolbarGroup = "" };
            r5 = new StatusButtonEx(new EventHandler<EventArgs>(OnStarClick)) { Text = Ratings.whitestar, ToolTip = tt, Tag = 5, Enabled = true, ToolbarGroup = "" };
            this.Orientation = Orientation.Horizontal;
            Spacing = 0;
            Padding = 0;
            Items.Add(r1.Button);
            Items.Add(r2.Button);
            Items.Add(r3.Button);
            Items.Add(r4.Button);
            Items.Add(r5.Button);
        }
        void OnStarClick(object sender, EventArgs e)
        {
            // The cast relies on the sender being the StatusButtonEx itself, whose Tag holds the
            // star number set in the constructor.
            int n = (int)(sender as StatusButtonEx).Tag;
            // Clicking the star equal to the current rating lowers the rating by one. With rating
            // 3, the third star gives 2, and at rating 1 the first star gives 0, which is how a
            // click reaches zero.
            if (n == _rating) n--;
            // Subscribers are told before _rating changes, so SelectedItem still returns the old
            // value during the event.
            OnValueChanged?.Invoke(n);
            UpdateWithChanges(n);
        }

        void UpdateWithChanges(int rating)
        {
            _rating = rating;
            // Star n is filled when rating ≥ n, so -1 or 0 leaves all five hollow.
            r1.Button.Text = rating >= 1 ? Ratings.blackstar : Ratings.whitestar;
            r2.Button.Text = rating >= 2 ? Ratings.blackstar : Ratings.whitestar;
            r3.Button.Text = rating >= 3 ? Ratings.blackstar : Ratings.whitestar;
            r4.Button.Text = rating >= 4 ? Ratings.blackstar : Ratings.whitestar;
            r5.Button.Text = rating >= 5 ? Ratings.blackstar : Ratings.whitestar;
        }

        int _rating;
        public int SelectedItem
        {
            // Setting SelectedItem only redraws and never raises OnNewValue; only a click does.
            get => _rating; set => UpdateWithChanges(value);
        }

        /// <summary>
        /// Equal values such as [3,3,3] give 3, while any difference such as [3,4] gives -1 with
        /// all stars hollow. An empty list leaves the current value unchanged.
        /// </summary>
        public void SetSelectedItems(List<int> Ratings)
        {
            for (int i = 0; i < Ratings.Count; i++)
                if (i == 0)
                    SelectedItem = Ratings[i];
                else if (SelectedItem != Ratings[i])
                {
                    SelectedItem = -1;
                    return;
                }
        }

        /// <summary>
        /// A value of -1, set by SetSelectedItems for mixed ratings, counts as no value, while 0 to
        /// 5 all count.
        /// </summary>
        public bool HasValue => SelectedItem > -1;

    }
}
