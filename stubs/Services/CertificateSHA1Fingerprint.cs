// Device stand-in: the app's signing certificate fingerprint, which a desktop run does not have.
public static class CertificateSHA1Fingerprint
{
    public static string getCertificateSHA1Fingerprint() => string.Empty;
}
