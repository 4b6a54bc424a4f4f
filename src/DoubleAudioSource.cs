using UnityEngine;

// Plays music on two sources so a new clip can fade in while the old one fades out.
public class DoubleAudioSource : MonoBehaviour
{
    AudioSource source0, source1;
    bool isSource0Current = false;

    AudioSource fadingIn, fadingOut;
    bool isFading = false;
    float fadeStartTime, fadeDuration, targetVolume, fadingOutStartVolume;

    public bool isPlaying
    {
        get { return source0.isPlaying || source1.isPlaying; }
    }

    void Awake()
    {
        source0 = gameObject.AddComponent<AudioSource>();
        source1 = gameObject.AddComponent<AudioSource>();
    }

    public void CrossFade(AudioClip clip, float volume, float fadeSeconds, float delaySeconds)
    {
        if (isSource0Current)
        {
            fadingOut = source0;
            fadingIn = source1;
        }
        else
        {
            fadingOut = source1;
            fadingIn = source0;
        }
        isSource0Current = !isSource0Current;

        fadingOutStartVolume = fadingOut.volume;
        targetVolume = volume;
        fadeDuration = fadeSeconds;
        // music fades on unscaled time, so slow motion doesn't stretch it
        fadeStartTime = Time.unscaledTime + delaySeconds;
        isFading = true;

        fadingIn.clip = clip;
        fadingIn.volume = 0;
        fadingIn.Play((ulong)(delaySeconds * 44100)); // the delay is in samples at 44.1 kHz
    }

    void Update()
    {
        if (!isFading)
        {
            return;
        }
        float t = 1;
        if (fadeDuration > 0)
        {
            t = Mathf.Clamp01((Time.unscaledTime - fadeStartTime) / fadeDuration);
        }
        fadingIn.volume = t * targetVolume;
        fadingOut.volume = (1 - t) * fadingOutStartVolume;
        if (t >= 1)
        {
            fadingOut.Stop();
            isFading = false;
        }
    }
}
