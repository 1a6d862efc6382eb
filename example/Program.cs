/*
 * Validates an ExampleControl through the .NET LicenseManager, whose attributed provider passes
 * the work to XGL with a fixed path, then prints the licence key and the XIT and XIE results and
 * passes the licence to XSAD.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

// A component's part: its LicenseProvider asks the licence manager for the licence,
// and its About verb shows the trial notice.
[LicenseProvider(typeof(ExampleLicenseProvider))]
public class ExampleControl : Control
{
}

public class ExampleLicenseProvider : LicenseProvider
{
    /// <summary>
    /// Validate reaches this through the LicenseProvider attribute on ExampleControl; the licence
    /// returned is XGL's.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
        return TelsaNexLicenseManager.XGL(context, type, instance, allowExceptions, @"Software\LicensingExample");
    }
}

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // A first argument of design switches to a design-time licence context.
        if (args.Length > 0 && args[0] == "design")
        {
            LicenseManager.CurrentContext = new DesigntimeLicenseContext();
        }

        ExampleControl control = new ExampleControl();
        // Validate throws LicenseException when no licence is granted.
        License license = LicenseManager.Validate(typeof(ExampleControl), control);
        Console.WriteLine("LicenseKey: {0}", license.LicenseKey ?? "(none)");
        Console.WriteLine("XIT (trial): {0}", TelsaNexLicenseManager.XIT(license));
        Console.WriteLine("XIE (expired): {0}", TelsaNexLicenseManager.XIE(license));

        // The designer's About verb.
        TelsaNexLicenseManager.XSAD(control, license);
    }
}
