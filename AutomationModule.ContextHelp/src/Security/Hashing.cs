/*
 * Hashes text with SHA-256 and checks text against a stored hash. GetHash hashes the UTF-8 bytes
 * with one shared SHA256 instance and writes each byte as two lowercase hex digits, so the 32-byte
 * digest becomes 64 characters, with byte 0x0A giving "0a".
 */
using System;
using System.Security.Cryptography;
using System.Text;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;

namespace AutomationModule.ContextHelp.Security
{
    public static class Hashing
    {
        private static readonly SHA256 HashAlgorithm = SHA256.Create();
       

        public static string GetHash(string input)
        {
            byte[] hash = HashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(input));

            // byte array to string `
            StringBuilder strB = new StringBuilder();
            for (int i = 0; i < hash.Length; i++) {
                strB.Append(hash[i].ToString("x2"));
            }

            return strB.ToString();
        }

        public static bool VerifyHash(string input, string hash)
        {
            // Выполним хэш поступившей строки
            string hashOfInput = GetHash(input);

            // Сравним хэши
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // The ordinal ignore-case comparison lets an uppercase stored hash match the lowercase
            // one that GetHash produces.
            return comparer.Compare(hashOfInput, hash) == 0;
        } 
    }
}
