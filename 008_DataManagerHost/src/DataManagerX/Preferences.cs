/*
 * Republishes the Data Manager application name under another namespace.
 */
using System;
using BelbeNix.DataManager;

namespace DataManagerX {
  public class Preferences {
    public static String AppName {
      get {
        // global:: keeps Preferences from resolving to this class.
        return global::BelbeNix.DataManager.Preferences.AppName;
      }
    }
  }
}
