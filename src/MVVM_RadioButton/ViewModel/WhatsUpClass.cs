using System;
using System.Net;
using System.Text;

namespace MVVM_RadioButton.ViewModel
{
    /// <summary>Sends WhatsApp messages through the TextMeBot HTTP API.</summary>
    public static class WhatsUpClass
    {
        /// <summary>
        /// The service's reply ("Success!" when sent), or the error. text is the message as written,
        /// URL-encoded here.
        /// </summary>
        public static string sendWhatsUp(string apiKey, string text, string phone)
        {
            try
            {
                string url = "https://api.textmebot.com/send.php?recipient=" + Uri.EscapeDataString(phone) +
                    "&apikey=" + Uri.EscapeDataString(apiKey) + "&text=" + Uri.EscapeDataString(text);
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    return client.DownloadString(url);
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
        }
    }
}
