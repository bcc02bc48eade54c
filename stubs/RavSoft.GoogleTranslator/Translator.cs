// Stand-in for the outside RavSoft.GoogleTranslator library, written from its callers: translates
// through Google's public web translation endpoint. Language names are those of the translator's
// combo boxes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace RavSoft.GoogleTranslator
{
    public class Translator
    {
        static readonly Dictionary<string, string> codes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "English", "en" }, { "Spanish", "es" }, { "Hebrew", "iw" }, { "Portuguese", "pt" }
        };

        /// <summary>The failure of the last translation, null when it succeeded.</summary>
        public Exception Error { get; private set; }

        /// <summary>Kept by frmTranslator, which never plays it: this stand-in leaves it empty.</summary>
        public string TranslationSpeechUrl { get; private set; }

        public TimeSpan TranslationTime { get; private set; }

        public string Translate(string sourceText, string sourceLanguage, string targetLanguage)
        {
            var watch = Stopwatch.StartNew();
            Error = null;
            try
            {
                string url = "https://translate.googleapis.com/translate_a/single?client=gtx&dt=t&sl=" +
                    codes[sourceLanguage] + "&tl=" + codes[targetLanguage] + "&q=" + Uri.EscapeDataString(sourceText);
                string reply;
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    reply = client.DownloadString(url);

                // The reply is [[["translated part", "source part", ...], ...], ...].
                var translation = new StringBuilder();
                foreach (object part in (object[])((object[])new JavaScriptSerializer().DeserializeObject(reply))[0])
                    translation.Append(((object[])part)[0]);
                return translation.ToString();
            }
            catch (Exception ex)
            {
                Error = ex;
                return "";
            }
            finally
            {
                TranslationTime = watch.Elapsed;
            }
        }
    }
}
