/*
 * Holds the result of one SignalE read, chosen by the constructor: an error message, a security
 * collection or an issuer collection. Only the collection that matches IssuerMode is set, and the
 * other stays null.
 */
using System;
using BelbeNix.Data.ASX;

namespace BelbeNix.BullSignal.SignalE {
    public class NewSignalEDataEventArgs : EventArgs {
        IssuerDetailsCollection sic;
        SecurityDetailsCollection sc;
        bool issuermode;
        bool error;
        string errMsg = String.Empty;

        /// <summary>
        /// In the error case IssuerMode stays false and both collections are null, so readers
        /// should check Error first.
        /// </summary>
        public NewSignalEDataEventArgs(string errMsg) {
            this.errMsg = errMsg;
            this.error = true;
        }

        public NewSignalEDataEventArgs(SecurityDetailsCollection sc) {
            this.issuermode = false;
            this.sc = sc;
        }

        public NewSignalEDataEventArgs(IssuerDetailsCollection sic) {
            this.issuermode = true;
            this.sic = sic;
        }

        public SecurityDetailsCollection SecurityDetailsCollection {
            get { return sc; }
        }

        public IssuerDetailsCollection IssuerDetailsCollection {
            get { return sic; }
        }

        public bool IssuerMode {
            get { return issuermode; }
        }

        public bool Error {
            get { return error; }
        }

        public string ErrorMessage {
            get { return errMsg; }
        }
    }
}
