/*
 * Implements a scrollable, owner-drawn grid control. It paints cells, grid lines and headings from
 * a DataView that wraps an IGridData and an IGridFormat, and keeps column widths and row heights
 * in two ColumnMetrics instances. Mouse and keyboard input move the current cell and a list of
 * selected rows, open and close cell editors hosted as child controls, resize columns and rows by
 * dragging splitters, reorder columns by dragging headings, and sort by clicking headings. Scroll
 * bar values are offsets in virtual pixels, which GetHorzScroll and GetVertScroll may snap to cell
 * edges; hit testing and painting go through them. The view's BeforeSort and AfterSort events map
 * the selection to data rows and back, printing runs StartPrinting, repeated PrintPage calls and
 * EndPrinting, and column widths can be saved to and loaded from a JSON file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json;
using BelbeNix.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
namespace BelbeNix.Controls.Grid
{
    /// <summary>
    /// Only the two scroll bars are permanent child controls; everything else is drawn in OnPaint,
    /// and an active cell editor is added to Controls by StartEditor.
    /// </summary>
    public        class   Grid
    :
        UserControl
    {
        /// <summary>
        /// Raised through OnSelectionChanged by the Selection and SelectionMode setters, and by
        /// SelectAll and SelectByBaselineObject only when no cell was current before the call.
        /// </summary>
        public        event   EventHandler               SelectionChanged    ;
        /// <summary>
        /// Raised from OnMouseMove on every move while a button is held, the drag is armed and no
        /// splitter or heading drag is running; the event carries the cell under the press point.
        /// </summary>
        public        event   ItemDragEventHandler       ItemDrag            ;
        /// <summary>
        /// Raised for each painted cell by OnPaintCell; a handler that sets Handled suppresses the
        /// default background and text drawing for that cell.
        /// </summary>
        public        event   PaintCellEventHandler      PaintCell           ;
        /// <summary>
        /// Raised only from OnMouseUp after a heading click changes the sort column or direction;
        /// setting SortColumn or SortDirection in code does not raise it.
        /// </summary>
        public        event   EventHandler               SortInfoChanged     ;

                      /// <summary>
                      /// The sentinel for no current cell, which GetCellFromWindow also returns for
                      /// points that fall outside the cells.
                      /// </summary>
                      public  static  readonly Point     NoSelection         = new Point( -1, -1 );
                              /// <summary>
                              /// These are static and writable, so when the constructor replaces
                              /// DefaultCellWidth on a high-DPI display, every Grid created
                              /// afterwards, ResetColumnMetrics and SetColumnMetrics use the new
                              /// value.
                              /// </summary>
                              public static     int          DefaultCellWidth    = 65,
                                                DefaultCellHeight   = 16;

        /// <summary>
        /// The current cell, with the column in X and the row in Y.
        /// </summary>
        private                       Point             _selection          = NoSelection;
        /// <summary>
        /// Row indices of the selected rows; the Selection setter fills it by Ctrl toggling, Shift
        /// ranges or a single row.
        /// </summary>
        private                       SelectionList     _selectionList      = new SelectionList();
        /// <summary>
        /// Data row indices captured by View_BeforeSort; entries of -1 are skipped when
        /// View_AfterSort maps them back to view rows.
        /// </summary>
        private                       SelectionList     _selectionListBeforeSort = new SelectionList();
        /// <summary>
        /// Data row of the current cell captured before a sort, or -1 when there was no current
        /// cell.
        /// </summary>
        private                       int               _selectionRowBeforeSort = -1;
        private                       SelectionMode     _selectionMode      = SelectionMode.SingleCell;
        /// <summary>
        /// The client rectangle inside the border, set by UpdateDrawArea; headings, cells, scroll
        /// bars and hit testing are all placed relative to it.
        /// </summary>
        private                       Rectangle         _drawArea;
        /// <summary>
        /// Flags tested in GetHorzScroll and GetVertScroll to decide whether scroll offsets snap to
        /// column and row edges.
        /// </summary>
        private                       SnapStyle         _snapGrid           = SnapStyle.Both;
        private                       DataView          _view               ;
        private                       ColumnMetrics     _columnMetrics      ;
        /// <summary>
        /// Row heights use the same ColumnMetrics type as column widths, so the ColumnStart,
        /// ColumnSize and FindColumn calls on it work in the vertical direction.
        /// </summary>
        private                       ColumnMetrics     _rowMetrics         ;
        private                       HScrollBar        hScrollBar;
        private                       VScrollBar        vScrollBar;
        private                       bool              _rowHeadingVisible  ;
        private                       bool              _columnHeadingVisible = true;
        private                       bool              _lastColFillsGrid   ;
        private                       bool              _themed             ;
        private                       int               _sortColumn         = -1;
        /// <summary>
        /// Column that type-ahead searches in HandleKeyDown; it is passed to the view unchecked,
        /// including the default -1.
        /// </summary>
        private                       int               _searchColumn       = -1;
        private                       SortDirection     _sortDirection      = SortDirection.Ascending;
        private                       BorderStyle       _borderStyle        = BorderStyle.Fixed3D;
        /// <summary>
        /// Press point of the current mouse gesture; Point.Empty means no press is pending.
        /// OnMouseMove measures the drag distance from it.
        /// </summary>
        private                       Point             _dragStart          = Point.Empty;
        /// <summary>
        /// Set once the pointer has moved SystemInformation.DragSize away from _dragStart; while it
        /// is false, a left release is treated as a click.
        /// </summary>
        private                       bool              _dragArmed          ;
        /// <summary>
        /// Index of the heading being dragged for a column move, or -1.
        /// </summary>
        private                       int               _dragColumn         = -1;
        /// <summary>
        /// Index of the column whose right edge is being dragged, or -1.
        /// </summary>
        private                       int               _dragColumnSplitter = -1;
        private                       int               _dragRowSplitter    = -1;
        /// <summary>
        /// Width or height of the splitter's column or row at the press; the new size is this value
        /// plus the pointer movement.
        /// </summary>
        private                       int               _dragInitSize       = -1;
        /// <summary>
        /// Anchor row for Shift range selection; every selection made without Shift moves it to the
        /// new current row.
        /// </summary>
        private                       int               _lastClickRow       = -1;
        /// <summary>
        /// Object locked for the whole of the cell and heading painting in OnPaint; it defaults to
        /// the control itself.
        /// </summary>
        private                       object            _syncRoot           ;
        /// <summary>
        /// Read only by EnsureCellVisible, where true stops it scrolling right to reveal a column
        /// clipped at the right edge.
        /// </summary>
        private                       bool              _noHScroll          = false;
        private                       ICellEditor       _editor;
        /// <summary>
        /// Cell of the active editor as (column, row), or NoSelection when no editor is open.
        /// </summary>
        private                       Point             _editorCell;
        /// <summary>
        /// Set when a column splitter drag changes a width; saveMetric writes the file only when it
        /// is set.
        /// </summary>
        private                       bool              saveColumnMetric    ;
        public                        bool              mouseSelection      ;
        /// <summary>
        /// Cached heading sizes measured on first use; zero means not yet measured.
        /// </summary>
        private                       int               _rowHeadingWidth    ;
        private                       int               _columnHeadingHeight;
        /// <summary>
        /// True when the last left press landed on a cell that was not selected at that moment;
        /// OnMouseUp opens an editor only when it is false, or on the view's last row.
        /// </summary>
        private                       bool              _firstTimeClick     = true;
        /// <summary>
        /// Maps a column index written as a string to its width written as a string; loadMetric
        /// replaces it and saveMetric updates it.
        /// </summary>
        private                       Dictionary<string, string> metricDict = new Dictionary<string, string>();
        /// <summary>
        /// File name joined to Common.Utils.defaultSettingPath; an empty name turns both loading
        /// and saving of widths off.
        /// </summary>
        public                        string            MetricFileName      = "";

        /// <summary>
        /// Builds the view with placeholder data and format, wires its events, sizes rows from the
        /// font, turns on double-buffered user painting and then creates the scroll bars, which
        /// must exist before anything reads the scroll offsets.
        /// </summary>
        public                        Grid()
        {
            // On high-DPI displays the default column width becomes the measured width of a sample
            // string in the control font instead of 65 pixels.
            if (Common.Utils.dpiScale > 1)
                DefaultCellWidth = System.Windows.Forms.TextRenderer.MeasureText("SYMBOL ", this.Font).Width;

            _syncRoot = this;
            this.BackColor = Color.White;
            _view = new DataView( this );
            _view.GridData = new TestGridData();
            _view.GridFormat = new SimpleGridFormat();
            // Data changes repaint, size changes rebuild the scroll bars, and the sort events
            // carry the selection across a reordering.
            _view.DataChanged += new EventHandler( View_DataChanged );
            _view.SizeChanged += new EventHandler( View_SizeChanged );
            _view.BeforeSort  += new EventHandler( View_BeforeSort );
            _view.AfterSort    += new EventHandler( View_AfterSort );

            _columnMetrics = new ColumnMetrics( DefaultCellWidth, true );

            int _defaultRowHeight = DefaultCellHeight;

            using (Graphics gr = this.CreateGraphics ( ))
            {
                // The row height is the measured height of one character plus a fraction of it
                // multiplied by the truncated dpiScale. For a height of 15 and a scale of 1.5, the
                // truncation gives 1, the extra is about 2.31, and Convert.ToInt32 makes the row
                // 15 + 2 = 17; a scale below 1 truncates to 0 and adds nothing.
                SizeF sf                = gr.MeasureString ( "Q", this.Font );
                double factor = (int)Common.Utils.dpiScale * (sf.Height * 0.1538461538461538);
                _defaultRowHeight       = Convert.ToInt32 ( sf.Height ) + Convert.ToInt32( factor );
            }

            _rowMetrics = new ColumnMetrics ( _defaultRowHeight, false );

            // With these three styles OnPaint draws everything into an off-screen buffer without a
            // separate background erase, so repaints during scrolling and dragging do not flicker.
            SetStyle ( ControlStyles.AllPaintingInWmPaint, true );
            SetStyle( ControlStyles.UserPaint, true );
            SetStyle( ControlStyles.DoubleBuffer, true );

            // InitializeComponent sets the size to 225 by 185, so the first draw area is computed
            // from that size until the control is resized.
            InitializeComponent();
            UpdateDrawArea();
        }


        /// <summary>
        /// The scroll bars are disposed explicitly when disposing is true; base.Dispose runs
        /// afterwards in every case.
        /// </summary>
        protected override void Dispose ( bool disposing )
        {
            if (disposing)
            {
                if (hScrollBar != null)
                {
                    hScrollBar.Dispose();
                }
                if (vScrollBar != null)
                {
                    vScrollBar.Dispose();
                }
            }

            base.Dispose ( disposing );
        }

        /// <summary>
        /// Replaces all column widths with the default width; it neither repaints nor recomputes
        /// the scroll bars.
        /// </summary>
        public void ResetColumnMetrics ( )
        {
            _columnMetrics = new ColumnMetrics( DefaultCellWidth, true );
        }

        /// <summary>
        /// The width is a percentage of the draw area width less one default cell width. With a
        /// draw area 600 wide, a default width of 65 and 25 percent, (600 - 65) * 0.25 = 133.75,
        /// which Convert.ToInt16 rounds to 134; a draw area narrower than the default width gives a
        /// negative size.
        /// </summary>
        public void SetColumnMetrics(int columnNumber, decimal percentWidth )
        {
            decimal factor = percentWidth / 100;
            _columnMetrics.SetColumnSize(columnNumber, Convert.ToInt16( (_drawArea.Width - DefaultCellWidth) * factor));
        }

        #region  Public properties

        public          DataView          View => _view;

        public          IGridData         GridData
        {
            get                             { return _view.GridData; }
            set                             { _view.GridData     = value; }
        }

        /// <summary>
        /// Only EnsureCellVisible reads this; the horizontal bar is still shown or hidden by
        /// UpdateScrollBars.
        /// </summary>
        public          bool              NoHorizontalScrollBar
        {
            get { return _noHScroll; }
            set { _noHScroll = value; }
        }

        public          IGridFormat       GridFormat
        {
            get                             { return _view.GridFormat; }
            set                             { _view.GridFormat   = value; }
        }

        /// <summary>
        /// Hidden from the property grid; the widths are the live metrics used by painting and hit
        /// testing.
        /// </summary>
        [Browsable(false)]
        public          ColumnMetrics     ColumnMetrics        => _columnMetrics;
        
        [Browsable(false)]
        public          ColumnMetrics     RowMetrics           => _rowMetrics;

        [Browsable(false)]
        public          int               ColumnCount          => View.ColumnCount;


        [Browsable(false)]
        public          int               RowCount             => View.RowCount;

        /// <summary>
        /// Snapping changes the effective scroll offset, so a change repaints; assigning the
        /// current value does nothing.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(SnapStyle.Both)]
        public          SnapStyle         SnapGrid
        {
            get                             { return _snapGrid; }

            set
            {
                if ( value != _snapGrid )
                {
                    _snapGrid = value;
                    Invalidate();
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(false)]
        public          bool              Themed
        {
            get                             { return _themed; }
            set                             { _themed = value; Invalidate(); }
        }

        [Category("Appearance")]
        [DefaultValue(false)]
        public          bool              LastColumnFillsGrid
        {
            get                             { return _lastColFillsGrid; }
            set                             { _lastColFillsGrid = value; Invalidate(); }
        }

        [Category("Appearance")]
        [DefaultValue(false)]
        public          bool              RowHeadingsVisible
        {
            get                             { return _rowHeadingVisible; }
            set                             { _rowHeadingVisible = value; Invalidate(); }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        public          bool              ColumnHeadingsVisible
        {
            get                             { return _columnHeadingVisible; }
            set                             { _columnHeadingVisible = value; Invalidate(); }
        }
        
        [Category("Appearance")]
        [DefaultValue(BorderStyle.Fixed3D)]
        public          BorderStyle       BorderStyle
        {
            get                             { return _borderStyle; }
            set                             { _borderStyle = value; UpdateDrawArea(); UpdateScrollBars(); Invalidate(); }
        }

        /// <summary>
        /// OnPaint holds a lock on this object while painting, so assigning another object makes
        /// painting wait on that object's lock; null is rejected with a NullReferenceException.
        /// </summary>
        public          object            SyncRoot
        {
            get                             { return _syncRoot; }

            set
            {
                if (value == null) throw new NullReferenceException( "SyncRoot" );
                _syncRoot = value;
            }
        }

        /// <summary>
        /// Accepts -1 for no sort or a valid column index, and returns early when the value is
        /// unchanged, so no sort runs again. For a sortable column, assigning the view's preferred
        /// direction sorts through the SortDirection setter; otherwise the view is told directly
        /// only when its own sort column differs.
        /// </summary>
        public          int               SortColumn
        {
            get                             { return _sortColumn; }

            set
            {
                if ( value == SortColumn ) return;

                if ( value < -1 || value >= ColumnCount)
                    throw new ArgumentOutOfRangeException( "SortColumn" );

                _sortColumn = value;
                if ( _sortColumn != -1 && View.CanSortColumn( _sortColumn ) )
                    SortDirection = View.PreferredSortDirection( _sortColumn );
                else if ( _sortColumn != View.ViewSortColumn )
                    View.SetSortColumn( SortColumn, SortDirection );

                Invalidate();
            }
        }

        /// <summary>
        /// The value is stored without any range check.
        /// </summary>
        public          int               SearchColumn
        {
            get                             { return _searchColumn; }
            set                             { _searchColumn = value; }
        }

        /// <summary>
        /// Every assignment re-sorts through View.SetSortColumn, even when the direction is
        /// unchanged.
        /// </summary>
        public          SortDirection     SortDirection
        {
            get                             { return _sortDirection; }

            set
            {
                _sortDirection = value;
                View.SetSortColumn( SortColumn, SortDirection );
                Invalidate();
            }
        }

        /// <summary>
        /// Goes through the SortDirection setter, so the view re-sorts and the grid repaints.
        /// </summary>
        public          void              ToggleSortDir ( )
        {
            if ( this.SortDirection == SortDirection.Ascending )
                 this.SortDirection =    SortDirection.Descending;
            else 
                this.SortDirection = SortDirection.Ascending;
        }
        public          void              SetComparer(System.Collections.IComparer comparer, SortDirection direction)
        {
            View.SetComparer( comparer, direction);
        }
        /// <summary>
        /// A change raises SelectionChanged even though the current cell stays the same, because
        /// IsSelected now reports a different set of cells.
        /// </summary>
        public          SelectionMode     SelectionMode
        {
            get                             { return _selectionMode; }

            set 
            {
                if ( _selectionMode != value )
                {
                    _selectionMode = value;
                    OnSelectionChanged( EventArgs.Empty );
                    Invalidate();
                }

            }
        }

        /// <summary>
        /// Any value other than the editor's own cell closes and commits the open editor first.
        /// </summary>
        public          Point             Selection
        {
            get                             { return _selection; }

            set
            {
                if (value != _editorCell)
                    LeaveEditor();
                
                if ( value == NoSelection )
                {
                    _selectionList.Clear();
                    _selection = value;
                    OnSelectionChanged( EventArgs.Empty );
                    Invalidate();
                }
                else if ( _selectionList.Count > 1 || value != _selection )
                {
                    // ModifierKeys must equal the flag exactly, so Ctrl+Shift falls through to the
                    // plain single-row branch.
                    if (Control.ModifierKeys == Keys.Control)
                    {
                        if (_selectionList.Contains(value.Y))
                            _selectionList.Remove(value.Y);
                        else
                            _selectionList.Add(value.Y);
                     }
                     else if (Control.ModifierKeys == Keys.Shift)
                     {
                        // The range runs from the anchor row, or row 0 when there is none, to the
                        // clicked row in either order. With anchor 3, clicking row 7 selects rows
                        // 3 to 7 and clicking row 1 selects rows 1 to 3.
                        _selectionList.Clear();
                        int last = _lastClickRow > -1 ? _lastClickRow : 0;
                        int firstRow = Math.Min(last, value.Y);
                        int lastRow = Math.Max(last, value.Y);
                        for (int i = firstRow; i <= lastRow; i++)
                                _selectionList.Add(i);
                     }
                     else
                     {
                           _selectionList.Clear();
                           _selectionList.Add(value.Y);
                     }

                    // After Ctrl toggles the row off, the current cell moves to the last row still
                    // in the list. If the list is now empty, the current cell is the clicked cell.
                    if (_selectionList.Contains(value.Y) || _selectionList.Count == 0)
                        _selection = new Point(value.X, value.Y);
                     else
                        _selection = new Point(value.X, _selectionList[_selectionList.Count - 1]);

                     // Shift selections leave the anchor in place, so successive Shift clicks all
                     // extend from the same row.
                     if (Control.ModifierKeys != Keys.Shift)
                            _lastClickRow = _selection.Y;
                    // The cell is scrolled into view before listeners are told, so handlers see
                    // the final scroll position.
                    EnsureCellVisible ( _selection );
                    OnSelectionChanged( EventArgs.Empty );
                    Invalidate();
                }
            }
        }

        public          SelectionList     Selections => _selectionList;

        /// <summary>
        /// Row mode asks the selection list about the row, Column mode counts every row of the
        /// current column, SingleCell matches only the current cell, and None or any other mode
        /// selects nothing.
        /// </summary>
        public          bool              IsSelected            ( int row, int column )
        {
            switch ( _selectionMode )
            {
                case SelectionMode.None:
                    return false;
                case SelectionMode.Row:
                    return _selectionList.Contains( row.ToString() );
                case SelectionMode.Column:
                    return Selection.X == column;
                case SelectionMode.SingleCell:
                    return Selection.Y == row && Selection.X == column;
                default:
                    return false;
            }
        }

        /// <summary>
        /// With no editor, _editorCell is (-1, -1), which matches no real cell.
        /// </summary>
        public          bool              IsBeingEdited         ( int row, int column )
        {
            return row == _editorCell.Y && column == _editorCell.X;
        }

        public          bool              IsRowBeingEdited      ( int row )
        {
            return row == _editorCell.Y;
        }

        /// <summary>
        /// Commits any editor, then puts every row index from 0 to RowCount - 1 in the list. With
        /// RowCount 0 the list stays empty, yet the current cell still becomes (0, 0) when none was
        /// set.
        /// </summary>
        public          void              SelectAll             ( )
        {
            LeaveEditor();

            _selectionList.Clear();

            for ( int i = 0; i < RowCount; i++ )
                _selectionList.Add( i );

            if ( _selection == NoSelection )
            {
                _selection = new Point( 0, 0 );
                OnSelectionChanged( EventArgs.Empty );
            }

            Invalidate();
        }

        /// <summary>
        /// The view is queried before the list is cleared because the query is given the current
        /// list; returned indices at or beyond RowCount are dropped.
        /// </summary>
        public          void              SelectByBaselineObject( )
        {
            Collection<int> simList = _view.GetSimilarBaseObject(_selectionList);

            LeaveEditor();

            _selectionList.Clear();

            foreach (int rowindex in simList)
            {
                if(rowindex < RowCount)
                    _selectionList.Add (rowindex);
            }

            if ( _selection == NoSelection )
            {
                _selection = new Point( 0, 0 );
                OnSelectionChanged( EventArgs.Empty );
            }

            Invalidate();
        }

        public          Rectangle         DrawArea => _drawArea;

        /// <summary>
        /// The width is measured once from a sample string plus 4 pixels and cached, so a later
        /// font change does not re-measure it; 0 is returned while row headings are hidden.
        /// </summary>
        public          int               RowHeadingWidth      
                                                               {
            get
            {
                if ( _rowHeadingWidth == 0 )
                    _rowHeadingWidth = TextRenderer.MeasureText( "SYMBOL",  this.Font).Width + 4;

                return  RowHeadingsVisible ?
                                _rowHeadingWidth : 0;
            }
                                                               }
        /// <summary>
        /// The height is the text height plus 4 pixels times the truncated dpiScale, cached after
        /// the first measurement, and 0 while column headings are hidden.
        /// </summary>
        public          int               ColumnHeadingHeight
        {
            get
            {
                if ( _columnHeadingHeight == 0 )
                    _columnHeadingHeight = TextRenderer.MeasureText("TEST", this.Font ).Height + 4 * (int)Common.Utils.dpiScale;
                return ColumnHeadingsVisible ?
                                _columnHeadingHeight : 0;
            }
        }

        /// <summary>
        /// These positions are virtual pixels from the first row or column, before scrolling and
        /// headings are applied; asking for the start of index RowCount or ColumnCount gives the
        /// total extent, as OnPaint and UpdateScrollBars do.
        /// </summary>
        public          int               GetRowTop             ( int row )
        {
            return RowMetrics.ColumnStart(row);
        }

        public          int               GetColumnLeft        ( int column)
        {
            return ColumnMetrics.ColumnStart (column);
        }

        public          int               GetRowHeight          ( int row )
        {
            return RowMetrics.ColumnSize(row);
        }

        public          int               GetColumnWidth       ( int column )
        {
            return ColumnMetrics.ColumnSize ( column );
        }

        /// <summary>
        /// VirtualToCol and VirtualToRow return -1 before the first cell and the count past the
        /// last, and both cases become NoSelection. With 5 columns, a point right of the last
        /// column maps to column 5 and is rejected.
        /// </summary>
        public          Point             GetCellFromWindow     ( Point p )
        {
            int column  = WindowToCol ( p.X );
            int row     = WindowToRow ( p.Y );

            if (    column < 0 || 
                    row < 0 || 
                    column == ColumnCount || 
                    row == RowCount )
            {
                return NoSelection;
            }

            return  new Point ( column, row );
        }

        #endregion
        #region  Private methods

        /// <summary>
        /// Converts a client x to a virtual x by adding the scroll offset and removing the row
        /// heading and the border inset. With x = 150, a scroll of 200, a heading width of 60 and
        /// an inset of 2, the virtual x is 288.
        /// </summary>
        private         int               WindowToCol           ( int x )
        {
            return  VirtualToCol( x + GetHorzScroll() - RowHeadingWidth - _drawArea.Left );
        }

        private         int               WindowToRow           ( int y )
        {
            return  VirtualToRow( y + GetVertScroll() - ColumnHeadingHeight - _drawArea.Top );
        }

        /// <summary>
        /// Negative positions give -1, and results beyond the last column are clamped to
        /// ColumnCount, which callers treat as past the end.
        /// </summary>
        private         int               VirtualToCol          ( int x )
        {
            if ( x < 0 )
                return -1;
            
            x = ColumnMetrics.FindColumn(x);

            if ( x < 0 )
                return -1;
            
            if ( x > ColumnCount )
                return ColumnCount;

            return x;
        }

        private         int               VirtualToRow          ( int y )
        {
            if ( y < 0 )
                return -1;

            y = RowMetrics.FindColumn(y);

            if ( y < 0 )
                return -1;

            if ( y > RowCount )
                return RowCount;

            return y;
        }

        /// <summary>
        /// With column snapping, the bar value rounds to the nearer column edge, and a tie goes
        /// right. With columns starting at 0, 65 and 130 and a value of 100, the distances are 35
        /// and 30, so the offset becomes 130.
        /// </summary>
        private         int               GetHorzScroll         ( )
        {
            int horzScroll = hScrollBar.Value;

            if (( _snapGrid & SnapStyle.Column ) == SnapStyle.Column )
            {
                int     column      = VirtualToCol( horzScroll );
                if ( column < 0 )
                    column = 0;
                int     near1       = GetColumnLeft( column );
                int     near2       = GetColumnLeft( column + 1 );

                if ( horzScroll - near1 >= near2 - horzScroll )
                    return near2;
                return near1;
            }
            return horzScroll;
        }

        /// <summary>
        /// Row snapping works the same way with row tops; the bar value is returned unchanged when
        /// row snapping is off.
        /// </summary>
        private         int               GetVertScroll         ( )
        {
            int vertScroll = vScrollBar.Value;

            if ( ( _snapGrid & SnapStyle.Row ) == SnapStyle.Row )
            {
                int row         = VirtualToRow ( vertScroll );
                int near1       = GetRowTop( row );
                int near2       = GetRowTop( row + 1 );

                if ( vertScroll - near1 >= near2 - vertScroll )
                    return near2;

                return near1;
            }

            return vertScroll;
        }

        /// <summary>
        /// Measures the formatted text of every row with that cell's font and the heading with the
        /// control font plus 4 pixels, starting from a minimum of 10, and adds 1; the cost grows
        /// with RowCount.
        /// </summary>
        public virtual  int               IdealColumnSize       ( int column )
        {
            // Take maximum width of cellString in column
            float max = 10.0F;

            using ( Graphics g = CreateGraphics( ) )
            {
                for ( int row = 0; row < RowCount; row++ )
                {
                    string cellString = CellText ( row, column );
                    CellFormat format = View.GetFormat(row, column);
                    SizeF sf = g.MeasureString ( cellString, format.Font );
                    if ( sf.Width > max )
                        max = sf.Width;
                }

                string heading = View.GetHeading ( column, HeadingType.Column );
                SizeF headingSize = g.MeasureString ( heading ?? "", Font ); 
                if ( headingSize.Width + 4 > max ) //Length of columns
                    max = headingSize.Width + 4;
            }

            return 1 + (int) max;
        }

        /// <summary>
        /// Only points in the heading band qualify. The point one pixel left of the pointer is
        /// tested against both edges of the column under it, within 2 pixels, and the result is the
        /// column whose right edge was hit. If column 2 spans 200 to 265 on screen, x 265 gives 2,
        /// while x 202 gives 1, the right edge of column 1.
        /// </summary>
        private         int                OverColumnSplitter   ( Point point )
        {
            if ( !ColumnMetrics.AllowManualResize )
                return -1;

            int horzScroll = GetHorzScroll();
            int vertScroll = GetVertScroll();
            int xOffs = RowHeadingWidth - horzScroll;
            int yOffs = ColumnHeadingHeight - vertScroll;
            int result = -1;
            bool inColumnHeading = point.Y  < ColumnHeadingHeight;
            int col = point.X - 1;

            if ( inColumnHeading )
            {
                int left  = Math.Max ( WindowToCol ( col ), 0 );
                int right = Math.Min ( left + 1, ColumnCount );
                int leftEdge = GetColumnLeft( left ) + xOffs;
                int rightEdge = GetColumnLeft( right ) + xOffs;
                int threshold = 2;

                if ( rightEdge - col <= threshold )
                    result = right - 1;
                else if ( col - leftEdge <= threshold )
                    result = left - 1;
            }

            // Hitting the left edge of column 0 yields -1, and indices outside the columns are
            // reported as no splitter.
            if ( result < 0 || result >= ColumnCount )
                result = -1;

            return result;
        }

        /// <summary>
        /// Only points in the row heading area qualify. Within 2 pixels of a row's top edge the row
        /// above is returned, and within 2 pixels of its bottom edge the row itself, so both
        /// results name the row whose bottom edge is dragged.
        /// </summary>
        private         int               OverRowSplitter      ( Point point )
        {
            if ( !_rowMetrics.AllowManualResize )
                return -1;

            int horzScroll = GetHorzScroll();
            int vertScroll = GetVertScroll();
            int xOffs = RowHeadingWidth;
            int yOffs = ColumnHeadingHeight - vertScroll;
            int result = -1;

            if ( point.X < RowHeadingWidth )
            {
                int row         = WindowToRow ( point.Y );
                int splitTop    = GetRowTop( row ) + yOffs;
                int splitBottom = GetRowTop( row + 1 ) + yOffs;
                int threshold   = 2;

                if ( Math.Abs ( ( point.Y - splitTop ) ) <= threshold )
                    result = row - 1;
                else if ( Math.Abs ( (splitBottom - point.Y) ) <= threshold )
                    result = row;
            }

            if ( result >= RowCount )
                result = -1;
            return result;
        }

        /// <summary>
        /// Returns the index of the column boundary, from 0 to ColumnCount, nearest to the client
        /// x, comparing the left and right edges of the column under it; a tie goes right. Dragged
        /// headings are dropped at this boundary.
        /// </summary>
        private         int                NearestSplitter      ( ColumnMetrics metrics, int position )
        {
            int horzScroll  = GetHorzScroll();
            int xOffs       = RowHeadingWidth - horzScroll;
            int left        = Math.Max ( WindowToCol ( position ), 0 );
            int right       = Math.Min ( left + 1, ColumnCount );
            int splitLeft   = metrics.ColumnStart ( left ) + xOffs;
            int splitRight  = metrics.ColumnStart ( right ) + xOffs;

            if ( Math.Abs ( splitLeft - position ) < Math.Abs ( splitRight - position ) )
                return left;
            return right;
        }

        #endregion
        #region  Painting

        /// <summary>
        /// Null cells give an empty string, and formattable values use the format string and
        /// provider of that cell's CellFormat; IdealColumnSize measures this text.
        /// </summary>
        public string CellText(int row, int column)
        {
            object cell = View.GetCell(row, column);
            CellFormat format = View.GetFormat(row, column);

            if (cell == null)
                return "";
            else if (cell is IFormattable)
                return ((IFormattable)cell).ToString(format.FormatString, format.FormatProvider);
            else
                return cell.ToString();
        }
        /// <summary>
        /// Calculates the drawing area given the current window size and border style.
        /// </summary>
        private void UpdateDrawArea()
        {
            // An unlisted BorderStyle value leaves the previous rectangle in place. For a 225 by
            // 185 control with an unthemed Fixed3D border, the draw area is (2, 2, 221, 181).
            switch (BorderStyle)
            {
                default: return;
                case BorderStyle.Fixed3D:
                    if (_themed) _drawArea = new Rectangle(1, 1, Width - 3, Height - 3);
                    else _drawArea = new Rectangle(2, 2, Width - 4, Height - 4);
                    break;
                case BorderStyle.FixedSingle:
                    if (_themed) _drawArea = new Rectangle(1, 1, Width - 3, Height - 3);
                    else _drawArea = new Rectangle(1, 1, Width - 2, Height - 2);
                    break;
                case BorderStyle.None:
                    _drawArea = new Rectangle(0, 0, Width, Height);
                    break;
            }
        }

        /// <summary>
        /// Raises the PaintCell event.
        /// </summary>
        protected void      OnPaintCell ( PaintCellEventArgs e )
        {
            // Handlers run first and may take over the cell; the cell being edited gets only its
            // background so no text is drawn under the hosted editor.
            if ( PaintCell != null )
                PaintCell( this, e );

            if ( ! e.Handled )
            {
                e.DrawBackground ( );
                if ( ! IsBeingEdited ( e.Row, e.Column ) )
                    e.DrawText( e.Text );
            }
        }

        /// <summary>
        /// Layers are drawn back to front, so the sort arrow and border sit on top of the text.
        /// </summary>
        protected void      OnPaintHeading( PaintHeadingEventArgs e )
        {
            e.DrawBackground();

            e.DrawText ( e.Text );

            e.DrawSortArrow();

            e.DrawBorder();
        }

        /// <summary>
        /// One argument object is reused through NewState for every cell, and rows or columns of
        /// size zero are skipped as hidden.
        /// </summary>
        private void        PaintCells(Graphics g, int row1, int col1, int row2, int col2, int xoffs, int yoffs)
        {
            PaintCellEventArgs e = new PaintCellEventArgs ( this, g );
            Rectangle          r = new Rectangle ( 0, 0, 0, 0 );
            // On high-DPI displays the cells shift down by half the spare height of row 0, less
            // one pixel. With a row height of 24 and a text height of 18, integer division gives
            // 3, so the offset grows by 2.
            if (BelbeNix.Common.Utils.dpiScale > 1)
            {
                int rowHeight = GetRowHeight(0);
                Size s = TextRenderer.MeasureText("QQQ", this.Font);
                float muldiv = ( rowHeight - s.Height ) / 2;
                yoffs += (int)muldiv - 1;
            }
            for ( int row = row1; row < row2; row++ )
            {
                r.Height = GetRowHeight(row);
                if (r.Height != 0)
                {
                    r.Y = GetRowTop(row) + yoffs;
                    for (int col = col1; col < col2; col++)
                    {
                        r.Width = GetColumnWidth(col);
                        if (r.Width != 0)
                        {
                            r.X = GetColumnLeft(col) + xoffs;
                            e.NewState(row, col, r);
                            OnPaintCell(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the line under each row from the left edge of col1 to the left edge of col2, then
        /// the line right of each column over the row range; top and bottom first hold x positions
        /// and then y positions.
        /// </summary>
        private void        PaintGrid(Graphics g, int row1, int col1, int row2, int col2, int xoffs, int yoffs)
        {
            using ( Pen p = new Pen ( Color.LightGray ) )
            {
                p.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                p.EndCap   = System.Drawing.Drawing2D.LineCap.Square;

                int top =     GetColumnLeft( col1 ) + xoffs;
                int bottom =  GetColumnLeft( col2 ) + xoffs;

                for (int i = row1; i < row2; i++)
                {
                    int y = GetRowTop(i + 1) + yoffs;
                    g.DrawLine(Pens.LightGray, top, y, bottom, y);
                }

                top = GetRowTop(row1) + yoffs;
                bottom = GetRowTop(row2) + yoffs;

                for (int i = col1; i < col2; i++)
                {
                    int x = GetColumnLeft(i + 1) + xoffs;
                    g.DrawLine(Pens.LightGray, x, top, x, bottom);
                }
            }
        }

        /// <summary>
        /// Column headings are drawn at corner.Y and row headings at corner.X, so they stay in
        /// place while the cells scroll; when both are visible, the corner box is drawn last over
        /// their intersection.
        /// </summary>
        private void        PaintHeadings(Graphics g, int row1, int col1, int row2, int col2,
            int xoffs, int yoffs, Point corner, bool printing)
        {
            PaintHeadingEventArgs e = new PaintHeadingEventArgs(this, g, printing );

            if (ColumnHeadingsVisible)
            {
                Rectangle r = new Rectangle();

                r.Y = corner.Y;
                r.Height = ColumnHeadingHeight;

                for (int col = col1; col < col2; col++)
                {
                    r.Width = GetColumnWidth(col);
                    if (r.Width != 0)
                    {
                        r.X = GetColumnLeft(col) + xoffs;
                        e.NewState(col, HeadingType.Column, r);
                        OnPaintHeading(e);
                    }
                }
            }

            if (RowHeadingsVisible)
            {
                Rectangle r = new Rectangle();

                r.X = corner.X;
                r.Width = RowHeadingWidth;

                for (int row = row1; row < row2; row++)
                {
                    r.Height = GetRowHeight(row);
                    if (r.Height != 0)
                    {
                        r.Y = GetRowTop(row) + yoffs;
                        e.NewState(row, HeadingType.Row, r);
                        OnPaintHeading(e);
                    }
                }
            }

            if (RowHeadingWidth > 0 && ColumnHeadingHeight > 0)
            {
                Rectangle r = new Rectangle(corner, new Size(RowHeadingWidth,
                    ColumnHeadingHeight));
                e.NewState(0, HeadingType.Corner, r);
                OnPaintHeading(e);
            }
        }

        /// <summary>
        /// Computes the scroll offsets once and, under the SyncRoot lock, turns the clip rectangle
        /// into a cell range before painting cells, grid lines, headings and any heading-drag
        /// feedback; the scroll bar corner and the border are drawn after the lock is released.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            int     horzScroll      = GetHorzScroll();
            int     vertScroll      = GetVertScroll();
            int     xOffs           = RowHeadingWidth - horzScroll + _drawArea.Left;
            int     yOffs           = ColumnHeadingHeight - vertScroll + _drawArea.Top;
            Graphics g              = e.Graphics;

            lock ( SyncRoot )
            {
                int virtualWidth    = GetColumnLeft ( ColumnCount );
                int virtualHeight   = GetRowTop ( RowCount );

                // Points past the last column or row map to the count, so one is added to the end
                // index and the result is clamped.
                int     col1        = WindowToCol(e.ClipRectangle.Left);
                int     col2        = WindowToCol(e.ClipRectangle.Right) + 1;
                int     row1        = WindowToRow(e.ClipRectangle.Top);
                int     row2        = WindowToRow(e.ClipRectangle.Bottom) + 1;
 
                if (col1 == -1)
                    col1 = 0;
                if (row1 == -1)
                    row1 = 0;
                if (col2 > ColumnCount)
                    col2 = ColumnCount;
                col2 = ColumnCount;
                if (row2 > RowCount)
                    row2 = RowCount;
                
                // Cells and grid lines use offsets one pixel smaller than the headings.
                PaintCells  ( g, row1, col1, row2, col2, xOffs - 1, yOffs - 1 );
                PaintGrid   ( g, row1, col1, row2, col2, xOffs - 1, yOffs - 1 );
                PaintHeadings ( g, row1, col1, row2, col2, xOffs, yOffs, _drawArea.Location, false );

                //Paint the drag col header and the drag splitter
                if ( _dragColumn != -1 && _dragArmed )
                {
                    // The dragged heading is painted into a bitmap through the normal
                    // OnPaintHeading path, then blended at 70 percent opacity and 60 percent
                    // brightness, centred on the pointer at the top of the draw area.
                    PaintHeadingEventArgs e1 = new PaintHeadingEventArgs ( this, g, false );
                    Point               mp   = PointToClient ( Control.MousePosition );
                    int                 sp   = NearestSplitter ( ColumnMetrics, mp.X );
                    int                 x    = ColumnMetrics.ColumnStart ( sp ) + xOffs;

                    using ( Bitmap      b    = new Bitmap ( 
                                                        ColumnMetrics.ColumnSize(_dragColumn), 
                                                        ColumnHeadingHeight ) )
                    {
                        using ( Graphics g1 = Graphics.FromImage ( b ) )
                        {
                            e1.NewState ( g1 );
                            e1.NewState ( _dragColumn, 
                                          HeadingType.Column, 
                                          new Rectangle ( 0, 0, 
                                                          ColumnMetrics.ColumnSize(_dragColumn), 
                                                          ColumnHeadingHeight ) );
                            OnPaintHeading ( e1 );

                            DrawImageTranslucent(   g, b, 
                                                    mp.X - ColumnMetrics.ColumnSize(_dragColumn) / 2, 
                                                    _drawArea.Top, 0.7f, 0.6f );
                            // The shared argument object is pointed back at the screen Graphics
                            // before the bitmap Graphics is disposed.
                            e1.NewState ( g );
                        }
                    }

                    int y = ColumnHeadingHeight;
                    for ( int i = 1; i < 5; i++ )
                        g.DrawLine ( Pens.Red, x - i, y + i, x + i, y + i );
                    g.DrawLine ( Pens.Red, x, y, x, y + 1 );
                    g.FillRectangle ( Brushes.Red, x - 1, y + 5, 3, 4 );
                }
            }

            //Draw the little empty box
            if ( hScrollBar.Visible && vScrollBar.Visible )
            {
                // When both bars are visible, the square where they meet is filled with the system
                // control colour.
                int hs = hScrollBar.Size.Height;
                int vs = vScrollBar.Size.Height;

                g.FillRectangle ( SystemBrushes.Control, _drawArea.Right - vs, _drawArea.Bottom - hs, vs, hs );
            }

            //Draw the border
            if (_themed && BorderStyle != BorderStyle.None)
            {
                // The themed border is a white inner rectangle under a blue-grey outer one.
                g.DrawRectangle(Pens.White, 0, 0, Width - 2, Height - 2);
                using (Pen p = new Pen(Color.FromArgb(159, 181, 210)))
                    g.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
            }
            else
            {
                switch (BorderStyle)
                {
                    case BorderStyle.FixedSingle:
                        g.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
                        break;
                    case BorderStyle.Fixed3D:
                        ControlPaint.DrawBorder3D(g, 0, 0, Width, Height, Border3DStyle.Sunken);
                        break;
                }
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// The colour matrix starts as the identity, scales the red, green and blue channels by
        /// darkness and alpha by opacity. With 0.6 and 0.7, a pixel (200, 100, 50, 255) is drawn as
        /// about (120, 60, 30, 178).
        /// </summary>
        internal static void DrawImageTranslucent(Graphics g, Image image, int x, int y, float opacity, float darkness)
        {
            ColorMatrix colorMatrix = new ColorMatrix();
            colorMatrix.Matrix00 = darkness;
            colorMatrix.Matrix11 = darkness;
            colorMatrix.Matrix22 = darkness;
            colorMatrix.Matrix33 = opacity;
            int width = image.Width;
            int height = image.Height;

            using (ImageAttributes imageAttributes = new ImageAttributes())
            {
                imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                g.DrawImage(image, new Rectangle(x, y, width, height), 0, 0, width, height, GraphicsUnit.Pixel, imageAttributes);
            }
        }

        #endregion

        #region Event handlers

        private void View_DataChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// A change in row or column count changes the virtual extent, so the scroll bars are
        /// rebuilt before the repaint.
        /// </summary>
        private void View_SizeChanged(object sender, EventArgs e)
        {
            UpdateScrollBars();
            Invalidate();
        }

        /// <summary>
        /// View row indices become invalid once the view reorders, so each selected row and the
        /// current row are recorded as data rows before the sort.
        /// </summary>
        private void View_BeforeSort(object sender, EventArgs e)
        {
            _selectionListBeforeSort.Clear();

            for(int i=0; i < _selectionList.Count; i++)
                _selectionListBeforeSort.Add(_view.ForceToGetDataRow(_selectionList[i]));

            _selectionRowBeforeSort = _selection == NoSelection ? -1 : _view.ForceToGetDataRow(_selection.Y);
        }

        /// <summary>
        /// Each saved data row is mapped to its new view row, and rows no longer in the view are
        /// dropped. The current row moves only when its data row is found; otherwise it keeps its
        /// old index.
        /// </summary>
        private void View_AfterSort(object sender, EventArgs e)
        {
            _selectionList.Clear();

            for (int i = 0; i < _selectionListBeforeSort.Count; i++)
                if (_selectionListBeforeSort [ i ] != -1)
                {
                    int viewRow = _view.ViewRow(_selectionListBeforeSort[i]);
                    if (viewRow != -1)
                        _selectionList.Add(viewRow);
                }

            if (_selectionRowBeforeSort != -1)
            {
                int currentRow = _view.ViewRow(_selectionRowBeforeSort);
                if (currentRow != -1)
                    _selection = new Point(_selection.X, currentRow);
            }
        }
        #endregion
        #region Input handling

        /// <summary>
        /// Returning true for every key makes arrows, Enter, Tab and similar keys reach OnKeyDown
        /// instead of being used for form navigation.
        /// </summary>
        protected override bool IsInputKey(Keys key)
        {
            return true;
        }

        /// <summary>
        /// With no editor open, a previewed key is raised as this control's own key event and
        /// consumed if handled; with an editor open, it goes to the base handling so the editor
        /// receives it.
        /// </summary>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            if (_editor == null)
            {
                if ( ProcessKeyEventArgs ( ref m ) )
                    return true;
            }

            return base.ProcessKeyPreview(ref m);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
        }

        /// <summary>
        /// HandleKeyDown returns false only when the target cell lies outside the grid, for example
        /// Down on the last row. In that case, unless Shift is held, an editor opens on the current
        /// cell and receives the same key.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            mouseSelection = false;
            e.Handled = HandleKeyDown(e);

            if (!e.Handled)
            {
                if (Control.ModifierKeys != Keys.Shift)
                {
                    if (Selection.X >= 0 && Selection.Y >= 0)
                    {
                        StartEditor(Selection.Y, Selection.X);
                        if (_editor != null)
                            _editor.OnKeyDown(e);
                        e.Handled = true;
                    }
                }

            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Lets a hosted editor pass navigation keys back to the grid, with the same return value
        /// as HandleKeyDown.
        /// </summary>
        public bool EditorKeyDown(KeyEventArgs e)
        {
            return HandleKeyDown(e);
        }

        /// <summary>
        /// Computes the target cell from the key and returns whether the key was consumed. The
        /// selection moves only when the target differs from the current cell and lies inside the
        /// grid; otherwise the method returns false.
        /// </summary>
        private bool HandleKeyDown(KeyEventArgs e)
        {
            bool    result  = false;
            Point   cell    = Selection;

            switch (e.KeyCode)
            {
                case Keys.Escape:
                    CancelEditor();
                    result = true;
                    break;
                // Enter commits the editor and moves down a row. While a new row is being
                // inserted, an empty cell keeps the selection in place, and a filled one opens the
                // editor on the next row.
                case Keys.Enter:
                    LeaveEditor();
                    cell = new Point(Selection.X, Selection.Y + 1);
                    result = true;
                    if(GridData.InInsertingNowRow)
                    {
                        int column = (SelectionMode == SelectionMode.Row) ? Selection.X : cell.X;
                        var cellValue = _view.GetCell(Selection.Y, column);
                        if (cellValue == null || cellValue.ToString() == "")
                            cell = new Point(Selection.X, Selection.Y); 
                        else
                            StartEditor(cell.Y, column);
                    }
                    break;
                case Keys.Up:
                    cell    = new Point ( Selection.X, Selection.Y - 1 );
                    result  = true;
                    break;
                case Keys.Down:
                    cell = new Point(Selection.X, Selection.Y + 1);
                    result = true;
                    break;
                case Keys.Left:
                    cell    = new Point( Selection.X - 1, Selection.Y );
                    result  = true;
                    break;
                case Keys.Right:
                    cell = new Point(Selection.X + 1, Selection.Y);
                    result = true;
                    break;
                case Keys.Home:
                    cell = new Point(0, 0);
                    result = true;
                    break;
                case Keys.End:
                    cell = new Point(ColumnCount - 1, RowCount - 1);
                    result = true;
                    break;
                // If the current row is below the top visible row, the selection jumps to that
                // row; otherwise it moves back about one page and always at least one row. With
                // 20-pixel rows, a 200-pixel area and row 30 at the top, the top of row 31 is 620,
                // 620 - 200 = 420 falls in row 21, and the target is row 22.
                case Keys.PageUp:
                    if ( Selection.Y > 0 )
                    {
                        int     row     = Selection.Y;
                        int     drawH   = _drawArea.Height - ColumnHeadingHeight;
                        int     topRow = VirtualToRow( GetVertScroll() );
                        if ( row > topRow )
                            cell = new Point ( Selection.X, Math.Max ( 0, topRow ) );
                        else
                        {
                            topRow = VirtualToRow( GetRowTop ( row + 1 ) - drawH ) + 1;
                            if ( topRow > row - 1 )
                                topRow = row - 1;

                            cell = new Point ( Selection.X, Math.Max( 0, topRow ) );
                        }
                    }
                    result = true;
                    break;
                // If the current row is above the last fully visible row, it jumps there;
                // otherwise it moves about one page further and always at least one row, clamped
                // to the last row. With 20-pixel rows, a scroll of 0 and a 200-pixel area, offset
                // 200 is row 10, so the last fully visible row is 9.
                case Keys.PageDown:
                    if ( Selection.Y > -1 )
                    {
                        if ( Selection.Y < RowCount - 1 )
                        {
                            int     row     = Selection.Y;
                            int     drawH   = _drawArea.Height - ColumnHeadingHeight;
                            int     botRow  = VirtualToRow( GetVertScroll() + drawH ) - 1;

                            if ( row < botRow )
                                cell = new Point ( Selection.X, Math.Min( botRow, RowCount - 1 ) );
                            else
                            {
                                botRow = VirtualToRow( GetRowTop ( row ) + drawH ) - 1;
                                if ( botRow < row + 1 )
                                    botRow = row + 1;

                                cell = new Point ( Selection.X, Math.Min( botRow, RowCount - 1 ) );
                            }
                        }
                    }
                    result = true;
                    break;
                case Keys.F2:
                    StartEditor();
                    result = true;
                    break;
                // Modifier keys and these editing keys are consumed without moving or opening an
                // editor.
                case Keys.ShiftKey:
                case Keys.ControlKey:
                case Keys.Space:
                case Keys.Delete:
                case Keys.Add:
                case Keys.Subtract: result = true; break;
                // Ctrl with A, C or W is consumed with no other effect. Other letters, Ctrl
                // combinations included, search from the current row in the search column for the
                // key name, such as "K", and a match selects column 0 of that row.
                case Keys.A:
                case Keys.B:
                case Keys.C:
                case Keys.D:
                case Keys.E:
                case Keys.F:
                case Keys.G:
                case Keys.H:
                case Keys.I:
                case Keys.J:
                case Keys.K:
                case Keys.L:
                case Keys.M:
                case Keys.N:
                case Keys.O:
                case Keys.P:
                case Keys.Q:
                case Keys.R:
                case Keys.S:
                case Keys.T:
                case Keys.U:
                case Keys.V:
                case Keys.W:
                case Keys.X:
                case Keys.Y:
                case Keys.Z:
                    {
                        if (e.Control)
                        {
                            if (e.KeyCode == Keys.A || e.KeyCode == Keys.C || e.KeyCode == Keys.W)
                            {
                                result = true;
                                break;
                            }
                        }

                        int row = _view.GetRowByPrex(Selection.Y, _searchColumn, e.KeyCode.ToString());
                        if (row != -1)
                            cell = new Point(0, row);
                        result = true;
                        break;
                    }
                // Every other key is consumed without moving, so it does not open an editor in
                // OnKeyDown.
                default:
                    result = true;
                    break;
            }

            if ( cell != Selection )
            {
                if (cell.X < 0 || cell.X >= ColumnCount || cell.Y < 0 || cell.Y >= RowCount)
                    return false;

                // With Ctrl held, the list is emptied first, so the setter's Ctrl toggle leaves
                // the target as the only selected row.
                if (Control.ModifierKeys == Keys.Control)
                    _selectionList.Clear();

                Selection = cell;
                Invalidate();
            }

            return result;
        }

        #endregion

        #region Mouse handling

        /// <summary>
        /// A double click on a column splitter sets that column to its measured ideal width; when
        /// the last column fills the grid, its width is recomputed to match.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            int col = OverColumnSplitter ( PointToClient ( Control.MousePosition ) );

            if ( col >= 0 && col < ColumnCount )
            {
                int width = IdealColumnSize( col );

                ColumnMetrics.SetColumnSize ( col, width );

                if ( _lastColFillsGrid )
                    UpdateScrollBars( );

                Invalidate();
            }

            base.OnDoubleClick(e);
        }

        /// <summary>
        /// The editor is committed and focus taken before the press is handled, so the selection
        /// code sees no open editor.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            LeaveEditor();
            Focus();
            this.Select();

            if (e.Button == MouseButtons.Left )
                OnLeftMouseDown(  e );

            if ( e.Button == MouseButtons.Right )
                OnRightMouseDown ( e );

            base.OnMouseDown(e);
        }

        private         bool              MultiSelection       => _selectionList.Count > 1;

        /// <summary>
        /// Inside the cell area the press selects the cell, unless it lands on a selected row of a
        /// multi-row selection with no modifier; that collapse waits for OnMouseUp so the selection
        /// can still be dragged. Outside the cell area, a column splitter, then a row splitter,
        /// then a movable heading is armed, in that order.
        /// </summary>
        private         void              OnLeftMouseDown    ( MouseEventArgs e )
        {
            mouseSelection = true;
            Point clickPoint = new Point ( e.X, e.Y );

            // Click into grid ?
            _dragColumn = -1;
            _dragArmed = false;
            _dragStart = clickPoint;

            if (e.Y >= ColumnHeadingHeight + _drawArea.Top && e.X >= RowHeadingWidth + _drawArea.Left)
            {
                // inside grid

                if ( ! _drawArea.Contains( clickPoint ) )
                    return;

                Point cell = GetCellFromWindow ( clickPoint );

                bool cellSelected = IsSelected(cell.Y,cell.X);

                // This is computed before the selection changes, so it reflects the state at the
                // press.
                _firstTimeClick = !IsSelected(cell.Y, cell.X);

                if (      ! cellSelected || ! MultiSelection ||
                          Control.ModifierKeys == Keys.Control ||
                          Control.ModifierKeys == Keys.Shift
                )
                {
                    Selection = cell;

                    cell = Selection;
                }
            }
            else
            {
                // on a splitter ?
                if ( _dragRowSplitter == -1 && _dragColumn == -1 )
                {
                    // A column splitter is checked only while no row splitter drag is set;
                    // _dragColumn was just reset, so that part always holds here.
                    int split = OverColumnSplitter( clickPoint );
                    if ( split >= 0 && split < ColumnCount )
                    {
                        _dragColumnSplitter = split;
                        _dragInitSize = GetColumnWidth( split );
                    }
                }

                if ( _dragColumnSplitter == -1 && _dragColumn == -1 )
                {
                    int split = OverRowSplitter ( clickPoint );
                    if ( split >= 0 && split < RowCount )
                    {
                        _dragRowSplitter = split;
                        _dragInitSize = GetRowHeight( split );
                    }
                }

                if ( _dragColumnSplitter == -1 && _dragRowSplitter == -1 &&
                     e.Y < ColumnHeadingHeight + _drawArea.Top )
                {
                    // WindowToCol may return -1 or ColumnCount here, and the view's CanMoveColumn
                    // decides whether such an index can be dragged.
                    int dragCol = WindowToCol ( e.X );

                    // Else think about a drag
                    if ( View.CanMoveColumn( dragCol ) )
                        _dragColumn = WindowToCol( e.X );
                }
            }

            Invalidate();
        }

        /// <summary>
        /// A right press on a row outside the selection selects it, while a press inside keeps a
        /// multi-row selection; the press point is recorded so a right drag can raise ItemDrag.
        /// </summary>
        private         void              OnRightMouseDown    ( MouseEventArgs e )
        {
            Point cell = GetCellFromWindow( new Point( e.X, e.Y) );

            if (cell != NoSelection && !_selectionList.Contains(cell.Y))
                Selection = cell;

            _dragStart = new Point(e.X, e.Y);
        }

        /// <summary>
        /// Arms a drag once the pointer passes the system drag distance and captures the mouse. A
        /// splitter drag resizes live with a synchronous Refresh, a heading drag repaints only the
        /// heading band plus 10 pixels for the marker, and with no drag the cursor shows whether a
        /// splitter is under the pointer.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point movePoint = new Point ( e.X, e.Y );

            if ( Control.MouseButtons == MouseButtons.Left ||
                 Control.MouseButtons == MouseButtons.Right )
            {
                if ( _dragStart != Point.Empty )
                {
                    Size d = SystemInformation.DragSize;

                    if ( Math.Abs( e.X - _dragStart.X ) >= d.Width || Math.Abs( e.Y - _dragStart.Y) >= d.Height )
                        _dragArmed = true;

                    if ( _dragArmed )
                    {
                        Capture = true;
                        if ( _dragColumnSplitter == -1 && 
                             _dragRowSplitter == -1 && 
                             _dragColumn == -1 )
                        {
                            Point cell = GetCellFromWindow ( _dragStart );
                            OnItemDrag ( new ItemDragEventArgs ( e.Button, cell ) );
                        }
                    }
                }
            }

            if ( _dragColumnSplitter != -1 )
            {
                if ( _dragArmed )
                {
                    saveColumnMetric = true;
                    // The new size is the size at the press plus the pointer movement, floored at
                    // 0. From 80 pixels with a press at x 300, moving to 260 gives 40, and moving
                    // to 200 gives 0 rather than -20.
                    int width = Math.Max( 0, _dragInitSize + e.X - _dragStart.X );

                    ColumnMetrics.SetColumnSize( _dragColumnSplitter, width );
                    UpdateScrollBars();
                    Refresh();
                }
            }
            else if ( _dragRowSplitter != -1 )
            {
                if ( _dragArmed )
                {
                    int height = Math.Max(0, _dragInitSize + e.Y - _dragStart.Y);
                    RowMetrics.SetColumnSize(_dragRowSplitter, height);
                    UpdateScrollBars();
                    Refresh();
                }
            }
            else if ( _dragColumn != -1 && _dragArmed )
            {
                Invalidate ( new Rectangle ( 0, 0, Width, ColumnHeadingHeight + 10 ) );
            }
            else if ( OverColumnSplitter ( movePoint ) >= 0 )
                Cursor = Cursors.VSplit;
            else if ( OverRowSplitter ( movePoint ) >= 0 )
                Cursor = Cursors.HSplit;
            else
                Cursor = Cursors.Default;

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Reads the JSON dictionary and applies the width stored under the keys "0" to "n - 1".
        /// Any exception, such as a missing key from the dictionary indexer, returns false, and
        /// widths already applied before the failure stay set.
        /// </summary>
        public          bool              loadMetric()
        {
            if (MetricFileName.Length > 0)
            {
                // The path is the settings folder and the file name joined by a backslash.
                string filePath = Common.Utils.defaultSettingPath + "\\" + MetricFileName;

                if (File.Exists(filePath))
                {
                    try
                    {
                        string FileContent = File.ReadAllText(filePath);

                        metricDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(FileContent);
                        for (int i = 0; i < metricDict.Count; i++)
                            _columnMetrics.SetColumnSize(i, Common.Utils.getInt(metricDict[i.ToString()]));

                        return true;
                    }
                    catch(Exception)
                    {
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs after a splitter drag has set the flag and then writes on every later mouse
        /// release. The first write adds a key for each column; later writes assign through the
        /// indexer, which also adds keys missing from a loaded file. A write failure is not caught
        /// here and propagates to OnMouseUp.
        /// </summary>
        private         void              saveMetric()
        {
            if (saveColumnMetric && MetricFileName.Length > 0)
            {
                string filePath = Common.Utils.defaultSettingPath + "\\" + MetricFileName;

                if (metricDict.Count == 0)
                {
                    for (int i = 0; i < ColumnMetrics.Count; i++)
                        metricDict.Add(i.ToString(), ColumnMetrics.ColumnSize(i).ToString());
                }
                else
                {
                    for (int i = 0; i < ColumnMetrics.Count; i++)
                        metricDict[i.ToString()] = ColumnMetrics.ColumnSize(i).ToString();
                }

                if (metricDict.Count > 0)
                {
                    string newFileContent = JsonConvert.SerializeObject(metricDict, Newtonsoft.Json.Formatting.Indented);
                    File.WriteAllText(filePath, newFileContent);
                }
            }
        }

        /// <summary>
        /// Saves widths first. For the left button it then handles a click (collapsing a multi-row
        /// selection or opening an editor), ends any splitter drag, sorts on a heading click,
        /// completes a column move, and disarms the drag last.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            saveMetric();
            Point clickPoint = new Point(e.X, e.Y);

            // EDIT
            if ( e.Button == MouseButtons.Left )
            {
                //Row selection
                if (!_dragArmed )
                {
                    // The cell comes from the press point, not the release point, so a release off
                    // the pressed cell still acts on it.
                    Point cell = GetCellFromWindow(_dragStart);
                    if (IsSelected(cell.Y, cell.X) && MultiSelection &&
                       Control.ModifierKeys != Keys.Control &&
                       Control.ModifierKeys != Keys.Shift)  
                    {
                             Selection = cell;
                     }
                   
                    // On the last row of an editable view, a first click is enough to open the
                    // editor.
                    bool last = cell.Y == View.RowCount - 1 && !View.ReadOnly;

                    // The editor opens only for a single selection, with no Ctrl or Shift, on a
                    // real cell, when the press hit a cell that was already selected or the last
                    // row.
                    if (     (!_firstTimeClick | last) && !MultiSelection &&
                          Control.ModifierKeys != Keys.Control &&
                          Control.ModifierKeys != Keys.Shift &&
                          cell.X >= 0 && cell.Y >= 0 )
                    {
                        int column = (SelectionMode == SelectionMode.Row) ? cell.X : cell.X;
                        if(View.GetCellEditor(cell.Y, column) != null)
                            StartEditor(cell.Y, column);
                    }
                }

                Capture = false;
                _dragColumnSplitter = -1;
                _dragRowSplitter = -1;
                _dragStart = Point.Empty;

                //Column sorting
                if (     ! _dragArmed && 
                         clickPoint.Y < ColumnHeadingHeight && 
                         Cursor == Cursors.Default )
                {
                    // A heading click sorts only if nothing was dragged and the cursor is the
                    // default, which rules out presses on a splitter, since OnMouseMove shows
                    // VSplit there; clicking the sort column again reverses the direction.
                    int col = WindowToCol ( clickPoint.X );

                    if ( col >= 0 && col < ColumnCount && View.CanSortColumn ( col ) )
                    {
                        if ( col == SortColumn )
                             ToggleSortDir ( );
                        else
                            SortColumn = col;

                        if ( SortInfoChanged != null )
                            SortInfoChanged( this, EventArgs.Empty );
                    }
                }

                //If one columnheader was dragged, handle this event:
                if ( _dragArmed && _dragColumn != -1 )
                {
                    // The boundary nearest the release is the drop slot; a slot right of the
                    // dragged column is reduced by one because removing the column shifts the
                    // later ones left. Dragging column 1 to boundary 4 moves it to index 3, and
                    // the view and the widths move together.
                    int split = NearestSplitter(ColumnMetrics, e.X);                
                    if ( split > _dragColumn )
                        split--;

                    View.MoveColumn ( _dragColumn, split );
                    ColumnMetrics.MoveColumn ( _dragColumn, split );
                    _dragColumn = -1;
                    Invalidate();
                }

                _dragArmed = false;
            }

            base.OnMouseUp(e);
        }
        #endregion

        /// <summary>
        /// Each wheel event scrolls by SmallChange times the system lines per notch, using only the
        /// sign of Delta, and the value is clamped between 0 and Maximum - LargeChange. From 100
        /// with 3 lines and a positive delta, the new value is 100 - 48 = 52.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {          
            int lines = System.Windows.Forms.SystemInformation.MouseWheelScrollLines;
            int newVertScrollvalue = vScrollBar.Value - this.vScrollBar.SmallChange * Math.Sign(e.Delta) * lines;

            if (newVertScrollvalue > this.vScrollBar.Maximum - this.vScrollBar.LargeChange)
                newVertScrollvalue  = this.vScrollBar.Maximum - this.vScrollBar.LargeChange;

            if (newVertScrollvalue < 0)
                newVertScrollvalue = 0;

            this.vScrollBar.Value = newVertScrollvalue;

            Invalidate();
        }
        /// <summary>
        /// Losing or gaining focus repaints the whole control.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected virtual void OnItemDrag( ItemDragEventArgs e )
        {
            if ( ItemDrag != null )
                ItemDrag ( this, e );
        }

        protected virtual void OnSelectionChanged( EventArgs e )
        {
            if ( SelectionChanged != null )
                SelectionChanged ( this, e );
        }
        #region  Editor stuff
        /// <summary>
        /// Starts editing the current cell.
        /// </summary>
        public void StartEditor()
        {
            // Does nothing when there is no current cell.
            if (Selection != NoSelection)
                StartEditor(Selection.Y, Selection.X);
        }

        public void StartEditor(int row, int column)
        {
            StartEditor(row, column, null);
        }

        /// <summary>
        /// Does nothing on a read-only view, and a null editor from the view means the cell is not
        /// editable. The editor must be a Control, or the cast throws. It is moved from any other
        /// parent into this grid and placed one pixel inside the cell, after EnsureCellVisible so
        /// the scroll offsets are current.
        /// </summary>
        public void StartEditor(int row, int column, string newText)
        {
            if (View.ReadOnly)
                return;

            _editor = View.GetCellEditor(row, column);
            if (_editor != null)
            {
                _editorCell = new Point(column, row);

                EnsureCellVisible(_editorCell);
                Control   control = (Control)_editor;
                if (control.Parent != null && control.Parent != this)
                    control.Parent.Controls.Remove(control);

                Controls.Add(control);

                int horzScroll =    GetHorzScroll();
                int vertScroll =    GetVertScroll();
                int xOffs =         RowHeadingWidth - horzScroll + _drawArea.Left;
                int yOffs =         ColumnHeadingHeight - vertScroll + _drawArea.Top;

                _editor.StartEditor(this, new Rectangle(xOffs + GetColumnLeft(column),
                        yOffs + GetRowTop(row), GetColumnWidth(column) - 1,
                        GetRowHeight(row) - 1), row, column, newText);
            }
        }

        /// <summary>
        /// The field is cleared before the editor's LeaveEditor runs, so a call back into this
        /// method from the editor finds no editor and does nothing.
        /// </summary>
        public void LeaveEditor()
        {
            _editorCell = NoSelection;

            if (_editor != null)
            {
                ICellEditor editor = _editor;
                _editor = null;
                editor.LeaveEditor();
                Invalidate();
            }
        }

        /// <summary>
        /// Unlike LeaveEditor, the editor's CancelEditor is called while the field still refers to
        /// it, and the field is cleared afterwards.
        /// </summary>
        public void CancelEditor()
        {
            _editorCell = NoSelection;

            if (_editor != null)
            {
                _editor.CancelEditor();
                _editor = null;
                Invalidate();
            }
        }
        #endregion
        #region Resize
        /// <summary>
        /// The draw area must be updated before the scroll bars, which are sized from it; Refresh
        /// then paints synchronously.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            UpdateDrawArea();
            UpdateScrollBars();
            base.OnResize(e);
            Refresh();
        }

        /// <summary>
        /// Commits any editor, because cell positions may move. Computes the virtual extent of the
        /// cells, decides which bars are needed (each bar takes room from the other), optionally
        /// stretches the last column, then sizes, places and clamps both bars.
        /// </summary>
        private void UpdateScrollBars()
        {
            LeaveEditor();

            // Get system vert scrollbar width
            int vertScrollBarWidth = SystemInformation.VerticalScrollBarWidth;

            // The bar width is never below 17 pixels, the designer size of both bars.
            if (vertScrollBarWidth < 17)
                vertScrollBarWidth = 17;

            if (vScrollBar.Size.Width != vertScrollBarWidth)
            {
                vScrollBar.Size = new Size(vertScrollBarWidth, vScrollBar.Size.Height);
                hScrollBar.Size = new Size(hScrollBar.Size.Width, vertScrollBarWidth);
            }
            // Get size of dataset
            int virtualWidth    = ColumnCount == 0 ? 0 : GetColumnLeft ( ColumnCount ) - 1;
            // The extent is the start of the position after the last row minus one, or 0 when
            // there are no rows; columns are handled the same way.
            int virtualHeight   = RowCount == 0 ? 0 : GetRowTop ( RowCount ) - 1;
           

            // Get size of drawing area holes (width/height of first row/col)
            int holeWidth       = this._drawArea.Width - RowHeadingWidth;
                // The holes are the parts of the draw area left for cells beside the headings.
                int holeHeight      = this._drawArea.Height - ColumnHeadingHeight;

            bool    virtualWiderThanHole    = holeWidth <= virtualWidth;
            bool    virtualTallerThanHole   = holeHeight <= virtualHeight;

            if ( _lastColFillsGrid && ColumnCount > 0 )
            {
                // The last column takes the rest of the visible width, less the vertical bar when
                // rows overflow, and is never negative. With a 500-pixel hole, a 17-pixel bar and
                // the last column starting at 400, its width becomes 83; the horizontal extent is
                // then recomputed.
                int newLastColSize = holeWidth;

                if ( virtualTallerThanHole )
                    newLastColSize -= vScrollBar.Size.Width;

                int newLastColSizeleft = GetColumnLeft(ColumnCount - 1);
                int newSettingSize = newLastColSize - newLastColSizeleft;
                
                if(newSettingSize < 0)
                    newSettingSize = 0;

                ColumnMetrics.SetColumnSize( ColumnCount - 1, newSettingSize);

                // Recalc scrollbar settings

                virtualWidth        = ColumnCount == 0 ? 0 : GetColumnLeft ( ColumnCount ) - 1;

                holeWidth           = _drawArea.Width - RowHeadingWidth;

                virtualWiderThanHole = holeWidth <= virtualWidth;
            }

            // Calculate new scroll bar values
            hScrollBar.Maximum  = virtualWidth;
            // The step sizes are fixed at 65 and 16 pixels, whatever the actual cell sizes are.
            hScrollBar.SmallChange = 65;
            vScrollBar.Maximum  = virtualHeight;
            vScrollBar.SmallChange = 16;

            // A needed vertical bar narrows the area, which can make a horizontal bar necessary,
            // and the second test does the same the other way. With a 300-pixel hole, a 290-pixel
            // extent and rows overflowing, 300 - 17 = 283 is less than 290, so the horizontal bar
            // is shown too.
            if ( virtualTallerThanHole && ! virtualWiderThanHole )
                virtualWiderThanHole = holeWidth - vScrollBar.Size.Width < virtualWidth;

            if ( virtualWiderThanHole && ! virtualTallerThanHole )
                virtualTallerThanHole = holeHeight - hScrollBar.Size.Height < virtualHeight;

           int innerWidth       = holeWidth - ( virtualTallerThanHole ? vScrollBar.Size.Width : 0 );
           int innerHeight      = holeHeight - ( virtualWiderThanHole ? hScrollBar.Size.Height : 0 );
           int outerWidth       = _drawArea.Width - ( virtualTallerThanHole ? vScrollBar.Size.Width : 0 );
           int outerHeight      = _drawArea.Height - ( virtualWiderThanHole ? hScrollBar.Size.Height : 0 );

            // LargeChange is the visible cell extent, and at least 1.
            hScrollBar.LargeChange = Math.Max ( 1, innerWidth );
            hScrollBar.Size = new Size ( outerWidth, hScrollBar.Size.Height );
            hScrollBar.Location = new Point ( _drawArea.Left, _drawArea.Bottom - hScrollBar.Size.Height );
            vScrollBar.LargeChange = Math.Max ( 1, innerHeight );
            vScrollBar.Size = new Size ( vScrollBar.Size.Width, outerHeight );
            vScrollBar.Location = new Point ( _drawArea.Right - vScrollBar.Size.Width, _drawArea.Top );

            // Display scrollbars as necessary
            hScrollBar.Visible = virtualWiderThanHole;
            vScrollBar.Visible = virtualTallerThanHole;

            // Verify them
            if ( hScrollBar.Maximum - hScrollBar.Value + RowHeadingWidth + 1 < hScrollBar.Width )
                hScrollBar.Value = Math.Max ( 0, hScrollBar.Maximum - hScrollBar.Width + RowHeadingWidth + 1 );

            // The values are pulled back when the content left after the scroll offset is shorter
            // than the bar. With Maximum 999, height 300, heading 20 and value 800, 999 - 800 + 21
            // = 220 is less than 300, so the value becomes 999 - 300 + 21 = 720; the horizontal
            // bar is clamped the same way just above.
            if ( vScrollBar.Maximum - vScrollBar.Value + ColumnHeadingHeight + 1 < vScrollBar.Height )
                vScrollBar.Value = Math.Max ( 0, vScrollBar.Maximum - vScrollBar.Height + ColumnHeadingHeight + 1 );
        }
        #endregion

        /// <summary>
        /// Creates and anchors both bars, routes their Scroll events to one handler and sets the
        /// initial control size; UpdateScrollBars later replaces their sizes and positions.
        /// </summary>
        private void InitializeComponent()
        {
            this.hScrollBar                 = new System.Windows.Forms.HScrollBar();
            this.vScrollBar                 = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // 
            // hScrollBar
            // 
            this.hScrollBar.Anchor          = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.hScrollBar.Location        = new System.Drawing.Point(0, 168);
            this.hScrollBar.Name            = "hScrollBar";
            this.hScrollBar.Size            = new System.Drawing.Size(208, 17);
            this.hScrollBar.TabIndex        = 0;
            this.hScrollBar.Scroll          += new System.Windows.Forms.ScrollEventHandler(this.ScrollBar_Scroll);
            // 
            // vScrollBar
            // 
            this.vScrollBar.Anchor          = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vScrollBar.Location        = new System.Drawing.Point(208, 0);
            this.vScrollBar.Name            = "vScrollBar";
            this.vScrollBar.Size            = new System.Drawing.Size(17, 168);
            this.vScrollBar.TabIndex        = 1;
            this.vScrollBar.Scroll          += new System.Windows.Forms.ScrollEventHandler(this.ScrollBar_Scroll);
            // 
            // Grid
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.vScrollBar, this.hScrollBar });
            this.Name                       = "Grid";
            this.Size                       = new System.Drawing.Size(225, 185);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Scrolling moves cells under an open editor, so the editor is committed before the
        /// repaint.
        /// </summary>
        private void ScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            LeaveEditor();
            Invalidate();
        }
        #region Printing stuff

        #region Instance variables

        /// <summary>
        /// The 1-based number of the next page that PrintPage will print.
        /// </summary>
        private                 int                 _currentPage        ;
        /// <summary>
        /// The number of column strips, which is the number of pages across.
        /// </summary>
        private                 int                 _horzPages          ;
        private                 int                 _vertPages          ;
        private                 bool                _printReady         ;
        /// <summary>
        /// The first column of each column strip; _rows holds the first row of each row strip.
        /// </summary>
        private                 System.Collections.IList _columns      ;
        private                 System.Collections.IList _rows         ;
        /// <summary>
        /// The origin of the print area, with a size that covers only the cell area beside the
        /// headings.
        /// </summary>
        private                 Rectangle           _bounds             ;
#endregion

        /// <summary>
        /// Only resets the page and flags the geometry as stale, so the first PrintPage call
        /// computes it for that page's bounds.
        /// </summary>
        public void StartPrinting(int initPage)
        {
            _currentPage        = initPage;
            _printReady         = false;
        }

        /// <summary>
        /// Pages run across first and then down: index p maps to column strip p % _horzPages and
        /// row strip p / _horzPages. With 3 strips across and 2 down, page 5 is index 4, which is
        /// column strip 1 and row strip 1. It returns whether another page follows, and false
        /// without painting when the grid is empty.
        /// </summary>
        public bool PrintPage(PrintPageEventArgs pe, Rectangle gridBounds)
        {
            if (RowCount == 0 || ColumnCount == 0)
                return false;

            if (!_printReady)
                CalcPrintingGeometry(pe, gridBounds);

            int     page = _currentPage - 1; //Convert to 0 based index
            int     col  =  page % _horzPages;
            int     row  = page / _horzPages;
            int     col1 = (int)_columns[col];
            int     row1 = (int)_rows[row];
            int     col2 = col == _horzPages - 1 ? ColumnCount : (int)_columns[col + 1];
            int     row2 = row == _vertPages - 1 ? RowCount    : (int)_rows[row + 1];

            // top holds the virtual x of the page's first column and left the virtual y of its
            // first row; subtracting them moves that cell to the print origin beside the headings.
            int top = GetColumnLeft(col1);
            int left = GetRowTop(row1);

            Graphics g      = pe.Graphics;
            int xOffs       = (RowHeadingWidth + _bounds.Left) - top;
            int yOffs       = (ColumnHeadingHeight + _bounds.Top) - left;

            PaintCells      ( g, row1, col1, row2, col2, xOffs, yOffs );
            PaintGrid       ( g, row1, col1, row2, col2, xOffs, yOffs );
            PaintHeadings   ( g, row1, col1, row2, col2, xOffs, yOffs, _bounds.Location, true );

            _currentPage++;
            return _currentPage <= _horzPages * _vertPages;
        }

        /// <summary>
        /// Clears the strips so the next print recomputes the geometry.
        /// </summary>
        public void EndPrinting()
        {
            _columns = null;
            _rows      = null;
            _printReady = false;
        }

        private void CalcPrintingGeometry(PrintPageEventArgs pe, Rectangle gridBounds)
        {
            // _bounds keeps the origin of gridBounds, and its size is what remains for cells
            // beside the headings. The offsets in PrintPage add the headings to that origin.
            _bounds = new Rectangle(gridBounds.Left,
                                    gridBounds.Top,
                                    gridBounds.Width - RowHeadingWidth,
                                    gridBounds.Height - ColumnHeadingHeight);

            //Determine what rows and columns go on what pages
            _columns = new System.Collections.ArrayList();
            // Each page strip starts at the column found at (left of the current strip + printable
            // width). A column wider than the page still advances the strip by one column.
            for (int col = 0; col < ColumnCount; )
            {
                _columns.Add(col);

                int left = GetColumnLeft(col) + _bounds.Width;

                col = Math.Max(col + 1, VirtualToCol(left));
            }
            _horzPages = _columns.Count;

            _rows = new System.Collections.ArrayList();
            // Each row strip starts at the row that contains the offset one printable height below
            // the current strip's top. With 20-pixel rows and a height of 500, the strips start at
            // rows 0, 25 and 50; VirtualToRow clamps to RowCount, which ends the loop.
            for (int row = 0; row < RowCount; )
            {
                _rows.Add(row);

                int top = GetRowTop(row) + _bounds.Height;

                row = VirtualToRow(top);
            }
            _vertPages = _rows.Count;

            _printReady = true;
        }
        #endregion

        /// <summary>
        /// A coordinate of -1 skips that axis, and the snapped scroll offsets are used. In full
        /// mode a cell fails if it starts left of or above the view, or extends past its far edge
        /// while starting inside it, so a cell starting exactly at the offset passes even when it
        /// is larger than the view; in partial mode it fails only when it lies wholly outside.
        /// </summary>
        public bool IsCellVisible(Point cell, bool fullyVisible)
        {
            int row = cell.Y;
            int col = cell.X;

            // Is the column completely visible ? (or partially ?)
            if (col != -1)
            {
                int colLeft = this.GetColumnLeft(col);
                int colRight = colLeft + this.GetColumnWidth(col);
                int scrollLeft = this.GetHorzScroll();
                int viewWidth = this._drawArea.Width - this.RowHeadingWidth;
                int viewRight = scrollLeft + viewWidth;
                if (fullyVisible)
                {
                    if (colLeft < scrollLeft)
                    {
                        return false;
                    }
                    if ((colRight > viewRight) && (colLeft > scrollLeft))
                    {
                        return false;
                    }
                }
                else if ((colRight < scrollLeft) || (colLeft > viewRight))
                {
                    return false;
                }
            }

            // Is the row completely visible ? (or partially ?)

            if (row != -1)
            {
                int rowTop = this.GetRowTop(row);
                int rowBottom = rowTop + this.GetRowHeight(row);
                int scrollTop = this.GetVertScroll();
                int viewHeight = this._drawArea.Height - this.ColumnHeadingHeight;
                int viewBottom = scrollTop + viewHeight;
                if (fullyVisible)
                {
                    if (rowTop < scrollTop)
                    {
                        return false;
                    }
                    if ((rowBottom > viewBottom) && (rowTop > scrollTop))
                    {
                        return false;
                    }
                }
                else if ((rowBottom < scrollTop) || (rowTop > viewBottom))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A cell cut off at the start scrolls so it starts at the edge. A cell cut off at the far
        /// edge scrolls to the boundary after the cell found one view length before its end. With a
        /// 400-pixel view and column 5 spanning 600 to 680, offset 280 lies in column 3 (260 to
        /// 325), so the view scrolls to 325 and ends at 725.
        /// </summary>
        public void EnsureCellVisible(Point cell)
        {
            int row = cell.Y;
            int col = cell.X;
            if (col != -1)
            {
                int colLeft = this.GetColumnLeft(col);
                int colRight = colLeft + this.GetColumnWidth(col);
                int scrollLeft = this.GetHorzScroll();
                int viewWidth = this._drawArea.Width - this.RowHeadingWidth;
                int viewRight = scrollLeft + viewWidth;
                if (colLeft < scrollLeft)
                {
                    this.hScrollBar.Value = colLeft;
                }
                else if ((colRight > viewRight) && ((colLeft > scrollLeft) && (!_noHScroll)))
                {
                    this.hScrollBar.Value = this.GetColumnLeft(this.VirtualToCol(colRight - viewWidth) + 1);
                }
            }
            if (row != -1)
            {
                int rowTop = this.GetRowTop(row);
                int rowBottom = rowTop + this.GetRowHeight(row);
                int scrollTop = this.GetVertScroll();
                int viewHeight = this._drawArea.Height - this.ColumnHeadingHeight;
                int viewBottom = scrollTop + viewHeight;
                if (rowTop < scrollTop)
                {
                    this.vScrollBar.Value = rowTop;
                }
                else if ((rowBottom > viewBottom) && (rowTop > scrollTop))
                {
                    this.vScrollBar.Value = this.GetRowTop(this.VirtualToRow(rowBottom - viewHeight) + 1);
                }
            }
        }

        /// <summary>
        /// Copies the tab-separated form of ExportToString, either all rows or only the selected
        /// ones.
        /// </summary>
        public void
        CopyToClipboard ( bool copySelectedOnly )
        {
            Clipboard.SetDataObject ( ExportToString ( copySelectedOnly, false ) );
        }

        /// <summary>
        /// Writes a heading line, an optional Rank column and one line per exported row, each line
        /// ending in CR LF. Fields are separated by commas or tabs, and every field passes through
        /// CsvEncode in both formats.
        /// </summary>
        public string ExportToString(bool copySelectedOnly, bool useCSVFormat)
        {
            StringBuilder result = new StringBuilder();
            bool isRankable = false;
            bool hasRankNoInComment = false;
            string strValue = "";
            for (int col = 0; col < ColumnCount; col++)
            {
                strValue = View.GetHeading(col, HeadingType.Column) ?? "";

                // A heading named "comment", in any letter case, turns on the scan for rank
                // markers.
                if (!isRankable && strValue.ToLower() == "comment")
                    isRankable = true;

                result.Append(Common.StringUtils.CsvEncode(strValue.ToString()));

                if (col != ColumnCount - 1)
                {
                    if (useCSVFormat)
                        result.Append(",");
                    else
                        result.Append('\t');
                }
            }

            if(isRankable == true)
            {
                // Scans up to the first 10 rows in every column for "RANK:", ignoring case; the
                // first hit adds a single Rank heading and ends the scan.
                int checkRow = 10;
                if (RowCount < 10)
                    checkRow = RowCount;
                for (int row =0; row < checkRow; row++)
                {
                    for (int i = 0; i < ColumnCount; i++)
                    {
                        if (View.GetCell(row, i) != null)
                        {
                            strValue = View.GetCell(row, i).ToString();
                            if (strValue.ToUpper().IndexOf("RANK:") > -1)
                            {
                                hasRankNoInComment = true;
                                if (useCSVFormat)
                                    result.Append(",");
                                else
                                    result.Append('\t');

                                result.Append("Rank");
                                break;
                            }
                        }
                    }
                    if (hasRankNoInComment)
                        break;
                }
            }
            result.Append('\r').Append('\n');


            // An exception while reading rows ends the export, and the text built up to that point
            // is returned.
            try
            {
                for (int row = 0; row < RowCount; row++)
                {
                    // With copySelectedOnly, rows are filtered by the selection list but still
                    // written in view order.
                    if (!copySelectedOnly || _selectionList.Contains(row))
                    {
                        StringBuilder rank = new StringBuilder();
                        for (int col = 0; col < ColumnCount; col++)
                        {
                            strValue = View.GetCell(row, col)?.ToString() ?? "";
                            result.Append(Common.StringUtils.CsvEncode(strValue));

                            // The extracted rank is collected and appended at the end of the
                            // row, so it lines up with the Rank heading.
                            if (hasRankNoInComment && strValue.IndexOf("RANK:") > -1)
                            {
                                if (useCSVFormat)
                                    rank.Append(",");
                                else
                                    rank.Append('\t');


                                // For a cell "RANK:5", removing the marker leaves "5", which is
                                // passed through Common.Utils.getInt and written as its own field.
                                strValue = strValue.Replace("RANK:", "");
                                rank.Append(Common.StringUtils.CsvEncode(Common.Utils.getInt(strValue).ToString()));
                            }


                            if (col != ColumnCount - 1)
                            {
                                if (useCSVFormat)
                                    result.Append(",");
                                else
                                    result.Append('\t');
                            }
                        }

                        // The collected rank fields go after the row's last column, in line with
                        // the Rank heading; each cell that holds the marker adds one field.
                        result.Append(rank);
                        result.Append('\r').Append('\n');
                    }
                }
            }
            catch
            {
            }

            return result.ToString();
        }
    }
}
