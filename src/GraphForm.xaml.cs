/*
 * User control that shows the list of graph items next to a canvas and keeps the canvas matched to
 * them. Setting Config binds it as the DataContext and subscribes to each item's PropertyChanged
 * event. The Loaded handler does its setup once, after layout gives the control a width: it gets
 * the colour popup, builds the layers, then centers and zooms. RecreateCanvas clears the surface
 * and adds a grid plus one EquationLayer for each item whose equation parses. Equation edits,
 * additions, deletions and recalculation rebuild the layers, while enable, colour and selection
 * changes only repaint.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommonUtils;
using CommonUtils.GraphicalCanvas;


namespace Calculator
{
    /// <summary>
    /// Interaction logic for GraphForm.xaml
    /// </summary>
    public partial class GraphForm : UserControl
    {
        #region Config
        public CalcConfig Config
        {
            get
            {
                return m_config;
            }
            // Only items already in the collection are subscribed here; items added later must be
            // registered separately, as OnNewClicked does.
            set
            {
                m_config = value;
                DataContext = Config;

                // register change notification on all items
                foreach (GraphItem item in m_config.GraphItems)
                    RegisterChangeNotification(item);
            }
        }
        #endregion

        #region Construction

        private bool m_loaded = false;
        private ColorListPopup m_colorPopup;
        private CalcConfig m_config;

         public GraphForm()
        {
            InitializeComponent();
            // Starts with an empty default configuration, before Loaded has fired; the popup and
            // layers are not set up yet.
            Config = new CalcConfig();

            // To modify the label with new mouse position
            m_canvas.Surface.SurfaceMouseMove += new CanvasSurface.SurfaceMouseMoveDelegate(Surface_SurfaceMouseMove);

            // remember OnLoaded event
            Loaded += new RoutedEventHandler(OnLoaded);
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Setup is skipped until the control has a nonzero width, and m_loaded stops it from
            // running a second time.
            if (m_loaded || (ActualWidth == 0))
                return;

            // The popup is needed by OnClick, and its Closed handler applies the chosen colour.
            m_colorPopup = FindResource("ColorPopup") as ColorListPopup;
            m_colorPopup.Closed += new EventHandler(OnColorPopupClosed);
            m_loaded = true;

            // recreate the list of graphs
            RecreateCanvas();

            // center to (0,0) point
            CenterGraph();

            // zoom to fit the range at startup
            ZoomToFit();
        }
        #endregion

        #region Private Functions

        void Surface_SurfaceMouseMove(CanvasSurface surface, Point surfacePoint)
        {
            // Shows the point passed by the surface's mouse-move event, each coordinate formatted
            // with three decimals.
            m_label.Text = string.Format("X: {0}, Y: {1}", surfacePoint.X.ToString("0.000"), surfacePoint.Y.ToString("0.000"));
        }

        // center the graph to (0, 0) of graph domain
        private void CenterGraph()
        {
            m_canvas.Surface.SetToCenter(new Point(0, 0));
        }

        // make the canvas visible to all functions
        private void ZoomToFit()
        {
            m_canvas.Surface.ZoomToFit(new Size(10, 10));
        }

        // recreate the canvas
        // re-add grid, axis and equations
        private void RecreateCanvas()
        {
            m_canvas.Surface.Clear();

            // grid
            m_canvas.Surface.AddLayer(new GraphGrid());

            EquationParser parser;
            EquationLayer layer;
            foreach (GraphItem item in Config.GraphItems)
            {
                // new equation shouldn't be shown unless the user presses enter on it
                if (item is NewGraphItem)
                    continue;

                // A new parser per item. Calculating once with x = 1 checks the equation and
                // leaves it ready for the layer's later evaluations. Only FormatException skips
                // the item; any other exception is not caught.
                parser = new EquationParser();
                try
                {
                    parser.Calculate(item.Equation, "x=1");
                }
                catch (FormatException)
                {
                    // an equation that doesn't parse has no curve
                    continue;
                }

                layer = new EquationLayer(parser, item);
                m_canvas.Surface.AddLayer(layer);
            }

            // redraw graphics
            m_canvas.InvalidateVisual();
            // Both the canvas control and its surface are invalidated so the new layer set is
            // drawn.
            m_canvas.Surface.InvalidateVisual();
        }

        // change notification
        private void RegisterChangeNotification(GraphItem item)
        {
            item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(item_PropertyChanged);
        }
        private void UnregisterChangeNotification(GraphItem item)
        {
            // Removal works with a new delegate instance because delegates compare equal when they
            // have the same target and method.
            item.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(item_PropertyChanged);
        }
        /// <summary>
        /// Layers read IsEnabled from the item at render time, so a repaint is enough. A changed
        /// equation needs new parsers, so the layers are rebuilt.
        /// </summary>
        private void item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // if is enabled property changed then redraw to work it out.
            if (e.PropertyName == "IsEnabled")
                m_canvas.Surface.InvalidateVisual();

            // if equation is changed then do the take care of the new equation
            if (e.PropertyName == "Equation")
            {
                RecreateCanvas();
            }
        }
        #endregion

        #region UI Overrides

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Delete only acts when the list entry itself has focus, so a Delete typed inside the
            // equation text box stays with the editor. Deletion is confirmed first, with No as the
            // default answer.
            if (e.Key == Key.Delete)
            {
                GraphItem item = m_itemsListBox.SelectedItem as GraphItem;
                ListBoxItem container = m_itemsListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (item != null && container != null && container.IsFocused)
                {
                    string msg = string.Format("Delete '{0}'", item.Equation);
                    if (MessageBox.Show(msg, "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        // remove the item
                        m_config.GraphItems.Remove(item);

                        // recreate graph
                        RecreateCanvas();
                    }
                }
            }
            // Escape or Return moves focus from the equation editor back to the list entry. The
            // key is not marked handled, so it still reaches the base class.
            if (e.Key == Key.Escape || e.Key == Key.Return)
            {
                GraphItem item = m_itemsListBox.SelectedItem as GraphItem;
                ListBoxItem container = m_itemsListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (container != null)
                    container.Focus();
            }
            if (e.Key == Key.F2)
            {
                ListBoxItem container = m_itemsListBox.ItemContainerGenerator.ContainerFromItem(m_itemsListBox.SelectedItem) as ListBoxItem;
                if (container != null)
                {
                    // F2 finds the text box named m_equationEdit inside the selected entry's
                    // visual tree and focuses it to begin editing.
                    TextBox edit = VisualTreeUtils.FindVisualChildByName<TextBox>(container, "m_equationEdit");
                    if (edit != null)
                    {
                        edit.Focus();
                    }
                }
            }
            if (e.Key == Key.Space)
            {
                GraphItem item = m_itemsListBox.SelectedItem as GraphItem;
                ListBoxItem container = m_itemsListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                // Toggling IsEnabled reaches the canvas through item_PropertyChanged, which
                // repaints.
                if (item != null && container != null && container.IsFocused)
                    item.IsEnabled = !item.IsEnabled;
            }

            base.OnPreviewKeyDown(e);
        }

        #endregion

        #region UI Events
        private void ZoomToFit(object sender, RoutedEventArgs e)
        {
            ZoomToFit();
        }

        private void CenterCanvas(object sender, RoutedEventArgs e)
        {
            CenterGraph();
        }

        // user clicked on (+)
        private void OnNewClicked(object sender, RoutedEventArgs e)
        {
            // A new item starts with the equation "x". It must be registered by hand, because the
            // Config setter only subscribed the items present when it ran.
            GraphItem item = new GraphItem();
            item.Equation = "x";
            Config.GraphItems.Add(item);

            // register to change notification
            RegisterChangeNotification(item);

            // force to recreate canvas
            RecreateCanvas();
        }

        // redraw event
        private void OnRecalc(object sender, RoutedEventArgs e)
        {
            RecreateCanvas();
        }

        // user clicked on color chanage
        private void OnClick(object sender, RoutedEventArgs e)
        {
            if (m_colorPopup == null)
                return;

            // The clicked element's DataContext is its row's GraphItem. The popup starts at that
            // item's current colour, which is read as a SolidColorBrush.
            GraphItem item = (sender as FrameworkElement).DataContext as GraphItem;
            m_colorPopup.DataContext = item;
            m_colorPopup.SetColor((item.GraphColor as SolidColorBrush).Color);
            m_colorPopup.PlacementTarget = sender as UIElement;
            m_colorPopup.IsOpen = true;

            m_itemsListBox.SelectedItem = item;
        }

        void OnColorPopupClosed(object sender, EventArgs e)
        {
            ColorListPopup popup = sender as ColorListPopup;
            GraphItem item = popup.DataContext as GraphItem;

            // The colour is applied only when the popup reports a positive result and an entry is
            // selected; otherwise the item keeps its colour.
            if (popup.PopupResult && item != null && (popup.SelectedItem != null))
            {
                item.GraphColor = popup.SelectedItem.Color;

                // force to redraw the currect canvas
                m_canvas.Surface.InvalidateVisual();
            }
        }

        private void OnGraphSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes only trigger a repaint; the layer count is unchanged.
            m_canvas.Surface.InvalidateVisual();
        }
        #endregion
    }
}
