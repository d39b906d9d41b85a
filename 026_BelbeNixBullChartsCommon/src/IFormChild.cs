using System;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// Interface supported by all Siginal form child windows
    /// </summary>
    public interface IFormChild
    {
        /// <summary>
        /// Identifies the window instance; the same value is expected to survive Serialize and be
        /// restored with the rest of the window's state.
        /// </summary>
        Guid Guid { get; set; }

        /// <summary>
        /// Determines if the window has selected a security and is not 
        /// showin a blank screen
        /// </summary>
        bool HasSymbol { get;  }

        /// <summary>
        /// The Security currently selected for the window
        /// </summary>
        Security Security { get; set; }

        /// <summary>
        /// The text to display on the window's tab
        /// </summary>
        string TabName { get; set; }

        /// <summary>
        /// Works with TabNameFormatters property to format the
        /// tab's caption.  The processed string is subsequently
        /// assigned to TabName
        /// </summary>
        /// <param name="tabName"></param>
        /// <returns></returns>
        string FormatTabName(string tabName);

        /// <summary>
        /// Indicates the format to be applied to the tab text.  The
        /// return is a string of delimited character flags:
        /// 
        /// S = Security name
        /// T = Template name (strategy)
        /// D = Security date range
        /// P = Period string
        /// M = MultiPane indicator
        /// </summary>
        string TabNameFormatters { get; }

        /// <summary>
        /// Gets the status text to display for the window
        /// </summary>
        string StatusText { get; }

        /// <summary>
        /// Indicates whether the interface has any unsaved changes
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// Indicates if the content can be saved.
        /// </summary>
        bool CanSave { get; }

        /// <summary>
        /// The PrintDocument can print the contents of the window (typically
        /// a graph)
        /// </summary>
        PrintDocument PrintDocument { get; }

        /// <summary>
        /// Indicates whether to the shared ProgressBar in the status bar should
        /// be made visible when this interface is displayed
        /// </summary>
        bool ShowProgressBar { get; }

        /// <summary>
        /// Indicates whether the interface should sync any chart control that it contains
        /// </summary>
        bool AllChartSync { get; set; }

        /// <summary>
        /// An object that stores the window's placement settings while maximized
        /// </summary>
        WindowStateInfo OldWindowStateInfo { get; set; }

        /// <summary>
        /// Request that the content check if it needs to prompt for saving before
        /// a close perform a close
        /// </summary>
        /// <param name="ask"></param>
        /// <returns></returns>
        DialogResult PromptSaveForClose(bool ask);

        /// <summary>
        /// Explicitly reset whether the interface is dirty or not.  Typically this is
        /// done when a specific object in the interface has changed by not from a user
        /// manipulation.
        /// </summary>
        void SuppressPromptSave();

        /// <summary>
        /// Called after the price database changes so the window can reload data for its Security;
        /// a window with no symbol has nothing to refresh.
        /// </summary>
        void DatabaseUpdated();

        /// <summary>
        /// Serialize the interface into a chunk of xml
        /// </summary>
        /// <returns></returns>
        object Serialize();

        /// <summary>
        /// Called when the server has become active
        /// </summary>
        void ServerUp();

        /// <summary>
        /// Called when the server has gone down
        /// </summary>
        void ServerDown();

        /// <summary>
        /// Handles a click on a named item; itemName selects the action and item carries its
        /// argument, which may be null for plain commands.
        /// </summary>
        void ItemClick(string itemName, object item);
        /// <summary>
        /// Reports whether the item named by itemName applies to this window, so the caller can
        /// hide or disable it before ItemClick is ever called.
        /// </summary>
        bool CanSeeItem(string itemName, object item);

        /// <summary>
        /// Recomputes enabled states after IsDirty, CanSave or HasSymbol change; call it after each
        /// such change or the toolbar shows stale states.
        /// </summary>
        void UpdateButtonStates();

        /// <summary>
        /// A handler that can be assigned to simplify adding double click handling
        /// to the main window
        /// </summary>
        EventHandler TitleBarClicked { get; set; }
    }
}
