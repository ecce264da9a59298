/*
 * Keeps numbers as encrypted text: each value is formatted, DES-encrypted with the fixed key and
 * IV below, and Base64-encoded, and Decrypt undoes those steps. The Add methods decrypt, parse,
 * add and re-encrypt, while the Get methods decrypt and parse. Null or empty input counts as zero.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public static class SecurityIII {
    static byte[] key = { 1, 2, 3, 4, 5, 6, 7, 8 };
    static byte[] iv = { 1, 2, 3, 4, 5, 6, 7, 8 };

    public static string Encrypt(this string text) {
        var des = DES.Create();
        var encryptor = des.CreateEncryptor(key, iv);
        var bytes = Encoding.UTF8.GetBytes(text);
        var encryptedBytes = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
        return Convert.ToBase64String(encryptedBytes);
    }

    public static string Decrypt(this string text) {
        var des = DES.Create();
        var decryptor = des.CreateDecryptor(key, iv);
        // Text that is not Base64 throws FormatException here, and text not produced by Encrypt
        // with this key fails in TransformFinalBlock, usually with a CryptographicException.
        var bytes = Convert.FromBase64String(text);
        var decryptedBytes = decryptor.TransformFinalBlock(bytes, 0, bytes.Length);
        return Encoding.UTF8.GetString(decryptedBytes);
    }

    //문자열로 값을 계산해서 리턴
    public static string AddEncFloat(string enc, float value) {
        float ret = 0;
        if (enc == null || enc == string.Empty) {
            ret = value;
        }
        else {
            var dec = enc.Decrypt();
            ret = float.Parse(dec) + value;
        }
        return ret.ToString().Encrypt();
    }

    public static float GetFloat(string enc) {
        if (enc == null || enc == string.Empty) {
            return 0;
        }
        var dec = enc.Decrypt();
        return float.Parse(dec);
    }

    public static string AddEncInt(this string enc, int value) {
        int ret = 0;
        if (enc == null || enc == string.Empty) {
            ret = value;
        }
        else {
            var dec = enc.Decrypt();
            ret = int.Parse(dec) + value;
        }
        // Example: AddEncInt on an empty string with 5 returns Encrypt("5"). Passing that back
        // with 3 decrypts "5", adds to get 8 and returns Encrypt("8").
        return ret.ToString().Encrypt();
    }

    public static int GetInt(this string enc) {
        if (enc == null || enc == string.Empty) {
            return 0;
        }
        var dec = enc.Decrypt();
        return int.Parse(dec);
    }
}

// UserData and PanelBattle name this namespace in their using lines.
namespace Security { }
