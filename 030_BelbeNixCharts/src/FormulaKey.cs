/*
 * Identifies an indicator formula by its name and argument values, with equality and hashing fit
 * for dictionary and set lookups. Equals and GetHashCode both use a signature string that
 * MakeSignature builds once, on first use. Two keys match when their names match and each
 * argument's ToString text matches in order. The constructor copies the argument array, though the
 * argument objects themselves are still shared with the caller.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using BelbeNix.Charts.Widgets;
using BelbeNix.Utils;

namespace BelbeNix.Charts
{
    [Serializable]
    public class FormulaKey
    {
        string     _indicatorName;
        object[]   _arguments;

        /// <summary>
        /// Cached signature, marked NonSerialized and built on the first read of Hash.
        /// </summary>
        [NonSerialized] string _hash;

        public FormulaKey(IndicatorPlot ip) : this(ip.FormulaDataSet.FormulaName, ip.FormulaDataSet.Arguments)
        { }


        public FormulaKey(string indicatorName, object[] arguments)
        {
            _indicatorName = indicatorName;
            // A null argument list is kept as null rather than as an empty array. MakeSignature
            // then leaves off the trailing "|", so a key with null arguments differs from one with
            // an empty array.
            if (arguments == null)
            {
                _arguments = null;
                return;
            }
            _arguments = new object[arguments.Length];
            if (arguments.Length != 0)
                Array.Copy(arguments, _arguments, arguments.Length);

        }

        protected FormulaKey(SerializationInfo info, StreamingContext context)
        {
            Serialization.DeSerialize(this, info, context, typeof(FormulaKey));
        }


        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)] 
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Serialization.Serialize(this, info, context, typeof(FormulaKey));
        }

		/// <summary>
		/// Built once and reused afterwards; because _arguments is a private copy, later changes to
		/// the caller's array cannot alter it.
		/// </summary>
		string Hash
        {
            get 
            {
                if (_hash == null)
                    _hash = MakeSignature(_indicatorName, _arguments);
                return _hash;
            }
        }

        /// <summary>
        /// For example, name "MA" with arguments {14, null} gives "v1|MA|;14;null". A null argument
        /// and an argument whose text is "null" give the same signature.
        /// </summary>
        public static string MakeSignature(string name, object[] args)
        {
            string signature = "v1|" + name;
            if (args != null)
            {
                signature += "|";
                for (int i = 0; i < args.Length; i++)
                {
                    object arg = args[i];
                    signature += ";" + (arg == null ? "null" : arg.ToString());
                }
            }
            return signature;
        }

        public override bool Equals(object o)
        {
            FormulaKey fk = o as FormulaKey;
            if (fk == null)
                return false;
            return Hash.Equals(fk.Hash);
        }

        public override int GetHashCode()
        {
            return Hash.GetHashCode();
        }
    }
}
