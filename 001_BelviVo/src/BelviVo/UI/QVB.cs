/*
 * Two progress reporters share one call shape: one only gathers messages into a summary string,
 * and an Eto table layout shows a spinner or progress bar, a message label and an optional cancel
 * button. ReportProgress runs its UI changes on the UI thread through Application.Instance.Invoke,
 * then adds the message to the summary and returns false once a cancel is pending, so callers can
 * poll it to stop. A busy counter keeps the indicator shown across nested RUNNING calls until a
 * final status resets it. The cancel button leads to ConfirmCancel, which sets the pending flag
 * that ReportProgress reports; Restart clears it.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;

using LanraVia;
using LanraVia.Geo;
using LanraVia.Localization;
using Eto.Drawing;

namespace BelviVo.UI
{
    public class ReportProgressNoControl
    {
	    public string Summary { get; set; }

		/// <summary>
		/// Status and percent are ignored and the result is always true, so callers of this
		/// reporter never see a cancel.
		/// </summary>
		public bool ReportProgress(string messageResourceKey, eReportStatus status = default(eReportStatus), int percent = 0)
		{
			// The property is copied to a local because a property can't be passed by ref.
			string summary = Summary;
			HelperX.AddLine(ref summary, messageResourceKey);
			Summary = summary;
			return true;
		}
	}

	public class ReportProgressControl : TableLayout, IReportProgressControl
	{
		Label _label = null;
		Control _activity = null;
		Button _cancelButton = null;
		Boolean _highlightOnError;
		Color _background;
		Boolean _percentmode;
		Boolean _cancelPending;
		DateTime _startTime;
		String _summary;
		/// <summary>
		/// Counts nested RUNNING calls made with percent 0: two such calls give 2, and a following
		/// SUCCEEDED, FAILED, CANCELLED or SET_DONE_AND_ERROR_MODE drops it to 0.
		/// </summary>
		int busycount = 0;
		Dictionary<int, String> _busyMessages = new Dictionary<int, String>();
		DialogEx _modalDialog = null;

		public ReportProgressControl( Boolean percentmode=false, Boolean cancellable=false, bool highlightOnError = false )
		{
			Padding = 0;
			Spacing = new Size( 6, 6 );
			_highlightOnError = highlightOnError;

			_percentmode = percentmode;
			if ( _percentmode )
			{
				_activity = new ProgressBar() { Width = 150, Height = 10, MaxValue = 100, MinValue = 0, Value = 0, Enabled = false, Visible = false };
			}
			else
			{
				_activity = new Spinner() { Enabled = false, Visible = false };
			}

			_label = new Label() { VerticalAlignment = VerticalAlignment.Top, Wrap = WrapMode.Word };
			_background = _label.BackgroundColor;

			Rows.Add( new TableRow( new TableCell( _activity ), new TableCell( _label ) ) );

			if ( cancellable )
			{
				_cancelButton = new ButtonEx() { Text = AppResources.TextCancel, Width = 18, Visible = false };
				_cancelButton.Click += _cancelButton_Click;
				Rows[0].Cells.Add( new TableCell( new Label() { Text = AppResources.TextOperation } ) );
				Rows[0].Cells.Add( null );
				Rows[0].Cells.Add( _cancelButton );
			}
		}

		public string Summary { get => _summary; set => _summary = value; }
		/// <summary>
		/// True from a RUNNING report until busycount falls to 0.
		/// </summary>
		public Boolean IsRunning => _activity.Enabled;
		public Boolean WasCancelled => _cancelPending;

		public Boolean ConfirmCancel()
		{
			if (!IsRunning)
				return true;

			// Keeps the earlier answer so that declining after an accepted cancel clears the
			// "canceling" text.
			var cancel0 = _cancelPending;
			_cancelPending = MessageBox.Show(AppResources.TextCancelPending, MessageBoxButtons.YesNo, MessageBoxType.Question, MessageBoxDefaultButton.Default) == DialogResult.Yes;
			if ( _cancelPending )
				ReportProgress( AppResources.TextCanceling );
			else if ( cancel0 )
				ReportProgress( "" ); // erase the current progress message because the process has NOT been cancelled
			return _cancelPending;
		}

		public void Restart() => _cancelPending = false; // reset

		void ShowModal( String message )
		{
			var rpc = new ReportProgressControl(false,false,false);
			rpc.ReportProgress(message, eReportStatus.RUNNING);

			Panel content = new Panel { Content = StandardLayouts.StdLayoutVLRStd( rpc, null, new Padding(12) ) };
			// The dialog is kept in a field so a later NOT_REPORT_MODAL_WAIT can close it.
			_modalDialog = new DialogEx( "", AppResources.TextPleaseWait, content, "", null, false, false, true );
			_modalDialog.HideKeepOpen();
			_modalDialog.ShowModalAsync();
		}

		public Boolean ReportProgress( String message, eReportStatus status=default(eReportStatus), int percent = 0 )
		{
			Application.Instance.Invoke( () =>
			{
				if ( status == eReportStatus.REPORT_MODAL_WAIT ) // for long background transactions that want to suspend all user interaction...
				{
					ShowModal( message );
				}
				else if (status == eReportStatus.NOT_REPORT_MODAL_WAIT)
				{
					_modalDialog.Close();
				}
				else if (status == eReportStatus.SET_CANCELLED)
				{
					_cancelPending = true;
				}
				else
				{
					_label.Text = message;

					if ( status == eReportStatus.RUNNING )
					{
						if ( percent == 0 ) busycount++; // start
						else busycount = 1; // if there's a progress indicator, then we switch to mode where we only count to 1. This keeps a processing in case the nested Running's get called again
						_busyMessages[busycount] = message;
						_activity.Visible = true;
						_activity.Enabled = true;
						Spacing = new Size( 6, 6 );
					}
					else if ( status == eReportStatus.SUCCEEDED || status == eReportStatus.FAILED || status == eReportStatus.CANCELLED || status == eReportStatus.SET_DONE_AND_ERROR_MODE )
					{
						busycount = 0;
					}

					// Other statuses, such as START_TIMER, leave busycount as it was, so a running
					// indicator stays shown.
					if ( busycount <= 0 )
					{
						busycount = 0;
						_activity.Visible = false;
						_activity.Enabled = false;
						Spacing = Size.Empty;
						_label.Text = message;
					}

					if ( _cancelButton != null )
					{
						// The button shows only while the indicator is shown.
						_cancelButton.Visible = _activity.Visible && (percent > 0 || busycount > 0);
						_cancelButton.Enabled = _activity.Enabled;
					}

					if ( _percentmode )
					{
						// A positive percent sets the bar directly; a negative one adds its size,
						// so -5 moves 40 to 45.
						if ( percent > 0 )
						{
							(_activity as ProgressBar).Value = percent;
						}
						else if ( percent < 0 )
						{
							(_activity as ProgressBar).Value += Math.Abs( percent );
						}
					}
					else
					{
						if ( percent > 0 )
							_label.Text = string.Concat( _label.Text, "", percent.ToString( "0.0" ), "%" );
					}

					if ( status == eReportStatus.START_TIMER )
						_startTime = DateTime.Now;
					else if ( status == eReportStatus.END_TIMER )
					{
						// Seconds since the last START_TIMER; a pending cancel puts the cancel
						// text in place of the message.
						var ts = (DateTime.Now - _startTime).TotalSeconds;
						message = (_cancelPending ? AppResources.TextCancel : message + " ") + Units.ToStringDuration( ts, true );
						_label.Text = message;
					}

					if ( status == eReportStatus.FAILED )
					{ // after a while, clear the message
						// Waits 2 seconds off the UI thread, then clears the label back on it.
						System.Threading.Tasks.Task.Run( () =>
						{
							System.Threading.Thread.Sleep( 2000 );
							Application.Instance.Invoke( () => _label.Text = "" );
						} );
					}
				}
			} );

			// The lambda reassigns the captured message and Invoke runs it before returning, so an
			// END_TIMER summary line includes the elapsed time.
			HelperX.AddToString( ref _summary, AppResources.TextOperation, message );

			return !_cancelPending;
		}

		private void _cancelButton_Click( object sender, EventArgs e )
		{
			ConfirmCancel();
		}
	}
}
