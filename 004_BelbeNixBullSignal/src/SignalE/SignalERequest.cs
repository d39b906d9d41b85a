/*
 * Adds a date, an issuer/security mode switch and the NewSignalEData event to the base request.
 * CreateRequest builds the store-backed implementation.
 */
using System;

namespace BelbeNix.BullSignal.SignalE {
    public abstract class SignalERequest : Request {
        DateTime date = DateTime.MinValue;
        bool issuermode = false;

        public event NewSignalEDataEventHandler NewSignalEData;

        public DateTime Date {
            get {
                return date;
            }
            set {
                this.date = value;
            }
        }

        public bool IssuerMode {
            get {
                return issuermode;
            }
            set {
                issuermode = value;
            }
        }

        /// <summary>
        /// IssuerMode keeps its default of false, so the returned request reads securities unless
        /// it is changed before Start.
        /// </summary>
        public static SignalERequest CreateRequest(DateTime date) {
            return new BullStoreSignalERequest() {
                Date = date
            };
        }

        protected virtual void OnNewSignalEData(NewSignalEDataEventArgs e) {
            RaiseEvent(NewSignalEData, e);
        } 
    }
}
