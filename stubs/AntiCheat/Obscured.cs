// Stand-in for the Anti-Cheat Toolkit's obscured types: each keeps its value encoded in memory
// (XOR with a key of its own) and converts and compares as the plain type.
using System;
using System.Globalization;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    static class Keys
    {
        static readonly System.Random rng = new System.Random();
        internal static int Next() { lock (rng) return rng.Next(1, int.MaxValue); }
    }

    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
    {
        /// <summary>
        /// Only a key and the encoded value are held; the toolkit's own types also keep a decoy
        /// copy and tell its cheating detector when the two disagree, which nothing here does.
        /// </summary>
        int key, hidden;
        ObscuredInt(int value) { key = Keys.Next(); hidden = value ^ key; }
        int Value => hidden ^ key;
        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt v) => v.Value;
        public static explicit operator uint(ObscuredInt v) => (uint)v.Value;
        public static explicit operator float(ObscuredInt v) => v.Value;
        public static ObscuredInt operator ++(ObscuredInt v) => new ObscuredInt(v.Value + 1);
        public static ObscuredInt operator --(ObscuredInt v) => new ObscuredInt(v.Value - 1);
        public bool Equals(ObscuredInt other) => Value == other.Value;
        public override bool Equals(object obj) => obj is ObscuredInt o ? Equals(o) : obj is int i && Value == i;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
        public string ToString(string format) => Value.ToString(format);
        public string ToString(string format, IFormatProvider provider) => Value.ToString(format, provider);
    }

    [Serializable]
    public struct ObscuredLong : IEquatable<ObscuredLong>
    {
        long key, hidden;
        ObscuredLong(long value) { key = Keys.Next(); hidden = value ^ key; }
        long Value => hidden ^ key;
        public static implicit operator ObscuredLong(long value) => new ObscuredLong(value);
        public static implicit operator long(ObscuredLong v) => v.Value;
        public bool Equals(ObscuredLong other) => Value == other.Value;
        public override bool Equals(object obj) => obj is ObscuredLong o && Equals(o);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        int key, hidden;
        ObscuredFloat(float value) { key = Keys.Next(); hidden = BitConverter.SingleToInt32Bits(value) ^ key; }
        float Value => BitConverter.Int32BitsToSingle(hidden ^ key);
        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat v) => v.Value;
        public bool Equals(ObscuredFloat other) => Value.Equals(other.Value);
        public override bool Equals(object obj) => obj is ObscuredFloat o && Equals(o);
        public override int GetHashCode() => Value.GetHashCode();
        /// <summary>
        /// Uses the invariant culture, so 1.5f prints "1.5" everywhere, unlike a plain float's
        /// ToString(), which follows the current culture.
        /// </summary>
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        int key, hidden;
        ObscuredBool(bool value) { key = Keys.Next(); hidden = (value ? 1 : 0) ^ key; }
        bool Value => (hidden ^ key) == 1;
        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool v) => v.Value;
        public bool Equals(ObscuredBool other) => Value == other.Value;
        public override bool Equals(object obj) => obj is ObscuredBool o && Equals(o);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        readonly char key;
        readonly char[] hidden;
        ObscuredString(string value)
        {
            key = (char)(Keys.Next() % 0xD000 + 1);
            hidden = value.ToCharArray();
            for (int i = 0; i < hidden.Length; i++) hidden[i] ^= key;
        }
        string Value
        {
            get
            {
                char[] plain = (char[])hidden.Clone();
                for (int i = 0; i < plain.Length; i++) plain[i] ^= key;
                return new string(plain);
            }
        }
        public int Length => hidden.Length;
        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
        public static implicit operator string(ObscuredString v) => v?.Value;
        public static bool operator ==(ObscuredString a, ObscuredString b) => (string)a == (string)b;
        public static bool operator !=(ObscuredString a, ObscuredString b) => !(a == b);
        public bool Equals(ObscuredString other) => this == other;
        public override bool Equals(object obj) => obj is ObscuredString o ? this == o : obj is string s && Value == s;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value;
    }
}
