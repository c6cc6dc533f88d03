// Stand-in for Xamarin.Essentials: SecureStorage, values encrypted (AES) in secure_storage.json in the data folder, under
// a key of the device's own in keystore.bin (the part of the Android Keystore)
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only GetAsync, SetAsync and Remove exist here; Essentials also has RemoveAll.
    /// </summary>
    public static class SecureStorage
    {
        static readonly object Gate = new object();
        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "secure_storage.json");

        static Aes Cipher()
        {
            var keyPath = Path.Combine(FileSystem.AppDataDirectory, "keystore.bin");
            if (!File.Exists(keyPath)) File.WriteAllBytes(keyPath, RandomNumberGenerator.GetBytes(32));
            var aes = Aes.Create();
            aes.Key = File.ReadAllBytes(keyPath);
            return aes;
        }

        static Dictionary<string, string> Load() =>
            File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            lock (Gate)
            {
                if (!Load().TryGetValue(key, out var stored)) return Task.FromResult<string>(null);
                var data = Convert.FromBase64String(stored);
                using var aes = Cipher();
                return Task.FromResult(Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16))));
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            lock (Gate)
            {
                using var aes = Cipher();
                var iv = RandomNumberGenerator.GetBytes(16);
                var values = Load();
                values[key] = Convert.ToBase64String([.. iv, .. aes.EncryptCbc(Encoding.UTF8.GetBytes(value), iv)]);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (Gate)
            {
                var values = Load();
                if (!values.Remove(key)) return false;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
                return true;
            }
        }
    }
}
