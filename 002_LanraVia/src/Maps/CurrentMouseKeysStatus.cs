namespace LanraVia.Maps
{
	/// <summary>
	/// Mouse position, buttons and pressed keys as the map view reports them to the map.
	/// </summary>
	public class CurrentMouseKeysStatus
	{
		public eMouseStatus state;
		public eMouseStatus dragdirection;
		public int x;
		public int y;
		public int prevx;
		public int prevy;
		public int deltax;
		public int deltay;
		public double wheelclicks;
		public bool button1;
		public bool button2;
		public bool keypressed;
		public long counter;
		public bool[] keys = new bool[256];

		/// <summary>
		/// Whether the control key is held.
		/// </summary>
		public bool KeyControl;

		/// <summary>
		/// Movement since the last PutPrev.
		/// </summary>
		public int Dx => x - prevx;
		public int Dy => y - prevy;

		/// <summary>
		/// Whether the key with this code is pressed.
		/// </summary>
		public bool Key(int keycode)
		{
			return keycode >= 0 && keycode < keys.Length && keys[keycode];
		}

		/// <summary>
		/// Makes the current position the base of Dx and Dy.
		/// </summary>
		public void PutPrev()
		{
			prevx = x;
			prevy = y;
		}

		/// <summary>
		/// Clears state, buttons, keys and movement; the position stays.
		/// </summary>
		public void Reset()
		{
			state = eMouseStatus.None;
			dragdirection = eMouseStatus.None;
			deltax = 0;
			deltay = 0;
			wheelclicks = 0;
			button1 = false;
			button2 = false;
			keypressed = false;
			KeyControl = false;
			keys = new bool[256];
			PutPrev();
		}
	}
}
