// Stand-in for Photon TrueSync's math: FP, a fixed-point number (32.32 bits in a long), TSVector,
// TSMath and a seeded, deterministic TSRandom.
using System;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

namespace TrueSync
{
    [JsonConverter(typeof(FPJsonConverter))]
    public struct FP : IEquatable<FP>
    {
        private const int FractionBits = 32;
        private const double OneRaw = 4294967296.0;

        private readonly long raw;

        private FP(long raw)
        {
            this.raw = raw;
        }

        public static readonly FP Zero = new FP(0);
        public static readonly FP One = new FP(1L << FractionBits);

        public static implicit operator FP(int value) { return new FP((long)value << FractionBits); }
        public static implicit operator FP(float value) { return (FP)(double)value; }
        public static implicit operator FP(double value) { return new FP((long)Math.Round(value * OneRaw)); }
        public static explicit operator float(FP value) { return (float)(value.raw / OneRaw); }
        public static explicit operator double(FP value) { return value.raw / OneRaw; }
        public static explicit operator int(FP value) { return (int)(value.raw >> FractionBits); }

        public float AsFloat()
        {
            return (float)this;
        }

        public static FP operator +(FP a, FP b) { return new FP(a.raw + b.raw); }
        public static FP operator -(FP a, FP b) { return new FP(a.raw - b.raw); }
        public static FP operator -(FP a) { return new FP(-a.raw); }
        public static FP operator *(FP a, FP b) { return new FP((long)(((Int128)a.raw * b.raw) >> FractionBits)); }
        public static FP operator /(FP a, FP b) { return new FP((long)(((Int128)a.raw << FractionBits) / b.raw)); }
        public static bool operator ==(FP a, FP b) { return a.raw == b.raw; }
        public static bool operator !=(FP a, FP b) { return a.raw != b.raw; }
        public static bool operator <(FP a, FP b) { return a.raw < b.raw; }
        public static bool operator >(FP a, FP b) { return a.raw > b.raw; }
        public static bool operator <=(FP a, FP b) { return a.raw <= b.raw; }
        public static bool operator >=(FP a, FP b) { return a.raw >= b.raw; }

        public bool Equals(FP other) { return raw == other.raw; }
        public override bool Equals(object obj) { return obj is FP other && Equals(other); }
        public override int GetHashCode() { return raw.GetHashCode(); }

        public override string ToString()
        {
            return ((float)this).ToString(CultureInfo.InvariantCulture);
        }

        private class FPJsonConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return objectType == typeof(FP); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return (FP)Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteValue((double)(FP)value);
            }
        }
    }

    public struct TSVector
    {
        public FP x;
        public FP y;
        public FP z;

        public TSVector(FP x, FP y, FP z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public FP magnitude
        {
            // The square root is taken through double here, whereas TrueSync's own magnitude uses
            // its fixed-point square root, so results can differ from TrueSync's in the lowest
            // bits.
            get { return Math.Sqrt((double)(x * x + y * y + z * z)); }
        }

        public TSVector normalized
        {
            get
            {
                FP m = magnitude;
                return m == FP.Zero ? this : new TSVector(x / m, y / m, z / m);
            }
        }

        public static FP Distance(TSVector a, TSVector b) { return (a - b).magnitude; }
        public static TSVector operator +(TSVector a, TSVector b) { return new TSVector(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static TSVector operator -(TSVector a, TSVector b) { return new TSVector(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static TSVector operator *(TSVector a, FP d) { return new TSVector(a.x * d, a.y * d, a.z * d); }

        public Vector3 ToVector()
        {
            return new Vector3((float)x, (float)y, (float)z);
        }
    }

    public static class TSMath
    {
        public static FP Abs(FP value) { return value < FP.Zero ? -value : value; }
        public static FP Min(FP a, FP b) { return a < b ? a : b; }
        public static FP Max(FP a, FP b) { return a > b ? a : b; }
        public static int Sign(FP value) { return value < FP.Zero ? -1 : (value > FP.Zero ? 1 : 0); }
    }

    public static class TSRandom
    {
        private static System.Random random = new System.Random(0);

        public static int Range(int minValue, int maxValue)
        {
            return maxValue <= minValue ? minValue : random.Next(minValue, maxValue);
        }

        internal static void Reset()
        {
            random = new System.Random(0);
        }
    }
}
