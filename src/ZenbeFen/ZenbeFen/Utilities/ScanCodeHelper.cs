/*
 * Checks whether an integer code belongs to one fixed set through a hash-set lookup; any code
 * outside the set returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenbeFen.Utilities;

public static class ScanCodeHelper
{
    static HashSet<int> activateScannerCodes = new HashSet<int> { 114, 251, 252, 253, 311, 744 };

    public static bool IsActivateEanScannerCode(int code)
    {
        return activateScannerCodes.Contains(code);
    }
}
