using dalvetec.shared.xapps;

namespace Cenovka.Utilities;

/// <summary>
/// Hands out loggers named after the calling file or a given name.
/// </summary>
public interface ILogManager
{
    ILogger GetLog([System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "");

    ILogger GetLogByName(string name);
}
