/*
 * Drives the assistant's face: lip-sync and emotion blend shapes while a reply is spoken, and
 * random head and eye motion plus blinking when idle. Init runs once on ClientReady and indexes
 * every SynthAnimData by ID, maps each skinned mesh's blend shapes to morph data, and loads
 * settings. SetData turns each word's duration text into a phoneme table and starts talking.
 * Update then plays words in key order, steps through phonemes by audio time, and passes phoneme
 * and emotion IDs to SetPhoneme and SetEmo.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class SynthMain : MonoBehaviour
{
    public static bool mute = false;
    public static bool eyesControl = false;

    public Transform modelFBX;

    public SynthAnimData defaultAnim;

    /// <summary>
    /// Animation data keyed by ID; it stays null until Init runs, and Update does nothing before
    /// then.
    /// </summary>
    public Dictionary<string, SynthAnimData> synthDatas;
    /// <summary>
    /// One entry for each skinned mesh that has blend shapes.
    /// </summary>
    public List<DC_SynthShape> shapes;
    public List<SynthPause> pauses;

    public DC_SynthWord currentWord;

    public SynthHead synthHead;
    public SynthEyes synthEyes;

    float timerWaitHead = 0f;
    float timerWaitEyes = 0f;
    /// <summary>
    /// Seconds until the next blink cycle; the blink shows during the last tenth of a second.
    /// </summary>
    float timerWaitBlink = 0f;

    float headTimeMin = 1f;
    float headTimeMax = 6f;
    float headTime = 1f;
    float headValueMin = 0.1f;
    float headValueMax = 0.7f;
    float headValue = 1f;

    float eyesTimeMin = 1f;
    float eyesTimeMax = 6f;
    float eyesTime = 0.2f;
    float eyesValueMin = 0.5f;
    float eyesValueMax = 0.9f;
    float eyesValue = 1f;

    bool inited = false;

    DC_SynthData data;

    bool talk = false;
    /// <summary>
    /// Key of the current word; it starts at -1 so that the first Update moves to word 0.
    /// </summary>
    int indexWords = 0;

    public int curPhonemeIndex;
    public string curPhonemeID;

    public bool phonemeOn = true;

    public float speedPhonemeChangeIn;
    public float speedPhonemeChangeOut;

    /// <summary>
    /// Emotion applied each frame; it is set to 100 whenever nothing is being said.
    /// </summary>
    public int curEmoID;

    public bool emoOn = true;

    public float speedEmoChange;

    public static int minVolume = 50;

    void Awake()
    {
        timerWaitHead = Random.Range(headTimeMin, headTimeMax);
        timerWaitEyes = Random.Range(eyesTimeMin, eyesTimeMax);

        EventDispatcher.Add(EventName.ClientReady, Init);
        EventDispatcher.Add(EventName.SpeechBreak, SpeechBreak);
    }

    public void SetData(DC_SynthData _data)
    {
        try
        {
            this.data = _data;

            // Each word gets its own AudioSource on a new GameObject, which is destroyed when the
            // reply ends or is broken off.
            foreach(DC_SynthWord word in data.words.Values)
            {
                word.audioSource = new GameObject().AddComponent<AudioSource>();

                word.audioSource.clip = word.mp3;
                word.audioSource.time = 0; 

                word.phonemes = new Dictionary<int, DC_SynthPhoneme>();

                string[] dur = Caltevex.Lib.ParseStr(word.dur, "\n");
                
                int index = 0;

                foreach(string _dur in dur)
                {
                    string[] parts = Caltevex.Lib.ParseStr(_dur, " ");

                    DC_SynthPhoneme phoneme = new DC_SynthPhoneme();

                    phoneme.text = parts[1];
                    phoneme.time = System.Convert.ToSingle(parts[0], CultureInfo.InvariantCulture);

                    // Needs synthDatas from Init, and any failure here, including a malformed
                    // line, goes to the catch below.
                    phoneme.animID = GetPhonemeID(phoneme.text);

                    word.phonemes.Add(index, phoneme);

                    index ++;
                }
            }

            this.indexWords = -1;
            talk = true;

            this.currentWord = null;

            //Анимация текста
            if(this.data.item != null)
            {
                SynthTextTyping text = data.item.labelText.skin.labels[0].GetComponent<SynthTextTyping>();
                text.SetText(data);
                text.enabled = true;
            }
            
            EventDispatcher.SendEvent(EventName.ChangeSystemChatStateVisual, false);
        }
        catch(System.Exception)
        {
            // Any error while preparing reports playback as ended at once instead of starting it.
            EventDispatcher.SendEvent(EventName.SpeechPlayEnded);
        }
    }
    //Удаление голоса речи
    void SpeechBreak()                      
    {
        // Destroying the word audio objects stops playback, and because talk becomes false, Update
        // switches to the idle branch.
        if(this.data != null && this.data.words != null && this.data.words.Count > 0)
        {
            foreach(var word in this.data.words.Values)
            {
                if(word.audioSource == null)
                {
                    continue;
                }

                Destroy(word.audioSource.gameObject);
            }
        }

        this.curEmoID = 100;
        this.curPhonemeID = string.Empty;

        talk = false;
    }

    void Update()
    {
        if(this.synthDatas == null)
        {
            return;
        }

        // While muted, talk stays true and the idle branch runs instead, so the words go on once
        // mute is cleared.
        if(talk && !mute)
        {
            if(this.currentWord == null)
            {
                indexWords ++;

                if(data.words.ContainsKey(indexWords))
                {
                    this.currentWord = data.words[indexWords];

                    // pauseTime is in milliseconds and volume in percent, so 250 and 80 give a
                    // 0.25 s delay at volume 0.8.
                    this.currentWord.audioSource.PlayDelayed(this.currentWord.pauseTime / 1000f);
                    this.currentWord.audioSource.volume = this.currentWord.volume / 100f;
                    this.curPhonemeIndex = 0;

                    this.curPhonemeID = this.currentWord.phonemes[curPhonemeIndex].animID;
                    // The word's synGroup selects the emotion and the head and eye presets
                    // together.
                    this.curEmoID = this.currentWord.synGroup;

                    synthHead.SetPreset(currentWord.synGroup, this.headValue, headTime);
                    synthEyes.SetPreset(currentWord.synGroup, this.eyesValue, eyesTime);
                }
                else
                {
                    // Past the last word key the reply ends: the audio objects are destroyed and
                    // SpeechPlayEnded is sent once.
                    foreach(var word in this.data.words.Values)
                    {
                        Destroy(word.audioSource.gameObject);
                    }

                    this.curEmoID = 100;

                    this.talk = false;

                    EventDispatcher.SendEvent(EventName.SpeechPlayEnded);
                }
            }
            else
            {
                // A word counts as finished once its audio stops or has 10 ms or less left, and
                // the next word starts on the following frame.
                if(currentWord.audioSource != null && currentWord.audioSource.isPlaying && (currentWord.audioSource.clip.length - currentWord.audioSource.time) > 0.01f)
                {
                    DC_SynthPhoneme phoneme = currentWord.phonemes[this.curPhonemeIndex];

                    // At most one phoneme is passed per frame, moving on when the audio time is
                    // past the current phoneme's time; the last one stays until the word ends.
                    if(phoneme.time < currentWord.audioSource.time)
                    {
                        if(currentWord.phonemes.ContainsKey(curPhonemeIndex + 1))
                        {
                            this.curPhonemeIndex ++;
                            this.curPhonemeID = this.currentWord.phonemes[curPhonemeIndex].animID;
                        }
                    }
                }
                else
                {
                    this.currentWord = null;
                    this.curPhonemeID = string.Empty;
                }
            }
        }
        else
        {
            // Idle or muted, the emotion returns to 100 every frame.
            this.curEmoID = 100;

            if(timerWaitHead > 0f)
            {
                timerWaitHead -= Time.deltaTime;
            }
            else
            {
                // Random.Range with ints excludes the upper bound, so idle presets run from 1 to
                // 29.
                int preset = Random.Range(1, 30);

                this.timerWaitHead = Random.Range(headTimeMin, headTimeMax);

                float value = Random.Range(this.headValueMin, this.headValueMax);
                
                synthHead.SetPreset(preset, value, headTime);
            }

            if(this.timerWaitEyes > 0f)
            {
                this.timerWaitEyes -= Time.deltaTime;
            }
            else if(!eyesControl)
            {
                int preset = Random.Range(1, 30);

                this.timerWaitEyes = Random.Range(eyesTimeMin, eyesTimeMax);

                float value = Random.Range(this.eyesValueMin, this.eyesValueMax);
            
                synthEyes.SetPreset(preset, value, eyesTime);
            }
        }

        if(this.emoOn)
        {
            SetEmo(this.curEmoID);
        }

        if(this.phonemeOn)
        {
            SetPhoneme(this.curPhonemeID);
        }
        else
        {
            // An ID that matches no data only lets the phoneme shapes fade.
            SetPhoneme(string.Empty);
        }

        // Emo_100 is layered every frame at half the emotion strength, on top of whatever SetEmo
        // applied.
        if(this.synthDatas.ContainsKey("Emo_" + 100))
        {
            foreach(SynthAnimDataItem item in synthDatas["Emo_" + 100].items)
            {
                SetAnimChange(item, speedEmoChange * 2f * Time.deltaTime, Main.setting.valueEmos * item.value * 100f / 2f);
            }

            // Emo_30 is applied with step and cap both 100 during the last 0.1 s before the blink
            // timer runs out.
            if(this.timerWaitBlink > 0f && this.timerWaitBlink < 0.1f)
            {
                foreach(SynthAnimDataItem item in synthDatas["Emo_" + 30].items)
                {
                    SetAnimChange(item, 100f, 100f);
                }
            }
        }

        if(this.timerWaitBlink > 0f)
        {
            this.timerWaitBlink -= Time.deltaTime;
        }
        else
        {
            // The next blink cycle comes in 3 to 9 seconds.
            this.timerWaitBlink = Random.Range(3f, 9f); 
        }
    }

    /// <summary>
    /// Returns the first key, in dictionary order, that contains the phoneme text, so a short text
    /// such as a can match a longer ID.
    /// </summary>
    string GetPhonemeID(string phoneme)
    {
        foreach(string ID in this.synthDatas.Keys)
        {
            if(ID.Contains(phoneme))
            {
                return ID;
            }
        }

        return string.Empty;
    }
	
	/// <summary>
	/// Every frame, all phoneme-group clips get a negative step of speedPhonemeChangeOut *
	/// deltaTime. Only the matching data's clips get a positive step, capped at valuePhonemes *
	/// item.value * 100, so 0.8 and 1 give 80.
	/// </summary>
	void SetPhoneme(string phonemeID)
    {
        foreach(DC_SynthShape shape in shapes)
        {
            shape.SetAllClipChange(-speedPhonemeChangeOut *Time.deltaTime, 100f, SynthAnimGroup.Phoneme);
        }

        foreach(SynthAnimData data in synthDatas.Values)
        {
            if(data.ID == phonemeID)
            {
                foreach(SynthAnimDataItem item in data.items)
                {
                    SetAnimChange(item, speedPhonemeChangeIn * 2f * Time.deltaTime, Main.setting.valuePhonemes * item.value * 100f);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Follows the same pattern for the emotion group with the cap halved, so valueEmos 0.8 and
    /// item value 1 give 40.
    /// </summary>
    void SetEmo(int emoID)
    {
        foreach(DC_SynthShape shape in shapes)
        {
            shape.SetAllClipChange(-speedEmoChange * Time.deltaTime, 100f, SynthAnimGroup.Emo);
        }
        
        foreach(SynthAnimData data in synthDatas.Values)
        {
            if(data.ID == "Emo_" + emoID)
            {
                foreach(SynthAnimDataItem item in data.items)
                {
                    SetAnimChange(item, speedEmoChange * 2f * Time.deltaTime, Main.setting.valueEmos * item.value * 100f / 2f);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Sets each item's clip straight to item.value times value on every shape, with no stepping.
    /// </summary>
    void SetAnim(SynthAnimDataItem item, float value)
    {
        foreach(DC_SynthShape shape in shapes)
        {
            shape.SetClip(item.animClip, item.value * value);
        }
    }

    /// <summary>
    /// Passes the same clip, step and cap to every shape.
    /// </summary>
    void SetAnimChange(SynthAnimDataItem item, float value, float valueMax)
    {
        foreach(DC_SynthShape shape in shapes)
        {
            shape.SetClipChange(item.animClip, value, valueMax);
        }
    }

    public void Init()
    {
        // The inited guard makes later ClientReady events do nothing.
        if(inited)
        {
            return;
        }

        inited = true;

        //Добавляем все анимации речи 
        this.shapes = new List<DC_SynthShape>();

        this.synthDatas = new Dictionary<string, SynthAnimData>();

        SynthAnimData[] tSynthDatas = GetComponentsInChildren<SynthAnimData>();

        foreach(SynthAnimData data in tSynthDatas)
        {
            try
            {
                // Dictionary.Add throws on a repeated ID, so that entry is logged and the first
                // one kept.
                this.synthDatas.Add(data.ID, data);
            }
            catch(System.Exception e)
            {
                Debug.LogError(data.name + "; ID: " + data.ID + "\n" + e);
            }
        }

        //Добавляем все mesh'ы анимации речи
        SynthMorphData[] meshMorphs = GetComponentsInChildren<SynthMorphData>();

        // GetComponentsInChildren skips inactive objects by default, so the model is switched on
        // just long enough to collect its renderers and then restored.
        bool state = modelFBX.gameObject.activeSelf;

        modelFBX.gameObject.SetActive(true);

        SkinnedMeshRenderer[] skinnedMeshes = modelFBX.GetComponentsInChildren<SkinnedMeshRenderer>();

        modelFBX.gameObject.SetActive(state);

        foreach(SkinnedMeshRenderer skinnedMesh in skinnedMeshes)
        {
            if(skinnedMesh.sharedMesh.blendShapeCount == 0)
            {
                continue;
            }

            //Добавляем все blendShape модели
            List<string> blendShapeNames = new List<string>();

            for(int i = 0; i < skinnedMesh.sharedMesh.blendShapeCount; i ++)
            {
                blendShapeNames.Add(skinnedMesh.sharedMesh.GetBlendShapeName(i));
            }

            DC_SynthShape shape = new DC_SynthShape();
            shape.mesh = skinnedMesh;

            foreach(SynthMorphData data in meshMorphs)
            {
                string nameBlendShape = string.Empty;

                foreach(string _nameBlendShape in blendShapeNames)
                {
                    // Uses the first blend shape whose name contains shapeName; a morph with no
                    // match is left out for this mesh.
                    if(_nameBlendShape.Contains(data.shapeName))
                    {
                        nameBlendShape = _nameBlendShape;
                        break;
                    }
                }

                if(nameBlendShape != string.Empty)
                {
                    int index = skinnedMesh.sharedMesh.GetBlendShapeIndex(nameBlendShape);

                    if(index == -1)
                    {
                        continue;
                    }

                    DC_SynthShapeItem item = new DC_SynthShapeItem();
                    
                    item.index = index;
                    item.name = nameBlendShape;
                    item.nameID = data.shapeName;
                    // Stores the mesh's current weight for that shape next to its index and group.
                    item.weight = skinnedMesh.GetBlendShapeWeight(index);
                    item.group = data.group;

                    shape.indexes.Add(data.animClip, item);
                }
            }

            this.shapes.Add(shape);
        }

        // Settings are read in order inside one try. After a failure, the rest keep their defaults
        // and the error is logged.
        try
        {
            int val;

            this.pauses = new List<SynthPause>(GetComponentsInChildren<SynthPause>());

            foreach(SynthPause pause in pauses)
            {
                // Each pause takes its time from a setting named after its id.
                DC_ClientSetting settingPause = UserData.GetSetting("face_pause_group_" + pause.id);
                val = System.Convert.ToInt32(settingPause.value); 

                pause.time = val;
            }

            DC_ClientSetting setting = UserData.GetSetting("face_volume");
            minVolume = System.Convert.ToInt32(setting.value);

            setting = UserData.GetSetting("face_phoneme");
            val = System.Convert.ToInt32(setting.value); 
            // Percent settings become factors, so face_phoneme 80 gives 0.8.
            Main.setting.valuePhonemes = val / 100f;

            setting = UserData.GetSetting("face_emo");
            val = System.Convert.ToInt32(setting.value); 
            Main.setting.valueEmos = val / 100f;


            setting = UserData.GetSetting("head_speed");
            headTime = System.Convert.ToSingle(setting.value, CultureInfo.InvariantCulture);

            setting = UserData.GetSetting("head_value");

            // head_value has the form min-max;min-max;value. For example, 1-6;10-70;100 gives
            // waits of 1 to 6 s, idle weights of 0.1 to 0.7 and a speaking weight of 1. Any other
            // number of parts leaves the defaults.
            string[] strings = setting.value.Split(';');

            if(strings.Length == 3)
            {
                string[] _strings = strings[0].Split('-');
                headTimeMin = System.Convert.ToSingle(_strings[0], CultureInfo.InvariantCulture);
                headTimeMax = System.Convert.ToSingle(_strings[1], CultureInfo.InvariantCulture);

                _strings = strings[1].Split('-');
                headValueMin = System.Convert.ToSingle(_strings[0], CultureInfo.InvariantCulture) / 100f;
                headValueMax = System.Convert.ToSingle(_strings[1], CultureInfo.InvariantCulture) / 100f;

                headValue = System.Convert.ToSingle(strings[2], CultureInfo.InvariantCulture) / 100f;
            }

            setting = UserData.GetSetting("eyes_speed");
            eyesTime = System.Convert.ToSingle(setting.value, CultureInfo.InvariantCulture);

            setting = UserData.GetSetting("eyes_value");

            // eyes_value uses the same three-part form as head_value.
            strings = setting.value.Split(';');

            if(strings.Length == 3)
            {
                string[] _strings = strings[0].Split('-');
                eyesTimeMin = System.Convert.ToSingle(_strings[0], CultureInfo.InvariantCulture);
                eyesTimeMax = System.Convert.ToSingle(_strings[1], CultureInfo.InvariantCulture);

                _strings = strings[1].Split('-');
                eyesValueMin = System.Convert.ToSingle(_strings[0], CultureInfo.InvariantCulture) / 100f;
                eyesValueMax = System.Convert.ToSingle(_strings[1], CultureInfo.InvariantCulture) / 100f;

                eyesValue = System.Convert.ToSingle(strings[2], CultureInfo.InvariantCulture) / 100f;
            }
        }
        catch(System.Exception e)
        {
            Debug.LogError(e);
        }
    }
}
