/*
 * A modal WPF message box whose buttons, message text, detail, help link and optional item list
 * are set through properties before ShowPanel displays it. ShowPanel binds the window to itself,
 * chooses which buttons and sections are visible from the current property values, then shows it
 * as a dialog. A button click goes through CaptureButtonResult, which hides the window, stores the
 * result, resets the properties to their defaults and then invokes the callback, so the same
 * instance can be configured and shown again. The window height is recomputed from the visible
 * sections whenever it renders or the message text lays out again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Collections;
using System.Windows.Controls;
using Drawing = System.Drawing;
using System.Security.Policy;

namespace TotalCareSetup.Common.Utility
{
    /// <summary>
    /// Interaction logic for MessageBoxPanel.xaml
    /// </summary>
    public partial class MessageBoxPanel : Window
    {

        #region Private Field(s)

        /// <summary>
        /// Optional. When set, CaptureButtonResult invokes it with the chosen result after the
        /// window has been hidden and reset.
        /// </summary>
        private AdvisorMessageBoxCallback _advisorMessageBoxCallback = null;
        /// <summary>
        /// Exposed through ParentWindow. ShowPanel takes the owner from its own argument, not from
        /// this field.
        /// </summary>
        private Window _parentWnd = null;

        /// <summary>
        /// Found by name in InitializeButtonEvents. SetButtonVisibility uses all four without null
        /// checks, so each named button must exist in the markup before ShowPanel is called.
        /// </summary>
        private Button _cancelButton = null;
        private Button _okButton = null;
        private Button _noButton = null;
        private Button _yesButton = null;
        /// <summary>
        /// Stays None until a button is clicked. After that it holds the most recent click's
        /// result, which the property reset in CaptureButtonResult does not clear.
        /// </summary>
        private AdvisorMessageBoxResult _advisorMessageBoxResult = AdvisorMessageBoxResult.None;

        #endregion

        #region Constructor(s)

        public MessageBoxPanel()
        {
            // Defaults are applied after the markup is loaded: a single OK button and no image,
            // the same values CaptureButtonResult restores.
            InitializeComponent();
            this.AdvisorMessageBoxButton = AdvisorMessageBoxButton.OK;
            this.AdvisorMessageBoxImage = AdvisorMessageBoxImage.None;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Runs after base initialization so the named elements from the markup can be found.
            // Hooking LayoutUpdated makes every relayout of the message text recompute the window
            // height.
            InitializeButtonEvents();
            advisorMessageBoxMessageText.LayoutUpdated += new EventHandler(advisorMessageBoxMessageText_LayoutUpdated);
        }

        #endregion

        #region Event Action(s)

        void advisorMessageBoxMessageText_LayoutUpdated(object sender, EventArgs e)
        {
            UpdateSize();
        }

        void noButton_Click(object sender, RoutedEventArgs e)
        {
            CaptureButtonResult(AdvisorMessageBoxResult.No);
        }

        void yesButton_Click(object sender, RoutedEventArgs e)
        {
            CaptureButtonResult(AdvisorMessageBoxResult.Yes);
        }

        void okButton_Click(object sender, RoutedEventArgs e)
        {
            CaptureButtonResult(AdvisorMessageBoxResult.OK);
        }

        void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            CaptureButtonResult(AdvisorMessageBoxResult.Cancel);
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Cancels every close request it receives, so the window object is kept and can be
            // shown again. CaptureButtonResult dismisses it by collapsing Visibility instead.
            e.Cancel = true;
        }

        private void OnDragDelta_WindowControlBarThumb(object sender, DragDeltaEventArgs e)
        {
            // Moves the window by the thumb's drag offset. For example, a change of (5, -3) shifts
            // Left by 5 and Top by -3.
            Left = Left + e.HorizontalChange;
            Top = Top + e.VerticalChange;
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MessageBoxOnHelpLinkClick(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        
        #region Public Dependency Proterties

        /// <summary>
        /// Each property is registered under its field name, including the Property suffix, so a
        /// lookup by registered name must use that full string.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register("ItemsSourceProperty", typeof(IEnumerable), typeof(MessageBoxPanel));
        public static readonly DependencyProperty AdvisorMessageBoxButtonProperty =
        DependencyProperty.Register("AdvisorMessageBoxButtonProperty", typeof(AdvisorMessageBoxButton), typeof(MessageBoxPanel));
        public static readonly DependencyProperty AdvisorMessageBoxImageProperty =
        DependencyProperty.Register("AdvisorMessageBoxImageProperty", typeof(AdvisorMessageBoxImage), typeof(MessageBoxPanel));
        public static readonly DependencyProperty ItemTemplateProperty =
        DependencyProperty.Register("ItemTemplateProperty", typeof(DataTemplate), typeof(MessageBoxPanel));
        public static readonly DependencyProperty MessageTextProperty =
        DependencyProperty.Register("MessageTextProperty", typeof(string), typeof(MessageBoxPanel));
        public static readonly DependencyProperty MessageDetailProperty =
        DependencyProperty.Register("MessageDetailProperty", typeof(string), typeof(MessageBoxPanel));
        public static readonly DependencyProperty HelpLinkProperty =
        DependencyProperty.Register("HelpLinkProperty", typeof(string), typeof(MessageBoxPanel));
        public Window ParentWindow
        {
            get { return _parentWnd; }
            set { _parentWnd = value; }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        #endregion

        #region Method(s)
        public void ShowPanel(Window _parent)
        {
            // Binding the window to itself lets the markup read its own properties such as
            // MessageText. CaptureButtonResult sets this back to null.
            this.DataContext = this;
            Topmost = false;
            this.Focus();

            // Visibility is decided from the property values current at this moment, so every
            // property must be set before ShowPanel is called.
            SetButtonVisibility();
            SetMessageVisibility();
            SetCollectionVisibility();

            // With a parent, the dialog is owned by that parent. Without one, it is centred on the
            // screen.
            if (_parent != null)
            {
                Owner = _parent;
                ShowDialog();
                return;
            }
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowDialog();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Recomputes the height on every render, in addition to the LayoutUpdated hook added
            // in OnInitialized.
            UpdateSize();
        }

        private void UpdateSize()
        {
            // Starts from a fixed 161 (126 + 15 + 20) and adds the actual height of each visible
            // section, plus 10 for each visible detail, help link and list. For example, a 40-high
            // message plus a 30-high detail gives 161 + 40 + 30 + 10 = 241.
            double calcHeight = 126;
            calcHeight += 15;
            calcHeight += 20;
            if (advisorMessageBoxMessageText.Visibility == Visibility.Visible)
                calcHeight += advisorMessageBoxMessageText.ActualHeight;
            if (advisorMessageBoxMessageTextBlock.Visibility == Visibility.Visible)
                calcHeight += advisorMessageBoxMessageTextBlock.ActualHeight + 10;
            if (advisorMessageBoxHelpLinkContentControl.Visibility == Visibility.Visible)
                calcHeight += advisorMessageBoxHelpLinkContentControl.ActualHeight + 10;
            if (MessageBoxCollectionsGrid.Visibility == Visibility.Visible)
                calcHeight += MessageBoxCollectionsGrid.ActualHeight + 10;
            
            // Height is written only when it differs. Setting it causes another layout pass, which
            // fires LayoutUpdated and calls this method again, so the comparison lets that cycle
            // stop once the value is stable.
            if (calcHeight != this.Height)
                this.Height = calcHeight;
        }

        #endregion
        #region Public Method(s)

        public AdvisorMessageBoxResult AdvisorMessageBoxResult
        {
            get { return _advisorMessageBoxResult; }
        }

        public AdvisorMessageBoxCallback AdvisorMessageBoxCallback
        {
            get { return _advisorMessageBoxCallback; }
            set { _advisorMessageBoxCallback = value; }
        }
        public AdvisorMessageBoxButton AdvisorMessageBoxButton
        {
            get { return (AdvisorMessageBoxButton)GetValue(AdvisorMessageBoxButtonProperty); }
            set { SetValue(AdvisorMessageBoxButtonProperty, value); }
        }
        public AdvisorMessageBoxImage AdvisorMessageBoxImage
        {
            get { return (AdvisorMessageBoxImage)GetValue(AdvisorMessageBoxImageProperty); }
            set { SetValue(AdvisorMessageBoxImageProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
        public string MessageText
        {
            get
            {
                // A stored null reads back as string.Empty, and the same rule holds for
                // MessageDetail and HelpLink. SetMessageVisibility compares those two against
                // string.Empty and relies on this.
                if (GetValue(MessageTextProperty) != null)
                    return GetValue(MessageTextProperty).ToString();
                else
                    return string.Empty;
            }
            set { SetValue(MessageTextProperty, value); }
        }
        public string MessageDetail
        {
            get
            {
                if (GetValue(MessageDetailProperty) != null)
                    return GetValue(MessageDetailProperty).ToString();
                else
                    return string.Empty;

            }
            set { SetValue(MessageDetailProperty, value); }
        }
        public string HelpLink
        {
            get
            {
                if (GetValue(HelpLinkProperty) != null)
                    return GetValue(HelpLinkProperty).ToString();
                else
                    return string.Empty;
            }
            set { SetValue(HelpLinkProperty, value); }
        }

        #endregion

        #region Private Method(s)

        private void CaptureButtonResult(AdvisorMessageBoxResult result)
        {
            // The order matters. The window is hidden and the result stored first, then the
            // properties return to the constructor defaults, and only then does the callback run.
            // The callback therefore sees cleared properties but can still read
            // AdvisorMessageBoxResult.
            this.Visibility = Visibility.Collapsed;
            _advisorMessageBoxResult = result;

            this.DataContext = null;

            this.AdvisorMessageBoxImage = AdvisorMessageBoxImage.None;
            this.AdvisorMessageBoxButton = AdvisorMessageBoxButton.OK;
            this.Title = string.Empty;
            this.MessageText = string.Empty;
            this.MessageDetail = string.Empty;
            this.HelpLink = string.Empty;
            // ItemsSource is not reset here. With ItemTemplate null, however,
            // SetCollectionVisibility keeps the list hidden on the next show unless a template is
            // set again.
            this.ItemTemplate = null;

            if (_advisorMessageBoxCallback != null)
                 _advisorMessageBoxCallback(_advisorMessageBoxResult);
        }

        private void InitializeButtonEvents()
        {
            // Each button is looked up by its markup name. A missing one is skipped, leaving its
            // field null and without a handler. The Tag strings are only stored on the buttons.
            _cancelButton = this.FindName("advisorMessageBoxCancelButton") as Button;
            if (_cancelButton != null)
            {
                _cancelButton.Click += new RoutedEventHandler(cancelButton_Click);
                _cancelButton.Tag = "MB_CANCEL";
            }
            _okButton = this.FindName("advisorMessageBoxOKButton") as Button;
            if (_okButton != null)
            {
                _okButton.Click += new RoutedEventHandler(okButton_Click);
                _okButton.Tag = "MB_OK";
            }
            _yesButton = this.FindName("advisorMessageBoxYesButton") as Button;
            if (_yesButton != null)
            {
                _yesButton.Click += new RoutedEventHandler(yesButton_Click);
                _yesButton.Tag = "MB_YES";
            }
            _noButton = this.FindName("advisorMessageBoxNoButton") as Button;
            if (_noButton != null)
            {
                _noButton.Click += new RoutedEventHandler(noButton_Click);
                _noButton.Tag = "MB_NO";
            }
        }
        private void SetButtonVisibility()
        {
            // All four buttons are collapsed first so nothing from an earlier showing stays
            // visible. The switch then shows the set for the current choice and focuses its first
            // button; for example, YesNoCancel shows Yes, No and Cancel with Yes focused. Any
            // other value leaves every button hidden.
            _okButton.Visibility = Visibility.Collapsed;
            _yesButton.Visibility = Visibility.Collapsed;
            _noButton.Visibility = Visibility.Collapsed;
            _cancelButton.Visibility = Visibility.Collapsed;

            switch (this.AdvisorMessageBoxButton)
            {
                case AdvisorMessageBoxButton.OK:
                    _okButton.Visibility = Visibility.Visible;
                    _okButton.Focus();
                    break;
                case AdvisorMessageBoxButton.OKCancel:
                    _okButton.Visibility = Visibility.Visible;
                    _cancelButton.Visibility = Visibility.Visible;
                    _okButton.Focus();
                    break;
                case AdvisorMessageBoxButton.YesNo:
                    _yesButton.Visibility = Visibility.Visible;
                    _noButton.Visibility = Visibility.Visible;
                    _yesButton.Focus();
                    break;
                case AdvisorMessageBoxButton.YesNoCancel:
                    _yesButton.Visibility = Visibility.Visible;
                    _noButton.Visibility = Visibility.Visible;
                    _cancelButton.Visibility = Visibility.Visible;
                    _yesButton.Focus();
                    break;
                default:
                    break;
            }
        }
        private void SetMessageVisibility()
        {
            TextBlock tb = this.FindName("advisorMessageBoxMessageTextBlock") as TextBlock;
            ContentControl cc = this.FindName("advisorMessageBoxHelpLinkContentControl") as ContentControl;

            // Nothing changes unless both elements exist. At most one of them is shown, and the
            // help link wins: with both HelpLink and MessageDetail set, only the link is visible,
            // and with neither set, both stay collapsed.
            if (tb != null && cc != null)
            {
                tb.Visibility = Visibility.Collapsed;
                cc.Visibility = Visibility.Collapsed;
                if (HelpLink != string.Empty)
                    cc.Visibility = Visibility.Visible;
                else if (MessageDetail != string.Empty)
                    tb.Visibility = Visibility.Visible;
            }
        }
        private void SetCollectionVisibility()
        {
            Grid grid = this.FindName("MessageBoxCollectionsGrid") as Grid;
            ItemsControl ic = this.FindName("MessageBoxItemsControl") as ItemsControl;

            if (grid != null && ic != null)
            {
                // The list is cleared and hidden first, then filled and shown only when both
                // ItemsSource and ItemTemplate are non-null. Either one alone leaves it hidden and
                // empty.
                ic.ItemsSource = null;
                ic.ItemTemplate = null;
                grid.Visibility = Visibility.Collapsed;

                if (ItemsSource != null && ItemTemplate != null)
                {
                    ic.ItemsSource = ItemsSource;
                    ic.ItemTemplate = ItemTemplate;
                    grid.Visibility = Visibility.Visible;
                }
            }
        }

        #endregion
    }

}
