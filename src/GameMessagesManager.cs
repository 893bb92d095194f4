/*
 * Builds a lookup from message code to localized texts taken from an array of string records, then
 * hands out one of them on request. For each record the constructor picks the text for the
 * device's system language. It falls back to the English text when that language's text is empty
 * or the language is not among those checked. Records that share a code become variants of one
 * message, and GetMessage draws one variant at random.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameMessagesManager {
    Dictionary<string, List<string>> _messages = new Dictionary<string, List<string>>();

    public GameMessagesManager(GameLocalizedStrings[] messages) {
        for (int i = 0; i < messages.Length; i++) {
            // A list is created only when a text for the code is added right after, so no stored
            // list is ever empty.
            if (!_messages.ContainsKey(messages[i].code)) {
                _messages[messages[i].code] = new List<string>();
            }

            if (Application.systemLanguage == SystemLanguage.Russian && messages[i].text_ru != string.Empty) {
                _messages[messages[i].code].Add(messages[i].text_ru);
            } else if (Application.systemLanguage == SystemLanguage.German && messages[i].text_de != string.Empty) {
                _messages[messages[i].code].Add(messages[i].text_de);
            } else if (Application.systemLanguage == SystemLanguage.French && messages[i].text_fr != string.Empty) {
                _messages[messages[i].code].Add(messages[i].text_fr);
            } else if (Application.systemLanguage == SystemLanguage.Spanish && messages[i].text_es != string.Empty) {
                _messages[messages[i].code].Add(messages[i].text_es);
            } else if (Application.systemLanguage == SystemLanguage.Italian && messages[i].text_it != string.Empty) {
                _messages[messages[i].code].Add(messages[i].text_it);
            } else if (Application.systemLanguage == SystemLanguage.Portuguese && messages[i].text_pt != string.Empty) {
                _messages[messages[i].code].Add(messages[i].text_pt);
            } else if (Application.systemLanguage == SystemLanguage.Japanese && messages[i].text_ja != string.Empty) {
                _messages[messages[i].code].Add(messages[i].text_ja);
            } else if (Application.systemLanguage == SystemLanguage.Chinese && messages[i].text_zh != string.Empty) {
                _messages[messages[i].code].Add(messages[i].text_zh);
            } else if (Application.systemLanguage == SystemLanguage.ChineseSimplified && messages[i].text_zh != string.Empty) {
                _messages[messages[i].code].Add(messages[i].text_zh);
            } else if (Application.systemLanguage == SystemLanguage.ChineseTraditional && messages[i].text_zh != string.Empty) {
                _messages[messages[i].code].Add(messages[i].text_zh);
            } else if (Application.systemLanguage == SystemLanguage.Korean && messages[i].text_ko != string.Empty) {
                _messages[messages[i].code].Add(messages[i].text_ko);
            } else if (Application.systemLanguage == SystemLanguage.Arabic && messages[i].text_ar != string.Empty) {
                _messages[messages[i].code].Add(messages[i].text_ar);
            } else {
                _messages[messages[i].code].Add(messages[i].text_en);
            }
        }
    }

    public string GetMessage(string code) {
        if (_messages.ContainsKey(code)) {
            List<string> list = _messages[code];
            // Random.Range with int bounds excludes the upper bound, so every index from 0 to
            // Count-1 can come out; with three variants each is picked about a third of the time.
            return list[Random.Range(0, list.Count)];
        }

        // Unknown codes come back unchanged, so a missing message shows its code instead of
        // failing.
        return code;
    }
}
