/*
 * Runs a small HTTP server inside a window. On load it starts an HttpListener on the configured
 * URL, plus a background thread that begins an asynchronous accept and waits for it, over and
 * over. ListenerCallback picks one of four fixed HTML pages by method and path, counts requests
 * and page views in static fields, and logs each request through write2rtb, which marshals onto
 * the UI thread. Two buttons enable or disable a named Windows Firewall rule through the firewall
 * COM policy.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using NetFwTypeLib;

namespace Tools.Network.WebServer
{
    public partial class WebServer : Window
    {
        /// <summary>
        /// Static fields initialize in textual order, so this is set before the page templates
        /// below build their Back links from it.
        /// </summary>
        public static string url = UserConfigUrl();
        public static HttpListener listener;
        /// <summary>
        /// Shared counters updated from listener callbacks; pageViews skips favicon requests.
        /// </summary>
        public static int pageViews = 0;
        public static int requestCount = 0;
        /// <summary>
        /// These are String.Format templates. {0} is the page view count, and {1}, used only by
        /// this shutdown form, becomes "disabled" once a shutdown has been posted.
        /// </summary>
        public static string pageShutdown = "<!DOCTYPE><html>" +
           "  <head>" +
           "    <title>Shutdown</title>" +
           "  </head>" +
           "  <body>" +
           "    <p>Page Views: {0}</p>" +
           "    <form method=\"post\" action=\"shutdown\">" +
           "      <input type=\"submit\" value=\"Shutdown\" {1}><br/>" +
           "    <a href =\"" + url + "\">Back</a>" +
           "    </form>" +
           "  </body>" +
           "</html>";
        public static string pageShutdownConfirmation = "<!DOCTYPE><html>" +
           "  <head>" +
           "    <title>Shutdown</title>" +
           "  </head>" +
           "  <body>" +
           "    <p>Page Views: {0}</p>" +
           "    <H1 style=\"color:red;\">Shutdown Succeded</H1><br/>" +
           "    <a href =\"" + url + "\">Back</a>" +
           "    </form>" +
           "  </body>" +
           "</html>";
        public static string pageDataTest = "<!DOCTYPE><html>" +
       "  <head>" +
       "    <title>Test Example</title>" +
       "  </head>" +
       "  <body>" +
       "    <p>Page Views for Test: {0}</p>" +
       "    <H1>Test Page</H1><br/>" +
       "    <a href =\"" + url + "\">Back</a>" +
       "  </body>" +
       "</html>";
        public static string pageDataGeneral = "<!DOCTYPE><html>" +
           "  <head>" +
           "    <title>Main Html</title>" +
           "  </head>" +
           "  <body>" +
           "    <p>Page Views for General: {0}</p>" +
           "    <H1>General Page</H1><br/>" +
           "    <a href = \"shutdown\">Shutdown</a>&nbsp;&nbsp;<a href = \"test\">Test</a>" +
           "  </body>" +
           "</html>";
        private Thread listenThread;
        /// <summary>
        /// Cleared by a POST to /shutdown. In this code its only effect is the disabled attribute
        /// on later shutdown forms.
        /// </summary>
        private static Boolean runServer = true;

        // The address to listen on and to link to: webServerUrl in UserConfig, this machine by default.
        static string UserConfigUrl()
        {
            FileSearcher.UserConfig.Load();
            return FileSearcher.UserConfig.Data.webServerUrl;
        }

        public WebServer()
        {
            this.InitializeComponent();
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                listener = new HttpListener();
                // Add throws if the prefix lacks a trailing slash, and Start can fail, for example
                // without permission for the address. Either error is logged by the catch together
                // with the URL.
                listener.Prefixes.Add(url);
                listener.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
                listener.Start();

                write2rtb("Listening for connections on: " + url + "\r" + "-------------------------------------------------------");

                // start new thread to run the code needed for the web server
                listenThread = new Thread(new ParameterizedThreadStart(startlistener)) { IsBackground = true };
                // As a background thread it does not keep the process alive once the application
                // exits.
                listenThread.Start();

            }
            catch (Exception ex)
            {
                write2rtb("Error hy6: " + ex.Message + " for URL: " + url);
            }
        }


        // Closing the window stops the listener: the port is free again and startlistener ends.
        void Window_Closed(object sender, EventArgs e)
        {
            listener?.Close();
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so a listener thread calling this waits until the UI
        /// has appended the text.
        /// </summary>
        private void write2rtb(string txt)
        {
            // write message to richtextBox
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
            {
                rtbWebRespond.AppendText(txt + "\r");
                rtbWebRespond.ScrollToEnd();
            }));
        }

        private void startlistener(Object s)
        {
            // web server will start listen to messages and will send response to browser.
            try
            {
                while (true)
                {
                    // WaitOne holds this thread until a request arrives, so only one accept is
                    // outstanding at a time. Once the listener is closed the call throws, and the
                    // loop ends through the catch.
                    listener.BeginGetContext(ListenerCallback, listener).AsyncWaitHandle.WaitOne();
                }
            }
            catch (Exception ex)
            {
                write2rtb(ex.ToString() + "   Error c28");
            }
        }

        private void ListenerCallback(IAsyncResult result)
        {
            try
            {
                var context = listener.EndGetContext(result);
                var req = context.Request;
                var res = context.Response;

                write2rtb(String.Format("Request #: {0}", ++requestCount));
                write2rtb("req.Url.ToString() --> " + req.Url.ToString());
                write2rtb("HttpMethod: " + req.HttpMethod);
                write2rtb("UserHostName: " + req.UserHostName);
                write2rtb("UserAgent: " + req.UserAgent);

                string disabledStr;

                if (!runServer) { disabledStr = "disabled"; } else { disabledStr = ""; }

                // This is the default page for any other method or path. pageDataGeneral has no
                // {1}, so String.Format ignores the extra argument.
                var page = Encoding.UTF8.GetBytes(String.Format(pageDataGeneral, pageViews, disabledStr));

                // These checks are not chained with else, but their method and path pairs never
                // overlap, so at most one replaces the default page.
                if (req.HttpMethod == "POST" && req.Url.AbsolutePath == "/shutdown")
                {
                    write2rtb("-------------- Shutdown Requested !! --------------");
                    runServer = false;
                    page = Encoding.UTF8.GetBytes(String.Format(pageShutdownConfirmation, pageViews, disabledStr));
                }
                if (req.HttpMethod == "GET" && req.Url.AbsolutePath == "/shutdown")
                {
                    write2rtb("-------------- Shutdown page requested --------------");
                    page = Encoding.UTF8.GetBytes(String.Format(pageShutdown, pageViews, disabledStr));
                }
                if (req.HttpMethod == "GET" && req.Url.AbsolutePath == "/test")
                {
                    write2rtb("-------------- Test page requested --------------");
                    page = Encoding.UTF8.GetBytes(String.Format(pageDataTest, pageViews, disabledStr));
                }

                // Pages are formatted before this increment, so the first page served shows 0
                // views.
                if (req.Url.AbsolutePath != "/favicon.ico")
                {
                    pageViews += 1;
                }

                res.ContentType = "text/html";
                res.ContentEncoding = Encoding.UTF8;
                // Setting the length before writing sends the response with a fixed
                // Content-Length.
                res.ContentLength64 = page.LongLength;

                // write out to the response stream, then close it once the page is written
                res.OutputStream.Write(page, 0, page.Length);
                // Close finishes the response; the browser keeps waiting until it happens.
                res.Close();
            }
            catch (Exception ex)
            {
                write2rtb(ex.ToString() + "   Error cz8");
            }
        }

        private void btnEnablePort8080_Click(object sender, RoutedEventArgs e)
        {
            SetFirewallRuleEnabled("myToolsWebServer8080", true);
        }

        private void btnDisablePort8080_Click(object sender, RoutedEventArgs e)
        {
            SetFirewallRuleEnabled("myToolsWebServer8080", false);
        }

        public void SetFirewallRuleEnabled(string ruleName, bool enable)
        {
            // Gets the firewall policy COM object by its ProgID. Changing a rule normally requires
            // administrator rights.
            INetFwPolicy2 policy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));

            foreach (INetFwRule rule in policy.Rules)
            {
                // Names are compared ignoring case. Only the first matching rule is changed before
                // the method returns.
                if (rule.Name.Equals(ruleName, StringComparison.OrdinalIgnoreCase))
                {
                    rule.Enabled = enable;
                    write2rtb("Rule '" + ruleName + "' has been " + (enable ? "enabled" : "disabled") + ".");
                    return;
                }
            }

            write2rtb("Rule '" + ruleName + "' not found.");
        }

    }
}
