using System;
using System.Media;

namespace BelbeNix.BullAlert
{
	/// <summary>
	/// Sounds an alert: the system beep, or a .wav file played while the scan goes on.
	/// </summary>
	public class Beeper
	{
		private Beeper()
		{
		}

		public static void Beep()
		{
			SystemSounds.Beep.Play();
		}

		/// <summary>
		/// Throws when the file cannot be played, so the caller can fall back to the beep.
		/// </summary>
		public static void PlaySound(string path)
		{
			SoundPlayer player = new SoundPlayer(path);
			player.Load();
			player.Play();
		}
	}
}
