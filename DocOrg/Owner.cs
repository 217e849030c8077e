/*
 * A serializable value pairing an EIN with a name. Two values are equal only when both strings
 * match, and a value counts as empty when both are null or empty.
 */
using System;

namespace DocOrg {
    [Serializable]
    public struct Owner {
        public Owner(string ein, string name) {
            this.EIN = ein;
            this.Name = name;
        }
        public string EIN;
        public string Name;
        public override int GetHashCode() {
            // Hashes on EIN alone, which stays consistent with Equals because equal owners share
            // an EIN; a null EIN hashes to 0.
            return this.EIN == null ? 0 : this.EIN.GetHashCode();
        }
        public override bool Equals(object obj) {
            if (obj == null || (obj is Owner) == false) return false;
            return this.Equals((Owner)obj);
        }
        public bool Equals(Owner owner) {
            // The static string.Equals treats two nulls as equal but null and "" as different,
            // whereas IsEmpty treats them alike.
            return string.Equals(this.EIN, owner.EIN) && string.Equals(this.Name, owner.Name);
        }
        public bool IsEmpty { get { return string.IsNullOrEmpty(this.EIN) && string.IsNullOrEmpty(this.Name); } }
    }
}
