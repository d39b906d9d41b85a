/*
 * Identifies an overlaid security, optionally as a spread of a given type, with equality and
 * hashing fit for use as a key. Equals and GetHashCode both compare a string that is built once:
 * the security's SerializeAsString text, followed by "|" and the spread type name only when the
 * key is a spread. The single-argument constructor creates a non-spread key whose stored type is
 * Addition.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts
{
    [Serializable]
    public class SymbolOverlayKey
    {
        Security          _security;
        bool              _isSpread;
        SpreadType             _spreadType;
        [NonSerialized] string _hash;

        public SymbolOverlayKey(Security security) : this(security, false, SpreadType.Addition)
        { }


        public SymbolOverlayKey(Security security, bool isSpread, SpreadType type)
        {
            // Refused here because Hash calls SerializeAsString on the security.
            if (security == null)
                throw new ArgumentNullException("security");
            _security   = security;
            _isSpread   = isSpread;
            _spreadType = type;
        }

        protected SymbolOverlayKey(SerializationInfo info, StreamingContext context)
        {
            Serialization.DeSerialize(this, info, context, typeof(SymbolOverlayKey));
        }


        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)] 
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Serialization.Serialize(this, info, context, typeof(SymbolOverlayKey));
        }

        string Hash
        {
            get 
            {
                if (_hash == null)
                {
                    _hash = _security.SerializeAsString();
                    // Non-spread keys ignore _spreadType, so SymbolOverlayKey(s) and
                    // SymbolOverlayKey(s, false, any type) are equal. A spread key for a security
                    // never equals a non-spread key for the same security.
                    if (_isSpread)
                        _hash += "|" + _spreadType.ToString();
                }

                return _hash;
            }
        }

        public override bool Equals(object o)
        {
            SymbolOverlayKey sk = o as SymbolOverlayKey;
            if (sk == null)
                return false;
            return Hash.Equals(sk.Hash);
        }

        public override int GetHashCode()
        {
            return Hash.GetHashCode();
        }
    }
}
