/*
 * Every write goes through SetString, which records the key in a newline-joined list under
 * SavePrefs_Keys and raises the local version by one. SaveToCloud uploads that list and compares
 * that version with the cloud's. Values of any type are kept as JSON text and read back with a
 * default as fallback; the same JSON turns whole snapshots into bytes, with hex, SHA-1 and AES
 * helpers around them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace Dordevel
{
    /// <summary>
    /// The player's save: keys kept through PlayerPrefs, with a version that grows on each change, so the
    /// newer of the local and the cloud copy wins.
    /// </summary>
    public static class SavePrefs
    {
        private const string KeysKey = "SavePrefs_Keys";
        private const string VersionKey = "SavePrefs_Version";
        private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// SHA-256 yields 32 bytes, so the AES key is 256 bits long.
        /// </summary>
        private static readonly byte[] _rijndaelKey = SHA256.HashData(Encoding.UTF8.GetBytes("SavePrefs.Rijndael"));

        private static List<string> Keys
        {
            // Empty segments are dropped, so an empty store gives no keys; a key containing a
            // newline would split into several.
            get { return PlayerPrefs.GetString(KeysKey).Split('\n').Where(k => k.Length > 0).ToList(); }
        }

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static string GetString(string key)
        {
            return PlayerPrefs.GetString(key);
        }

        public static void SetString(string key, string value)
        {
            // Keys is rebuilt from PlayerPrefs on each read, so the list is written back only when
            // the key is new.
            var keys = Keys;
            if (!keys.Contains(key))
            {
                keys.Add(key);
                PlayerPrefs.SetString(KeysKey, string.Join("\n", keys));
            }
            PlayerPrefs.SetString(key, value);
            // Runs on every write, even one that rewrites an unchanged value: version 7 becomes 8.
            PlayerPrefs.SetString(VersionKey, (LocalVersion + 1).ToString());
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static T Get<T>(string key, T defaultValue)
        {
            // A missing key, or text that is not valid JSON for T, yields defaultValue, and the
            // parse error is logged.
            if (!HasKey(key))
                return defaultValue;
            try
            {
                return JsonSerializer.Deserialize<T>(GetString(key), _jsonOptions);
            }
            catch (Exception e)
            {
                Debug.Log(e);
                return defaultValue;
            }
        }

        public static void Set<T>(string key, T value)
        {
            SetString(key, JsonSerializer.Serialize(value, _jsonOptions));
        }

        private static long LocalVersion
        {
            get { return long.TryParse(PlayerPrefs.GetString(VersionKey), out long v) ? v : 0; }
        }

        /// <summary>
        /// Sends the local save when it is newer than the cloud one; with loadNewer, a newer cloud save
        /// replaces the local keys.
        /// </summary>
        public static void SaveToCloud(Action onSynced = null, bool loadNewer = true)
        {
            // With local 5, cloud 8 and loadNewer set, the cloud save is fetched and restored,
            // leaving local at 8. With local 8 and cloud 5, all listed keys are sent with version
            // 8. Equal versions, or a newer cloud with loadNewer false, change nothing. onSynced
            // runs on every path, even when the fetched data is null.
            DataBaseManager.GetSaveVersion(cloudVersion =>
            {
                long localVersion = LocalVersion;
                if (loadNewer && cloudVersion > localVersion)
                {
                    DataBaseManager.GetSave(data =>
                    {
                        if (data != null)
                            Restore(data, cloudVersion);
                        onSynced?.Invoke();
                    });
                    return;
                }
                if (cloudVersion < localVersion)
                    DataBaseManager.SendSave(SerializeToBytes(Keys.ToDictionary(k => k, k => PlayerPrefs.GetString(k))), localVersion);
                onSynced?.Invoke();
            });
        }

        private static void Restore(byte[] data, long version)
        {
            // Only keys in the cloud copy are written; local keys it lacks stay as they are.
            var values = DeserializeFromBytes<Dictionary<string, string>>(data);
            foreach (var pair in values)
                SetString(pair.Key, pair.Value);
            // This must come last: each SetString above raised the version, and this pins it to
            // the cloud's so the next sync sees the two as equal.
            PlayerPrefs.SetString(VersionKey, version.ToString());
        }

        public static byte[] SerializeToBytes<T>(T value)
        {
            return JsonSerializer.SerializeToUtf8Bytes(value, _jsonOptions);
        }

        public static T DeserializeFromBytes<T>(byte[] data)
        {
            return JsonSerializer.Deserialize<T>(data, _jsonOptions);
        }

        public static string ConvertToHex(byte[] data)
        {
            return Convert.ToHexString(data).ToLowerInvariant();
        }

        public static byte[] ConvertFromHex(string hex)
        {
            return Convert.FromHexString(hex);
        }

        public static string SHA1(string value)
        {
            // Gives 40 lowercase hex characters for any input.
            return ConvertToHex(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(value)));
        }

        /// <summary>
        /// AES (Rijndael with 128-bit blocks); the random IV leads the result.
        /// </summary>
        public static byte[] EncryptByRijndael(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _rijndaelKey;
                aes.GenerateIV();
                // EncryptCbc pads with PKCS7, so 20 bytes of data give 32 bytes of ciphertext, 48
                // bytes in all with the IV.
                return aes.IV.Concat(aes.EncryptCbc(data, aes.IV)).ToArray();
            }
        }

        public static byte[] DecryptByRijndael(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _rijndaelKey;
                // Expects EncryptByRijndael's layout: the first 16 bytes are the IV and the rest
                // is ciphertext.
                return aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
            }
        }
    }
}
