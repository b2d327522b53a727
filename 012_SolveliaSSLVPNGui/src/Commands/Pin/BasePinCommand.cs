using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Pages.Pin;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Gui.Commands.Pin;

/// <summary>
/// Base for the PIN modal's commands: joins the digit boxes into one PIN and compares PINs,
/// without the PIN ever being one plain string.
/// </summary>
internal abstract class BasePinCommand : BaseCommandAsync
{
    protected BasePinCommand(Action<Exception> exceptionCallback) : base(exceptionCallback)
    {
    }

    /// <summary>
    /// Appends the characters of <paramref name="value"/> to <paramref name="secureString"/>; an
    /// empty digit box adds nothing.
    /// </summary>
    protected static void AppendToNewSecureString(ref SecureString secureString, SecureString? value)
    {
        if (value is null || value.Length == 0)
        {
            return;
        }

        var pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
        try
        {
            for (var i = 0; i < value.Length; i++)
            {
                secureString.AppendChar((char)Marshal.ReadInt16(pointer, i * sizeof(char)));
            }
        }
        finally
        {
            Marshal.ZeroFreeGlobalAllocUnicode(pointer);
        }
    }

    /// <summary>
    /// True when both PINs have the same bytes; a missing PIN matches nothing.
    /// </summary>
    protected static bool CompareBytes(SecureString first, SecureString? second)
    {
        if (second is null)
        {
            return false;
        }

        var firstBytes = SecureStringConverter.SecureStringToBytes(first);
        var secondBytes = SecureStringConverter.SecureStringToBytes(second);
        try
        {
            return CryptographicOperations.FixedTimeEquals(firstBytes, secondBytes);
        }
        finally
        {
            CryptographicOperations.ZeroMemory(firstBytes);
            CryptographicOperations.ZeroMemory(secondBytes);
        }
    }

    /// <summary>
    /// The PIN typed into the modal's digit boxes.
    /// </summary>
    protected static SecureString GetInputPin(PinModalControlVm pinModalControlVm)
    {
        var inputPin = new SecureString();
        foreach (var value in pinModalControlVm.PinInput)
        {
            AppendToNewSecureString(ref inputPin, value);
        }

        return inputPin;
    }

    /// <summary>
    /// Throws <see cref="ErrorCode.PIN_NOT_FOUND"/>, which the modal shows beside the boxes,
    /// when the typed PIN is not the connection's PIN.
    /// </summary>
    protected static void CheckPin(PinModalControlVm pinModalControlVm)
    {
        using var inputPin = GetInputPin(pinModalControlVm);
        if (!CompareBytes(inputPin, pinModalControlVm.Connection?.Pin))
        {
            throw new OperationException(ErrorCode.PIN_NOT_FOUND);
        }
    }
}
