/*
 * Captures microphone audio into a growing buffer while recording is on, and sends the captured
 * speech for recognition when recording is switched off. Start opens a looping three-second
 * microphone clip, and FixedUpdate reads only the samples added since the previous step and
 * appends them as raw float bytes. The static status controls capture: it starts at Wait, MicOn
 * sets Ready, the first captured chunk sets Recording, and Send sets Working. In Wait or Working
 * nothing is captured until status is changed again.
 */
using UnityEngine;

public class SpeechSave : MonoBehaviour
{
    public static SpeechSaveStatus status = SpeechSaveStatus.Wait;
    public static bool playOnSave = false;

    public int frequency = 16000;

    /// <summary>
    /// Microphone write position from the previous FixedUpdate; the next read starts here.
    /// </summary>
    int lastSample = 0;
    /// <summary>
    /// Captured audio as 4-byte floats in machine byte order, extended on every step while
    /// speechSaving is set.
    /// </summary>
    byte[] bytes;
    AudioClip sendingClip;

    public bool record = false;
    string devName;
    /// <summary>
    /// True from the first step after MicOn to the first step after MicOff; each change of this
    /// flag starts or ends an utterance.
    /// </summary>
    bool voice = false;

    public bool speechEnd = false;
    public bool speechSaving = false;

    void Start() 
    {
        sendingClip = Microphone.Start(null, true, 3, frequency);
        this.bytes = new byte[0];
    }

    public void MicOn()
    {
        record = true;
        status = SpeechSaveStatus.Ready;
        DebugLog.Write("Mic ON");
    }

    public void MicOff()
    {
        record = false;
        DebugLog.Write("Mic OFF");
    }

    void FixedUpdate()
    {
        if(status == SpeechSaveStatus.Working || status == SpeechSaveStatus.Wait)
        {
            return;
        }

        // Counts the samples written since the last step. When the looping buffer wraps, diff
        // counts on past its end and GetData reads on from its start.
        int pos = Microphone.GetPosition(null);
        int diff = pos - lastSample;
        if (diff < 0) diff += sendingClip.samples;

        if (diff > 0)
        {
            float[] samples = new float[diff * sendingClip.channels];
            sendingClip.GetData(samples, lastSample);

            if(record)
            {
                if(!voice)
                {
                    voice = true;
                    speechSaving = true;
                    // A new utterance discards whatever an earlier one left in the buffer.
                    this.bytes = new byte[0];
                    DebugLog.Write("Speech ON");

                    status = SpeechSaveStatus.Recording;
                }
            }
            else
            {
                if(voice)
                {
                    voice = false;
                    speechSaving = false;
                    DebugLog.Write("Speech OFF");

                    // Send runs before the append below, and speechSaving is already false, so
                    // this step's samples are not part of the utterance.
                    Send();
                }
            }

            if(speechSaving)
            {
                byte[] sampleBytes = ToByteArray(samples);

                byte[] newBytes = new byte[this.bytes.Length + sampleBytes.Length];
                System.Array.Copy(this.bytes, newBytes, this.bytes.Length);
                System.Array.Copy(sampleBytes, 0, newBytes, this.bytes.Length, sampleBytes.Length);

                this.bytes = newBytes;
            }
        }

        lastSample = pos;
    }

    void Send()
    {
        // Under 100 bytes (25 float samples) nothing is sent and status keeps its value.
        if(this.bytes.Length < 100)
        {
            return;
        }

        status = SpeechSaveStatus.Working;

        float[] floats = this.ToFloatArray(this.bytes);

        AudioSource aud = GetComponent<AudioSource>();
        aud.clip = AudioClip.Create(string.Empty, floats.Length, 1, frequency, false, false);
        aud.clip.SetData(floats, 0);
        aud.Play();

        // The buffer is replaced by the WAV encoding of the mono clip built from it, so the float
        // data is gone after this.
        this.bytes = Caltevex.Lib.AudioClipToWav(aud.clip);

        // The Base64 audio sits between start and end markers. The Sphinx variants also prefix the
        // language model name between their own markers.
        string base64 = "|base64EncodeStringStart|" + System.Convert.ToBase64String(this.bytes) + "|base64EncodeStringEnd|";
        string text = string.Empty;

        string lang = "ru-ru";

        // Only the configured recognizer gets a request. Any other typeASR value sends nothing,
        // and status stays Working.
        switch(Chat.setup.typeASR)
        {
            case TypeASR.Yandex:
                text = base64;
                EventDispatcher.SendEvent(EventName.Request, Agent.JAVA_ARS_AGENT, Method.GET_YANDEX_ASR, text);
                
                break;

            case TypeASR.Sphinx:
                text = "|modelNameStart|" + lang + "|modelNameEnd|" + base64;
                EventDispatcher.SendEvent(EventName.Request, Agent.JAVA_ARS_AGENT, Method.GET_SPHINX_ASR, text);
                
                break;

            case TypeASR.PocketSphinx:
                text = "|modelNameStart|" + lang + "|modelNameEnd|" + base64;
                EventDispatcher.SendEvent(EventName.Request, Agent.JAVA_ARS_AGENT, Method.GET_POCKET_SPHINX_ASR, text);
                
                break;
        }
    }

    public byte[] ToByteArray(float[] floatArray)
    {
        // Each float takes four bytes in BitConverter order, so 3 samples give 12 bytes.
        int len = floatArray.Length * 4;
        byte[] byteArray = new byte[len];

        int pos = 0;

        foreach (float f in floatArray) 
        {
            byte[] data = System.BitConverter.GetBytes(f);
            System.Array.Copy(data, 0, byteArray, pos, 4);
            
            pos += 4;
        }

        return byteArray;
    }

    public float[] ToFloatArray(byte[] byteArray)
    {
        // Expects a length that is a multiple of four and turns each group of four bytes back into
        // one float.
        int len = byteArray.Length / 4;
        float[] floatArray = new float[len];
        
        for (int i = 0; i < byteArray.Length; i += 4) 
        {
            floatArray[i / 4] = System.BitConverter.ToSingle(byteArray, i);
        }
        return floatArray;
    }

    void OnDestroy()
    {
        Microphone.End(null);
    }
}
