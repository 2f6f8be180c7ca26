// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless tab control. As a
// Mac tab view does, it selects its first page when one is added and moves the selection when the
// selected page is removed.
using System;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class TabControlHandler : ControlHandler
	{
		int count;

		public void InsertTab(int index, TabPage page)
		{
			count++;
			var selected = Value<int>("SelectedIndex");
			if (selected < 0)
				SetValue("SelectedIndex", 0);
			else if (index <= selected)
				Proxy.Store("SelectedIndex", selected + 1);
		}

		public void RemoveTab(int index, TabPage page)
		{
			count--;
			var selected = Value<int>("SelectedIndex");
			if (index < selected)
				Proxy.Store("SelectedIndex", selected - 1);
			else if (index == selected)
			{
				// the page that takes the removed page's place, or the one before it at the end
				Proxy.Store("SelectedIndex", -2);
				SetValue("SelectedIndex", Math.Min(index, count - 1));
			}
		}

		public void ClearTabs()
		{
			count = 0;
			SetValue("SelectedIndex", -1);
		}
	}
}
