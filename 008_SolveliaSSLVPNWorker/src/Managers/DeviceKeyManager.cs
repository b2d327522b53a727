/*
 * Provides the device's X25519 key pair as SecureStrings. It creates and stores a new pair when
 * the registry holds none or when the stored values cannot be unprotected. Each raw key is
 * Base64-encoded, turned into a SecureString, and protected into a string before WriteDeviceKeys
 * stores it. Raw key bytes and the intermediate SecureStrings are wiped or disposed in finally
 * blocks.
 */
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.Stores;
using System.Security;

namespace Solvelia.SSLVPN.Worker.Managers;

[System.Runtime.Versioning.SupportedOSPlatform("Windows")]
internal class DeviceKeyManager : ManagerBase
{
    private readonly IServiceRegistryProvider _serviceRegistryProvider;

    public DeviceKeyManager(IServiceRegistryProvider serviceRegistryProvider
                          , ServiceStore serviceStore)
    : base(serviceStore)
    {
        _serviceRegistryProvider = serviceRegistryProvider;
    }

    /// <summary>
    /// Any read failure yields an empty pair, which ManageAsync treats as missing keys.
    /// </summary>
    private Tuple<string, string> ReadKeys()
    {
        try
        {
            return _serviceRegistryProvider.ReadDeviceKeys();
        }
        catch (Exception)
        {
            return new Tuple<string, string>(string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Throws when the generator leaves either key null or empty, and in that case nothing is
    /// written.
    /// </summary>
    private void GenerateKeys(ref byte[]? newPrivateKey, ref byte[]? newPublicKey)
    {
        Generators.X25519KeyGenerator.GenerateKeyPair(ref newPrivateKey, ref newPublicKey);

        if (newPublicKey == null || newPrivateKey == null)
        {
            throw new InvalidOperationException("Failed generate device keys.");
        }

        if (newPrivateKey.Length == 0 || newPublicKey.Length == 0)
        {
            throw new InvalidOperationException("Failed generate device keys.");
        }

        SecureString? secureStringNewPrivateKey = null;
        SecureString? secureStringNewPublicKey = null;

        try
        {
            byte[] newPrivateKeyBase64Bytes = System.Text.Encoding.UTF8.GetBytes(Convert.ToBase64String(newPrivateKey ?? []));
            byte[] newPublicKeyBase64Bytes = System.Text.Encoding.UTF8.GetBytes(Convert.ToBase64String(newPublicKey ?? []));

            secureStringNewPrivateKey = Utilities.SecureStringConverter.BytesToSecureString(ref newPrivateKeyBase64Bytes);
            secureStringNewPublicKey = Utilities.SecureStringConverter.BytesToSecureString(ref newPublicKeyBase64Bytes);

            string protect = secureStringNewPrivateKey.ProtectFromSecureString();
            string protect2 = secureStringNewPublicKey.ProtectFromSecureString();

            _serviceRegistryProvider.WriteDeviceKeys(protect, protect2);
        }
        finally
        {
            secureStringNewPrivateKey?.Clear();
            secureStringNewPrivateKey?.Dispose();
            secureStringNewPublicKey?.Clear();
            secureStringNewPublicKey?.Dispose();
        }
    }

    /// <summary>
    /// Swallows every generation or write failure. The caller can tell only by reading the registry
    /// again.
    /// </summary>
    private void GenerateNewKeys()
    {
        byte[]? newPrivateKey = null;
        byte[]? newPublicKey = null;

        try
        {
            GenerateKeys(ref newPrivateKey, ref newPublicKey);
        }
        catch (Exception)
        {
        }
        finally
        {
            Utilities.DataWiper.ClearNullableByteArray(ref newPrivateKey);
            Utilities.DataWiper.ClearNullableByteArray(ref newPublicKey);
        }
    }

    /// <summary>
    /// Not async because C# forbids ref parameters in async methods; the work runs synchronously
    /// and a completed ValueTask is returned. If unprotecting fails, the keys are regenerated and
    /// unprotecting is retried once; an exception from that second attempt propagates to the
    /// caller.
    /// </summary>
    public ValueTask ManageAsync(ref SecureString privateKey, ref SecureString publicKey)
    {
        var keyTuple = ReadKeys();

        if (string.IsNullOrEmpty(keyTuple.Item1) || string.IsNullOrEmpty(keyTuple.Item2))
        {
            GenerateNewKeys();
            keyTuple = ReadKeys();
        }

        try
        {
            privateKey = keyTuple.Item1.UnprotectToSecureString();
            publicKey = keyTuple.Item2.UnprotectToSecureString();
        }
        catch (Exception)
        {
            GenerateNewKeys();
            keyTuple = ReadKeys();

            privateKey = keyTuple.Item1.UnprotectToSecureString();
            publicKey = keyTuple.Item2.UnprotectToSecureString();
        }

        return ValueTask.CompletedTask;
    }
}
