/// <summary>
/// Lists sound modes; MusicIconController shows MusicOff only for NoSound.
/// </summary>
public enum MusicMode
{
    Sound,
    NoSound
}
