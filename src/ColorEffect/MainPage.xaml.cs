/*
 * Runs the main photo page of a color-brush app. A photo from the camera or the gallery is
 * decoded, shrunk if it is large, and its pixel array is handed to the static Effects class.
 * Finger drags on ImageBoard then send each segment to Effects.ColorPixels, and the returned
 * pixels are shown as the result image. The source and result images, the brush size and the
 * effect flag are shared through static App properties, which the save, email, reset and rotate
 * actions read and overwrite. The application bar stays hidden until a background worker has held
 * the splash popup open for about 1.4 seconds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Media;
using System.Threading;
using System.Windows.Threading;
using Coding4Fun.Phone.Controls;
using Microsoft.Advertising.Mobile.UI;
using System.Net.NetworkInformation;
using Microsoft.Phone;



namespace ColorEffect
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// A single handler, OnPickPhotoCompleted, serves both tasks, so a camera shot and a
        /// gallery pick load through the same path.
        /// </summary>
        CameraCaptureTask cameraCaptureTask;
        PhotoChooserTask photoChooserTask;

        BitmapImage bmp;
        WriteableBitmap wb;

        /// <summary>
        /// sourcePixels is the unedited image that rotate and reset work from; resultPixels is the
        /// latest brushed output that SaveImageToGallery writes out.
        /// </summary>
        int[] sourcePixels;
        int[] resultPixels;

        /// <summary>
        /// Pixel size of the loaded image. Rotate swaps the two values, and every WriteableBitmap
        /// rebuilt from resultPixels uses them, so they must always match the arrays.
        /// </summary>
        int width;
        int height;

        /// <summary>
        /// IsImageSaved is set only by SaveImageToGallery and cleared only by reset.
        /// IsImageCaptured gates the touch handlers so no painting happens before a photo is
        /// loaded.
        /// </summary>
        bool IsImageSaved;
        bool IsImageCaptured;

        /// <summary>
        /// Counts accepted photos; ResetUserScreen uses it to show the hint text only for the first
        /// one.
        /// </summary>
        int imageCounter;
        
        private ApplicationBarIconButton btnCamera;
        private ApplicationBarIconButton btnGallery;
        private ApplicationBarIconButton btnRotate;
        private ApplicationBarIconButton btnSave;
        private ApplicationBarIconButton btnBrush;
        private ApplicationBarIconButton btnHide;
        private ApplicationBarMenuItem btnEmail;
        private ApplicationBarMenuItem btnShare;
        private ApplicationBarMenuItem btnReset;
        private ApplicationBarMenuItem btnHelp;
        private ApplicationBarMenuItem btnAbout;
        private BackgroundWorker backgroundWorker;

        private SplashScreen splashScreen;
        private Popup splashPopup;

        /// <summary>
        /// Size threshold for incoming photos. Only MAX_WIDTH sets the rescaled size; MAX_HEIGHT
        /// only decides whether rescaling happens.
        /// </summary>
        private static int MAX_WIDTH = 432;
        private static int MAX_HEIGHT = 580;

        private List<PhotoEffectsItem> photoEffectList;

        private Point currentPoint;
        private Point oldPoint;
        private Point p1, p2;
        public Color color;



        /// <summary>
        /// Builds the page: opens the splash popup, starts the timing worker, then builds the
        /// application bar in code and wires the task, touch and panel events.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            
            splashScreen = new SplashScreen();

            splashPopup = new Popup
            {
                IsOpen = true,
                Child = splashScreen
            };

            backgroundWorker = new BackgroundWorker();
            RunBackgroundWorker();


            // Only Camera and Gallery start on the bar; Brush and Save are added by
            // ResetUserScreen once a photo is loaded, and Hide swaps places with Brush.
            ApplicationBar = new ApplicationBar();

            ApplicationBar.BackgroundColor = Color.FromArgb(255, 33, 32, 33);
          
            ApplicationBar.ForegroundColor = (Color)Resources["PhoneAccentColor"];

            ApplicationBar.IsVisible = true;
            ApplicationBar.IsMenuEnabled = true;

            btnCamera = new ApplicationBarIconButton(new Uri("/Images/Icons/camera.png", UriKind.Relative));
            btnGallery = new ApplicationBarIconButton(new Uri("/Images/Icons/gallery.png", UriKind.Relative));
            btnRotate = new ApplicationBarIconButton(new Uri("/Images/Icons/rotate.png", UriKind.Relative));
            btnSave = new ApplicationBarIconButton(new Uri("/Images/Icons/save.png", UriKind.Relative));
            btnBrush = new ApplicationBarIconButton(new Uri("/Images/Icons/brush.png", UriKind.Relative));
            btnHide = new ApplicationBarIconButton(new Uri("/Images/Icons/hide.png", UriKind.Relative));

            btnEmail = new ApplicationBarMenuItem();
            btnShare = new ApplicationBarMenuItem();
            btnReset = new ApplicationBarMenuItem();
            btnHelp = new ApplicationBarMenuItem();
            btnAbout = new ApplicationBarMenuItem();
            

            btnCamera.Text = "Camera";
            btnGallery.Text = "Gallery";
            btnRotate.Text = "Rotate";
            btnSave.Text = "Save";
            btnBrush.Text = "Brush";
            btnHide.Text = "Hide";
            btnEmail.Text = "Email";
            btnShare.Text = "Share";
            btnReset.Text = "Reset";
            btnHelp.Text = "Help";
            btnAbout.Text = "About";

            ApplicationBar.Buttons.Add(btnCamera);
            ApplicationBar.Buttons.Add(btnGallery);

            ApplicationBar.MenuItems.Add(btnEmail);
            ApplicationBar.MenuItems.Add(btnShare); 
            ApplicationBar.MenuItems.Add(btnReset);
            ApplicationBar.MenuItems.Add(btnHelp);
            ApplicationBar.MenuItems.Add(btnAbout);


            // Kept hidden behind the splash; the worker's completion handler shows it again.
            ApplicationBar.IsVisible = false;


            btnCamera.Click += OnCameraBtnClick;
            btnGallery.Click += OnGalleryBtnClick;
            btnRotate.Click += OnRotateBtnClick;
            btnSave.Click += OnSaveBtnClick;
            btnEmail.Click += OnEmailBtnClick;
            btnShare.Click += OnShareBtnClick;
            btnReset.Click += OnResetBtnClick;
            btnHelp.Click += OnHelpBtnClick;
            btnAbout.Click += OnAboutBtnClick;
            btnBrush.Click += OnBrushBtnClick;
            btnHide.Click += OnHideBtnClick;

            // Email, Share and Reset have nothing to act on until a photo is loaded, and
            // ResetUserScreen enables them.
            btnEmail.IsEnabled = false;
            btnShare.IsEnabled = false;
            btnReset.IsEnabled = false;



            cameraCaptureTask = new CameraCaptureTask();
            photoChooserTask = new PhotoChooserTask();
            photoChooserTask.ShowCamera = true;
            bmp = new BitmapImage();
            bmp.CreateOptions = BitmapCreateOptions.None;

            photoEffectList = new List<PhotoEffectsItem>();


            cameraCaptureTask.Completed += new EventHandler<PhotoResult>(OnPickPhotoCompleted);
            photoChooserTask.Completed += new EventHandler<PhotoResult>(OnPickPhotoCompleted);

            ImageBoard.MouseMove += OnImageBoardMouseMove;
            ImageBoard.MouseLeftButtonUp += OnImageBoardMouseLeftButtonUp;
            ImageBoard.MouseLeftButtonDown += OnImageBoardMouseLeftButtonDown;

            BrushSizeSlider.ValueChanged += OnColorBrushSliderValueChanged;
            BrushColorSlider.ColorChanged += OnBrushColorSliderColorChanged;

            ToggleColorEffect.Checked += OnToggleColorEffectChecked;
            ToggleColorEffect.Unchecked += OnToggleColorEffectUnchecked;

 
            // The filter is applied once the user lifts a finger from the color slider, not on
            // every color change during the drag.
            BrushColorSlider.ManipulationCompleted += delegate(object s, ManipulationCompletedEventArgs e)
            {
                Effects.SetColorFilter();
            };
        }

        #region Initializations

        /// <summary>
        /// The worker thread only sleeps. The loop runs for timer = 100 to 1400, which is 14 passes
        /// of 100 ms (about 1.4 s). On the seventh pass (timer == 700, about 0.7 s) it asks the UI
        /// thread to show the splash content. UI objects are touched only through
        /// Dispatcher.BeginInvoke, because DoWork runs off the UI thread.
        /// </summary>
        private void RunBackgroundWorker()
        {
            backgroundWorker.DoWork += delegate(object s, DoWorkEventArgs args)
            {
                for (int timer = 100; timer < 1500; timer += 100)
                {
                    Thread.Sleep(100);
                    if (timer == 700)
                    {
                        Dispatcher.BeginInvoke(() => { splashScreen.displaySplash(); });
                    }
                }
            };
            // Closes the splash and shows the bar when the loop ends; this handler must be
            // attached before RunWorkerAsync is called.
            backgroundWorker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs args)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    splashPopup.IsOpen = false;
                    ApplicationBar.IsVisible = true;
                });
            };
            backgroundWorker.RunWorkerAsync();
        }


        #endregion


        #region Events

        #region ImageBoard Events

        /// <summary>
        /// Draws one stroke segment from the previous touch point to the current one.
        /// Effects.ColorPixels returns the full pixel array, which is copied into a new bitmap of
        /// width × height and shown.
        /// </summary>
        private void OnImageBoardMouseMove(object sender, MouseEventArgs e)
        {
            if (IsImageCaptured)
            {
                currentPoint = e.GetPosition(ImageBoard);

                p2 = currentPoint;

                // oldPoint must hold the previous position here; the button-down handler sets it
                // equal to the first touch, so the first segment has zero length.
                resultPixels = Effects.ColorPixels((int)currentPoint.X, (int)currentPoint.Y,(int)oldPoint.X, (int)oldPoint.Y);

                

                WriteableBitmap bmp = new WriteableBitmap(width, height);
                Array.Copy(resultPixels, bmp.Pixels, resultPixels.Length);


                // The same bitmap becomes both the visible image and App.ResultImage.
                image1.Source = App.ResultImage = bmp;


                // Advances the segment start so the next move continues the stroke from this
                // point.
                oldPoint = currentPoint;

            }
            
        }

        private void OnImageBoardMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            if (IsImageCaptured)
            {
                oldPoint = e.GetPosition(ImageBoard);

                p2 = oldPoint;

                // Marks the image as edited once a stroke ends. Camera, gallery, save, email and
                // share all check this flag.
                App.IsEffectApplied = true;
            }
        }

        /// <summary>
        /// Starts a stroke. Setting oldPoint to the touch point keeps the first move segment from
        /// linking back to where the last stroke ended.
        /// </summary>
        private void OnImageBoardMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            if (IsImageCaptured)
            {
                currentPoint = e.GetPosition(ImageBoard);
                oldPoint = currentPoint;

                p1 = currentPoint;
                p2 = p1;
            }
        }
        #endregion

        #region ColorEffectPanel

        #region Brush Size Slider

        /// <summary>
        /// Resizes the brush preview circle and shifts it by half the size change so its centre
        /// stays put. For example, going from 20 to 30 gives an offset of 5, so Left and Top each
        /// drop by 5. The value stored in App.ColorBrushSize is the radius, so a slider value of 30
        /// gives 15.
        /// </summary>
        void OnColorBrushSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) 
        {
            double NewWidth = e.NewValue;
            double OldWidth = e.OldValue;



            ellipseColorBrush.Width = NewWidth;
            ellipseColorBrush.Height = NewWidth;

            double Left = Canvas.GetLeft(ellipseColorBrush);
            double Top = Canvas.GetTop(ellipseColorBrush);

            if (NewWidth > OldWidth) 
            {
                double offset = (NewWidth - OldWidth) / 2.0d;
                
                Canvas.SetLeft(ellipseColorBrush, Left - offset);
                Canvas.SetTop(ellipseColorBrush, Top - offset);
            }
            else 
            {
                double offset = (OldWidth - NewWidth) / 2.0d;

                Canvas.SetLeft(ellipseColorBrush, Left + offset);
                Canvas.SetTop(ellipseColorBrush, Top + offset);
            }

            App.ColorBrushSize =  NewWidth / 2.0d;
        }
        #endregion


        #region Brush Color Slider
        /// <summary>
        /// Passes only the red, green and blue channels on; the alpha of the picked color is
        /// dropped.
        /// </summary>
        void OnBrushColorSliderColorChanged(object sender, Color color) 
        {
            Effects.setRGB(color.R, color.G, color.B);
        }
        #endregion


        #region ToggleButton

        #region Toggle Effect
        /// <summary>
        /// Checked selects the "DEFAULT" mode and locks the color slider. Unchecked selects "COLOR"
        /// and unlocks it. The button text names the mode that is now active.
        /// </summary>
        void OnToggleColorEffectChecked(object sender, RoutedEventArgs e) 
        {
            ToggleColorEffect.Content = "Default";
            Effects.MODE = "DEFAULT";
            BrushColorSlider.IsEnabled = false;
        }

        void OnToggleColorEffectUnchecked(object sender, RoutedEventArgs e) 
        {
            ToggleColorEffect.Content = "Custom";
            Effects.MODE = "COLOR";
            BrushColorSlider.IsEnabled = true;


        } 
        #endregion

        #endregion

        #endregion



        #region Other Functions

        /// <summary>
        /// Scales the image to a fixed width of MAX_WIDTH and keeps the aspect ratio by rendering
        /// it through an Image element. For example, 800×600 becomes 432×324. A 400×800 photo,
        /// which is caught by the height test, comes out 432×864.
        /// </summary>
        private WriteableBitmap RescaleBitmapImage(WriteableBitmap sourceImage)
        {
            Image image = new Image();

            double w = sourceImage.PixelWidth;
            double h = sourceImage.PixelHeight;

            image.Source = sourceImage;

            image.Width = MAX_WIDTH;
            image.Height = MAX_WIDTH * (h / w);

            // The WriteableBitmap(UIElement, Transform) constructor renders the element at its
            // Width and Height, so the new bitmap has the scaled pixel size.
            return new WriteableBitmap(image, null);
        }

        #endregion
        #endregion

        #region ApplicationBarButtons Events

        //---------------------------Application Bar Buttons-------------------------

        #region OnCameraBtnClick()
        // Take picture from camera.
        private void OnCameraBtnClick(object sender, EventArgs args)
        {
            // Unsaved edits prompt the user first. OK goes on to the camera and drops the edits;
            // Cancel keeps the current photo.
            if (App.IsEffectApplied && !IsImageSaved)
            {
                MessageBoxResult result = MessageBox.Show("Please save your photo before you take another one.",
                            "Alert", MessageBoxButton.OKCancel);

                if (result == MessageBoxResult.Cancel)
                    return;
            }
            try
            {
                // Any exception from showing the task produces the same wait message instead of
                // crashing the page.
                cameraCaptureTask.Show();
            }
            catch (System.Exception)
            {
                MessageBox.Show("Please wait for a while.");
            }
        }
        #endregion



        #region OnGalleryBtnClick()
        // Choose picture from gallery.
        private void OnGalleryBtnClick(object sender, EventArgs args)
        {
            // Same unsaved-edit check as the camera button, so the two entry points behave alike.
            if (App.IsEffectApplied && !IsImageSaved)
            {
                MessageBoxResult result = MessageBox.Show("Please save your photo before you take anothrer one.",
                            "Alert", MessageBoxButton.OKCancel);

                if (result == MessageBoxResult.Cancel)
                    return;
            }

            try
            {
                photoChooserTask.Show();

            }
            catch (System.Exception)
            {
                MessageBox.Show("Please wait for a while.");
            }
        }
        #endregion



        #region OnRotateBtnClick()

        /// <summary>
        /// Rotates the source image 90° clockwise, and the rotation becomes the new default for
        /// reset. After the swap, width is the old height and height is the old width. Row i of the
        /// new image is old column i, read from the bottom row up. The index (j-1)·oldWidth + i
        /// picks old row j-1, column i. Example: old 3 wide and 2 tall, i = 0 gives old (row 1, col
        /// 0), then old (row 0, col 0).
        /// </summary>
        private void OnRotateBtnClick(object sender, EventArgs e)
        {
            int[] newPixels = new int[width * height];

            int temp = width;
            width = height;
            height = temp;

            int index = 0;

            WriteableBitmap wbRotated = new WriteableBitmap(width, height);

            for (int i = 0; i < height; i++)
            {
                for (int j = width; j > 0; j--)
                {
                    newPixels[index] = sourcePixels[j * height - (height - i)];

                    index++;
                }
            }

            // sourcePixels changes, but Effects is not re-initialised here, and resultPixels still
            // holds the pre-rotation array.
            Array.Copy(newPixels, wbRotated.Pixels, newPixels.Length);
            image1.Source = wbRotated;

            App.SourceImage = App.DefaultImage = wbRotated;
            sourcePixels = newPixels;

        }
        #endregion



        #region OnEmailBtnClick()

        /// <summary>
        /// Email first saves the image to the media library, because the compose task below sets
        /// only subject, body and an empty recipient. The compose screen opens only after the toast
        /// is dismissed.
        /// </summary>
        private void OnEmailBtnClick(object sender, EventArgs args)
        {

            if (App.IsEffectApplied)
            {
                SaveImageToGallery();

                ToastPrompt emailToast = new ToastPrompt();
                emailToast.Background = new SolidColorBrush(Colors.Black);
                emailToast.Foreground = new SolidColorBrush((Color)Resources["PhoneAccentColor"]);
                emailToast.Title = "";
                emailToast.Message = "Image has been saved to \"saved \npictures\" album. Now you can attach it in \nemail and send it to your friends.";
                emailToast.FontSize = 24;

                emailToast.Completed += (s, e) =>
                {
                    EmailComposeTask emailComposeTask = new EmailComposeTask();

                    emailComposeTask.Subject = "My latest picture.";
                    emailComposeTask.Body = "Hey there, check out my latest picture.";
                    emailComposeTask.To = "";

                    emailComposeTask.Show();
                };

                emailToast.Show();

            }
        }
        #endregion



        #region OnSaveBtnClick()

        /// <summary>
        /// Saving needs at least one finished stroke; before that the button does nothing.
        /// </summary>
        private void OnSaveBtnClick(object sender, EventArgs args)
        {

            if (App.IsEffectApplied)
            {
                SaveImageToGallery();
                ToastPrompt saveToast = new ToastPrompt
                {
                    Background = new SolidColorBrush(Colors.Black),
                    Foreground = new SolidColorBrush((Color)Resources["PhoneAccentColor"]),
                    Title = "",
                    Message = "Image has been saved to \"saved \npictures\" album.",
                    FontSize = 26
                    
                };

            
                saveToast.Show();
            }
        }

        #endregion

        #region OnShareBtnClick()
        /// <summary>
        /// Goes to the sharing page only when an edit exists.
        /// </summary>
        private void OnShareBtnClick(object sender, EventArgs args)
        {
            if (App.IsEffectApplied)
            {
                this.NavigationService.Navigate(new Uri("/ShareOnFacebook.xaml", UriKind.Relative));
            }
        }

        #endregion


        #region OnBrushBtnClicked, OnHideBtnClick

        #region On Brush Btn Clicked
        /// <summary>
        /// Opens the color panel with its pop-up animation and hides the ad. Hide takes Brush's
        /// slot on the bar so the button order stays the same.
        /// </summary>
        void OnBrushBtnClick(object sender, EventArgs e) 
        {

            adControl.Visibility = System.Windows.Visibility.Collapsed;

            ColorEffectPanel.Visibility = System.Windows.Visibility.Visible;
            PopUpColorEffectPanel.Begin();

            int index = ApplicationBar.Buttons.IndexOf(btnBrush);
            ApplicationBar.Buttons.RemoveAt(index);
            ApplicationBar.Buttons.Insert(index, btnHide);
        }
        #endregion

        #region On Hide Btn Clicked
        void OnHideBtnClick(object sender, EventArgs args) 
        {

            PopDownColorEffectPanel.Begin();


         // Hides the panel and shows the ad only once the pop-down animation has finished; the
         // subscription is added on every Hide press.
         PopDownColorEffectPanel.Completed += delegate(object s, EventArgs e)
            {
                ColorEffectPanel.Visibility = System.Windows.Visibility.Collapsed;
                adControl.Visibility = System.Windows.Visibility.Visible;
            };

            // Puts Brush back in the slot Hide held.
            int index = ApplicationBar.Buttons.IndexOf(btnHide);
            ApplicationBar.Buttons.RemoveAt(index);
            ApplicationBar.Buttons.Insert(index, btnBrush);
        }
        #endregion

        #endregion


        #region OnHelpBtnClick()
        private void OnHelpBtnClick(object sender, EventArgs args)
        {
            this.NavigationService.Navigate(new Uri("/Help.xaml", UriKind.Relative));
        }
        #endregion



        #region OnAboutBtnClick()
        private void OnAboutBtnClick(object sender, EventArgs args)
        {
            Coding4Fun.Phone.Controls.AboutPrompt aboutPrompt = new Coding4Fun.Phone.Controls.AboutPrompt();
            aboutPrompt.Show("Sample Studio Ltd.", "", "info@samplestudio.example", "http://www.samplestudio.example/");
        }
        #endregion



        #region OnResetBtnClick()
        // Reset the image to original.
        private void OnResetBtnClick(object sender, EventArgs e)
        {
            // Returns to the default image, which is the last loaded or last rotated version. It
            // clears the edit and saved flags, restores the brush radius to 15 and re-initialises
            // Effects with the restored pixels.
            App.IsEffectApplied = false;
            IsImageSaved = false;

            image1.Source = (App.SourceImage = App.DefaultImage);

            sourcePixels = App.SourceImage.Pixels;

            App.ColorBrushSize = 15;

            
            image1.Source = App.ResultImage = App.SourceImage;
            resultPixels = App.SourceImage.Pixels;
            Effects.InitColorEffect(sourcePixels, width, height);
        }
        #endregion


        #endregion

        #region Buy Now Btn Click
        private void OnBuyNowBtnClick(object sender, EventArgs e) 
        {
            MarketplaceDetailTask marketPlaceTask = new MarketplaceDetailTask();
            marketPlaceTask.Show();
            
        }
        #endregion

        #region Save Image Funtion
        /// <summary>
        /// Encodes resultPixels as a quality-100 JPEG into a fixed isolated-storage file, then
        /// copies it into the phone's media library under a timestamped name. IsImageSaved is set
        /// first, even if the library save fails.
        /// </summary>
        private void SaveImageToGallery()
        {
            IsImageSaved = true;

            string FileName = "AfterEffectPhoto";

            // storing finished edited image in isolated storage.
            IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();

            // Deleting first means CreateFile always starts from an empty file, rather than
            // leaving tail bytes from a larger earlier save.
            if (myIsolatedStorage.FileExists(FileName))
                myIsolatedStorage.DeleteFile(FileName);

            IsolatedStorageFileStream fileStream = myIsolatedStorage.CreateFile(FileName);

            WriteableBitmap theResultImage = new WriteableBitmap(width, height);
            Array.Copy(resultPixels, theResultImage.Pixels, resultPixels.Length);

            Extensions.SaveJpeg(theResultImage, fileStream, theResultImage.PixelWidth, theResultImage.PixelHeight, 0, 100);

            fileStream.Close();

            // The stream is reopened for reading because SavePicture reads the picture from the
            // stream, and the write stream is positioned at its end.
            fileStream = myIsolatedStorage.OpenFile(FileName, FileMode.Open, FileAccess.Read);

            MediaLibrary library = new MediaLibrary();

            string name = string.Format("ColorEffect_{0:yyyy-MM-dd_hh-mm-ss-tt}.jpg", DateTime.Now);

            try
            {
                library.SavePicture(name, fileStream);
            }
            catch (InvalidOperationException)
            {
                MessageBox.Show("Please remove your phone from Computer.");
            }
            finally
            {
                fileStream.Close();

            }
        }
        #endregion



        #region OnPickPhotoCompleted Event Handler
        // Every photo task use same event handler.
        private void OnPickPhotoCompleted(object sender, PhotoResult e)
        {
            // Cancelled or failed picks change nothing. On OK, the bar and hint are reset first,
            // then the JPEG is decoded and rescaled when either side reaches the limit.
            if (e.TaskResult == TaskResult.OK)
            {
                imageCounter += 1;
                this.ResetUserScreen();

                wb = PictureDecoder.DecodeJpeg(e.ChosenPhoto);
                int imageWidth = wb.PixelWidth;
                int imageHeight = wb.PixelHeight;

                if (imageWidth >= MAX_WIDTH || imageHeight >= MAX_HEIGHT)
                {
                    wb = RescaleBitmapImage(wb);
                }

                // Old images are cleared before the new one is assigned, and the new bitmap then
                // becomes both the source and the default that reset returns to.
                if (App.SourceImage != null)
                    App.SourceImage = null;

                if (App.DefaultImage != null)
                    App.DefaultImage = null;

                App.DefaultImage = App.SourceImage = wb;
                App.IsEffectApplied = false;
                App.IsImageResized = true;
                // Source and result start as the same pixels, and width and height come from the
                // bitmap after any rescale, so they match the array.
                resultPixels = sourcePixels = wb.Pixels;
                width = wb.PixelWidth;
                height = wb.PixelHeight;
                image1.Source = wb;
                IsImageCaptured = true;

                App.ColorBrushSize = 15;

                // Effects must get the new pixels and size before the next touch, because
                // ColorPixels works from what was passed here.
                Effects.InitColorEffect(sourcePixels, width, height);


                if (adControl.Visibility == System.Windows.Visibility.Collapsed)
                {
                    adControl.Visibility = System.Windows.Visibility.Visible;
                }
                image1.Visibility = System.Windows.Visibility.Visible;
            }
        }
        #endregion



        #region ResetUserScreen
        /// <summary>
        /// Prepares the page for a fresh photo. The hint shows only while imageCounter is at most
        /// 1. The color panel closes, Hide is swapped back to Brush, Brush and Save are added if
        /// missing, and the menu items are enabled. The Contains checks keep repeat loads from
        /// adding duplicate buttons.
        /// </summary>
        void ResetUserScreen()
        {
            if (this.imageCounter <= 1){
                textBlockEffectHint.Text = "Tap on the brush button and select a color and move your finger over the image.";
				textBlockEffectHint.Visibility = System.Windows.Visibility.Visible;
            }
                
            else{
                textBlockEffectHint.Text = "";
				textBlockEffectHint.Visibility = System.Windows.Visibility.Collapsed;
			}
                

            ColorEffectPanel.Visibility = System.Windows.Visibility.Collapsed;

            if (ApplicationBar.Buttons.Contains(btnHide))
            {
                int index = ApplicationBar.Buttons.IndexOf(btnHide);
                ApplicationBar.Buttons.RemoveAt(index);
                ApplicationBar.Buttons.Insert(index, btnBrush);
            }

            if (!ApplicationBar.Buttons.Contains(btnBrush))
            {
                ApplicationBar.Buttons.Add(btnBrush);
            }

            if (!ApplicationBar.Buttons.Contains(btnSave))
            {
                ApplicationBar.Buttons.Add(btnSave);
            }

            btnShare.IsEnabled = true;
            btnEmail.IsEnabled = true;
            btnReset.IsEnabled = true;
        }
        #endregion



        /// <summary>
        /// Holds one thumbnail bitmap, set through the constructor.
        /// </summary>
        public class PhotoEffectsItem
        {
            public WriteableBitmap Thumbnail { get; set; }

            public PhotoEffectsItem(WriteableBitmap thumbnail)
            {
                Thumbnail = thumbnail;
            }
        }

    }
}
