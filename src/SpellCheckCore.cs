/*
 * Spell-checks the chat input field word by word and walks the user through corrections.
 * CheckOutAllWords lowercases the text and splits it into Word objects, each of which checks
 * itself and reports misspellings through DrawErrorWord so low_text_controller can mark their
 * spans. CheckAllowedErrorWords then picks the first unresolved word, and ShowButtonForErrorWord
 * asks spell_checking_controller for suggestion buttons, waiting on the word's server reply if
 * needed. A button click returns through SelectCorrectionWord, which rewrites the text, shifts the
 * positions of later words and moves on to the next unresolved word until none remain.
 */
using Caltevex;
using Stores;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SpellCheckCore : MonoBehaviour
{
    public UIPage_Dialog dialog_ui_core;
    public SpellCheckingButtonsController spell_checking_controller;
    public LowTextController low_text_controller;
    public InputField input_field;
    public GameObject input_field_for_check;
    public List<SpellCheckErrorWord> words_with_error;

    /// <summary>
    /// Words from the last CheckOutAllWords pass, in text order; their positions are character
    /// indices into input_field.text.
    /// </summary>
    private List<Word> message_words;
    /// <summary>
    /// Word whose suggestions are on screen; SelectCorrectionWord needs it to be non-null and
    /// clears it afterwards.
    /// </summary>
    private Word current_error_word;
    private Word selection_error_word;
    private int input_text_char_length;
    private int current_correction_word_counter;
    /// <summary>
    /// Countdown of UpdateTextSelection calls left before the selection stops being re-applied.
    /// </summary>
    private float selector_check_timeout = 10;
    private bool all_error_words_allowed;
    private bool error_word_selected;
    /// <summary>
    /// Set while SelectCorrectionWord writes input_field.text, so CheckOutAllWords ignores that
    /// change instead of rebuilding the word list.
    /// </summary>
    private bool changes_from_correction_button;

    /// <summary>
    /// Takes the first unresolved word, arms the repeated text selection in UpdateTextSelection and
    /// shows that word's suggestions.
    /// </summary>
    void SelectErrorWord()
    {
        current_error_word = GetNotAllowedWord();
        selection_error_word = current_error_word;
        error_word_selected = false;
        ShowButtonForErrorWord();
    }

    /// <summary>
    /// Shows suggestion buttons for current_error_word when its suggestions are cached; otherwise
    /// it registers itself through WaitForServerAnswer so it runs again once the server reply
    /// arrives. With no current word it clears the buttons and highlights and records that every
    /// error word has been handled.
    /// </summary>
    void ShowButtonForErrorWord()
    {
        if (current_error_word != null)
        {
            RomanStaticInfo.ErrorLog("Show button for " + current_error_word.text + " words_for_spell " + current_error_word.words_for_spell);
            if (current_error_word.words_for_spell != null)
            {
                spell_checking_controller.InitButtons(current_error_word.words_for_spell);
                // Keeps the bar's x position and lifts it to just above the input field, 8 units
                // over the field's default height.
                spell_checking_controller.GetComponent<RectTransform>().anchoredPosition = new Vector2(spell_checking_controller.GetComponent<RectTransform>().anchoredPosition.x, UIPage_Dialog.INPUT_FIELD_DEFAULT_HEIGHT + 8);
                dialog_ui_core.RedrawChatViewToSpellChecking();
                EventDispatcher.SendEvent(EventName.UpdateChatListPosition);
            }
            else
            {
                current_error_word.WaitForServerAnswer(ShowButtonForErrorWord);
            }
        }
        else
        {
            DeleteCorrectionButtons();
            low_text_controller.Purge();
            all_error_words_allowed = true;

        }
    }

    /// <summary>
    /// Acts only while the controller holds buttons, so calling it on every text change does
    /// nothing once they are gone; it also drops the selection target and restores the input
    /// height.
    /// </summary>
    void DeleteCorrectionButtons()
    {
        if (spell_checking_controller.inited)
        {
            spell_checking_controller.Purge();
            selection_error_word = null;
            dialog_ui_core.SetHeight(UIPage_Dialog.INPUT_FIELD_DEFAULT_HEIGHT);
        }
    }

    public void OnTextFieldValueChanged()
    {
        // A full recheck runs only when the space key is held or the text has no letter, and only
        // while the checked input field has focus; correction buttons are dropped on every change
        // either way.
        if (Input.GetKey(KeyCode.Space) || !CheckInputFieldForLetter())
            if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject == input_field_for_check)
                CheckOutAllWords();

        DeleteCorrectionButtons();
    }

    /// <summary>
    /// Rebuilds message_words from scratch: spaces end a word, letters are collected, and any other
    /// character is left out of the word's text while still counting toward positions, so "hi, bob"
    /// yields "hi" at 0 and "bob" at 4. Empty text leaves the list empty. Setting each Word's text
    /// runs its check, which may draw a highlight or send a server request.
    /// </summary>
    public void CheckOutAllWords(bool form_send_message = false)
    {
        if (changes_from_correction_button) return;
        input_field.text = input_field.text.ToLower();
        words_with_error = new List<SpellCheckErrorWord>();
        message_words = new List<Word>();
        // Old highlights are cleared because the new Word objects draw their own.
        low_text_controller.Purge();
        string temp_str = string.Empty;
        int temp_pos = 0;
        for (int i = 0; i < input_field.text.Length; i++)
        {
            if (input_field.text[i] == ' ')
            {
                if (temp_str.Length > 0)
                {
                    Word temp_word = new Word(DrawErrorWord, UpdateDrawErrorWord, temp_pos);
                    temp_word.text = temp_str;
                    temp_str = string.Empty;
                    message_words.Add(temp_word);
                }

                // The next word starts after this space, even when several spaces in a row produce
                // no word.
                temp_pos = i + 1;
            }
            else if (char.IsLetter(input_field.text[i]))
            {
                temp_str += input_field.text[i];
            }

            // The last character closes a word that has no trailing space.
            if (i == input_field.text.Length - 1)
            {
                if (temp_str.Length > 0)
                {
                    Word temp_word = new Word(DrawErrorWord, UpdateDrawErrorWord, temp_pos);
                    temp_word.text = temp_str;
                    temp_str = string.Empty;
                    temp_pos = i + 1;
                    message_words.Add(temp_word);
                }
            }
        }
    }

    /// <summary>
    /// Skips the highlight when the word's span no longer fits inside the current text.
    /// </summary>
    private void DrawErrorWord(Word word)
    {
        if (input_field.text.Length >= word.position + word.length)
            low_text_controller.AddErrorWord(word.position, word.length);
    }

    /// <summary>
    /// Moves a highlight: it is removed at the old start and added at the word's new position with
    /// the same length.
    /// </summary>
    private void UpdateDrawErrorWord(Word word, int old_pos)
    {
        low_text_controller.RemoveErrorWord(old_pos, word.length);
        low_text_controller.AddErrorWord(word.position, word.length);
    }

    private void RemoveErrorWordSelection(Word word)
    {
        low_text_controller.RemoveErrorWord(word.position, word.length);
    }

    private void Awake()
    {
        message_words = new List<Word>();
    }



    /// <summary>
    /// Meant to be called repeatedly: while a word is waiting for correction, it re-applies a
    /// selection that runs from the word's end back to its start. Starting at 10, the countdown
    /// reaches 0 after ten calls, and the eleventh call stops further re-selection and resets the
    /// countdown to 10.
    /// </summary>
    public void UpdateTextSelection()
    {
        if (dialog_ui_core.core_inited && selection_error_word != null && !error_word_selected)
        {
            input_field.caretPosition = selection_error_word.position + selection_error_word.length;
            input_field.selectionFocusPosition = selection_error_word.position;
            if (selector_check_timeout <= 0)
            {
                error_word_selected = true;
                selector_check_timeout = 10;
            }
            else
                selector_check_timeout--;
        }
    }

    /// <summary>
    /// Clears all spell-check state, highlights and buttons.
    /// </summary>
    public void Purge()
    {
        selection_error_word = null;
        words_with_error = new List<SpellCheckErrorWord>();
        message_words = new List<Word>();
        error_word_selected = false;
        low_text_controller.Purge();
        DeleteCorrectionButtons();
    }


    public void SendErrorWordsToServer()
    {
    }


    /// <summary>
    /// Applies a clicked label to current_error_word. Unless the label is the fixed text that
    /// AddButtons puts on the last button, every whole-word occurrence in the input is replaced
    /// through a regex, with the old word escaped.
    /// </summary>
    public void SelectCorrectionWord(string word)
    {
        RomanStaticInfo.ErrorLog("SelectCorrectionWord word " + word);
        low_text_controller.RemoveErrorWord(current_error_word.position, current_error_word.length);
        string last_text = current_error_word.text;
        if (word != "Оставить свой вариант")
        {
            changes_from_correction_button = true;
            input_field.text = System.Text.RegularExpressions.Regex.Replace(input_field.text, "\\b" + System.Text.RegularExpressions.Regex.Escape(current_error_word.text) + "\\b", word);
        }
        
        // WordCorrection marks the word allowed and stores in added_length how much its text grew
        // or shrank.
        current_error_word.WordCorrection(word);

        // Later words are shifted by the running length change, and later words with the same old
        // text are corrected too and add their own change. Correcting "helo" to "hello" in "helo
        // you" gives added_len 1, so "you" moves from 5 to 6.
        int index = message_words.IndexOf(current_error_word);

        int added_len = current_error_word.added_length;
        for (int i = index + 1; i < message_words.Count; i++)
        {
            if (message_words[i].text == last_text)
            {
                RemoveErrorWordSelection(message_words[i]);
                message_words[i].WordCorrection(word);
                added_len += message_words[i].added_length;
            }
            message_words[i].UpdateWordPosition(added_len);
        }

        current_error_word = null;
        changes_from_correction_button = false;

        // When no unresolved word is left, the caret goes to the end and the buttons are removed;
        // otherwise CheckAllowedErrorWords has already selected the next word.
        if (CheckAllowedErrorWords())
        {
            input_field.caretPosition = input_field.text.Length;
            input_field.selectionFocusPosition = input_field.text.Length;
            DeleteCorrectionButtons();
        }
    }

    /// <summary>
    /// Removes the highlight of only the first word whose text matches, since the loop stops after
    /// one hit.
    /// </summary>
    void FindAndRemoveAllCorrectedWords(string word)
    {
        foreach (Word w in message_words)
        {
            if (w.text == word)
            {
                low_text_controller.RemoveErrorWord(w.position, w.length);
                break;
            }
        }
    }

    bool CheckInputFieldForLetter()
    {
        for (int i = 0; i < input_field.text.Length; i++)
            if (char.IsLetter(input_field.text[i])) return true;
        return false;
    }

    /// <summary>
    /// Returns the first word in text order that has an error and has not been accepted or
    /// corrected, or null when there is none.
    /// </summary>
    Word GetNotAllowedWord()
    {
        foreach (Word word in message_words)
            if (!word.allowed && word.with_error)
                return word;
        return null;
    }

    /// <summary>
    /// Returns true when the list is null, empty or has no unresolved word; otherwise it starts the
    /// correction flow for the first unresolved word and returns false.
    /// </summary>
    public bool CheckAllowedErrorWords()
    {
        if (message_words != null && message_words.Count > 0)
        {
            Word error = GetNotAllowedWord();
            if (error != null)
            {
                RomanStaticInfo.ErrorLog("Error word find " + error.text);
                SelectErrorWord();
                return false;
            }
            return true;
        }
        else
        {
            return true;
        }
    }
}

/// <summary>
/// Plain data record for a misspelled word's span, text and accepted flag.
/// </summary>
public class SpellCheckErrorWord
{
    public int error_word_pos;
    public int error_word_length;
    public string word;
    public bool allowed;
}
