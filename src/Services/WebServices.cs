using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Globalization;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization.Json;
using System.Web;
using SharpF2.Properties;
using System.IO;

namespace SharpF2.Services
{
    /// <summary>
    /// Services which can be accessed through internet.
    /// </summary>
    public class WebServices : INotifyPropertyChanged
    {
        /// <summary>
        /// Timeout to access a service, in miliseconds.
        /// </summary>
        private const int DefaultTimeout = 120000;

        /// <summary>
        /// Gets a WebServices object.
        /// </summary>
        public static WebServices Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Gets the current version of the application.
        /// </summary>
        public string CurrentVersion { get; private set; }

        /// <summary>
        /// Gets a value indicating if there's a new version available or not.
        /// </summary>
        public bool NewVersionAvailable { get; private set; }

        /// <summary>
        /// Gets the online version of the application.
        /// </summary>
        public string OnlineVersion { get; private set; }

        /// <summary>
        /// Gets the URI to download a new version of the application.
        /// </summary>
        public string UpdateURI { get; private set; }

        /// <summary>
        /// Occurs when a property has been modified.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Prevents a default instance of the WebServices class from being created.
        /// </summary>
        private WebServices()
        {
            CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            NewVersionAvailable = false;
            OnPropertyChanged("NewVersionAvailable");
            GetLatestVersion();
        }

        /// <summary>
        /// Checks for a new version.
        /// </summary>
        public void GetLatestVersion()
        {
            GetLastVersion getLastVersion = new GetLastVersion();
            AsyncSendRequest("GetLastVersion", getLastVersion,
           (o) =>
           {
               if (string.IsNullOrEmpty(o.OnlineVersion) || string.IsNullOrEmpty(o.UpdateURI))
                   return;

               if (CurrentVersion.Equals(o.OnlineVersion))
                   return;

               OnlineVersion = o.OnlineVersion;
               UpdateURI = o.UpdateURI;
               NewVersionAvailable = true;
               OnPropertyChanged("NewVersionAvailable");
           });
        }

        /// <summary>
        /// Reports an exception occured at the application.
        /// </summary>
        /// <param name="e">Exception object.</param>
        public void ReportException(Exception e)
        {
            try
            {
                // Serializes exception into string.
                string serializedException = SerializeException(e);

                //Encodes HTML url off the serialized exception string.
                string encodedHTML = HttpUtility.UrlEncode(serializedException);

                if (string.IsNullOrEmpty(encodedHTML))
                    return;

                // Creates the report to send.
                ExceptionReport report = new ExceptionReport()
                {
                    Version = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                    Exception = encodedHTML
                };

                // Shows exception report window.
                var modelView = new ModelView.ReportErrorDialogModelView(serializedException);
                var dialog = new View.ReportErrorDialog()
                {
                    DataContext = modelView
                };
                dialog.ShowDialog();

                if (!modelView.SendError)
                    return;

                // Sends exception report.
                var sb = new StringBuilder("http://updates.example/Prod.php");
                sb.Append("?action=ExceptionReport");
                try
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(sb.ToString());
                    req.ContentType = "application/x-www-form-urlencoded";
                    req.Method = "POST";
                    byte[] bytes = ASCIIEncoding.ASCII.GetBytes("Version=" + report.Version
                        + "&Exception=" + report.Exception);
                    req.ContentLength = bytes.Length;
                    Stream os = req.GetRequestStream();
                    os.Write(bytes, 0, bytes.Length);
                    os.Flush();
                    os.Close();
                    req.GetResponse().Close();
                }
                catch (Exception ex)
                {
                    UserMessageBox(ex);
                }
            }
            catch (Exception ex)
            {
                UserMessageBox(ex);
            }
        }

        /// <summary>
        /// Reports an user comment.
        /// </summary>
        /// <param name="message">Message from the user.</param>
        public void ReportUserComment(string message)
        {
            try
            {
                // Creates the report to send.
                UserComment commentReport = new UserComment() { Message = message };

                SendRequest<UserComment>("AddUserCommentReport", ref commentReport);

                if ("Succeed".Equals(commentReport.Response))
                    MessageBox.Show(Properties.Resources.UserCommentReceived);
            }
            catch (Exception ex)
            {
                UserMessageBox(ex);
            }
        }

        /// <summary>
        /// Sends a web request and reads its response asynchronously.
        /// </summary>
        /// <typeparam name="ItemType">Type of the item.</typeparam>
        /// <param name="action">Action of the service to call.</param>
        /// <param name="item">Item to send.</param>
        /// <param name="callback">Callback used to receive the response.</param>
        private static void AsyncSendRequest<ItemType>(string action, ItemType item, Action<ItemType> callback)
        {
            var sb = new StringBuilder();
            var serializer = new DataContractJsonSerializer(typeof(ItemType));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, item);
                string method = Encoding.UTF8.GetString(stream.ToArray());
                sb.Append(method);
            }

            var serviceURI = new StringBuilder("http://updates.example/Prod.php");
            serviceURI.Append("?action=" + action);
            serviceURI.Append("&parameters=" + Uri.EscapeDataString(sb.ToString()));

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(serviceURI.ToString());
                var asyncState = new RequestState<ItemType>() { request = request, Item = item };

                var result = request.BeginGetResponse((o) => callback(Callback<ItemType>(o)), asyncState);
                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle,
                    new WaitOrTimerCallback(TimeoutCallback), request, DefaultTimeout, true);
            }
            catch (Exception e)
            {
                LoggingService.Instance.WriteToLog(e.Message);
            }
        }

        /// <summary>
        /// Callback used to receive a response asynchronously.
        /// </summary>
        /// <typeparam name="ItemType">Type of the item.</typeparam>
        /// <param name="asynchronousResult">Status of the asynchronous operation.</param>
        private static ItemType Callback<ItemType>(IAsyncResult asynchronousResult)
        {
            var result = (RequestState<ItemType>)asynchronousResult.AsyncState;
            try
            {
                var request = result.request;
                var stream = request.EndGetResponse(asynchronousResult).GetResponseStream();
                var serializer = new DataContractJsonSerializer(typeof(ItemType));
                using (Stream responseStream = stream)
                {
                    result.Item = (ItemType)serializer.ReadObject(responseStream);
                }
            }
            catch (Exception ex) when (ex is WebException || ex is SerializationException)
            {
                LoggingService.Instance.WriteToLog(ex.Message);
            }
            return result.Item;
        }

        /// <summary>
        /// Sends a web request and reads its response synchronously.
        /// </summary>
        /// <typeparam name="ItemType">Type of the item.</typeparam>
        /// <param name="action">Action of the service to call.</param>
        /// <param name="item">Item to send.</param>
        private static void SendRequest<ItemType>(string action, ref ItemType item)
        {
            var sb = new StringBuilder();
            var serializer = new DataContractJsonSerializer(typeof(ItemType));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, item);
                string method = Encoding.UTF8.GetString(stream.ToArray());
                sb.Append(method);
            }

            var serviceURI = new StringBuilder("http://updates.example/Prod.php");
            serviceURI.Append("?action=" + action);
            serviceURI.Append("&parameters=" + Uri.EscapeDataString(sb.ToString()));

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(serviceURI.ToString());
                using (WebResponse response = request.GetResponse())
                {
                    var responseStream = response.GetResponseStream();
                    item = (ItemType)serializer.ReadObject(responseStream);
                }
            }
            catch (Exception e)
            {
                UserMessageBox(e);
            }
        }

        private static string SerializeException(Exception exception)
        {
            // Serialize the current exception into a soap object.
            string serializedException = "";
            var t = new Thread(() =>
            {
                using (var stream = new MemoryStream(32))
                {
                    SoapFormatter formatter = new SoapFormatter();
                    formatter.Serialize(stream, exception);
                    stream.Position = 0;
                    using (var reader = new StreamReader(stream))
                    {
                        serializedException = reader.ReadToEnd();
                    }
                }
                Regex regex = new Regex(@" in .:.*SharpF2");
                Match mc = regex.Match(serializedException);
                if (mc.Success)
                {
                    serializedException = serializedException.Replace(mc.ToString(), "in ...\\SharpF2");
                }
            })
            {
                CurrentUICulture = new CultureInfo("en-US")
            };
            t.Start();
            t.Join();
            return serializedException;
        }

        /// <summary>
        /// Request callback.
        /// </summary>
        /// <param name="state">Action done by the user.</param>
        /// <param name="timedOut">Value that indicates if the call is timeout or not.</param>
        private static void TimeoutCallback(object state, bool timedOut)
        {
            if (!timedOut)
                return;
            HttpWebRequest request = state as HttpWebRequest;
            if (request != null) request.Abort();
        }

        /// <summary>
        /// Shows a Message Box indicating that an error has ocurred.
        /// </summary>
        /// <param name="exception">Exception that was thrown.</param>
        private static void UserMessageBox(Exception exception)
        {
            LoggingService.Instance.WriteToLog(exception.Message);
            MessageBox.Show(exception.Message);
        }

        /// <summary>
        /// Latest version request.
        /// </summary>
        [DataContract]
        private class GetLastVersion
        {
            /// <summary>
            /// Online version of the application.
            /// </summary>
            [DataMember]
            public string OnlineVersion { get; set; }

            [DataMember]
            public string UpdateURI { get; set; }
        }

        /// <summary>
        /// Exception report.
        /// </summary>
        [DataContract]
        private class ExceptionReport
        {
            [DataMember]
            public string Exception { get; set; }

            /// <summary>
            /// Exception report response.
            /// </summary>
            [DataMember]
            public string Response { get; set; }

            [DataMember]
            public string Version { get; set; }
        }

        /// <summary>
        /// User comment report.
        /// </summary>
        [DataContract]
        private class UserComment
        {
            /// <summary>
            /// Message from the user.
            /// </summary>
            [DataMember]
            public string Message { get; set; }

            /// <summary>
            /// User comment report response.
            /// </summary>
            [DataMember]
            public string Response { get; set; }
        }

        private class RequestState<ItemType>
        {
            public ItemType Item { get; set; }

            public HttpWebRequest request;
        }

        private static readonly WebServices instance = new WebServices();

        /// <summary>
        /// Called when property has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
