/*
 * A combo box that shows objects as numbered strings and maps each shown string back to its object
 * through a hashtable. Populate rebuilds both lists, and SelectedObject looks up the selection or
 * selects an object by reference, appending it when absent.
 */
using System;
using System.Collections;

namespace BelbeNix.Controls
{
    public class DisplayOrderBox : System.Windows.Forms.ComboBox
    {
        System.Collections.Hashtable _hashTable = new System.Collections.Hashtable();

        public DisplayOrderBox()
        {
        }

        public void Populate(ICollection collection, object selectedObject)
        {
            _hashTable.Clear();
            this.Items.Clear();

            int index = 0;
            foreach (Object ob in collection)
            {
                // The one-based prefix keeps keys distinct even when ToString repeats, since
                // Hashtable.Add throws on a duplicate key.
                string name = ((index + 1).ToString() + ":  " + ob.ToString());
                _hashTable.Add(name, ob);
                this.Items.Add(name);
                // Reference equality, so an equal but distinct object is not selected.
                if (ob == selectedObject)
                    this.SelectedIndex = index;                  
                index ++;                       
            }
        }

        /// <summary>
        /// Object reference associated with the selected entry.
        /// </summary>
        public object SelectedObject
        {
            get
            {
                if (this.SelectedIndex >= 0)
                    return _hashTable[this.SelectedItem];
                  
                return null;
            }
            set
            {
                if (value == null)
                    return;

                bool found = false;
                foreach (object ob in Items)
                {
                    // Reference comparison; if one object appears twice, the last match stays
                    // selected.
                    if ( value == _hashTable[ob])
                    {
                        this.SelectedItem = ob;
                        found = true;
                    }
                }

                if (!found)
                {
                    // Appended with the next number, so it gets a distinct key.
                    string name = ((Items.Count + 1).ToString() + ":  " + value.ToString());
                    _hashTable.Add(name, value);
                    Items.Add(name);
                    SelectedItem = name;
                }
            }
        }
    }
}
