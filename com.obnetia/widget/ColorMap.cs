using System;
using System.Drawing;

namespace com.obnetia.widget
{
	/// <summary>
	/// Gives each number its own colour: hues step round the colour wheel by the golden angle,
	/// so neighbouring numbers get far apart hues, and the brightness steps down every third number.
	/// </summary>
	public class ColorMap
	{
		public static Color getColor(int number)
		{
			double hue = (number * 137.50776) % 360.0;
			double value = 1.0 - 0.15 * ((number / 3) % 4);
			int sector = (int)(hue / 60.0) % 6;
			double f = hue / 60.0 - Math.Floor(hue / 60.0);
			int v = (int)(255 * value);
			int p = (int)(255 * value * 0.2);
			int q = (int)(255 * value * (1.0 - 0.8 * f));
			int t = (int)(255 * value * (1.0 - 0.8 * (1.0 - f)));
			switch (sector)
			{
				case 0: return Color.FromArgb(v, t, p);
				case 1: return Color.FromArgb(q, v, p);
				case 2: return Color.FromArgb(p, v, t);
				case 3: return Color.FromArgb(p, q, v);
				case 4: return Color.FromArgb(t, p, v);
				default: return Color.FromArgb(v, p, q);
			}
		}
	}
}
