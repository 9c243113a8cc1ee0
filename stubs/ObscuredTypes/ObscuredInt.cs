// Stand-in for Anti-Cheat Toolkit's ObscuredInt: an int kept XOR a per-instance random key, in [SerializeField] fields that JsonUtility saves and loads.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        // default(ObscuredInt) has key 0 and hidden value 0: it reads as 0
        [SerializeField] private int currentCryptoKey;
        [SerializeField] private int hiddenValue;

        ObscuredInt(int value)
        {
            currentCryptoKey = System.Random.Shared.Next(int.MinValue, int.MaxValue);
            hiddenValue = value ^ currentCryptoKey;
        }

        int Value { get { return hiddenValue ^ currentCryptoKey; } }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.Value; }

        public bool Equals(ObscuredInt other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }
}
