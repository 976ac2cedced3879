/*
 * Logs the user into Facebook in an embedded browser, takes the access token from the redirect
 * URL, and posts App.ResultImage with a caption to the Graph API photo endpoint. Loaded opens the
 * authorize URL. Each completed browser load is checked for the redirect carrying the token, and
 * on a match the preview panel and app bar are shown. The Upload button checks the caption, and
 * PostPhotoOnFacebook builds a multipart body and starts an async request;
 * GetRequestStreamCallback writes the body and GetResponseCallback reads the reply. Both callbacks
 * run off the UI thread, so they push their UI changes through the dispatcher, and the token and
 * boundary are instance state shared across these steps.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using System.IO;
using System.Net;
using System.Windows.Media.Imaging;
using System.Text;
using System.Windows.Controls;
using Coding4Fun.Phone.Controls;
using System.Windows.Media;

namespace ColorEffect
{
    public partial class ShareOnFacebook : PhoneApplicationPage
    {
        /// <summary>
        /// Login ends by redirecting here with the token in the URL fragment; the load handler
        /// matches on this prefix.
        /// </summary>
        private static String redirect_uri = "https://www.facebook.com/connect/login_success.html";
        /// <summary>
        /// type=user_agent makes the token come back in the fragment after "#access_token=", which
        /// is the form the load handler parses.
        /// </summary>
        private static String uri = "https://graph.facebook.com/oauth/authorize?client_id=YOUR_FACEBOOK_APP_ID&redirect_uri=" + redirect_uri + "&type=user_agent&display=wap&scope=publish_stream,offline_access";
      
        private string AccessToken { get; set; }

        /// <summary>
        /// Filled by BuildPostData with a UTF-8 decoding of the whole request body, JPEG bytes
        /// included.
        /// </summary>
        public string LastPostedData { get; set; }
        /// <summary>
        /// Stays empty until BoundaryString first creates it; the Content-Type header and the body
        /// both read the cached value, so they must agree.
        /// </summary>
        private String Boundary = String.Empty;

        private string PhotoCaption { get; set; }
        private ApplicationBarIconButton btnUpload;

        private const string Prefix = "--";
        private const string NewLine = "\r\n";

        public ShareOnFacebook()
        {
            InitializeComponent();

            LastPostedData = null;

            ApplicationBar = new ApplicationBar();
            ApplicationBar.BackgroundColor = Color.FromArgb(255, 33, 32, 33); // speccify dark gray bg
            ApplicationBar.ForegroundColor = (Color)Resources["PhoneAccentColor"];
            // Stays hidden until a token has been obtained, which keeps Upload out of reach before
            // login.
            ApplicationBar.IsVisible = false;
            ApplicationBar.IsMenuEnabled = true;

            btnUpload = new ApplicationBarIconButton(new Uri("/Images/Icons/upload.png", UriKind.Relative));
            btnUpload.Text = "Upload";
            btnUpload.Click += new EventHandler(OnUploadBtnClick);
            ApplicationBar.Buttons.Add(btnUpload);

            // Browser navigation waits for Loaded so the page's controls exist when the login page
            // starts loading.
            Loaded += new RoutedEventHandler(OnShareOnFacebookPageLoaded);
            FacebookBrowser.LoadCompleted += new LoadCompletedEventHandler(OnFacebookBrowserLoadCompleted);
        }

        public string BoundaryString
        {
            get
            {
                // Creates the boundary lazily, the first time it is read.
                if (Boundary == String.Empty)
                    ResetBoundaryString();

                return Boundary;
            }
        }

        public void ResetBoundaryString()
        {
            // Appends the current tick count in hex, e.g. 255 ticks would add "ff", so separate
            // posts get different boundaries.
            Boundary = "----------------------------" +
                       DateTime.Now.Ticks.ToString("x");
        }

        private void OnUploadBtnClick(object sender, EventArgs e)
        {
            //Get caption and post photo.
            if (!textPhotoName.Text.Equals("") && textPhotoName.Text.Length <= 256)
            {
                // Dims the panel and disables Upload so the same photo is not sent twice while the
                // request runs; the failure paths turn it back on.
                SharePhotoPanel.Opacity = 0.2;

                // BuildPostData reads PhotoCaption, so it must be set before PostPhotoOnFacebook.
                PhotoCaption = textPhotoName.Text;
                TextProgressBarLabel.Text = "Uploading photo to Facebook...";
                ProgressBarPanel.Visibility = Visibility.Visible;

                btnUpload.IsEnabled = false;

                PostPhotoOnFacebook();
            }
            else if (textPhotoName.Text.Length > 256)
            {
                ToastPrompt toast = new ToastPrompt() 
                { 
                    Background = new SolidColorBrush(Colors.Black),
                    Foreground = new SolidColorBrush((Color)Resources["PhoneAccentColor"]),
                    Title = "", 
                    Message = "Sorry, caption name is too large.", 
                    FontSize = 26 
                };

                toast.Show();
            }
            else
            {
                ToastPrompt toast = new ToastPrompt()
                {
                    Background = new SolidColorBrush(Colors.Black),
                    Foreground = new SolidColorBrush((Color)Resources["PhoneAccentColor"]),
                    Title = "",
                    Message = "Please enter caption name for image.",
                    FontSize = 26
                };

                toast.Show();
            }
        }

        private void OnShareOnFacebookPageLoaded(object sender, RoutedEventArgs e)
        {
            // Load the Facebook log in and permissions page.
            FacebookBrowser.Navigate(new Uri(uri, UriKind.Absolute));
        }

        private void OnFacebookBrowserLoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            String fullUrl = e.Uri.OriginalString;

            String tokenPrefix = redirect_uri + "#access_token=";

            if (fullUrl.StartsWith(tokenPrefix, StringComparison.Ordinal))
            {
                //Get unique access_token value for current user
                fullUrl = e.Uri.OriginalString.Substring(tokenPrefix.Length, fullUrl.Length - tokenPrefix.Length);
                // E.g. "...login_success.html#access_token=ABC&expires_in=0" yields "ABC"; if
                // "&expires_in=" is absent, IndexOf returns -1 and Substring throws.
                AccessToken = fullUrl.Substring(0, fullUrl.IndexOf("&expires_in="));
                // The preview shows the same bitmap that BuildPostData later encodes.
                image1.Source = App.ResultImage;
                FacebookBrowser.Visibility = Visibility.Collapsed;

                ApplicationBar.IsVisible = true;
                SharePhotoPanel.Visibility = Visibility.Visible;
            }
            else
            {
                // Any other page, such as the login form, keeps the browser on screen.
                ProgressBarPanel.Visibility = Visibility.Collapsed;
                FacebookBrowser.Visibility = Visibility.Visible;
            }
        }

        private void PostPhotoOnFacebook()
        {
            try
            {
                // The token travels in the query string of the request URL.
                HttpWebRequest loHttpWebRequest = (HttpWebRequest)WebRequest.Create(string.Format("https://graph.facebook.com/me/photos?access_token={0}", this.AccessToken));

                //Setup the Content-Type to use multipart/form-data
                loHttpWebRequest.ContentType = "multipart/form-data; boundary=" + BoundaryString;
                loHttpWebRequest.Method = "POST";
                // The body is built here, before the async call, so the callback only has to write
                // bytes.
                byte[] postData = BuildPostData();

                // The request is passed as AsyncState so the callback can recover it; the lambda
                // captures postData.
                loHttpWebRequest.BeginGetRequestStream((result) =>
                {
                    this.GetRequestStreamCallback(result, postData);
                }, loHttpWebRequest);
            }
            catch (Exception ex)
            {
                // Only errors raised before the async call get here, on the caller's thread; later
                // failures are handled in the callbacks.
                ToastPrompt toast = new ToastPrompt()
                {
                    Background = new SolidColorBrush(Colors.Black),
                    Foreground = new SolidColorBrush((Color)Resources["PhoneAccentColor"]),
                    Title = "",
                    Message = ex.Message,
                    FontSize = 26
                };
                toast.Show();
            }
        }

        /// <summary>
        /// Sends a form-encoded feed message through the same callbacks, so its success shows the
        /// photo-upload toast too.
        /// </summary>
        private void PostStatusOnFacebook()
        {
            String requestUrl = string.Format("https://graph.facebook.com/me/feed?access_token={0}", AccessToken);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            string postData = "message=Posting messages via my Nokia Windows Phone app.";
            byte[] byteArray = Encoding.UTF8.GetBytes(postData);

            request.BeginGetRequestStream((ar) =>
            {
                this.GetRequestStreamCallback(ar, byteArray);
            }, request);
        }

        /// <summary>
        /// Runs on a background thread after the request stream is ready.
        /// </summary>
        private void GetRequestStreamCallback(IAsyncResult asynchronousResult, byte[] postData)
        {
            try
            {
                //Get original request
                HttpWebRequest loHttpWebRequest = (HttpWebRequest)asynchronousResult.AsyncState;
                Stream stream;

                //Get async stream
                stream = loHttpWebRequest.EndGetRequestStream(asynchronousResult);

                //Write post data to stream
                stream.Write(postData, 0, postData.Length);
                // The stream is closed to finish the body before the response is requested.
                stream.Close();

                //Now we can get to data
                loHttpWebRequest.BeginGetResponse(new
                AsyncCallback(GetResponseCallback), loHttpWebRequest);
            }
            catch (Exception)
            {
                // The failure UI is marshalled to the UI thread because this callback runs on a
                // background thread.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    PhotoCaption = textPhotoName.Text;
                    TextProgressBarLabel.Text = "Checking credentials...";
                    ProgressBarPanel.Visibility = Visibility.Collapsed;

                    SharePhotoPanel.Opacity = 1;
                    SharePhotoPanel.Visibility = Visibility.Visible;

                    ToastPrompt toast = new ToastPrompt()
                    {
                        Background = new SolidColorBrush(Colors.Black),
                        Foreground = new SolidColorBrush((Color)Resources["PhoneAccentColor"]),
                        Title = "",
                        Message = "Failed to upload, please try again later.",
                        FontSize = 26
                    };

                    // Upload is turned back on only after this toast closes.
                    toast.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>((object s, PopUpEventArgs<string, PopUpResult> e) => 
                        {
                            btnUpload.IsEnabled = true;
                        });

                    toast.Show();
                });
            }
        }

        private void GetResponseCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                // State of request is asynchronous.
                HttpWebRequest loWebRequest = (HttpWebRequest)asynchronousResult.AsyncState;
                // EndGetResponse throws WebException for an error status, which sends control to
                // the catch below.
                HttpWebResponse loWebResponse = (HttpWebResponse)loWebRequest.EndGetResponse(asynchronousResult);
                Stream responseStream = loWebResponse.GetResponseStream();
                StreamReader streamReader = new StreamReader(responseStream);
                String responseString = streamReader.ReadToEnd();

                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    PhotoCaption = textPhotoName.Text;
                    TextProgressBarLabel.Text = "Checking credentials...";
                    ProgressBarPanel.Visibility = Visibility.Collapsed;

                    SharePhotoPanel.Opacity = 1;
                    SharePhotoPanel.Visibility = Visibility.Visible;

                    ToastPrompt toast = new ToastPrompt()
                    {
                        Background = new SolidColorBrush(Colors.Black),
                        Foreground = new SolidColorBrush((Color)Resources["PhoneAccentColor"]),
                        Title = "",
                        Message = "Photo has been uploaded successfully.",
                        FontSize = 26
                    };

                    toast.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>((object s, PopUpEventArgs<string, PopUpResult> e) =>
                        {
                            // After the success toast, the page returns to the previous page when
                            // the journal allows it.
                            if (NavigationService.CanGoBack)
                            {
                                NavigationService.GoBack();
                            }
                        });

                    toast.Show();
                });

                // Close streams
                responseStream.Close();
                streamReader.Close();
                loWebResponse.Close();
            }
            catch(Exception ex)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ProgressBarPanel.Visibility = Visibility.Collapsed;
                    SharePhotoPanel.Opacity = 1;
                    // Unlike the request-stream failure path, Upload is turned back on right away.
                    btnUpload.IsEnabled = true;

                    ToastPrompt toast = new ToastPrompt()
                    {
                        Background = new SolidColorBrush(Colors.Black),
                        Foreground = new SolidColorBrush((Color)Resources["PhoneAccentColor"]),
                        Title = "",
                        Message = ex.Message,
                        FontSize = 26
                    };
                    toast.Show();
                });
            }
        }

        private byte[] ImageToByteArray(WriteableBitmap wb_Image)
        {
            byte[] data;

            // Save the image as JPEG and get it as a byte[]
            using (MemoryStream ms = new MemoryStream())
            {
                // Encodes the full-size bitmap as JPEG at quality 100 with orientation 0.
                wb_Image.SaveJpeg(ms, wb_Image.PixelWidth, wb_Image.PixelHeight, 0, 100);
                ms.Seek(0, SeekOrigin.Begin);

                data = new byte[ms.Length];
                ms.Read(data, 0, data.Length);
                ms.Close();
            }

            return data;
        }

        private string ByteArrayToString(byte[] bytes)
        {
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            string result = enc.GetString(bytes, 0, bytes.Length);

            return result;
        }

        /// <summary>
        /// Body layout: boundary, message part holding the caption, boundary, file part headers,
        /// blank line, raw JPEG bytes, closing boundary.
        /// </summary>
        private byte[] BuildPostData()
        {
            // Determine the MIME type
            StringBuilder requestBuilder = new StringBuilder();

            // Write the caption for the image
            requestBuilder.Append(Prefix).Append(BoundaryString).Append(NewLine);
            requestBuilder.Append("Content-Disposition: form-data; name=\"message\"");
            requestBuilder.Append(NewLine);
            requestBuilder.Append(NewLine);
            requestBuilder.Append(PhotoCaption);
            requestBuilder.Append(NewLine);

            string filename = "EffectSuite.jpg";
            string mimeType = "image/jpeg";

            requestBuilder.Append(Prefix).Append(BoundaryString).Append(NewLine);
            requestBuilder.Append("Content-Disposition: form-data; filename=\"")
                .Append(filename).Append("\"").Append(NewLine);
            requestBuilder.Append("Content-Type: ").Append(mimeType).Append(NewLine).Append(NewLine);

            // Encode the bytes
            byte[] headerBytes = Encoding.UTF8.GetBytes(requestBuilder.ToString());

            byte[] imageData = ImageToByteArray(App.ResultImage);

            // The leading CRLF ends the JPEG part, and the trailing "--" marks the final boundary.
            byte[] boundaryBytes = Encoding.UTF8.GetBytes(NewLine + Prefix + BoundaryString + Prefix + NewLine);

            // allocate a buffer
            byte[] requestBytes = new byte[headerBytes.Length + imageData.Length + boundaryBytes.Length];

            // Copy all of the bits
            Buffer.BlockCopy(headerBytes, 0, requestBytes, 0, headerBytes.Length);
            Buffer.BlockCopy(imageData, 0, requestBytes, headerBytes.Length, imageData.Length);
            Buffer.BlockCopy(boundaryBytes, 0, requestBytes, headerBytes.Length + imageData.Length, boundaryBytes.Length);

            // return the byte[]
            LastPostedData = ByteArrayToString(requestBytes);
            return requestBytes;
        }

        protected void OnNavigatedFrom(object sender, NavigationEventArgs e)
        {
            // Calls the base handler first, then goes back whenever the journal allows it.
            base.OnNavigatedFrom(e);

            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
    }
}
