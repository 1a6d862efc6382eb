/*
 * Splits a semicolon-separated licence string into three fields when the reader is built. IsValid
 * then requires all three fields to be non-empty. Dispose clears the fields, so a later IsValid
 * returns false.
 */
using System;

// Reads the legacy licence value, "serial;owner;edition", that older versions stored in the registry.
internal sealed class LegacyLicenseReader : IDisposable
{
    private string serial;
    private string owner;
    private string edition;

    public LegacyLicenseReader(string data)
    {
        string[] fields = (data ?? "").Split(';');
        // Any other count leaves every field null: "a;b" gives two fields, "a;b;c;d" gives four,
        // and null input gives one.
        if (fields.Length == 3)
        {
            serial = fields[0];
            owner = fields[1];
            edition = fields[2];
        }
    }

    public bool IsValid()
    {
        return !string.IsNullOrEmpty(serial) && !string.IsNullOrEmpty(owner) && !string.IsNullOrEmpty(edition);
    }

    public object GetOwner() { return owner; }
    public object GetSerial() { return serial; }
    public object GetEdition() { return edition; }

    public void Dispose()
    {
        serial = null;
        owner = null;
        edition = null;
    }
}
