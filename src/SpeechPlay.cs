/*
 * Plays a Base64-encoded WAV reply through a streaming clip and reports when playback is ready and
 * when it has ended. Speech decodes the bytes and builds a clip whose read callback converts
 * 16-bit samples on demand. Update watches the AudioSource and sends SpeechPlayEnded once each
 * time playing stops.
 */
using UnityEngine;

public class SpeechPlay : MonoBehaviour
{
    public int samplerate = 16000;

    int position = 0;
    byte[] decodedBytes;
    int length = 0;

    AudioSource aud;
    float audLength = 0f;

    bool playing = false;

    string text;

    System.Threading.Thread soundThread = null;
    bool synthSpeech = false;

    void Awake()
    {
        this.aud = GetComponent<AudioSource>();
    }

    public void Speech(string text)
    {
        this.position = 0;

        if(text != null)
        {
            this.decodedBytes = System.Convert.FromBase64String(text);
            // The first 44 bytes are treated as the WAV header and the rest as 16-bit mono PCM, so
            // the clip has length / 2 samples.
            this.length = this.decodedBytes.Length - 44;

            AudioClip clip = AudioClip.Create("Speech", length / 2, 1, this.samplerate, true, OnAudioRead, OnAudioSetPosition);
            this.aud.clip = clip;

            this.audLength = this.aud.clip.length;

            this.playing = false;
            this.synthSpeech = true;
        }
        
        // Sent even when text is null, in which case the previous clip stays in place.
        EventDispatcher.SendEvent(EventName.SpeechPlayReady);
    }

    void Update()
    {
        if(!this.playing && this.aud.isPlaying)
        {
            this.playing = true;
        }

        if(this.playing && !this.aud.isPlaying)
        {
            this.playing = false;
            EventDispatcher.SendEvent(EventName.SpeechPlayEnded);
        }  
    }

    void OnAudioRead(float[] data)
    {
        for (int i = 0; i < data.Length; ++i)
        {
            float value = 0f;
            // Reads past the end of the data produce silence instead of an exception.
            if (((this.position * 2) + 44) < this.decodedBytes.Length)
            {
                value = System.BitConverter.ToInt16(this.decodedBytes, (this.position * 2) + 44);
            }

            // Scales a sample to roughly -1..1, so 16384 becomes about 0.5.
            value /= 32767.5f;
            data[i] = value;
            ++this.position;
        }
    }

    void OnAudioSetPosition(int newPosition)
    {
        this.position = newPosition;
    }

    void OnDestroy()
    {
        if(this.soundThread != null)
        {
            this.soundThread.Abort();
        }
    }
}
