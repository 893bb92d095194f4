/*
 * Plays one-shot sound effects on this object's AudioSource, each only when sound is enabled in
 * storage. It picks world-specific win and start clips from GameWorldObjects.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    public AudioClip UIPanelTouch;
    public AudioClip[] Win;

    private AudioSource audioSource;

    // Use this for initialization
    void Start () {
        // Fetched in Start, so play calls made before Start runs would have no source.
        audioSource = GetComponent<AudioSource>();
	}
	
	public void PlayUIPanelTouch()
    {
        if (GameState.instance.storage.soundEnabled)
        {
            audioSource.PlayOneShot(UIPanelTouch);
        }
    }

    public void PlayWin(int world)
    {
        if (GameState.instance.storage.soundEnabled)
        {
            // Worlds 2 and 3 have their own clips; any other world, including 1, gets the first
            // world's clip.
            if (world == 2)
            {
                audioSource.PlayOneShot(GameWorldObjects.instance.planetsWin);
            }
            else if(world == 3)
            {
                audioSource.PlayOneShot(GameWorldObjects.instance.sportsWin);
            }
            else
            {
                audioSource.PlayOneShot(GameWorldObjects.instance.firstWin);
            }
        }
    }
    public void PlayStart(int world)
    {
        if (GameState.instance.storage.soundEnabled)
        {
            // Only the sports world has a start sound.
            if (world == 3)
            {
                audioSource.PlayOneShot(GameWorldObjects.instance.sportsStart);
            }
        }
    }



    public void Play(AudioClip audio)
    {
        if (GameState.instance.storage.soundEnabled)
        {
            audioSource.PlayOneShot(audio);
        }
    }

}
