/*
 * Issues and checks an activation tied to the device. ActivationStart accepts a 10-character code
 * only if its last three characters equal a base-35 check value. That value is computed from the
 * first seven characters, plus the device ident for Local activation. It then returns a record of
 * the code prefix, today's date and an HMAC over the app text, device ident and prefix.
 * ActivationCheck reads such a record from preferences and recomputes the HMAC to accept it. Both
 * calls leave CodeType at None unless they succeed. GetSystemIdent folds the Android ID into 10
 * base-35 characters, which ties the record to the device.
 */
using Microsoft.Maui.Storage;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;

namespace XUtils.Security;

internal class SecurityUtils {
    const string SECURITY_KEY = ("SECURITY_KEY_PLACEHOLDER");
    const string SECURITY_APP = ("MujDruhyHlas");
    const string PREF_TAG_ACTIVATION = ("Activation");
    /// <summary>
    /// Reset to None at the start of each activation call and set only on success.
    /// </summary>
    public static EnCodeType CodeType;

    public static string? ActivationStart(EnActivateType activateType, string userCode) {
        // Datum aktivace je vždy dnešní den

        CodeType = EnCodeType.None;

        // byl zadán tajný kód aktivace?
        if (string.IsNullOrWhiteSpace(userCode) || userCode.Length != 10) {
            // ne!
            return null;
        }

        // Aktivační kód převést na velká písmena
        userCode = userCode.ToUpper();

        // Tovární kód?
        if (userCode[1] == '0' && activateType == EnActivateType.Master) {
            // For a factory code, the check value covers the first seven characters alone, with no
            // device ident.
            if (CalculateCrc(SECURITY_KEY, SECURITY_APP, userCode.Substring(0, 7)) != userCode.Substring(7, 3)) {
                // CRC je chybné!
                return null;
            }
        } else if (activateType == EnActivateType.Local) {
            // Kód pro konkrétní PC
            if (CalculateCrc(SECURITY_KEY, SECURITY_APP, userCode.Substring(0, 7) + GetSystemIdent()) != userCode.Substring(7, 3)) {
                // Local codes also hash the device ident, so they pass only on that device. Other
                // types, or Master without '0' as the second character, reach the rejecting
                // branch.
                return null;
            }
        } else {
            // ne!
            return null;
        }

        // vypočtu unikátní systémový ident HASH
        string systemHash = CreateHashHMACSHA256AsString(SECURITY_KEY, SECURITY_APP + GetSystemIdent() + userCode.Substring(0, 7));

        // nasetuji typ
        SetCodeType(userCode);

        // The record is prefix|yyyy-MM-dd|64 hex digits. ActivationCheck splits it on '|' and
        // needs at least three parts.
        return userCode.Substring(0, 7) + '|' + DateTime.Now.ToString("yyyy'-'MM'-'dd") + '|' + systemHash;
    }

    public static (bool done, string? dateKey, string? dateActiveStr) ActivationCheck() {
        CodeType = EnCodeType.None;

        // čtu zaznam v nastaveních
        string? dateActiveStr = string.Empty;

        // A missing key and a blank value both mean the app is not activated.
        if (Preferences.Default.ContainsKey(PREF_TAG_ACTIVATION)) {
            dateActiveStr = Preferences.Default.Get(PREF_TAG_ACTIVATION, string.Empty);
        }

        if (string.IsNullOrWhiteSpace(dateActiveStr)) {
            // není s aktivací
            return (false, null, null);
        }

        // rozbiju na složky
        string[] dateParts = dateActiveStr.Split('|');
        // Fewer than three parts is rejected, and any extra parts are ignored.
        if (dateParts == null || dateParts.Length < 3) {
            // není s aktivací
            return (false, null, null);
        }
        // vypočtu unikátní systémový ident HASH
        string systemHash = CreateHashHMACSHA256AsString(SECURITY_KEY, SECURITY_APP + GetSystemIdent() + dateParts[0]);
        // Only the hash is verified; the date part is returned as it is stored.
        bool isActivate = (dateParts[2] == systemHash);

        // nezbytně nutné nastavení CodeType v rámci této metody ActivationCheck, jinak je jeho používání v celé aplikaci neplatné
        if (isActivate == true) SetCodeType(dateParts[0]);

        return (isActivate, dateParts[0], dateParts[1]);
    }

    /// <summary>
    /// Produces the three-character check value that a Local code needs on the device with that
    /// ident. userCode needs at least seven characters.
    /// </summary>
    public static string CreateUserCode(string userCode, string systemIdent) {
        return CalculateCrc(SECURITY_KEY, SECURITY_APP, userCode.Substring(0, 7) + systemIdent);
    }

    // --- Helper funkčky ---

    private static void SetCodeType(string code) {
        CodeType = EnCodeType.None;

        // The type comes from characters 1-4, counting from zero. All four '0' gives Admin, only
        // character 1 '0' gives Master, and anything else gives User.
        if (code[1] == '0' && code[2] == '0' && code[3] == '0' && code[4] == '0') {
            CodeType = EnCodeType.Admin;
        } else if (code[1] == '0') {
            CodeType = EnCodeType.Master;
        } else {
            CodeType = EnCodeType.User;
        }
    }

    private static string CalculateCrc(string key, string appIdent, string value) {
        // The key is the two texts joined together.
        byte[] hash = CreateHashHMACSHA256AsBytes(key + appIdent, value);

        // Spočítám kontrolní součet
        uint len = 0;
        // Sums the hash bytes. Thirty-two bytes of at most 255 keep the sum at or below 8160.
        for (int i = 0; i < hash.Length; i++) {
            len += hash[i];
            _ = BitOperations.RotateLeft(len, 1); //this line does absolutely 0 and warning generated
        }
        // Reduced below 35³ = 42875 so the value fits in three base-35 digits.
        len %= (35 * 35 * 35);

        // Vypočtený kód převedu na číslo
        StringBuilder sb = new StringBuilder();
        // Writes the least significant digit first, using 0-9 then A-Y. For example, 1000 gives 20
        // 'K', then 28 'S', then 0 '0', so the result is "KS0".
        for (int i = 0; i < 3; i++) {
            byte znak = (byte)(len % 35);
            len /= 35;

            if (znak < 10) {
                sb.Append((char)(48 + znak));
            } else {
                sb.Append((char)(55 + znak));
            }
        }
        return sb.ToString().ToUpper();
    }


    public static string GetSystemIdent() {
        string systemIdent = string.Empty;

        // Jedinečný systémový identifikátor zařízení IOS/Android
        string UUID = SecurityUtilsAnd.GetMachineCode();

        // 1. Z UUID odstranit všechny znaky, které nebudou číslo nebo velké písmeno z rozsahu A-F (to proto, že UUID je prezentován v HexaDecim)
        StringBuilder uuid2Str = new StringBuilder();
        // Upper-casing first lets lower-case hex letters survive the filter below.
        UUID = UUID.ToUpper();
        for (int i = 0; i < UUID.Length; i++) {
            char znak = UUID[i];

            // Keeps only hex digits; every other character is dropped, not converted.
            if ((znak >= '0' && znak <= '9') || (znak >= 'A' && znak <= 'F')) {
                uuid2Str.Append(znak);
            }
        }

        // 3. Převod z HEXA na END10
        byte[] uuid2 = System.Text.Encoding.UTF8.GetBytes(uuid2Str.ToString());

        int b1 = 0;
        int b2 = uuid2.Length - 1;
        // Folds every byte past the first ten back onto them. The last byte is added to slot b1
        // and zeroed, b1 moves up, b2 moves down, and b1 wraps after 9; byte sums wrap modulo 256.
        // For example, with 16 characters, slots 0-5 get bytes 15 down to 10.
        while (b2 > 9) {
            uuid2[b1] += uuid2[b2];
            uuid2[b2] = 0;
            b1++;
            b2--;

            if (b1 > 9) {
                b1 = 0;
            }
        }
        uuid2Str.Clear();

        // Needs at least ten hex characters; fewer would make this indexing throw.
        for (int i = 0; i < 10; i++) {
            // Each slot taken modulo 35 becomes one character, '0'-'9' or 'A'-'Y'.
            uuid2[i] = (byte)(uuid2[i] % (byte)35);

            if (uuid2[i] < 10) {
                uuid2Str.Append((char)(48 + uuid2[i]));
            } else {
                uuid2Str.Append((char)(55 + uuid2[i]));
            }
        }
        systemIdent = uuid2Str.ToString();

        return systemIdent;
    }

    private static byte[] CreateHashHMACSHA256AsBytes(string key, string textIn) {
        UTF8Encoding encoding = new UTF8Encoding();

        // The key and text are UTF-8 encoded, and the hash is 32 bytes.
        using (HMACSHA256 hmacsha256 = new HMACSHA256(encoding.GetBytes(key))) {
            return hmacsha256.ComputeHash(encoding.GetBytes(textIn));
        }
    }

    private static string CreateHashHMACSHA256AsString(string key, string textIn) {
        byte[] hash = CreateHashHMACSHA256AsBytes(key, textIn);

        StringBuilder result = new StringBuilder();
        foreach (byte b in hash) {
            // Upper-case hex, two digits per byte, 64 characters in all.
            result.Append(b.ToString("X2"));
        }
        return result.ToString();
    }

    /// <summary>
    /// Reverses the three characters and shifts each one by one step. FirstPlus moves the outer
    /// characters up and the middle one down; FirstMinus does the opposite. For example, "A9Z" with
    /// FirstPlus gives "08B".
    /// </summary>
    public static string CrcCorrection(string crcInStr, EnCrcAction crcAction) {
        char[] crcInChar = new char[3];

        crcInChar[0] = SecurityUtils.CharCorrection(crcInStr[2], crcAction == EnCrcAction.FirstPlus ? EnCharAction.Plus : EnCharAction.Minus);
        crcInChar[1] = SecurityUtils.CharCorrection(crcInStr[1], crcAction == EnCrcAction.FirstPlus ? EnCharAction.Minus : EnCharAction.Plus);
        crcInChar[2] = SecurityUtils.CharCorrection(crcInStr[0], crcAction == EnCrcAction.FirstPlus ? EnCharAction.Plus : EnCharAction.Minus);

        return new string(crcInChar);
    }

    /// <summary>
    /// Steps within the cycle 0-9, A-Z. Plus wraps 'Z' to '0' and '9' to 'A', Minus wraps 'A' to
    /// '9' and '0' to 'Z', and any other character just shifts by one.
    /// </summary>
    public static char CharCorrection(char znak, EnCharAction charAction) {
        if (charAction == EnCharAction.Plus) {
            znak++;
            if (znak == '[') {
                // 90+1
                znak = '0';
            } else if (znak == ':') {
                // 57+1
                znak = 'A';
            }
        }

        if (charAction == EnCharAction.Minus) {
            znak--;
            if (znak == '@') {
                // 65-1 => 9
                znak = '9';
            } else if (znak == '/') {
                // 48-1 => Z
                znak = 'Z';
            }
        }

        return znak;
    }

    public enum EnCodeType { None = 0, User, Master, Admin }

    public enum EnActivateType { Local = 0, WWW, Master, Service, End }

    public enum EnCrcAction { FirstPlus = 0, FirstMinus }

    public enum EnCharAction { Plus, Minus }
}
