/// <summary>
/// Sets each repeated sound type to the number of the audio channel it plays on.
/// </summary>
public class AudioRepetitionHandler
{
    public enum RepetitionTypes
    {
        PEG_SPINNING = AudioChannels.CHANNEL_SFXSPINNING,
        PEG_ADVANCE = AudioChannels.CHANNEL_SFXCHORE,
        NO_BUDGE = AudioChannels.CHANNEL_SFXOTHERBALLSOUNDS
    }
}
