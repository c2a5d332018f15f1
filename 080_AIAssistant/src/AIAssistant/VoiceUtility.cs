/*
 * Strips one trailing full-width comma from recognized text, so "你好，" becomes "你好". Other text is
 * returned unchanged, and null input throws.
 */
using System;
using System.Collections.Generic;
using MessageCommandFrame;

namespace AIAssistant
{
    public class VoiceUtility
    {
        public static string GetQuestion(string resource)
        {
            var question = resource;

            if (question.EndsWith("，"))
            {
                question = question.Remove(question.Length - 1);
            }
            return question;
        }
       
    }
}
