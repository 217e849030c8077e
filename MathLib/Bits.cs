/*
 * Stores bits as a list of booleans, most significant first, and converts between these lists, 0/1
 * byte arrays, digit strings and integers. Negative numbers are written by inverting every digit
 * of the magnitude. When decoding, a false first element means the whole list is inverted, read,
 * and then negated. The static helpers work on arrays and lists passed in, while the instance
 * methods pad, invert or compare this list.
 */
using System;
using System.Collections.Generic;
namespace MathLib
{

    class Bits : List<bool>
    {
        public Bits() : base() { }
        public Bits(int capacity) : base(capacity) { }
        public Bits(IEnumerable<bool> collection) : base(collection) { }
        public Bits(byte[] bytes)
            : this()
        {
            AddRange(bytes);
        }
        public Bits(List<byte> bytes)
            : this(bytes.ToArray())
        {
        }
        public Bits(Bits bits)
        {
            base.AddRange(bits.ToArray());
        }

        /// <summary>
        /// Parses each character on its own, so "101" gives true,false,true; "2" gives false and a
        /// non-digit throws FormatException.
        /// </summary>
        public Bits(string bytes)
          : this()
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                this.Add(byte.Parse(bytes[i].ToString()));
            }
        }

        /// <summary>
        /// Only 1 becomes true; 0, 2 or any other value is stored as false.
        /// </summary>
        public void Add(byte b)
        {
            base.Add(b == 1 ? true : false);
        }

        public void AddRange(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                this.Add(bytes[i]);
            }
        }

        public byte GetBit(int index)
        {
            if (index < 0 || index >= this.Count)
                throw new IndexOutOfRangeException();
            else if (this[index])
                return 1;
            else return 0;
        }

        public byte[] ToByteArray()
        {
            byte[] bytes = new byte[this.Count];
            for (int i = 0; i < this.Count; i++)
                bytes[i] = this.GetBit(i);
            return bytes;
        }

        public void Inverse()
        {
            for (int i = 0; i < Count; i++)
                this[i] = !this[i];
        }

        public void AddRightToLength(uint length)
        {
            while (Count < length)
                this.Add(0);
        }
        /// <summary>
        /// Inserting at the front keeps an MSB-first value unchanged: 101 padded to length 5 gives
        /// 00101.
        /// </summary>
        public void AddLeftToLength(uint length)
        {
            while (Count < length)
                this.Insert(0, false);
        }

        /// <summary>
        /// Element k gets weight 2^(length-1-k), so 1,0,1 with length 3 gives 4+1=5.
        /// </summary>
        public static int FromBinary(Bits bits, int length)
        {
            int result = 0;
            for (int i = length - 1; i >= 0; i--)
                result += (int)(Math.Pow(2, i) * bits.GetBit(length - 1 - i));
            return result;
        }

        /// <summary>
        /// For each weight 2^(i-index) the loop picks element length+2*index-1-i, so 1,1,0,1 with
        /// index 1 and length 3 reads 1,0,1 as 5.
        /// </summary>
        public static int FromBinary(Bits bits, int index, int length)
        {
            int result = 0;
            for (int i = length + index - 1; i >= index; i--)
                result += (int)(Math.Pow(2, i - index) * bits.GetBit(length + 2 * index - 1 - i));
            return result;
        }

        public static long FromBinaryToLong(Bits bits, int length)
        {
            long result = 0;
            for (int i = length - 1; i >= 0; i--)
                result += (long)(Math.Pow(2, i) * bits.GetBit(length - 1 - i));
            return result;
        }
        public static long FromBinaryToLong(Bits bits, int index, int length)
        {
            long result = 0;
            for (int i = length + index - 1; i >= index; i--)
                result += (long)(Math.Pow(2, i - index) * bits.GetBit(length + 2 * index - 1 - i));
            return result;
        }

        /// <summary>
        /// Writes bit i of number into b[i] and then reverses the array to MSB first; 5 with length
        /// 4 gives 0,1,0,1.
        /// </summary>
        public static byte[] ToBinary(long number, int length)
        {
            byte[] b = new byte[length];
            for (int i = length - 1; i >= 0; i--)
                b[i] = (number & 1L << i) == 0 ? (byte)0 : (byte)1;
            Array.Reverse(b);
            return b;
        }









        public override bool Equals(object obj)
        {
            if (!(obj is Bits))
                return false;

            Bits second = obj as Bits;
            if (this.Count != second.Count)
                return false;

            for (int i = 0; i < this.Count; i++)
            {
                if (this[i] != second[i])
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        /// <summary>
        /// x must be non-null because Equals is called on it.
        /// </summary>
        public static bool operator ==(Bits x, Bits y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(Bits x, Bits y)
        {
            return !(x == y);
        }

        public override string ToString()
        {
            string str = string.Empty;
            foreach (bool b in this)
                str = str + (b ? 1 : 0);
            return str;
        }



        /// <summary>
        /// Element 0 of the whole list decides the sign even when index is past it; 0,1,0 with
        /// length 3 inverts to 101 and returns -5.
        /// </summary>
        public static int FromBinaryWithSign(Bits bit, int index, int length)
        {
            if (bit[0] == false)
                return -FromBinary(Inverse(bit), index, length);
            else
                return FromBinary(bit, index, length);
        }
        public static int FromBinaryWithSign(Bits bit, int length)
        {
            if (bit[0] == false)
                return -FromBinary(Inverse(bit), length);
            else
                return FromBinary(bit, length);
        }

        public static byte[] ToBinaryWithSign(long number, int length)
        {
            // Zero counts as not positive here, so it comes back as all ones; -5 with length 4
            // gives 1,0,1,0.
            if (Math.Sign(number) != 1)
                return Inverse(ToBinary(Math.Abs(number), length));
            else
                return ToBinary(Math.Abs(number), length);
        }
        public static byte[] ToBinaryWithSign(long number)
        {
            // The length comes from GetRank, so the magnitude fills every digit: -5 gives 0,1,0,
            // and 0 gives an empty array.
            if (Math.Sign(number) < 0)
                return Inverse(ToBinary(Math.Abs(number), GetRank((int)number)));
            else
                return ToBinary(Math.Abs(number), GetRank((int)number));
        }


        /// <summary>
        /// Flips the array in place and returns it, so the caller's array changes too; any value
        /// other than 1 becomes 1.
        /// </summary>
        public static byte[] Inverse(byte[] bytes)
        {
            for (var i = 0; i < bytes.Length; i++)
                bytes[i] = bytes[i] == 1 ? (byte)0 : (byte)1;
            return bytes;
        }

        /// <summary>
        /// Builds a new list and leaves the argument unchanged.
        /// </summary>
        public static Bits Inverse(Bits bits)
        {
            Bits result = new Bits(bits.Count);
            for (int i = 0; i < bits.Count; i++)
                result.Add(!bits[i]);
            return result;
        }

        /// <summary>
        /// Returns the smallest i up to 15 with |number| &lt; 2^i, which is its digit count: 5
        /// gives 3, 0 gives 0, and magnitudes of 32768 and above also give 0.
        /// </summary>
        public static int GetRank(int number)
        {
            if (number == 0)
                return 0;
            for (byte i = 1; i <= 15; i++)
                if (Math.Abs(number) < Math.Pow(2, i))
                    return i;
            return 0;
        }




    }
}
