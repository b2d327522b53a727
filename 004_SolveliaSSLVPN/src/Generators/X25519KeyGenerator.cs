using System.Security.Cryptography;

namespace Solvelia.SSLVPN.Generators;

/// <summary>
/// Makes the device's X25519 key pair, in the form WireGuard keys take (NaCl.Net's managed
/// Curve25519).
/// </summary>
public static class X25519KeyGenerator
{
    /// <summary>
    /// A random, clamped 32-byte private key and its 32-byte public key. Arrays given in are wiped
    /// before they are replaced.
    /// </summary>
    public static void GenerateKeyPair(ref byte[]? privateKey, ref byte[]? publicKey)
    {
        Utilities.DataWiper.ClearNullableByteArray(ref privateKey);
        Utilities.DataWiper.ClearNullableByteArray(ref publicKey);

        var newPrivateKey = RandomNumberGenerator.GetBytes(32);
        newPrivateKey[0] &= 248;
        newPrivateKey[31] &= 127;
        newPrivateKey[31] |= 64;

        privateKey = newPrivateKey;
        publicKey = NaCl.Curve25519.ScalarMultiplicationBase(newPrivateKey);
    }
}
