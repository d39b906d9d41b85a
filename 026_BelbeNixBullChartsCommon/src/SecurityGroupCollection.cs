/*
 * Keeps a typed list of security groups on top of CollectionBase and can merge their securities
 * into one list. Serialization in both directions goes through the Serialization helper, passing
 * this type.
 */
namespace BelbeNix.BullCharts.Common {
    using System;
    using System.Collections;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    using BelbeNix.Utils;

    [Serializable]
    public class SecurityGroupCollection : CollectionBase, ISerializable {

        public SecurityGroupCollection() {
        }

        protected SecurityGroupCollection(SerializationInfo info, StreamingContext context) {
            Serialization.DeSerialize(this, info, context, typeof(SecurityGroupCollection));
        }

        [SecurityPermissionAttribute(SecurityAction.LinkDemand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
            Serialization.Serialize(this, info, context, typeof(SecurityGroupCollection));
        }

        public SecurityList MergeGroups() {
            if (Count == 0) {
                return new SecurityList();
            }

            // With one group, that group's list is returned just as GetSecurities gives it,
            // neither deduplicated nor sorted.
            if (Count == 1) {
                return this[0].GetSecurities();
            }

            // With several groups, the Hashtable drops duplicates using Security's Equals and
            // GetHashCode. Groups returning null are skipped, and the merged list is sorted at the
            // end. Example: groups {A, B} and {B, C} give {A, B, C}.
            Hashtable added = new Hashtable();
            SecurityList result = new SecurityList();

            foreach (object o in this) {
                SecurityList securities = ((ISecurityGroup)o).GetSecurities();

                if (securities != null) {
                    foreach (Security security in securities) {
                        if (!added.Contains(security)) {
                            added.Add(security, null);
                            result.Add(security);
                        }
                    }
                }
            }

            result.Sort();

            return result;
        }

        #region Generated Code



        /// <summary>
        /// Returns the new item's index in the underlying list.
        /// </summary>
        public int Add(ISecurityGroup value) {
            return List.Add(value);
        }

        public void Insert(int index, ISecurityGroup value) {
            List.Insert(index, value);
        }

        public void Remove(ISecurityGroup value) {
            List.Remove(value);
        }

        public void CopyTo(ISecurityGroup[] array, int index) {
            List.CopyTo(array, index);
        }

        public ISecurityGroup this[int index] {
            get { return (ISecurityGroup)List[index]; }
            set { List[index] = value; }
        }

        public bool Contains(ISecurityGroup value) {
            return List.Contains(value);
        }

        public int IndexOf(ISecurityGroup value) {
            return List.IndexOf(value);
        }

        #endregion
    }
}
