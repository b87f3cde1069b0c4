/*
 * Licence manager for tests that licenses only the features passed to its constructor. RoomLimit,
 * when set, supplies the number for every licensed feature. The remaining members return fixed
 * values or throw NotSupportedException.
 */
using Belrofen.Common.Licensing;

namespace Shared.Tests;

/// <summary>
/// The test's own licence manager: only the given features are licensed; with a room limit, each of them reads as
/// that number.
/// </summary>
public sealed class TestLicence(params LicenseProperty[] licensed) : IBelrofenLicensingManager
{
    public int? RoomLimit { get; init; }

    public LicenseFeature GetLicensedFeature(LicenseProperty property) =>
        RoomLimit is { } limit && licensed.Contains(property) ? new LicenseFeature(property, LicensePropertyType.NUMBER, limit) : null;
    public bool IsFeatureLicensed(LicenseProperty property) => licensed.Contains(property);
    public bool HasToken(string token) => false;
    /// <summary>
    /// Always true, even when no features were passed in.
    /// </summary>
    public bool HaveAnyValidLicenseFeatures() => true;
    public int GetValidLicenseFileCount() => 0;
    public string GenerateActivationCode(string text) => throw new NotSupportedException();
    public string GetActivationCode() => throw new NotSupportedException();
    public int GetSerialNumber() => 0;
    public string GetText() => "";
    public IList<ILicenseRecord> AllLicenses => new List<ILicenseRecord>();
    public ILicenseRecord Add(string licenseText, bool testOnly) => throw new NotSupportedException();
    public void Remove(int id, bool removeFile = true) => throw new NotSupportedException();
    public void LoadById(int id) => throw new NotSupportedException();
}
