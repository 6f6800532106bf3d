/*
 * Holds sound settings: one set of reverb parameters and a list of sound items. Each item keeps
 * its type as a string and its volume as a double in public fields. SetType turns these into an
 * AudioSlider.Type and a float, which GetType and GetVolume return, so those getters follow the
 * fields only after SetType has run.
 */
using System;

public class SoundSpec
{
	public SoundSpec.ReverbPreset reverbPreset;
	public SoundSpec.Item[] sounds;

	public class ReverbPreset
	{
		public double dryLevel;
		public double room;
		public double roomHF;
		public double roomLF;
		public double decayTime;
		public double decayHFRatio;
		public double reflectionsLevel;
		public double reflectionsDelay;
		public double reverbLevel;
		public double reverbDelay;
		public double hfReference;
		public double lfReference;
		public double diffusion;
		public double density;
	}

	public class Item
	{
		public string id;
		public string file;
		public string type;
		public double volume;
		public double delay;

		private AudioSlider.Type _type;
		private float _volume;

		/// <summary>
		/// Hides object.GetType, so calling GetType on an Item reference returns the audio
		/// category; before SetType runs, it returns the enum's default value.
		/// </summary>
		public AudioSlider.Type GetType()
		{
			return _type;
		}

		public float GetVolume()
		{
			return _volume;
		}

		/// <summary>
		/// Type strings match case-sensitively, and anything unrecognised falls back to GUI_VOLUME.
		/// A null type throws. Also copies volume into _volume for GetVolume.
		/// </summary>
		public void SetType()
		{
			if (type.Equals("factory"))
			{
				this._type = AudioSlider.Type.FACTORY_VOLUME;
			}
			else if (type.Equals("speech"))
			{
				this._type = AudioSlider.Type.ANNOUNCER_VOLUME;
			}
			else
			{
				this._type = AudioSlider.Type.GUI_VOLUME;
			}
			this._volume = (float)volume;
		}
	}
}
