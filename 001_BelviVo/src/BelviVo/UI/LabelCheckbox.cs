/*
 * A horizontal row that pairs a label with a checkbox, or a checkbox carrying its own text, and
 * raises OnNewValue when the user changes the box. The SetState overloads set the box from code
 * while _noevent is raised, so those changes stay silent. The list overload shows the
 * indeterminate state when the values disagree.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;

namespace BelviVo.UI
{
	public class LabelCheckbox : StackLayout
	{
		public delegate void ValueChangedDelegate(Control sender);
		public event ValueChangedDelegate OnNewValue;

		CheckBox _check;
		/// <summary>
		/// True only inside SetState, so that Checked changes made from code do not raise
		/// OnNewValue.
		/// </summary>
		bool _noevent;
		
		public bool? Value { get { return _check.Checked; } set { _check.Checked = value; } }
		
		/// <summary>
		/// The indeterminate (null) state counts as unchecked here.
		/// </summary>
		public bool IsChecked { get { if (!this.Value.HasValue) return false; else return this.Value.Value; } }

		public LabelCheckbox(string text, int width, bool checkBefore = false)
		{
			var label = StandardLayouts.Label(text);
			if (width > 0)
			{
				label.Width = width;
			}


			this._check = new CheckBox();
			_check.CheckedChanged += _check_CheckedChanged;


			this.Padding = 0;
			this.Spacing = 6;

			this.Orientation = Orientation.Horizontal;
			this.VerticalContentAlignment = VerticalAlignment.Center;

			// With checkBefore the box is placed left of the label.
			if (checkBefore)
			{
				this.Items.Add(_check);
				this.Items.Add(label);
				return;
			}
			this.Items.Add(label);
			this.Items.Add(_check);

		}

		/// <summary>
		/// Here the text sits on the checkbox itself, with no separate label.
		/// </summary>
		public LabelCheckbox (string text)
		{
			var label = new CheckBox();
			label.Text = text;

			this._check = label;
			_check.CheckedChanged += _check_CheckedChanged;

			this.Padding = 0;
			this.Spacing = 6;

			this.Orientation = Orientation.Horizontal;
			this.VerticalContentAlignment = VerticalAlignment.Center;
			
			this.Items.Add(_check);

		}

		public bool HasValue { get { return _check.Checked.HasValue; } }

		public void SetState(List<bool> values)
		{
			this._noevent = true;
			

			this.Value = null;

			// An empty list leaves the box indeterminate; [true, true, false] sets true first,
			// then the third entry differs, so the box ends up null.
			for (int i = 0; i < values.Count; i++)
			{
				if (i == 0)
				{
					this.Value = values[i];
				}
				else if (this.Value != values[i])
				{
					this.Value = null;
					break;
				}
			}
			this._noevent = false;
			
		}

		public void SetState(bool value)
		{
			this._noevent = true;
			this.Value = value;
			this._noevent = false;
		}

		private void _check_CheckedChanged(object sender, EventArgs e)
		{
			if (_noevent) return;
			// The sender passed is the inner CheckBox, not this row.
			OnNewValue?.Invoke(this._check);
		}
	}
}
