using UnityEngine;

/// <summary>
/// Singleton that plays the game's sound effects on the AudioSource of its own object.
/// </summary>
public class soundManager : MonoBehaviour
{
    public AudioClip plantDeath1, plantDeath2, plantDeath3;
    public AudioClip powerCharge;
    public AudioClip jump1, jump2;
    public AudioClip eat1, eat2, eat3;

    private AudioSource source;

    public static soundManager instance = null;

    private void Awake()
    {
        if (instance == null) { instance = this; }
        else if (instance != this) { Destroy(gameObject); }

        DontDestroyOnLoad(this.gameObject);
        source = GetComponent<AudioSource>();
    }

    public void PlaySingle(AudioClip clip)
    {
        source.clip = clip;
        source.Play();
    }

    // Plays one of the given clips, picked at random.
    public void RandomizeSfx(params AudioClip[] clips)
    {
        PlaySingle(clips[Random.Range(0, clips.Length)]);
    }
}
