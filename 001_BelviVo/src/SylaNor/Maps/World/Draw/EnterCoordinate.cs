/*
 * Provides a small window for typing a coordinate and sending it to a DrawManager as if it were
 * clicked. EnterCoordinateControl enables its button only while the coordinate box reports valid
 * input, and it passes the coordinate to SetCoordinate. EnterCoordinate shows or closes that
 * window through IsActive, creates the form only when first needed, and unchecks its command when
 * the user closes the window.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using LanraVia.Geo;
using LanraVia.Localization;
using QvLoc.Resources;
using System.ComponentModel;
using BelviVo.UI.Controls;
using BelviVo.UI;

namespace SylaNor.Maps.World.Draw
{
	public class EnterCoordinateControl : Panel
	{
		public EnterCoordinateControl(DrawManager manager)
		{
			int width = 80;
			int widthcol = 200;

			GroupBox group1 = new GroupBox { Text = AppResources.TextCoordinate };
			CoordinateBox coobox = null;
			Button button1 = new Button { Text = kG.lyn.QeBC(6570), Enabled = false };
			// coobox is assigned below; the handler reads it only when the button is clicked.
			button1.Click += (s, e) => manager.SetCoordinate(coobox.Coordinate);
			// The coordinate box calls this with its validity, so the button is enabled only for a
			// usable coordinate.
			Action<bool> a = ok =>
			{
				button1.Enabled = ok;
			};
			coobox = new CoordinateBox(AppResources.TextCoordinate, Coordinate.Empty, a, width, widthcol);
			group1.Content = StandardLayouts.StdLayoutVLRStd (coobox, button1);

			Padding = 6;
			Content = StandardLayouts.StdLayoutVLRStd (group1);
		}
	}
	public class EnterCoordinate
    {
	    FormEx _form;
	    CheckButtonEx _command;
	    /// <summary>
	    /// Each EnterCoordinate keeps its own control, bound to its own manager.
	    /// </summary>
	    EnterCoordinateControl _control
	    {
		    get;
		    set;
	    }

	    public EnterCoordinate(CheckButtonEx c, DrawManager manager)
	    {
			_control = new EnterCoordinateControl(manager);
		    _command = c;
		}
	    public bool IsActive
		{
			get { return _form != null && _form.Visible; }
			set
			{
				if (value)
				{
					if (_form == null) 
					{
						_form = new FormEx(Resources7.r0776, _control,true,true) { Size = new Size(400, 300) };
					}
					_form.Closing += closing;
					_form.Show ();
				}
				else
				{
					if (_form != null) 
					{
						// Unsubscribing before Close stops closing from running, so a close made
						// in code leaves the check button to the caller.
						_form.Closing -= closing;
						_form.Close ();
						_form = null;
					}
				}
			}
		}
		/// <summary>
		/// When the user closes the window, the form reference is dropped and the check button is
		/// cleared, so the next activation builds a new form.
		/// </summary>
		private void closing(object a, CancelEventArgs b)
		{
			_form = null;
			_command.SetCheckedSilently(false);
		}

	}
}
