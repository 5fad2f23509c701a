/*
 * Represents one word of the input, with its span and spell-check state. Setting text runs a local
 * check, and a failing word either draws its highlight from suggestions cached for that text or
 * queues a server request and joins server_waiting_words. A single JobResult listener, added by
 * the static constructor, hands every job result to each waiting word, which stores the
 * suggestions for its own text, draws its highlight and runs any callback left by
 * WaitForServerAnswer. WordCorrection and UpdateWordPosition keep text, length and position in
 * step after a correction.
 */
using Caltevex;
using System;
using System.Collections.Generic;

public class Word
{
    public int position;
    public int length;
    public int added_length;

    static Dictionary<string, Word> saved_words = new Dictionary<string, Word>();
    /// <summary>
    /// Suggestions are cached by the word's original text and shared by all instances, so a
    /// repeated word needs only one server reply.
    /// </summary>
    static Dictionary<string, SpellCheckNode> saved_spell_words = new Dictionary<string, SpellCheckNode>();
    // Слова, ждущие ответа сервера: только их держит слушатель JobResult
    static List<Word> server_waiting_words = new List<Word>();

    static Word()
    {
        EventDispatcher.Add(EventName.JobResult, delegate (object[] args)
        {
            // A copy of the list is iterated because a word removes itself from the list when its
            // reply arrives.
            foreach (Word word in server_waiting_words.ToArray())
                word.SpellCheckFromServer(args);
        });
    }

    /// <summary>
    /// Returns the cached suggestions for this text, or logs and returns null when none have
    /// arrived yet.
    /// </summary>
    public SpellCheckNode words_for_spell
    {
        get
        {
            if (saved_spell_words.ContainsKey(text))
                return saved_spell_words[text];
            else
                RomanStaticInfo.ErrorLog(" Correction for word [" + text + "] is null");
            return null;
        }
    }
    public bool with_error
    {
        get
        {
            return local_with_error;
        }

    }
    public bool allowed
    {
        get
        {
            return local_allowed;
        }
    }

    public string text
    {
        get
        {
            return local_original_text;
        }
        // Setting text updates the lowercase copy and length and runs the check at once, so
        // position must already be set, as the constructor does, before the draw callback reads
        // it.
        set
        {
            local_original_text = value;
            local_lower_text = value.ToLower();
            length = local_original_text.Length;
            CheckWord();
        }
    }

    private string local_lower_text;
    private string local_original_text;
    private bool local_with_error;
    private bool local_allowed;
    private SpellCheckNode local_words_for_spell;
    private SpellCheckServerWords _server_spellcheck_answer;

    private Action<Word> draw_result_method;
    private Action<Word, int> update_draw_result_method;
    private Action show_correct_buttons;

    public Word(Action<Word> result_method, Action<Word, int> update_result_method, int pos)
    {
        draw_result_method = result_method;
        update_draw_result_method = update_result_method;
        position = pos;
    }

    /// <summary>
    /// A word the local checker accepts stays free of errors; otherwise it is drawn now if
    /// suggestions are cached, or later from SpellCheckFromServer.
    /// </summary>
    private void CheckWord()
    {
        local_with_error = !SpellChecking.CheckWord(local_lower_text);
        local_allowed = false;
        if (local_with_error)
        {
            if (!saved_spell_words.ContainsKey(text))
            {
                CheckWordOnServer();
            }
            else
            {
                draw_result_method(this);
            }
        }
    }

    /// <summary>
    /// A suggestion replaces the text and added_length records the change, so "helo" to "hello"
    /// gives 1, and the new text goes to the main dictionary if the local checker rejects it. The
    /// fixed keep label instead saves the current text to the user dictionary and leaves
    /// added_length unchanged.
    /// </summary>
    public void WordCorrection(string txt)
    {
        local_allowed = true;
        local_with_error = false;
        if (txt != "Оставить свой вариант")
        {
            added_length = txt.Length - local_original_text.Length;
            local_original_text = txt;
            local_lower_text = txt.ToLower();
            length = local_original_text.Length;
            if (!SpellChecking.CheckWord(text))
                FileSaver.WriteNewWordInMainDictionary(text);
        }
        else
        {
            FileSaver.WriteNewWordInUserDictionary(text);
        }
    }

    /// <summary>
    /// Runs the callback at once when suggestions are cached; otherwise the callback is kept and
    /// SpellCheckFromServer runs it once.
    /// </summary>
    public void WaitForServerAnswer(Action correct_buttons_method)
    {
        show_correct_buttons = correct_buttons_method;
        if (words_for_spell != null)
        {
            show_correct_buttons();
            show_correct_buttons = null;
        }
    }

    /// <summary>
    /// Only words still marked with an error redraw, and they pass the old start so the old
    /// highlight can be removed.
    /// </summary>
    public void UpdateWordPosition(int add)
    {
        position += add;
        if (with_error) update_draw_result_method(this, position - add);
    }

    /// <summary>
    /// Builds a request such as {"str":["helo"],"limit":3}; the Substring removes the comma after
    /// the single entry.
    /// </summary>
    void CheckWordOnServer()
    {
        string server_message = "{\"str\":[";
        server_message += "\"" + text + "\",";
        server_message = server_message.Substring(0, server_message.Length - 1);
        server_message += "],\"limit\":3}";

        QueueServerRequestData dc = new QueueServerRequestData();
        dc.queueAgent = Agent.SPHINX_AGENT;
        dc.queueMethod = Method.GET_WORD_CORRECTION;
        dc.queueKey = Lib.EncodeJsonString(server_message);

        dc.timeout = 0.02f;
        MainModel.instance.AddQueueRequest(dc);
        server_waiting_words.Add(this);
    }

    void SpellCheckFromServer(object[] args)
    {
        DC_Job job = (DC_Job)args[0];
        // Only successful word-correction replies are used; any other result leaves the word
        // waiting.
        if ((job.method.agentName == Agent.SPHINX_AGENT && job.method.name == Method.GET_WORD_CORRECTION) && job.errorString == string.Empty)
        {
             _server_spellcheck_answer = DataClass.ToObject<SpellCheckServerWords>(Lib.DecodeJsonString(job.result));
            foreach (SpellCheckNode node in _server_spellcheck_answer.response)
            {
                // A reply entry for another word is skipped, so every waiting word scans the same
                // result for its own entry.
                if (node.word.ToLower() == local_lower_text)
                {
                    server_waiting_words.Remove(this);
                    if (!saved_spell_words.ContainsKey(text))
                        saved_spell_words.Add(text, node);
                    foreach (SpellCheckServerWordNode correction_node in node.values)
                    {
                        // A suggestion equal to the word itself means the word is correct: the
                        // error flag is cleared, the word is saved and nothing is drawn.
                        if (correction_node.word == local_lower_text)
                        {
                            local_with_error = false;
                            FileSaver.WriteNewWordInMainDictionary(node.word);
                            return;
                        }
                    }
                    RomanStaticInfo.ErrorLog("Draw Error for " + text);
                    draw_result_method(this);
                    if (show_correct_buttons != null)
                    {
                        show_correct_buttons();
                        show_correct_buttons = null;
                    }
                    return;
                }
            }
        }
    }
}
