/*
 * Identifies the running platform and Windows release and turns them into resource strings for
 * display. GetPlatformId reduces Environment.OSVersion.Platform to 1 or 0, and GetPlatformName
 * maps that to text. GetWindowsVersionCode fills an OsVersionInfo through kernel32 and ntdll and
 * maps major version, minor version and product type to an integer code. GetWindowsName turns that
 * code into a string, which PrintSystemInfo writes to the console.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

internal sealed class OperatingSystemInfo
{
    /// <summary>
    /// Both imports fill the same struct by reference, and InfoSize must hold the struct's
    /// marshalled size before either call.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "GetVersionEx")]
    private static extern bool GetVersionEx(ref OsVersionInfo versionInfo);

    [DllImport("ntdll.dll", EntryPoint = "RtlGetVersion")]
    private static extern bool RtlGetVersion(ref OsVersionInfo versionInfo);

    /// <summary>
    /// Working System tipini döndürür.
    /// </summary>
    internal static Int32 GetPlatformId()
    {
        Int32 intPlatform = (Int32)Environment.OSVersion.Platform;

        // Unix, MacOSX and the raw value 128 all count as 1; every other platform value gives 0.
        if (intPlatform == (int)PlatformID.Unix || intPlatform == (int)PlatformID.MacOSX || intPlatform == 128)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Working System tipini döndürür.
    /// </summary>
    internal static String GetPlatformName()
    {
        Int32 intPlatform = GetPlatformId();

        switch (intPlatform)
        {
            // Any id other than 0 or 1 falls through to an empty string.
            case 0:
                return ResourceStrings.GetString(25437);
            case 1:
                return ResourceStrings.GetString(25459);
            default:
                break;
        }

        return "";
    }

    /// <summary>
    /// Writes a blank line, a heading and the Windows name, and returns true.
    /// </summary>
    internal static Boolean PrintSystemInfo()
    {
        Console.WriteLine();
        Console.WriteLine(ResourceStrings.GetString(7312));
        Console.WriteLine(ResourceStrings.GetString(7354) + GetWindowsName());
        return true;
    }

    internal static Int32 GetWindowsVersionCode()
    {
        OsVersionInfo vOsInfoEx = default(OsVersionInfo);
        vOsInfoEx.InfoSize = Marshal.SizeOf(typeof(OsVersionInfo));
        GetVersionEx(ref vOsInfoEx);
        // RtlGetVersion runs second, so the values it writes overwrite those from GetVersionEx.
        RtlGetVersion(ref vOsInfoEx);

        OperatingSystem osInfo = Environment.OSVersion;
        Int32 intReturned = 0;

        // Outside Win32NT the result is 0, whatever the struct holds.
        if (osInfo.Platform != PlatformID.Win32NT)
        {
            return intReturned;
        }

        Int32 major = vOsInfoEx.MajorVersion;
        Int32 minor = vOsInfoEx.MinorVersion;
        Byte productType = vOsInfoEx.ProductType;

        // Product type 1 against any other value splits the major 6 and 10 cases; e.g. major 6,
        // minor 1 gives 6 with product type 1 and 7 with product type 3. Combinations not listed
        // stay 0.
        if (major == 5)
        {
            if (minor == 1)
            {
                intReturned = 1;
            }
            else if (minor == 2)
            {
                intReturned = 2;
            }
        }
        else if (major == 6)
        {
            if (minor == 0 && productType == 1)
            {
                intReturned = 3;
            }
            else if (minor == 0 && productType != 1)
            {
                intReturned = 5;
            }
            else if (minor == 1 && productType == 1)
            {
                intReturned = 6;
            }
            else if (minor == 1 && productType != 1)
            {
                intReturned = 7;
            }
            else if (minor == 2 && productType == 1)
            {
                intReturned = 8;
            }
            else if (minor == 2 && productType != 1)
            {
                intReturned = 9;
            }
            else if (minor == 3 && productType == 1)
            {
                intReturned = 10;
            }
            else if (minor == 3 && productType != 1)
            {
                intReturned = 11;
            }
        }
        else if (major == 10)
        {
            if (minor == 0 && productType == 1)
            {
                intReturned = 12;
            }
            else if (minor == 0 && productType != 1)
            {
                intReturned = 13;
            }
        }

        return intReturned;
    }

    internal static String GetWindowsName()
    {
        // Code 0 and any unlisted code return the same resource string.
        switch (GetWindowsVersionCode())
        {
            case 0:
                return ResourceStrings.GetString(25225);
            case 1:
                return ResourceStrings.GetString(7578);
            case 2:
                return ResourceStrings.GetString(7641);
            case 3:
                return ResourceStrings.GetString(7653);
            case 4:
                return ResourceStrings.GetString(7675);
            case 5:
                return ResourceStrings.GetString(7429);
            case 6:
                return ResourceStrings.GetString(7441);
            case 7:
                return ResourceStrings.GetString(7467);
            case 8:
                return ResourceStrings.GetString(7472);
            case 9:
                return ResourceStrings.GetString(7498);
            case 10:
                return ResourceStrings.GetString(7510);
            case 11:
                return ResourceStrings.GetString(7530);
            case 12:
                return ResourceStrings.GetString(7539);
            case 13:
                return ResourceStrings.GetString(7300);
            default:
                return ResourceStrings.GetString(25225);
        }
    }

    /// <summary>
    /// The field order and the 128-character inline string must match the native layout. Reordering
    /// or resizing fields changes Marshal.SizeOf and which values the native calls write into
    /// MajorVersion, MinorVersion and ProductType.
    /// </summary>
    private struct OsVersionInfo
    {
        internal int InfoSize;
        internal readonly int MajorVersion;
        internal readonly int MinorVersion;
        private readonly int buildNumber;
        private readonly int platformId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        private readonly string csdVersion;
        private readonly short servicePackMajor;
        private readonly short servicePackMinor;
        private readonly short suiteMask;
        internal readonly byte ProductType;
        private readonly byte reserved;
    }
}
