/*
 * Keeps an Image's sprite in step with the sound mode. Start sets it from SoundManager's current
 * mode, and a MusicModeChanged handler attached in Awake updates it on each change. OnDestroy
 * detaches that handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicIconController : MonoBehaviour
{
    public Sprite MusicOff;
    public Sprite MusicOn;

    private Image _MusicImage;

    void Awake()
    {
        AttachToEvents();
        _MusicImage = GetComponent<Image>();
    }

    private void Start()
    {
        UpdateMusicIcon(SoundManager.Instance.Mode);
    }

    private void AttachToEvents()
    {
        EventManager.MusicModeChanged.AttachHandler(MusicToggled_Event, HandlerPriority.Normal);
    }

    private void DetachFromEvents()
    {
        EventManager.MusicModeChanged.DetachHandler(MusicToggled_Event);
    }

    void OnDestroy()
    {
        DetachFromEvents();
    }

    private void MusicToggled_Event(object sender, MusicModeChangedEventArgs e)
    {
        UpdateMusicIcon(e.MusicMode);
    }

    private void UpdateMusicIcon(MusicMode mode)
    {
        // Any mode other than NoSound shows the MusicOn sprite.
        if (mode == MusicMode.NoSound)
        {
            _MusicImage.sprite = MusicOff;
        }
        else
        {
            _MusicImage.sprite = MusicOn;
        }
    }

}
