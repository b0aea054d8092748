// Stand-in for Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat): ObscuredPrefs keeps values in PlayerPrefs under a prefix, unencrypted; ObscuredInt and ObscuredBool hold plain values.
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        /// <summary>
        /// Anti-Cheat Toolkit's ObscuredPrefs encrypts the keys as well as the values. Here only
        /// this prefix is added, so each entry can be read back through PlayerPrefs under "ACTk."
        /// plus its key.
        /// </summary>
        const string Prefix = "ACTk.";

        public static int GetInt(string key, int defaultValue = 0) { return PlayerPrefs.GetInt(Prefix + key, defaultValue); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(Prefix + key, value); }
        public static bool GetBool(string key, bool defaultValue = false) { return PlayerPrefs.GetInt(Prefix + key, defaultValue ? 1 : 0) != 0; }
        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(Prefix + key, value ? 1 : 0); }
        public static string GetString(string key, string defaultValue = "") { return PlayerPrefs.GetString(Prefix + key, defaultValue); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(Prefix + key, value); }
        public static float GetFloat(string key, float defaultValue = 0f) { return PlayerPrefs.GetFloat(Prefix + key, defaultValue); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(Prefix + key, value); }
        public static bool HasKey(string key) { return PlayerPrefs.HasKey(Prefix + key); }
        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(Prefix + key); }
    }

    [JsonConverter(typeof(ObscuredConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        readonly int value;
        ObscuredInt(int value) { this.value = value; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt obscured) { return obscured.value; }
        public static ObscuredInt operator ++(ObscuredInt obscured) { return new ObscuredInt(obscured.value + 1); }
        public static ObscuredInt operator --(ObscuredInt obscured) { return new ObscuredInt(obscured.value - 1); }
        public static bool operator ==(ObscuredInt a, ObscuredInt b) { return a.value == b.value; }
        public static bool operator !=(ObscuredInt a, ObscuredInt b) { return a.value != b.value; }
        public bool Equals(ObscuredInt other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredInt o ? Equals(o) : obj is int i && i == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [JsonConverter(typeof(ObscuredConverter))]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        readonly bool value;
        ObscuredBool(bool value) { this.value = value; }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool obscured) { return obscured.value; }
        public static bool operator ==(ObscuredBool a, ObscuredBool b) { return a.value == b.value; }
        public static bool operator !=(ObscuredBool a, ObscuredBool b) { return a.value != b.value; }
        public bool Equals(ObscuredBool other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredBool o ? Equals(o) : obj is bool b && b == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    // Writes obscured values as their plain JSON values (they travel in PlayFab cloud-script parameters).
    class ObscuredConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) { return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredBool); }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is ObscuredInt i) writer.WriteValue((int)i);
            else writer.WriteValue((bool)(ObscuredBool)value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType == typeof(ObscuredInt)) return (ObscuredInt)Convert.ToInt32(reader.Value);
            return (ObscuredBool)Convert.ToBoolean(reader.Value);
        }
    }
}
