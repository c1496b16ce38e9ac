/*
 * Integer IDs for audio channels: -1 marks a one-shot sound, 0 to 5 name the master, music and
 * effect channels, and 6 to 20 are numbered one-shot channels.
 */
using Core.Audio;
using Core.Utils;

public class AudioChannels
{
	/// <summary>
	/// A negative value is kept apart from the 0-based fixed channel IDs.
	/// </summary>
	public const int CHANNEL_ONESHOT = -1;
	public const int CHANNEL_MASTER = 0;
	public const int CHANNEL_MUSIC = 1;
	public const int CHANNEL_SFX = 2;
	public const int CHANNEL_SFXSPINNING = 3;
	public const int CHANNEL_SFXCHORE = 4;
	public const int CHANNEL_SFXOTHERBALLSOUNDS = 5;
	public const int CHANNEL_ONESHOT0 = 6;
	public const int CHANNEL_ONESHOT1 = 7;
	public const int CHANNEL_ONESHOT3 = 8;
	public const int CHANNEL_ONESHOT4 = 9;
	public const int CHANNEL_ONESHOT5 = 10;
	public const int CHANNEL_ONESHOT6 = 11;
	public const int CHANNEL_ONESHOT7 = 12;
	public const int CHANNEL_ONESHOT8 = 13;
	public const int CHANNEL_ONESHOT9 = 14;
	public const int CHANNEL_ONESHOT10 = 15;
	public const int CHANNEL_ONESHOT11 = 16;
	public const int CHANNEL_ONESHOT12 = 17;
	public const int CHANNEL_ONESHOT13 = 18;
	public const int CHANNEL_ONESHOT14 = 19;
	public const int CHANNEL_ONESHOT15 = 20;
}
