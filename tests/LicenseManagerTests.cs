/*
 * Exercises the manager's XGL, XIT, XIE and XSAD entry points against a per-test registry key
 * under the current user, which Dispose deletes. Parallel runs are turned off for the assembly so
 * that tests opening, counting or expecting no forms do not interfere. Several tests expect the
 * signing check to refuse, which shows up as a TypeInitializationException wrapping a
 * DivideByZeroException.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using TrialNotice;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LicenseManagerTests : IDisposable
{
    /// <summary>
    /// A new GUID for each test instance keeps each test's registry values apart, since xUnit
    /// builds a new instance for every test.
    /// </summary>
    private readonly string keyPath = @"Software\LicensingTests\" + Guid.NewGuid().ToString("N");

    public void Dispose()
    {
        // Passing false avoids an exception when a test never created the key.
        Registry.CurrentUser.DeleteSubKeyTree(keyPath, false);
    }

    private sealed class SavedKeyContext : LicenseContext
    {
        /// <summary>
        /// Supplies a non-null saved key, so the run-time test has a saved key to find.
        /// </summary>
        public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly) { return "a key of the test's own"; }
    }

    private static void AssertSigningCheckRefuses(Action action)
    {
        TypeInitializationException refusal = Assert.Throws<TypeInitializationException>(action);
        Assert.IsType<DivideByZeroException>(refusal.InnerException);
    }

    [Fact]
    public void DesignTimeInstallsTheProductKeyThenTheTrialIsRefusedBySigningCheck()
    {
        AssertSigningCheckRefuses(() => TelsaNexLicenseManager.XGL(new DesigntimeLicenseContext(), typeof(Button), null, false, keyPath));

        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
        {
            Assert.NotNull(key);
            Assert.IsType<string>(key.GetValue("Eval"));
        }
    }

    [Fact]
    public void DesignTimeDeletesALegacyValueWhoseOwnerIsNotListed()
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
        {
            // The empty name is the key's default value, where the legacy serial;owner;edition
            // string is kept.
            key.SetValue("", "S-1001;Unlisted Owner;Standard");
            key.SetValue("Eval", "a key of the test's own");
        }

        AssertSigningCheckRefuses(() => TelsaNexLicenseManager.XGL(new DesigntimeLicenseContext(), typeof(Button), null, false, keyPath));

        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
        {
            Assert.Null(key.GetValue(""));
        }
    }

    [Fact]
    public void RunTimeSavedKeyIsRefusedBySigningCheck()
    {
        AssertSigningCheckRefuses(() => TelsaNexLicenseManager.XGL(new SavedKeyContext(), typeof(Button), null, false, keyPath));
    }

    [Fact]
    public void RunTimeWithoutSavedKeyShowsNotFoundAndGivesALicenceWithoutKey()
    {
        int closed = 0;
        // The WinForms timer ticks on this thread's message loop while XGL shows its notice, and
        // it closes every open form so that the call can return. A count above zero proves that a
        // form did appear.
        using (Timer timer = new Timer { Interval = 200 })
        {
            timer.Tick += (sender, e) =>
            {
                // The forms are copied first because closing a form removes it from OpenForms
                // during the loop.
                foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                {
                    form.Close();
                    closed++;
                }
            };
            timer.Start();

            License license = TelsaNexLicenseManager.XGL(new LicenseContext(), typeof(Button), null, false, keyPath);

            Assert.NotNull(license);
            Assert.Null(license.LicenseKey);
        }
        Assert.True(closed > 0);
    }

    [Fact]
    public void NullContextGivesNull()
    {
        Assert.Null(TelsaNexLicenseManager.XGL(null, typeof(Button), null, false, keyPath));
    }

    [Fact]
    public void AnObjectThatIsNotTheLicenceIsNeitherTrialNorExpiredAndShowsNoNotice()
    {
        object license = new object();

        Assert.False(TelsaNexLicenseManager.XIT(license));
        Assert.False(TelsaNexLicenseManager.XIE(license));
        TelsaNexLicenseManager.XSAD(new Button(), license);
        Assert.Empty(Application.OpenForms);
    }

    [Fact]
    public void TrialNoticeIsRefusedByItsSigningCheck()
    {
        AssertSigningCheckRefuses(() => new TrialNoticeForm(null));
    }
}
