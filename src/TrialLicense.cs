/*
 * Represents a trial license whose data travels as one key string. That string holds the
 * activation ticks, product, licensee, email and a hash of the three text fields, joined by
 * newlines, encrypted with TripleDES and Base64-encoded. Constructors either parse an existing key
 * or build fresh data and produce its key, and both paths share Encrypt, Decrypt and
 * GetPassphrase. IsTypeLicensed checks the hash and product name, IsLicenseDataValid recognises
 * built-in trial identities, and IsLicenseExpired applies a 90-day or 20-day window. The static
 * constructor repeats the public key token check.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Encryption;
using Licensing;

namespace
LicenseManagement
{
    sealed
    class TrialLicense: License
    {
        /// <summary>
        /// This is read from the key's first field or set to the current local time, and it stays
        /// DateTime.MinValue when a key can't be read.
        /// </summary>
        DateTime activationDate;
        string productName;
        string licenseeName;
        string licenseEmail;
        /// <summary>
        /// Holds the Base64 MD5 of licensee, product and email concatenated in that order, which
        /// differs from their order inside the key.
        /// </summary>
        string licenseHash;
        /// <summary>
        /// Kept as given even when parsing fails, and Dispose leaves it untouched.
        /// </summary>
        string licenseKey;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static TrialLicense()
        {
            string encrypted = Encryptor.Encrypt(
                Convert.ToBase64String(GetPublicKeyToken2(typeof(TrialLicense).Assembly.GetName())),
                StringDecoder.DecodeBase64Unicode("aQCYADUAZgCOAIoAiwCWAJoAMABxAJYAYwA4AG4AkACOAHIA")
            );

            // Compares with a literal rather than a decoded value. A mismatch throws from the
            // static constructor, so no TrialLicense can be created afterwards.
            if (IsNotEqual(encrypted, "eMU21qYJxDsJ1Om6IMfpgzTWf8E4SW3ttUCfJFNm0Qw="))
                throw new DivideByZeroException();
        }

        /// <summary>
        /// Invalid Base64 raises FormatException and a decryption failure raises
        /// CryptographicException. Both of these, like a field count other than five, return early
        /// and leave every field except licenseKey at its default, so IsTypeLicensed then returns
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TrialLicense(string licenseKey)
        {
            this.licenseKey = licenseKey;
            string[] fields;
            try
            {
                fields = Decrypt(licenseKey, GetPassphrase()).Split('\n');
            }
            catch (FormatException)
            {
                return;
            }
            catch (CryptographicException)
            {
                return;
            }
            if (fields.Length != 5)
                return;

            // The ticks are written with the invariant culture, so parsing with it reads the same
            // digits back.
            activationDate = new DateTime(long.Parse(fields[0], CultureInfo.InvariantCulture));
            productName = fields[1];
            licenseeName = fields[2];
            licenseEmail = fields[3];
            licenseHash = fields[4];
        }

        /// <summary>
        /// The product becomes type.Name. The licensee and email are decoded with the same inputs
        /// that IsLicenseDataValid uses, so a license built here passes that check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TrialLicense(Type type)
            : this(
                GetNow(),
                type.Name,
                (string)InternString(DecodeString(StringDecoder.DecodeBase64Unicode(""), 1921462829)),
                (string)InternString(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 1802088309))
            )
        {
        }

        /// <summary>
        /// The arguments are reordered for the private constructor: edition becomes the product,
        /// owner the licensee and serial the email.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TrialLicense(string serial, string owner, string edition)
            : this(GetNow(), edition, owner, serial)
        {
        }

        /// <summary>
        /// The hash and key are both built from these values, so passing the key to the string
        /// constructor yields the same fields back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TrialLicense(DateTime activated, string product, string licensee, string email)
        {
            activationDate = activated;
            productName = product;
            licenseeName = licensee;
            licenseEmail = email;
            // This must use the same concatenation order as IsTypeLicensed, or every freshly built
            // license would fail that check.
            licenseHash = HashString(string.Concat(licensee, product, email));
            licenseKey = Encrypt(
                string.Join("\n", activated.Ticks.ToString(CultureInfo.InvariantCulture), product, licensee, email, licenseHash),
                GetPassphrase()
            );
        }

        /// <summary>
        /// Clears the parsed data but keeps licenseKey, and with licenseHash null, IsTypeLicensed
        /// returns false afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
            activationDate = DateTime.MinValue;
            productName = null;
            licenseeName = null;
            licenseEmail = null;
            licenseHash = null;
        }

        /// <summary>
        /// A null type skips the product-name comparison. With productName "Editor", a type named
        /// "editor" passes because case is ignored, while "EditorPro" fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsTypeLicensed(Type type)
        {
            if (type == null)
            {
                // The hash is recomputed from the current fields, so text fields that no longer
                // match the stored hash fail here.
                if (!(licenseHash == HashString((string)ConcatStrings(licenseeName, productName, licenseEmail))))
                    return false;
                // A licensee or email that contains the decoded marker string is rejected.
                if (StringContains(licenseeName, GetInternedMarker()))
                    return false;
                return !StringContains(licenseEmail, GetInternedMarker());
            }

            if (!StringEquals(
                licenseHash,
                HashString(string.Concat(licenseeName, productName, licenseEmail))
            ))
                return false;

            if (licenseeName.Contains(GetInternedMarker()))
                return false;

            if (StringContains(licenseEmail, GetInternedMarker()))
                return false;

            return string.Compare(
                (string)GetMemberName(type),
                productName,
                StringComparison.OrdinalIgnoreCase
            ) == 0;
        }

        /// <summary>
        /// Returns true only when the licensee equals one of two decoded names and the email equals
        /// the decoded email, and every other combination returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsLicenseDataValid()
        {
            // StringEquals compares contents, so interning the decoded strings doesn't change the
            // result.
            if (StringEquals(
                    licenseeName,
                    InternString(DecodeString(StringDecoder.DecodeBase64Unicode(""), 1921462829))
                )
                || StringEquals(
                    licenseeName,
                    InternString(DecodeString(StringDecoder.DecodeBase64Unicode(""), 1523662429))
                ))
                return StringEquals(
                    licenseEmail,
                    InternString(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 1802088309))
                );

            return false;
        }

        /// <summary>
        /// Only data that IsLicenseDataValid recognises can expire, and all other data reports
        /// false. An activation date later than now counts as expired.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsLicenseExpired()
        {
            if (!IsLicenseDataValid())
                return false;

            if (IsAfter(activationDate, GetNow()))
                return true;

            // A licensee matching this third decoded name gets 90 days and any other recognised
            // licensee gets 20. With activation 25 days ago, the first is still valid and the
            // second has expired.
            if (licenseeName == (string)InternString(DecodeString(StringDecoder.DecodeBase64Unicode(""), 2079403814)))
                return GetNow() - activationDate > new TimeSpan(90, 0, 0, 0);

            return DateTime.Now - activationDate > new TimeSpan(20, 0, 0, 0);
        }

        /// <summary>
        /// MD5 yields 16 bytes, so the result is always a 24-character Base64 string ending in
        /// "==".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string HashString(string text)
        {
            string result;
            using (var md5 = new MD5CryptoServiceProvider())
            {
                byte[] hash = ComputeHashWith(
                    md5,
                    GetUtf8Bytes(
                        GetUtf8Encoding(),
                        text
                    )
                );
                result = Convert.ToBase64String(
                    hash
                );
            }
            return result;
        }

        /// <summary>
        /// The key is the 16-byte MD5 of the UTF-8 passphrase. ECB mode needs no IV, so nothing
        /// beyond the Base64 ciphertext has to be stored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Encrypt(string text, string key)
        {
            var tripleDes = new TripleDESCryptoServiceProvider();
            var md5 = new MD5CryptoServiceProvider();
            try
            {
                tripleDes.Key = ComputeHashWith(
                    md5,
                    Encoding.UTF8.GetBytes(
                        key
                    )
                );
                tripleDes.Mode = CipherMode.ECB;
                byte[] bytes = ((Encoding)GetUtf8Encoding()).GetBytes(
                    text
                );
                return (string)ToBase64(TransformFinal(tripleDes.CreateEncryptor(),
                    bytes,
                    0,
                    bytes.Length
                ));
            }
            finally
            {
                if (md5 != null)
                    ((IDisposable)md5).Dispose();
            }
        }

        /// <summary>
        /// Mirrors Encrypt step for step, so any change to key derivation, mode or encoding must be
        /// made in both or existing keys stop decrypting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Decrypt(string text, string key)
        {
            var tripleDes = new TripleDESCryptoServiceProvider();
            var md5 = new MD5CryptoServiceProvider();
            try
            {
                SetKey(tripleDes,
                    md5.ComputeHash(
                        GetUtf8Bytes(Encoding.UTF8, key)
                    )
                );
                SetCipherMode(tripleDes, CipherMode.ECB);
                // Text that isn't valid Base64 throws FormatException here, and the string
                // constructor catches it.
                byte[] bytes = FromBase64(text);
                return (string)DecodeBytes(GetUtf8Encoding(),
                    TransformFinal(tripleDes.CreateDecryptor(),
                        bytes,
                        0,
                        bytes.Length
                    )
                );
            }
            finally
            {
                if (md5 != null)
                    DisposeObject(md5);
            }
        }

        /// <summary>
        /// IsTypeLicensed uses this marker to reject licensee names and emails that contain it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetInternedMarker()
        {
            return string.Intern((string)DecodeString(StringDecoder.DecodeBase64Unicode(""), 530890906));
        }

        /// <summary>
        /// Encrypt and Decrypt share this passphrase, so changing its decode key makes every
        /// previously issued key unreadable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetPassphrase()
        {
            return (string)DecodeString(StringDecoder.DecodeBase64Unicode(""), 1136257243);
        }

        public override string LicenseKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return licenseKey;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal DateTime GetActivationDate()
        {
            return activationDate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetProductName()
        {
            return productName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetLicenseeName()
        {
            return licenseeName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetLicenseEmail()
        {
            return licenseEmail;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetLicenseHash()
        {
            return licenseHash;
        }

        /// <summary>
        /// Throws if value is null, because Contains is called on it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringContains(object value, object part)
        {
            return ((string)value).Contains(
                ((string)part)
            );
        }

        /// <summary>
        /// Uses string ==, which compares contents and treats two nulls as equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object left, object right)
        {
            return ((string)left) == ((string)right);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMemberName(object member)
        {
            return ((System.Reflection.MemberInfo)member).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(
            object first,
            object second,
            object third
        )
        {
            return string.Concat(((string)first),
                ((string)second), ((string)third));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DecodeString(object text, int key)
        {
            return (
                ObfuscatedStringDecoder.DecodeObfuscatedString(((string)text), key)
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InternString(object text)
        {
            return string.Intern(((string)text));
        }

        /// <summary>
        /// Returns local time, not UTC, to match the DateTime.Now used in IsLicenseExpired.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetNow()
        {
            return System.DateTime.Now;
        }

        /// <summary>
        /// Only a strictly later time returns true, so equal times return false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsAfter(
            DateTime date,
            DateTime other
        )
        {
            return date > other;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUtf8Encoding()
        {
            return System.Text.Encoding.UTF8;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] GetUtf8Bytes(object encoding, object text)
        {
            return ((System.Text.Encoding)encoding).GetBytes(
                ((string)text)
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] ComputeHashWith(
            object algorithm,
            byte[] data
        )
        {
            return ((System.Security.Cryptography.HashAlgorithm)algorithm).ComputeHash(
                data
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] TransformFinal(object transform,
            byte[] buffer, int offset, int count)
        {
            return ((System.Security.Cryptography.ICryptoTransform)transform).TransformFinalBlock(
                buffer,
                offset,
                count
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64(byte[] value)
        {
            return System.Convert.ToBase64String(
                value
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetKey(object algorithm, byte[] value)
        {
            ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).Key = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCipherMode(object algorithm, System.Security.Cryptography.CipherMode mode)
        {
            ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).Mode = mode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] FromBase64(object value)
        {
            return System.Convert.FromBase64String(
                ((string)value)
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DecodeBytes(object encoding, byte[] value)
        {
            return ((System.Text.Encoding)encoding).GetString(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object value)
        {
            ((IDisposable)value).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] GetPublicKeyToken2(object assemblyName)
        {
            return ((System.Reflection.AssemblyName)assemblyName).GetPublicKeyToken();
        }

        /// <summary>
        /// Compares string contents, and the static constructor uses the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNotEqual(object left, object right)
        {
            return ((string)left) != ((string)right);
        }
    }
}
