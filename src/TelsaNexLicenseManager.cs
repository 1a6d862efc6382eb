/*
 * Implements component licensing on System.ComponentModel, backed by a per-user registry key. At
 * design time it reads the license from that key and saves its key into the LicenseContext.
 * Reading can mean converting a legacy entry or turning a marker value into a generated trial. At
 * runtime it rebuilds a TrialLicense from the key the context saved and reports a missing,
 * invalid, expired or trial state with message boxes. XSAD shows a notice dialog for a trial and
 * writes any unlocked license back to the registry and the context. The static key field holds the
 * registry path that GetKeyCurrent needs, so XGL must run before any method that opens the
 * registry.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using LicenseManagement;
using TrialNotice;

public sealed class TelsaNexLicenseManager
{
    // 一個最簡單的 License 類別
    private class SimpleLicense : License
    {
        /// <summary>
        /// Returned by LoadLicense on each of its failure paths, so runtime callers get a non-null
        /// License that carries no key.
        /// </summary>
        public override string LicenseKey { get { return null; } }
        public override void Dispose() { }
    }

    /// <summary>
    /// Registry subkey path under HKEY_CURRENT_USER. It is overwritten on every XGL call and stays
    /// null until XGL first runs, and GetKeyCurrent opens whatever path it holds.
    /// </summary>
    private static string key;
    private static readonly string REG_LEGACY_NAME = "";
    /// <summary>
    /// Holds either the marker written when GetKeyCurrent creates the key or a trial license key
    /// string that replaced it.
    /// </summary>
    private static readonly string REG_VAL_NAME = "Eval";
    private static readonly string REG_KEY_NAME = "";
    /// <summary>
    /// Built lazily on the first conversion whose legacy data is valid and has an owner, then
    /// reused for later conversions; owners not in it are not converted.
    /// </summary>
    private static string[] legacyLicensees;

    /// <summary>
    /// The key field is stored before the context check, so even a call with a null context changes
    /// the registry path. Design-time contexts go through the registry and save the key into the
    /// context, while runtime contexts only read the key the context already saved.
    /// </summary>
    public static License XGL(LicenseContext context, Type type, object instance, bool allowExceptions, string key)
    {
        TelsaNexLicenseManager.key = key;
        if (context == null)
        {
            // A null context yields no license, whereas runtime failures below return an empty
            // SimpleLicense.
            return null;
        }

        if (context.UsageMode != LicenseUsageMode.Runtime)
        {
            return GetLicenseDetails(context, type, instance, allowExceptions);
        }
        return LoadLicense(context, type, instance, allowExceptions);
    }

    /// <summary>
    /// Any object that is not a TrialLicense, including null, returns without a dialog. The
    /// dialog's unlocked license is persisted only when the user closes with OK and the dialog
    /// actually offers one.
    /// </summary>
    public static void XSAD(IComponent component, object license)
    {
        TrialLicense l = license as TrialLicense;
        if (l == null)
        {
            return;
        }
        TrialNoticeForm dg = new TrialNoticeForm(l);

        try
        {
            if (dg.ShowDialog() == DialogResult.OK)
            {
                if (dg.GetUnlockedLicense() != null)
                {
                    l = dg.GetUnlockedLicense();
                    CacheLicense(component, l);
                }
            }
        }
        finally
        {
            if (dg != null)
            {
                dg.Dispose();
            }
        }
    }

    public static bool XIT(object license)
    {
        TrialLicense l = license as TrialLicense;
        return l != null && l.IsLicenseDataValid();
    }

    public static bool XIE(object license)
    {
        TrialLicense l = license as TrialLicense;
        return l != null && l.IsLicenseExpired();
    }

    /// <summary>
    /// The checks run in the order missing, not licensed, expired, trial. Each of the first three
    /// shows a message and returns an empty SimpleLicense, while the trial case shows a notice and
    /// still returns the TrialLicense.
    /// </summary>
    private static License LoadLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
        // Try to load the cached saved license.
        //
        var savedLicenseKey = (string)context.GetSavedLicenseKey(type, null);
        if (savedLicenseKey == null)
        {
            MessageBox.Show(string.Format("The license for {0} was not found, Please visit the component vendor to purchase a license.", type.Name));
            return new SimpleLicense();
        }

        // Rebuilds the license from the key string that GetLicenseDetails or CacheLicense saved
        // into the context.
        var l = new TrialLicense(savedLicenseKey);
        if (!l.IsTypeLicensed(null))
        {
            MessageBox.Show(string.Format("The license for {0} is invaild, Please visit the component vendor to purchase a license.", type.Name));
            return new SimpleLicense();
        }
        if (l.IsLicenseExpired())
        {
            MessageBox.Show(string.Format(StringDecoder.DecodeBase64Unicode("VABoAGUAIABlAHYAYQBsAHUAYQB0AGkAbwBuACAAbABpAGMAZQBuAHMAZQAgAGYAbwByACAAewAwAH0AIABoAGEAcwAgAG4AbwB3ACAAZQB4AHAAaQByAGUAZAAsACAAUABsAGUAYQBzAGUAIAB2AGkAcwBpAHQAIAB0AGgAZQAgAGMAbwBtAHAAbwBuAGUAbgB0ACAAdgBlAG4AZABvAHIAIAB0AG8AIABwAHUAcgBjAGgAYQBzAGUAIABhACAAbABpAGMAZQBuAHMAZQAuAA=="), type.Name));
            return new SimpleLicense();
        }
        if (l.IsLicenseDataValid())
        {
            MessageBox.Show(string.Format("This application is using an unregistered trial version of {0}", type.Name), "");
        }
        return l;
    }

    /// <summary>
    /// Returns null after a message when no key exists or the license does not validate. On success
    /// it saves the license key into the context, which is where runtime LoadLicense looks for it.
    /// </summary>
    private static License GetLicenseDetails(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
        // Licenseing APIs does not currently supports signed
        // digital certificates as part of the license key.  Therefore
        // we are using registry keys for this purpose in .NET COM.
        //
        var key = (RegistryKey)GetKeyCurrent();
        try
        {
            TrialLicense l = null;
            if (key == null)
            {
                MessageBox.Show(string.Format("The license for {0} is not installed, Please visit the component vendor to purchase a license.", type.Name));
                return null;
            }

            // Conversion can write REG_KEY_NAME, so it must happen before that value is read
            // below.
            if (key.GetValue(REG_LEGACY_NAME) != null)
            {
                ConvertLegacyLicense(key);
            }

            // A value under REG_KEY_NAME takes precedence over the trial value under REG_VAL_NAME.
            if (key.GetValue(REG_KEY_NAME) != null)
            {
                l = new TrialLicense((string)key.GetValue(REG_KEY_NAME));
            }
            else if (key.GetValue(REG_VAL_NAME) != null)
            {
                var value = (string)key.GetValue(REG_VAL_NAME);
                // When the value still holds the marker seeded by GetKeyCurrent, a trial license
                // for this type is generated and stored in its place. The value is then reread
                // either way, so l always reflects what the registry now holds.
                if (value == StringDecoder.DecodeBase64Unicode("SQBOAFMAVABBAEwATAA="))
                {
                    l = new TrialLicense(type);
                    key.SetValue(REG_VAL_NAME, l.LicenseKey);
                }
                l = new TrialLicense((string)key.GetValue(REG_VAL_NAME));
            }

            // l is still null when neither value exists in the key.
            if (l == null || !l.IsTypeLicensed(null))
            {
                MessageBox.Show(string.Format("The license for {0} is invaild, Please visit the component vendor to purchase a license.", type.Name));
                return null;
            }

            context.SetSavedLicenseKey(type, l.LicenseKey);
            return l;
        }
        finally
        {
            if (key != null)
            {
                key.Dispose();
            }
        }
    }

    /// <summary>
    /// A legacy entry is rewritten under REG_KEY_NAME only when the reader reports it valid and its
    /// owner is listed. The legacy value is deleted whenever the try block completes, converted or
    /// not, so later calls do not attempt it again.
    /// </summary>
    private static void ConvertLegacyLicense(RegistryKey key)
    {
        string data = key.GetValue(REG_LEGACY_NAME) as string;
        LegacyLicenseReader reader = new LegacyLicenseReader(data);
        try
        {
            if (reader.IsValid())
            {
                string owner = (string)reader.GetOwner();
                if (owner != null)
                {
                    if (legacyLicensees == null)
                    {
                        legacyLicensees = new string[]
                        {
                            StringDecoder.DecodeBase64Unicode("QQBYAFMAWQBTACAAVABFAEMASABOAE8ATABPAEcASQBFAFMA"),
                            StringDecoder.DecodeBase64Unicode("RABJAEUAVABNAEEAUgAgAFYATwBHAEUATAA="),
                            StringDecoder.DecodeBase64Unicode("QwBIAFIASQBTACAAUwBQAEUAVABUAE0AQQBOAE4A"),
                            StringDecoder.DecodeBase64Unicode("VgBJAEMARQBOAFQARQAgAFIAQQBNAE8ATgAgAFIATwBDAEEAIABDAEEATgBUAEkATgA="),
                            StringDecoder.DecodeBase64Unicode("QwBIAFIASQBTACAAUABBAEMARQA="),
                            StringDecoder.DecodeBase64Unicode("RABBAE4ASQBFAEwAIABPACcAUwBVAEwATABJAFYAQQBOAA=="),
                            StringDecoder.DecodeBase64Unicode("QQAgAFYARQBSAEsAVQBJAEwA")
                        };
                    }
                    // Array.IndexOf uses default string equality, so the owner must match an entry
                    // exactly, case included.
                    if (Array.IndexOf(legacyLicensees, owner) >= 0)
                    {
                        TrialLicense license = new TrialLicense((string)reader.GetSerial(), (string)reader.GetOwner(), (string)reader.GetEdition());
                        try
                        {
                            key.SetValue(REG_KEY_NAME, license.LicenseKey);
                        }
                        finally
                        {
                            if (license != null)
                            {
                                license.Dispose();
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            if (reader != null)
            {
                reader.Dispose();
            }
        }
        // Passing false makes the delete silent when the value is already absent.
        key.DeleteValue(REG_LEGACY_NAME, false);
        key.Flush();
    }

    /// <summary>
    /// Removes the trial value and stores the unlocked key under REG_KEY_NAME, which
    /// GetLicenseDetails reads first. It then saves the key into the current LicenseManager context
    /// under the component's runtime type. If the registry key is null, nothing is written
    /// anywhere.
    /// </summary>
    private static void CacheLicense(IComponent component, TrialLicense license)
    {
        var key = (RegistryKey)GetKeyCurrent();
        try
        {
            if (key != null)
            {
                key.DeleteValue(REG_VAL_NAME, false);
                key.SetValue(REG_KEY_NAME, license.LicenseKey);
                key.Flush();
                LicenseManager.CurrentContext.SetSavedLicenseKey(component.GetType(), license.LicenseKey);
            }
        }
        finally
        {
            if (key != null)
            {
                key.Dispose();
            }
        }
    }

    /// <summary>
    /// Opens the subkey writable. If it does not exist, the subkey is created and REG_VAL_NAME is
    /// seeded with the marker that GetLicenseDetails later swaps for a generated trial key. The
    /// caller owns the returned key and must dispose it.
    /// </summary>
    internal static RegistryKey GetKeyCurrent()
    {
        RegistryKey ret;

        ret = Registry.CurrentUser.OpenSubKey(key, true);
        if (ret == null)
        {
            ret = Registry.CurrentUser.CreateSubKey(key);
            ret.SetValue(REG_VAL_NAME, StringDecoder.DecodeBase64Unicode("SQBOAFMAVABBAEwATAA="));
        }

        return ret;
    }

    /// <summary>
    /// Each wrapper from here on casts its Object arguments and forwards a single call. A wrong
    /// type throws InvalidCastException, and a null where a member is invoked throws
    /// NullReferenceException.
    /// </summary>
    internal static LicenseUsageMode GetUsageMode(Object context) { return ((LicenseContext)context).UsageMode; }
    internal static object InvokeLoadLicense(Object context, Type type, Object instance, Boolean allowExceptions) { return LoadLicense((LicenseContext)context, type, instance, allowExceptions); }
    internal static object InvokeGetLicenseDetails(Object context, Type type, Object instance, Boolean allowExceptions) { return GetLicenseDetails((LicenseContext)context, type, instance, allowExceptions); }
    internal static DialogResult ShowDialog(Object form) { return ((Form)form).ShowDialog();}
    internal static Object GetLicense(Object noticeForm) { return ((TrialNoticeForm)noticeForm).GetUnlockedLicense(); }
    internal static void CacheLicense(Object target, Object license) { CacheLicense((IComponent)target, (TrialLicense)license); }
    internal static void Dispose(Object disposable) { ((IDisposable)disposable).Dispose();}
    /// <summary>
    /// Unlike XIT, this throws instead of returning false when the object is not a TrialLicense.
    /// </summary>
    internal static bool IsTrial(Object license) { return ((TrialLicense)license).IsLicenseDataValid(); }
    internal static bool IsExpired(Object license) { return ((TrialLicense)license).IsLicenseExpired();}
    /// <summary>
    /// The assembly may be null, and LoadLicense passes null here as well.
    /// </summary>
    internal static object GetSavedLicenseKey(Object context, Type type, Object assembly) { return ((LicenseContext)context).GetSavedLicenseKey(type, (System.Reflection.Assembly)assembly); }
    internal static bool IsValid(Object license) { return ((TrialLicense)license).IsTypeLicensed(null); }
    internal static Object GetName(Object memberInfoObject) { return ((System.Reflection.MemberInfo)memberInfoObject).Name;}
    /// <summary>
    /// Only one format argument is passed, so the format string can refer only to {0}.
    /// </summary>
    internal static object Format(Object format, Object argument) { return String.Format((String)format, argument); }
    internal static DialogResult ShowMessage(Object text, Object caption) { return MessageBox.Show((String)text, (String)caption);}
    internal static DialogResult ShowMessage(Object text) { return MessageBox.Show((String)text);}
    internal static object GetCurrentKey() { return GetKeyCurrent(); }
    internal static object GetValue(Object key, Object name) { return ((RegistryKey)key).GetValue((String)name); }
    internal static void ConvertLegacyLicense(Object key) { ConvertLegacyLicense((RegistryKey)key);}
    /// <summary>
    /// Compares after casting to string, so two nulls are equal and any non-string argument throws.
    /// </summary>
    internal static bool AreEqual(Object first, Object second) { return (String)first == (String)second;}
    internal static Object GetLicenseKey(Object license) { return ((License)license).LicenseKey; }
    internal static void SetValue(Object key, Object keyname, Object value) { ((RegistryKey)key).SetValue((String)keyname, value);}
    internal static void SetSavedLicenseKey(Object context, Type type, Object license) { ((LicenseContext)context).SetSavedLicenseKey(type, (String)license); }
    internal static bool IsLegacyValid(Object reader) { return ((LegacyLicenseReader)reader).IsValid(); }
    internal static Object GetLegacyOwner(Object reader) { return ((LegacyLicenseReader)reader).GetOwner(); }
    internal static Object GetLegacySerial(Object reader) { return ((LegacyLicenseReader)reader).GetSerial(); }
    internal static Object GetLegacyEdition(Object reader) { return ((LegacyLicenseReader)reader).GetEdition(); }
    internal static void DeleteValue(Object key, Object name, Boolean throwOnMissingValue) { ((RegistryKey)key).DeleteValue((String)name, throwOnMissingValue); }
    internal static void Flush(Object key) { ((RegistryKey)key).Flush(); }
    internal static Object GetCurrentContext() { return LicenseManager.CurrentContext; }
    internal static Object OpenSubKey(Object key, Object name, Boolean writable) { return ((RegistryKey)key).OpenSubKey((String)name, writable);}
    /// <summary>
    /// CreateSubKey opens the subkey if it already exists, so this wrapper also works on an
    /// existing key.
    /// </summary>
    internal static Object CreateSubKey(Object key, Object name) { return ((RegistryKey)key).CreateSubKey((String)name);}
}
