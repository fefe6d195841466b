/*
 * Backs a WPF settings page for display options. It edits two colour text boxes through a Windows
 * Forms colour dialog, two single-image choices held on AppConfig, and an hour/minute time saved
 * to the working device config as "H:M:00". It also manages an ordered list of slideshow media
 * entries that can be added, removed and reordered by dragging. The list is filled once from
 * AppConfig.slideshowMediaList when the control is constructed. The mouse-down, mouse-move,
 * drag-over and mouse-up handlers share the drag state in _startPoint and _dragStartItemIndex.
 */
using static DataObjects;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace StoreScanConfigurator.Settings
{
    /// <summary>
    /// Interaction logic for Graphics.xaml
    /// </summary>
    public partial class Graphics : UserControl
    {
        IList<SlideEntry> _items = new ObservableCollection<SlideEntry>();
        /// <summary>
        /// Mouse position at the last left-button press, relative to the window, because
        /// GetPosition(null) is used. The move handler compares against it to decide when a drag
        /// starts.
        /// </summary>
        Point _startPoint;
        /// <summary>
        /// Current list index of the item being dragged. It is updated after each reorder so later
        /// drag-over events move the item from where it now sits, and -1 means no press is
        /// recorded.
        /// </summary>
        int _dragStartItemIndex = -1;
        BitmapImage _dragImage;
        string _mouseDownEle;

        public Graphics()
        {
            // InitializeComponent must run first, because SetupSlideshowStack uses listBox_Slides,
            // which it creates.
            InitializeComponent();
            SetupSlideshowStack();
        }

        /// <summary>
        /// Looks up the target text box by name and uses its text as the dialog's starting colour.
        /// On OK it writes the picked colour back as six hex digits with no "#".
        /// </summary>
        private void SelectColor(string textBoxName)
        {
            TextBox tbx = this.FindName(textBoxName) as TextBox;

            System.Windows.Forms.ColorDialog dialogColor = new System.Windows.Forms.ColorDialog();
            // The text box holds the colour without "#", because Color_TextChanged strips it. The
            // "#" is added back here so FromHtml can parse the value. An empty or unreadable value
            // leaves the dialog at its own default colour.
            try
            {
                dialogColor.Color = System.Drawing.ColorTranslator.FromHtml("#" + tbx.Text);
            }
            catch
            {
            }
            dialogColor.FullOpen = true;
            if (dialogColor.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // HexConverter writes only R, G and B, so any alpha the dialog returns is dropped
                // from the stored text.
                string txt = HexConverter(System.Drawing.Color.FromArgb(dialogColor.Color.A, dialogColor.Color.R, dialogColor.Color.G, dialogColor.Color.B), false);
                tbx.Text = txt;
            }
        }

        /// <summary>
        /// Formats each channel as two upper-case hex digits. For example, R=255, G=128, B=0 gives
        /// "FF8000", or "#FF8000" when includeHashTag is true.
        /// </summary>
        private static String HexConverter(System.Drawing.Color c, bool includeHashTag)
        {
            if (includeHashTag)
            {
                return new StringBuilder().Append("#")
                .Append(c.R.ToString("X2"))
                .Append(c.G.ToString("X2"))
                .Append(c.B.ToString("X2")).ToString();
            }
            else
            {
                return new StringBuilder()
                    .Append(c.R.ToString("X2"))
                    .Append(c.G.ToString("X2"))
                    .Append(c.B.ToString("X2")).ToString();
            }
        }

        /// <summary>
        /// Passes the sender's own Name to the lookup. This only finds a text box when the element
        /// raising the event is, or shares its name with, the text box to fill.
        /// </summary>
        private void SelectColor(object sender, EventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            SelectColor(fe.Name);
        }

        /// <summary>
        /// Strips one leading "#" so the colour is stored as bare hex, for example "#FF8000"
        /// becomes "FF8000". Setting Text here raises this handler again, but the second pass finds
        /// no "#" and stops.
        /// </summary>
        private void Color_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tbx = sender as TextBox;
            
            if (!string.IsNullOrEmpty(tbx.Text) && tbx.Text.StartsWith("#"))
            {
                tbx.Text = tbx.Text.Substring(1);
            }
        }

        /// <summary>
        /// Builds one SlideEntry per configured media item, in list order. It then installs the
        /// drag-and-drop handlers. ItemContainerStyle applies the per-item handlers to every
        /// ListBoxItem container, including containers for slides added later.
        /// </summary>
        private void SetupSlideshowStack()
        {
            listBox_Slides.Items.Clear();
            listBox_Slides.Items.IsLiveSorting = true;

            int mediaCount = AppConfig.slideshowMediaList.Count;
            if (mediaCount > 0)
            {
                String rowId = null;

                SlideEntry se = null;
                for (int index = 0; index < mediaCount; index++)
                {
                    // The row id is "row" followed by a new GUID's digits. It is used both as
                    // the entry's Name and as the remove button's Tag, which is how RemoveSlide
                    // finds the entry.
                    rowId = new StringBuilder().Append("row").Append(Guid.NewGuid().ToString("N")).ToString();

                    var result = AppConfig.slideshowMediaList[index];
                    se = new SlideEntry(result);
                    se.Name = rowId;
                    // The image tag holds the path and the media type joined by a comma, for
                    // example "slide.png,Image".
                    se.img_View.Tag = new StringBuilder().Append(result.mediaPath).Append(",").Append(result.mediaType.ToString()).ToString();
                    se.btn_RemoveSlide.Tag = rowId;

                    listBox_Slides.Items.Add(se);
                }
            }

            // The mouse-move handler is attached to the list itself. It is subscribed only here,
            // so it is attached once per control instance.
            listBox_Slides.PreviewMouseMove += new MouseEventHandler(ListBox_Slides_PreviewMouseMove);

            var itemContainerStyle = new Style(typeof(ListBoxItem));
            itemContainerStyle.Setters.Add(new Setter(UIElement.AllowDropProperty, true));
            itemContainerStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(ListBoxItem_PreviewMouseLeftButtonDown)));
            itemContainerStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(ListBoxItem_PreviewMouseLeftButtonUp)));
            itemContainerStyle.Setters.Add(new EventSetter(ListBoxItem.PreviewDragOverEvent, new DragEventHandler(ListBoxItem_PreviewDragOver)));

            listBox_Slides.ItemContainerStyle = itemContainerStyle;
        }

        /// <summary>
        /// Adds a video slide with duration 0 at the end of the list. It gets the same fresh "row"
        /// id and tag layout as the entries built at startup.
        /// </summary>
        private void AddVideoToSlideshow(String filePath)
        {
            String rowId = new StringBuilder().Append("row").Append(Guid.NewGuid().ToString("N")).ToString();

            var result = new MediaObj
            {
                mediaPath = filePath,
                mediaType = MediaType.Video,
                duration = 0
            };

            SlideEntry se = new SlideEntry(result);
            se.Name = rowId;
            se.img_View.Tag = new StringBuilder().Append(result.mediaPath).Append(",").Append(result.mediaType.ToString()).ToString();
            se.btn_RemoveSlide.Tag = rowId;

            listBox_Slides.Items.Add(se);
        }

        /// <summary>
        /// Adds an image slide at the end of the list with a duration of 6000 ms (6 seconds). The
        /// id and tag layout match the entries built at startup.
        /// </summary>
        private void AddImageToSlideshow(String filePath)
        {
            String rowId = new StringBuilder().Append("row").Append(Guid.NewGuid().ToString("N")).ToString();

            var result = new MediaObj
            {
                mediaPath = filePath,
                mediaType = MediaType.Image,
                duration = 6000 //ms
            };

            SlideEntry se = new SlideEntry(result);
            se.Name = rowId;
            se.img_View.Tag = new StringBuilder().Append(result.mediaPath).Append(",").Append(result.mediaType.ToString()).ToString();
            se.btn_RemoveSlide.Tag = rowId;

            listBox_Slides.Items.Add(se);
        }

        /// <summary>
        /// Removes the first entry whose Name equals rowID, which is the id also stored in that
        /// entry's remove button Tag. If no entry matches, nothing changes.
        /// </summary>
        public void RemoveSlide(string rowID)
        {
            foreach (SlideEntry item in listBox_Slides.Items)
            {
                if (item.Name == rowID)
                {
                    listBox_Slides.Items.Remove(item);
                    // Leaving the loop right after Remove matters, because continuing to enumerate
                    // the collection after changing it would throw.
                    break;
                }
            }
        }

        /// <summary>
        /// Runs on every item the drag passes over, so the dragged entry follows the pointer live.
        /// The entry at _dragStartItemIndex is moved to the index of the item under the pointer,
        /// and the stored index is updated to match.
        /// </summary>
        void ListBoxItem_PreviewDragOver(object sender, DragEventArgs e)
        {
            try
            {
                Point point = e.GetPosition(listBox_Slides);
                Vector diff = this._startPoint - point;
                ListBoxItem lbi = FindVisualParent<ListBoxItem>(e.OriginalSource as DependencyObject);
                if (lbi != null)
                {
                    // Source is read from the tracked index, not from the drag data, so the index
                    // must stay in step with each Move.
                    SlideEntry source = this.listBox_Slides.Items[_dragStartItemIndex] as SlideEntry;
                    SlideEntry target = ((ListBoxItem)sender).DataContext as SlideEntry;

                    int sourceIndex = _dragStartItemIndex;
                    int targetIndex = this.listBox_Slides.Items.IndexOf(target);

                    if (sourceIndex != targetIndex)
                    {
                        this.Move(source, sourceIndex, targetIndex);
                        _dragStartItemIndex = targetIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                AppConfig.LogException(ex, "ListBoxItem_PreviewDragOver(object sender, DragEventArgs e)");
            }
        }

        // Button Drag (mousedown, then move mouse, affects all elements)
        void ListBox_Slides_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(null);
            Vector diff = this._startPoint - mousePos;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    ListBoxItem lbi = FindVisualParent<ListBoxItem>(e.OriginalSource as DependencyObject);
                    if (lbi != null)
                    {
                        // DoDragDrop blocks until the drop or cancel. The drag-over events that
                        // reorder the list are raised during this call.
                        DragDrop.DoDragDrop(lbi, lbi.DataContext, DragDropEffects.Move);
                    }
                }
            }
        }

        /// <summary>
        /// Records the press point and the pressed entry's index. Both are needed before the move
        /// handler can start a drag.
        /// </summary>
        void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(null);
            var mousedown = (sender as ListBoxItem).Content as SlideEntry;
            _dragStartItemIndex = listBox_Slides.Items.IndexOf(mousedown);
        }

        void ListBoxItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clears the tracked index so a later drag-over cannot use a stale position.
            _dragStartItemIndex = -1;
        }

        /// <summary>
        /// Removes the entry, then inserts it at targetIndex. Moving forward, A B C D E with source
        /// 1 and target 3 becomes A C D E, then A C D B E, so B ends up at index 3. Moving back,
        /// source 3 and target 1 gives A D B C E. A sourceIndex of -1 means no drag is tracked, and
        /// nothing moves.
        /// </summary>
        private void Move(SlideEntry source, int sourceIndex, int targetIndex)
        {
            if (sourceIndex != -1)
            {
                if (sourceIndex < targetIndex)
                {
                    this.listBox_Slides.Items.RemoveAt(sourceIndex);
                    this.listBox_Slides.Items.Refresh();
                    this.listBox_Slides.Items.Insert(targetIndex, source);
                }
                else
                {
                    int removeIndex = sourceIndex;
                    if (this.listBox_Slides.Items.Count + 1 > removeIndex)
                    {
                        this.listBox_Slides.Items.RemoveAt(removeIndex);
                        this.listBox_Slides.Items.Refresh();
                        this.listBox_Slides.Items.Insert(targetIndex, source);
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the first ancestor of type T,
        /// or null at the root. The starting element itself is never returned, even if it is a T.
        /// </summary>
        T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
            {
                return null;
            }

            T parentObj = parent as T;
            if (parentObj != null)
            {
                return parentObj;
            }
            else
            {
                return this.FindVisualParent<T>(parent);
            }
        }


        /// <summary>
        /// Sets the text field values for Update Time settings
        /// </summary>
        /// <param name="time"></param>
        private void SetUpdateTimeFields(DateTime time)
        {
            tbx_HourField.Text = time.Hour.ToString();
            tbx_MinuteField.Text = time.Minute.ToString();
            if (!string.IsNullOrEmpty(tbx_MinuteField.Text) && tbx_MinuteField.Text.Length == 1 && tbx_MinuteField.Text == "0")
            {
                tbx_MinuteField.Text = "00";
            }
        }

        /// <summary>
        /// Converts the current Update Time fields to a string and saves them to config
        /// </summary>
        private void SetUpdateTimeConfig()
        {
            String slideshowUpdateTime = null;
            String hours = tbx_HourField.Text;

            if (string.IsNullOrEmpty(hours))
            {
                slideshowUpdateTime = "";
            }
            else
            {
                StringBuilder builder = new StringBuilder().Append(hours).Append(":");
                String minutes = tbx_MinuteField.Text;

                if (string.IsNullOrEmpty(minutes))
                {
                    slideshowUpdateTime = builder.Append("00:00").ToString();
                }
                else
                {
                    if (minutes.Length == 1 && minutes == "0")
                    {
                        minutes = "00";
                    }

                    slideshowUpdateTime = builder.Append(minutes).Append(":00").ToString();
                }
            }

            MainWindow._this._workingDeviceConfig.SlideshowUpdateTime = slideshowUpdateTime;
        }

        /// <summary>
        /// Points the bound controls at the working device config and the two AppConfig image
        /// objects. Filling the time fields raises their TextChanged handlers, so the stored update
        /// time is rebuilt from the fields. A value that fails to parse leaves the fields
        /// untouched.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            check_ScanForPrice.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_PrimaryColor.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_AccentColor.DataContext = MainWindow._this._workingDeviceConfig;

            DateTime result;
            if (DateTime.TryParse(MainWindow._this._workingDeviceConfig.SlideshowUpdateTime, out result))
            {
                SetUpdateTimeFields(result);
            }

            tbx_SlideshowImageIndex.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_SlideshowVideoIndex.DataContext = MainWindow._this._workingDeviceConfig;

            // These contexts refer to the objects present at load. The pick and clear buttons
            // later assign new objects or null to AppConfig and also set the text boxes directly.
            tbx_ScanForPrice.DataContext = AppConfig.scanForPriceImage;
            tbx_PriceBackground.DataContext = AppConfig.productBackColorImage;
        }

        private void btn_AddSlide_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = "All Compatible Media (*.jpg; *.jpeg; *.bmp; *.png; *.wmv; *.mp4)|*.jpg;*.jpeg;*.bmp;*.png;*.wmv;*.mp4" + "|JPEG (*.jpg; *.jpeg)|*.jpg;*.jpeg" + "|Bitmap (*.bmp)|*.bmp" + "|Portable Network Graphics (*.png)|*.png" + "|MPEG-4 (*.mp4)|*.mp4" + "|Windows Media Video (*.wmv)|*.wmv";

            if (dialog.ShowDialog() == true)
            {
                string file = dialog.FileName;
                FileInfo f = new FileInfo(file);
                if (!string.IsNullOrEmpty(file))
                {
                    // The extension is lower-cased, so ".MP4" is still treated as video. Any
                    // extension other than .wmv or .mp4 becomes an image slide.
                    string ext = f.Extension.ToLower();

                    switch (ext)
                    {
                        case ".wmv":
                        case ".mp4":
                            AddVideoToSlideshow(file);
                            break;

                        default:
                            AddImageToSlideshow(file);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only single keys are filtered here, so the number of digits in each box is not limited
        /// by this handler.
        /// </summary>
        private void tbx_HourField_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key;
            // Only digit keys, from the top row without Shift or the keypad, plus Back and Delete
            // get through. All other keys, including Tab and the arrows, are swallowed. This
            // handler is shared by the hour and minute boxes.
            bool result = ((key >= Key.D0 && key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) || (key >= Key.NumPad0 && key <= Key.NumPad9) || (key == Key.Back || key == Key.Delete));
            if (result)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Saves the time on every change. Once the hour box holds two characters, focus moves to
        /// the minute box so typing can continue there.
        /// </summary>
        private void tbx_HourField_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetUpdateTimeConfig();

            TextBox tbx = sender as TextBox;
            if (!string.IsNullOrEmpty(tbx.Text) && tbx.Text.Length == 2)
            {
                tbx_MinuteField.Focus();
            }
        }

        private void tbx_MinuteField_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetUpdateTimeConfig();
        }

        /// <summary>
        /// Stores the picked file as an image MediaObj with no duration set and shows its path.
        /// Cancelling the dialog keeps the previous choice.
        /// </summary>
        private void btn_ScanForPrice_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = "All Images (*.jpg; *.jpeg; *.bmp; *.png)|*.jpg;*.jpeg;*.bmp;*.png" + "|JPEG (*.jpg; *.jpeg)|*.jpg;*.jpeg" + "|Bitmap (*.bmp)|*.bmp" + "|Portable Network Graphics (*.png)|*.png";

            if (dialog.ShowDialog() == true)
            {
                string file = dialog.FileName;
                if (!string.IsNullOrEmpty(file))
                {
                    tbx_ScanForPrice.Text = file;

                    AppConfig.scanForPriceImage = new MediaObj
                    {
                        mediaPath = file,
                        mediaType = MediaType.Image
                    };
                }
            }
        }

        /// <summary>
        /// Stores the picked file as an image MediaObj with no duration set and shows its path.
        /// Cancelling the dialog keeps the previous choice.
        /// </summary>
        private void btn_PriceBackground_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = "All Images (*.jpg; *.jpeg; *.bmp; *.png)|*.jpg;*.jpeg;*.bmp;*.png" + "|JPEG (*.jpg; *.jpeg)|*.jpg;*.jpeg" + "|Bitmap (*.bmp)|*.bmp" + "|Portable Network Graphics (*.png)|*.png";

            if (dialog.ShowDialog() == true)
            {
                string file = dialog.FileName;
                if (!string.IsNullOrEmpty(file))
                {
                    tbx_PriceBackground.Text = file;

                    AppConfig.productBackColorImage = new MediaObj
                    {
                        mediaPath = file,
                        mediaType = MediaType.Image
                    };
                }
            }
        }

        /// <summary>
        /// Clears the custom image by setting it to null and emptying the shown path.
        /// </summary>
        private void btn_ClearCustomPriceImage_Click(object sender, RoutedEventArgs e)
        {
            AppConfig.productBackColorImage = null;
            tbx_PriceBackground.Text = "";
        }

        /// <summary>
        /// Clears the custom image by setting it to null and emptying the shown path.
        /// </summary>
        private void btn_ClearCustomScanForPrice_Click(object sender, RoutedEventArgs e)
        {
            AppConfig.scanForPriceImage = null;
            tbx_ScanForPrice.Text = "";
        }

        private void btn_ViewDesignGuide_Click(object sender, RoutedEventArgs e)
        {
            // The guide is copied from the application's Resources folder to the program's public
            // documents folder the first time it is opened. An existing copy there is used as is.
            String exeGuide = new StringBuilder().Append(AppConfig.exePath).Append("Resources\\Design_Guide.png").ToString();
            String savedGuide = new StringBuilder().Append(AppConfig.publicDocPath).Append("Design_Guide.png").ToString();
            // Stays false unless a copy exists or was just made, so the user is shown a message
            // instead of an open call on a missing file.
            bool hasImage = false;
            try
            {
                if (!File.Exists(savedGuide))
                {
                    if (File.Exists(exeGuide))
                    {
                        File.Copy(exeGuide, savedGuide, true);
                        hasImage = true;
                    }
                }
                else
                {
                    hasImage = true;
                }
            }
            catch (Exception ex)
            {
                // A failed copy or existence check is logged and handled the same as a missing
                // guide.
                AppConfig.LogException(ex);
                hasImage = false;
            }

            if (hasImage)
            {
                AppConfig.OpenFileExplorer(savedGuide);
            }
            else
            {
                MessageBox.Show("The \"Design Guide\" image could not be found.");
            }

        }
    }
}
