/*
 * Timer callback that takes a state object; it is a separate delegate type from
 * System.Threading.TimerCallback.
 */
using System;

namespace LanraVia.Helper
{
	public delegate void TimerCallback(Object state);
}
