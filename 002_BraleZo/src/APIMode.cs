/*
 * Holds the server settings for one app mode: the API and matching hosts, their roots formed by
 * appending BASE_DIR, and the crypto and verbose flags. Constructing an instance also replaces the
 * process-wide ServicePointManager certificate validation callback with its own check, so the most
 * recently built APIMode owns that callback. The check accepts a certificate with no SSL policy
 * errors, rejects a name mismatch or a missing certificate, and for chain errors rebuilds the
 * chain with online revocation checks.
 */
using BraleZo.ReversiD.Common;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public class APIMode
{
    public const string BASE_DIR = "/api";

    public APIMode(AppMode appMode, string host, string matchingHost, bool isCryct, bool verbose)
    {
        AppMode = appMode;
        Host = host;
        MatchingHost = matchingHost;
        // Example: host "h" gives RootDir "h/api".
        RootDir = Host + APIMode.BASE_DIR;
        MatchingRootDir = MatchingHost + APIMode.BASE_DIR;
        IsCryct = isCryct;
        Verbose = verbose;

        // 以下、コールバック登録
        // 中間証明書の検証に失敗するため、カスタム検証処理を登録
        ServicePointManager.ServerCertificateValidationCallback =
            new RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
    }

    private bool MyRemoteCertificateValidationCallback(object sender, X509Certificate certificate,
        X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        bool result = true;
        if (sslPolicyErrors != SslPolicyErrors.None)
        {
            UnityEngine.Debug.LogError(sslPolicyErrors);
            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch |
                                    SslPolicyErrors.RemoteCertificateNotAvailable)) != SslPolicyErrors.None)
            {
                // A name mismatch or an absent certificate is rejected whatever the chain state.
                return false;
            }
            if (chain == null || chain.ChainStatus.Length == 0)
            {
                // Other policy errors with no chain status to inspect are rejected.
                return false;
            }
            int count = chain.ChainStatus.Length;
            for (int i = 0; i < count; ++i)
            {
                // Only entries other than RevocationStatusUnknown trigger a rebuild, so a chain
                // whose only problem is unknown revocation passes with result still true.
                if (chain.ChainStatus[i].Status !=
                    X509ChainStatusFlags.RevocationStatusUnknown)
                {
                    // The rebuild checks revocation online for the whole chain with a one-minute
                    // timeout and ignores unknown revocation for CA and end certificates; any
                    // failed rebuild makes the final result false.
                    chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                    chain.ChainPolicy.UrlRetrievalTimeout = new System.TimeSpan(0, 1, 0);
                    chain.ChainPolicy.VerificationFlags =
                        X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown |
                        X509VerificationFlags.IgnoreEndRevocationUnknown;

                    // The cast throws if the certificate is not an X509Certificate2 instance.
                    bool chainIsValid = chain.Build((X509Certificate2)certificate);
                    if (!chainIsValid)
                    {
                        result = false;
                    }
                }
            }
        }

        return result;
    }

    public AppMode AppMode { get; private set; }
    public bool IsProduct { get { return AppMode == AppMode.PRODUCT; } }
    public string Host { get; private set; }
    public string MatchingHost { get; private set; }
    public string RootDir { get; private set; }
    public string MatchingRootDir { get; private set; }
    public bool IsCryct { get; private set; }
    public bool Verbose { get; private set; }

    public override string ToString()
    {
        return string.Format(
            "[APIMode: AppMode={0}, IsProduct={1}, Host={2}, MatchingHost={3}, RootDir={4}, MatchingRootDir={5}, IsCryct={6}, Verbose={7}]",
            AppMode, IsProduct, Host, MatchingHost, RootDir, MatchingRootDir, IsCryct, Verbose);
    }
}
